using UnityEngine;

/// <summary>
/// Messages from the game to the native platform layer, through the Android bridge to the SDK class
/// JAVA_CLASS.
/// </summary>
public static class InterOp
{
    public const string JAVA_CLASS = "com.mg.sdk.InterOp";

    /// <summary>
    /// Sends one message (its id is a Games.Scripts.MgSdk.UWPMessage) to the platform layer: the static
    /// sendMessageToNative(int messageId, String message) of JAVA_CLASS.
    /// </summary>
    public static void SendMessageToNative(int messageId, string message)
    {
        using (AndroidJavaClass bridge = new AndroidJavaClass(JAVA_CLASS))
        {
            bridge.CallStatic("sendMessageToNative", messageId, message);
        }
    }
}
