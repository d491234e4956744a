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
}
