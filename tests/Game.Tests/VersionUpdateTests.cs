/*
 * Checks that a login reply naming a higher target version opens the update window with that
 * version's notes, and that its update button opens a store link. The notes come from a temporary
 * folder whose file URL is set in an environment variable for the run.
 */
using System;
using System.IO;
using JALDATIX.VersionUpdate;
using UnityEngine.EventSystems;
using Xunit;

public class VersionUpdateTests
{
    // A login reply naming a target version above this build opens the notice (CheckUpdate at the
    // end of login); it reads the notes of that version.
    [Fact]
    public void TheTargetVersionFromLoginShowsItsNotesAndUpdateOpensTheStore()
    {
        // A fresh GUID gives each run its own folder.
        string notes = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(notes, "7"));
        // The notes sit under a folder named for the target version, 7.
        File.WriteAllText(Path.Combine(notes, "7", "en.json"), "[{\"id\":1,\"title\":\"Version 7\",\"content\":\"A new island\"}]");
        Environment.SetEnvironmentVariable("GAME_NOTICE_SERVER_URL", new Uri(notes).AbsoluteUri);
        try
        {
            using (var game = new OnlineRun(true, server => server.TargetVersion = 7))
            {
                VersionUpdateController window = UnityEngine.Object.FindObjectOfType<VersionUpdateController>();
                Assert.Equal("Version 7", window.titleText.text);
                Assert.Equal("A new island", window.contentText.text);
                EventSystem.Tap(window.transform.Find("update").gameObject);
                // The frames let the tap be handled before the log is read.
                game.Run.Frames(10);
                Assert.Contains("OpenURL: https://play.example.com/store/apps/jaldatix", game.Run.Log);
            }
        }
        finally
        {
            // This runs in finally, so a failed assertion still clears the variable and the
            // folder.
            Environment.SetEnvironmentVariable("GAME_NOTICE_SERVER_URL", null);
            Directory.Delete(notes, true);
        }
    }
}
