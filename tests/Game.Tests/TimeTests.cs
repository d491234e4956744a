using System;
using GameServer;
using Xunit;

public class TimeTests
{
    [Fact]
    public void NtpTimeSetsTheGameClockApartFromTheDeviceClock()
    {
        using (Server server = Server.Start(0, 0))
        using (var game = new GameProcess(GameProcess.NewDataDir(), null, "127.0.0.1:" + server.NtpPort))
        {
            server.ClockOffset = TimeSpan.FromDays(2);
            game.Run("frames 300");
            Assert.True(game.Printed("127.0.0.1 Ture"));
            game.Quit();
            int offset = game.Prefs()["ck_server_local_offset"].GetValue<int>();
            Assert.InRange(offset, -2 * 86400 - 60, -2 * 86400 + 60);
        }
    }

    [Fact]
    public void ADeviceClockMovedADayAheadBetweenTwoStartsRefillsNoEnergy()
    {
        // The phone's clock set a day ahead after the first start: what the game kept by its clock (the
        // energy last spent, the save's time, the stable time's offset) is then a day behind it.
        string dir = GameProcess.PlayedOnce(save =>
        {
            GameProcess.Pass(save, "1011");
            save["currency"]["sc"]["e1"] = 2; save["currency"]["sc"]["e2"] = 0;
            save["currency"]["etc"] = (long)save["currency"]["etc"] - 86400;
            save["upload"]["localTime"] = (long)save["upload"]["localTime"] - 86400;
        });
        GameProcess.PatchPrefs(dir, prefs => prefs["ck_local_time_offest"] = (int)prefs["ck_local_time_offest"] - 86400);
        // The game reads the phone's up-time in whole seconds: the next start comes a second later.
        System.Threading.Thread.Sleep(1000);
        using (GameProcess game = GameProcess.LoggedIn(dir))
        {
            // The phone was not restarted, so its up-time went on and the game keeps its stable time.
            Assert.Matches("energy\\n +icon\\n +count \"2/5\"", game.Run("tree"));
        }
    }
}
