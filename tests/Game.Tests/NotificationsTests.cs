using System.Linq;
using UnityEngine;
using Xunit;

public class NotificationsTests
{
    [Fact]
    public void PausingSchedulesRemindersOnThePhoneAndResumingClearsThem()
    {
        using (var game = new OnlineRun(false))
        {
            Engine.Broadcast("OnApplicationPause", true);
            var scheduled = Device.Phone.Notifications;
            // The daily come-back reminders (days 4 to 10 at 19:55) always fall in the allowed hours.
            Assert.True(scheduled.Count(n => n.Text == "Your diner misses you!" || n.Text == "Customers are waiting at your diner!" || n.Text == "Come back and cook again!") >= 7);
            Assert.All(scheduled, n => Assert.False(string.IsNullOrEmpty(n.Text)));
            Engine.Broadcast("OnApplicationPause", false);
            Assert.Empty(Device.Phone.Notifications);
        }
    }
}
