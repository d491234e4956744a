/*
 * Each frame, turns the object to face the same way as the main camera and, when fixScreenSize is
 * set, scales it with camera distance.
 */
using UnityEngine;

public class FixScreenSizeBillBoard : MonoBehaviour
{
	public bool fixScreenSize = true;
	public float scaleAdjust = 1f;
	private Camera mainCamera;
	private Vector3 localScale;

	private void Awake()
	{
		mainCamera = Camera.main;
	}

	private void OnEnable()
	{
		// Saves the current scale as the base that Update multiplies and OnDisable restores.
		localScale = transform.localScale;
	}
	private void OnDisable()
	{
		transform.localScale = localScale;
	}

	private void Update()
	{
		if(mainCamera == null) {
			return;
		}
		transform.LookAt(transform.position + mainCamera.transform.rotation * Vector3.forward, mainCamera.transform.rotation * Vector3.up);
		if (fixScreenSize)
		{
			float min = 14.0f;
            float cameraDistance = Vector3.Distance(transform.position, mainCamera.transform.position);
            // A distance of 14 gives 14/8 = 1.75, and a distance of 24 gives (14 + 3)/8 = 2.125.
            float scale = (min + (cameraDistance - min) * 0.3f) / 8.0f;

			transform.localScale = localScale * scale * scaleAdjust;
		}
	}
}
