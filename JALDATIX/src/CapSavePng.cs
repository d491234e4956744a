/*
 * Screenshot tool for a camera, run from the component's context menu. It hides the debugger
 * through an event, then either captures the whole screen or renders this camera off-screen with
 * alpha to a PNG. A delayed callback turns the debugger back on one second later.
 */
using UnityEngine;

using System.IO;

[RequireComponent(typeof(Camera))]
public class CapSavePng : MonoBehaviour
{
    public CapPlatform _platform;

    public enum CapPlatform
    {
        IOS_65,
        IOS_55,
        IPAD,
        ANDROID
    }

    private string _path = "CapScreen";
    public string fileName;
    public bool withAlpha;

    [ContextMenu("CapScreen")]
    public void SaveToPng()
    {
        EventManager.Instance.Trigger<DebuggerEvents.DebugEnable>().Data(false).Trigger();
        if (!withAlpha)
        {
            // The path is CapScreen/<platform lowercased>/<current language>/<fileName>.png, e.g.
            // CapScreen/ipad/<language>/title.png. A superSize of 0 means no upscaling.
            ScreenCapture.CaptureScreenshot(string.Format("{0}/{1}/{2}/{3}.png", _path, _platform.ToString().ToLower(), LanguageManager.Instance.CurrentLanguage.ToString(), fileName), 0);
        }
        else
        {
            Camera cap = this.GetComponent<Camera>();
            if (cap != null)
            {
                RenderTexture rt = RenderTexture.GetTemporary(Screen.width, Screen.height);
                // Pointing the camera at a temporary texture and calling Render draws one frame
                // off-screen, keeping the alpha that a screen capture drops.
                cap.targetTexture = rt;
                cap.Render();
                SaveRenderToPng(rt, "112.png");
                // Clearing targetTexture lets the camera draw to the screen again.
                cap.targetTexture = null;
            }
        }
        
        // ScreenCapture writes at the end of the frame, so the debugger stays hidden for a second
        // to keep it out of the capture.
        Utils.Delay(this, 1.0f, () =>
        {
            EventManager.Instance.Trigger<DebuggerEvents.DebugEnable>().Data(true).Trigger();
        });
    }

    /// <summary>
    /// 保存 rendertexture 到 png
    /// </summary>
    private void SaveRenderToPng(RenderTexture renderT, string fileName)
    {
        int width = renderT.width;
        int height = renderT.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.ARGB32, false);  //创建一个RenderTexture格式的纹理，用于盛放源图
        // ReadPixels copies from whichever RenderTexture is active, so renderT must be made active
        // before reading.
        RenderTexture.active = renderT;
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
        byte[] bytes = tex.EncodeToPNG();
        // The file goes into Application.dataPath, not into the CapScreen folder that the
        // non-alpha path uses.
        FileStream file = File.Open(Application.dataPath + "/" + fileName, FileMode.Create);
        var writer = new BinaryWriter(file);
        writer.Write(bytes);
        file.Close();
    }
}
