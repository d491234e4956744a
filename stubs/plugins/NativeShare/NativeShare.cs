// Stand-in for the NativeShare plugin: hands the text to the phone's share sheet through the Android bridge,
// as the static call share(text) on the Java class NativeShare.JavaClass.
using UnityEngine;

public class NativeShare
{
    public const string JavaClass = "com.nativeshare.NativeShare";
    string m_Text = "";

    public NativeShare SetText(string text)
    {
        m_Text = text ?? "";
        return this;
    }

    public void Share()
    {
        new AndroidJavaClass(JavaClass).CallStatic("share", m_Text);
    }
}
