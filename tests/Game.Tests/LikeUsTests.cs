using System.Linq;
using UnityEngine.EventSystems;
using Xunit;

public class LikeUsTests
{
    // No first-commit button opens the like-us window, so the test opens it by its UIDef name after
    // an online guest login, and taps in it as a person would.
    [Fact]
    public void LikeUsOpensTheFanPageAndPaysItsLetterOnce()
    {
        using (var game = new OnlineRun(true))
        {
            for (int i = 0; i < 2; i++)
            {
                LikeUsController window = game.Open<LikeUsController>(UIDef.UILikeUs);
                EventSystem.Tap(window.transform.Find("like").gameObject);
                game.Run.Frames(60);
                Assert.True(window == null || !window.gameObject.activeInHierarchy);
            }
            Assert.Equal(2, game.Run.Log.Count(l => l == "OpenURL: https://social.example.com/jaldatix"));

            Singleton<BackgroundDataManager>.Instance.RewardsList = null;
            Singleton<HttpManager>.Instance.GetRewards();
            game.Run.Frames(60);
            LetterRewards letter = Assert.Single(Singleton<BackgroundDataManager>.Instance.RewardsList);
            Assert.Equal(10, letter.content["1"]);
        }
    }
}
