/*
 * Keeps an object turned with the camera by applying its starting local rotation on top of the
 * camera's rotation each frame.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
	public Camera m_GameCamera;
	private Quaternion direction;
	void Start()
	{
		direction.x = transform.localRotation.x;
		direction.y = transform.localRotation.y;
		direction.z = transform.localRotation.z;
		direction.w = transform.localRotation.w;
	}

	void Update()
	{
		Camera camera = null;
		if (m_GameCamera != null)
		{
			camera = m_GameCamera;
		}
		else
		{
			// Without an assigned camera, uses Camera.current and skips the frame if none exists.
			camera = Camera.current;
			if (!camera)
			{
				return;
			}
		}
		transform.rotation = camera.transform.rotation * direction;
	}
}
