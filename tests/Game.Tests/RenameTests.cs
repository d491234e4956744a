/*
 * Opens the rename window inside the test process, types a name and taps OK. It then checks that
 * refused names leave the stored name unchanged and that the kept name reaches the save file.
 */
using System.IO;
using JALDATIX.PlayerInfo;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class RenameTests
{
    // No first-commit button opens the rename window, so the test opens it by its UIDef name and
    // then types and taps in it as a person would.
    [Fact]
    public void ATypedNameIsTakenAndSavedWhileAListedWordAndAnEmptyNameAreRefused()
    {
        using (var game = new OnlineRun(false))
        {
            ChangeNameController window = game.Open<ChangeNameController>(UIDef.UIChangeName);
            EventSystem.TypeText(window.transform.Find("root/name").gameObject, "Chef Anna");
            EventSystem.Tap(window.transform.Find("root/ok").gameObject);
            game.Run.Frames(30);
            Assert.Equal("Chef Anna", Singleton<PlayerProfileManager>.Instance.Name);
            // After a name is taken, the window is either destroyed (Unity's null check) or
            // hidden.
            Assert.True(window == null || !window.gameObject.activeInHierarchy);

            window = game.Open<ChangeNameController>(UIDef.UIChangeName);
            foreach (string refused in new[] { "the badword chef", "   " })
            {
                EventSystem.TypeText(window.transform.Find("root/name").gameObject, refused);
                EventSystem.Tap(window.transform.Find("root/ok").gameObject);
                game.Run.Frames(5);
                Assert.Equal("Chef Anna", Singleton<PlayerProfileManager>.Instance.Name);
                // Each refusal shows the same message in the UI root's effect layer.
                Assert.Equal("This name cannot be used", UIRoot.Instance.m_Effect.GetComponentInChildren<UnityEngine.UI.Text>().text);
                game.Run.Frames(60);
            }

            // Quitting writes the save, which is then read from the archive file under the data
            // path.
            Application.Quit();
            string save = File.ReadAllText(Path.Combine(Application.persistentDataPath, "archive", "game_data.sav"));
            Assert.Contains("\"custName\":\"Chef Anna\"", save);
        }
    }
}
