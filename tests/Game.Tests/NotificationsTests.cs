/*
 * Checks that pausing the game schedules come-back reminders on the phone, each with a non-empty
 * text, and that resuming clears them.
 */
using System.Text.RegularExpressions;
using Xunit;

public class NotificationsTests
{
    [Fact]
    public void PausingSchedulesRemindersOnThePhoneAndResumingClearsThem()
    {
        using (GameProcess game = GameProcess.LoggedIn(GameProcess.NewDataDir()))
        {
            string paused = game.Run("pause");
            // The daily come-back reminders (days 4 to 10 at 19:55) always fall in the allowed hours.
            Assert.True(Regex.Matches(paused, "phone: notification \\d+ at [^\n]*: (Your diner misses you!|Customers are waiting at your diner!|Come back and cook again!)\n").Count >= 7);
            // No scheduled notification may have an empty text.
            Assert.DoesNotMatch("phone: notification .*: \n", paused);
            Assert.Contains("phone: notifications cleared", game.Run("resume"));
        }
    }
}
