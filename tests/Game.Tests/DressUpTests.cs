// Dress-up: buying takes its price, wearing changes the avatar, a timed item expires.
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class DressUpTests
{
    const string Window = "UIRoot/Pop/dress_up/Prefabs/dress_up";
    // The avatar table's clothes by weight: 10001 the default, 10002 a day for 50 coins (or for ever
    // for 20 diamonds), 10003 three days for 5 diamonds.
    const string Bought = Window + "/root/right/products/line/product2";

    static void Tap(GameRun run, string path)
    {
        GameObject target = Program.Find(path);
        Assert.True(target != null, "no " + path + "\n" + Program.Tree());
        EventSystem.Tap(target);
        run.Frames(30);
    }

    /// <summary>The clothes atlas the avatar's skeleton wears (its texture is named after the row's assetName).</summary>
    static string Worn()
    {
        SkeletonGraphic graphic = Program.Find(Window + "/root/graphic").GetComponentInChildren<SkeletonGraphic>();
        return graphic.SkeletonDataAsset.atlasAssets[0].PrimaryMaterial.mainTexture.name;
    }

    // No first-commit button opens the dress-up window (the island's avatar button is hidden), so
    // the test opens it as the game's code does, then taps in it as a person would.
    [Fact]
    public void BuyingTakesItsPriceWearingChangesTheAvatarAndATimedItemExpires()
    {
        using (var game = new OnlineRun(false))
        {
            // The game's clock offset is read into its PlayerPrefs once a process, when the time
            // class first loads; an earlier run in this process read it into another data folder.
            typeof(NewTimeUtils).GetMethod("ReadLocalTimeOffset", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            StorageAvatar avatar = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar;
            Singleton<CoinManager>.Instance.AddCoin(80, "test");
            AvatarController.Create();
            game.Run.Frames(60);
            Assert.Equal("dress01", Worn());

            // Not owned: its buy button opens the buy window, whose timed offer is chosen first.
            Tap(game.Run, Bought + "/buy");
            Assert.Contains("duration \"1 days\"", Program.Tree());
            Tap(game.Run, Window + "/dress_up/Prefabs/dress_up_buy/root/buy");
            Assert.Equal(30, Singleton<CoinManager>.Instance.GetCoin());
            Assert.Contains("duration \"1 days left\"", Program.Tree());

            // Owned: the same button now wears it, on the avatar and in the save.
            Tap(game.Run, Bought + "/buy");
            Assert.Equal(10002, avatar.clothes);
            Assert.Equal("dress02", Worn());
            Tap(game.Run, Window + "/root/close");

            // Two days on by the game's own time move: the next opening takes the expired item off
            // and offers it for its price again.
            NewTimeUtils.SetTimeOffest(2, 0);
            AvatarController.Create();
            game.Run.Frames(60);
            Assert.Equal("dress01", Worn());
            Assert.Matches("product2\\n +icon\\n +new\\n +buy\\n +coin\\n +amount \"50\"", Program.Tree());

            Application.Quit();
            JsonNode save = JsonNode.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "archive", "game_data.sav")));
            Assert.Equal(30, (int)save["currency"]["sc"]["c1"] + (int)save["currency"]["sc"]["c2"] + (int)save["currency"]["pc"]);
            Assert.Equal(-1, (int)save["avatar"]["clothes"]);
            Assert.NotNull(save["avatar"]["owned"]["10002"]);
        }
    }
}
