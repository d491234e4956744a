using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ContactUsTests
{
    // No first-commit button opens the support window (the settings button sends a mail), so the
    // test opens it by its UIDef name after an online guest login, and types and taps in it.
    [Fact]
    public void AComplaintIsSentAndReadBackWithTheReply()
    {
        using (var game = new OnlineRun(true))
        {
            game.Server.AddComplainReply(game.GuestId(), "We are looking into it");
            ContactUsController window = game.Open<ContactUsController>(UIDef.UIContactUs, 60);
            Assert.Equal(new[] { "We are looking into it" }, Messages(window));

            EventSystem.TypeText(window.transform.Find("email").gameObject, "chef@example.com");
            EventSystem.TypeText(window.transform.Find("message").gameObject, "The oven burns my toast");
            Assert.Equal("23/2000", window.m_MsgSize.text);
            EventSystem.Tap(window.transform.Find("send").gameObject);
            game.Run.Frames(60);
            Assert.Equal(new[] { "We are looking into it", "The oven burns my toast" }, Messages(window));
            Assert.Equal("chef@example.com", window.m_EmailInput.text);
        }
    }

    static string[] Messages(ContactUsController window)
    {
        Transform content = window.transform.Find("messages/content");
        return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i))
            .Where(t => t.gameObject.activeSelf).Select(t => t.Find("msg").GetComponent<Text>().text).ToArray();
    }
}
