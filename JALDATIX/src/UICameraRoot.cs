/*
 * Singleton root whose own Camera serves as the UI camera that SpaceMenu assigns to its canvas.
 */
using UnityEngine;

/// <summary>
/// UI相机根节点
/// </summary>
public class UICameraRoot : SingletonOnce<UICameraRoot>
{
    private Camera m_cameraComp;       // 摄像机组件
    public Camera UICamera
    {
        get
        {
            // Looked up on first use, then cached.
            if (m_cameraComp == null)
            {
                m_cameraComp = this.GetComponent<Camera>();
            }
            return m_cameraComp;
        }
    }
    private void Start()
    {
    }
}
