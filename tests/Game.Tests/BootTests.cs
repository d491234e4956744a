/*
 * Boots the program in this process through GameRun, then checks after 60 frames that Splash has
 * given way to AppLoader, that a GameManager exists and that scheme parameters were parsed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    [Fact]
    public void SplashRunsIntoAppLoaderWhereGameManagerBeginsInitGame()
    {
        using (var run = new GameRun())
        {
            Assert.Equal("Splash", SceneManager.GetActiveScene().name);
            run.Frames(60);
            Assert.Contains("Scene loaded: AppLoader", run.Log);
            GameManager manager = Object.FindObjectOfType<GameManager>();
            Assert.NotNull(manager);
            Assert.Contains(run.Log, line => line.StartsWith("SchemeParams: Parse"));
            Assert.Null(GameObject.Find("Splash"));
        }
    }
}
