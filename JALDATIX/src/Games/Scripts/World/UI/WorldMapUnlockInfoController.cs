/*
 * Popup for a locked world map. Init shows the keys claimed against keys available on the maps
 * between the current map and the target. It also shows the target's feature image and fills the
 * new-map rewards from the common atlas. OnFindLevel jumps to the current map's key level. It
 * opens the level start popup only when that map's bundle is ready; otherwise it starts or waits
 * for the download. This window closes when no move was needed or when the jump opened.
 */
using System.Collections.Generic;
using JALDATIX.Framework;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using JALDATIX;

namespace Games.Scripts.World.UI {
	public class WorldMapUnlockInfoController : UIPopWindow {
		public SpriteAssets spriteAssets;
		public Image featureImage;
		public Text keyLabel;
		public RectTransform rewardRoot;
		public GameObject rewardTemplate;

		int _mapId;
		int _currentMapId;
		public void Init(int mapId) {
			_mapId = mapId;
			int currentMapId = GameUtils.GetCurrentMapId();
			_currentMapId = currentMapId;
			// The key tally runs only when the current map is valid and below the target;
			// otherwise keyLabel keeps its existing text.
			if (currentMapId >= 0 && currentMapId < mapId)
			{
				int count = 0;
				int totalCount = 0;
				for (int i = currentMapId; i < mapId; i++)
				{
					StorageMap storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(i);
					WorldMapData wmapData = Singleton<MainDataManager>.Instance.GetMapDataById(i);
					int claimedCount = Singleton<MainDataManager>.Instance.GetClaimedKey(storageMap, wmapData);
					count += claimedCount;
					int totalClaimedCount = wmapData.keyLevels.Count;
					totalCount += totalClaimedCount;
				}
				// Maps from the current one up to, but not including, the target are summed:
				// current 2 and target 4 with claims 3 and 1 out of 5 key levels each gives 4/10.
				keyLabel.text = $"{count}/{totalCount}";
			}

			WorldMapData mapData = Singleton<MainDataManager>.Instance.GetMapDataById(mapId);
			if (mapData != null) {
				featureImage.sprite = spriteAssets.GetSprite(mapData.Table.unlockNextMapImage);
			}

			// Rewards are built in the atlas callback; entries whose prop id has no table row are
			// skipped.
			ResourceManager.LoadCommonAtlas((SpriteAtlas atlas) => {
				List<Props> rewardList = GameUtils.GetRewardList(Singleton<Globals>.Instance.V.newMapReward);
				for (int i = 0; i < rewardList.Count; ++i) {
					Props reward = rewardList[i];
					var tb = TableManager.GetPropsByID(reward.id);
					if (tb == null) {
						continue;
					}
					GameObject go = Instantiate(rewardTemplate, rewardRoot);

					Image icon = go.GetComponentInChildren<Image>();

					icon.sprite = atlas.GetSprite(tb.icon);

					Text label = go.GetComponentInChildren<Text>();
					label.text = GameUtils.GetPropsCountShowStyle(reward.id, reward.amount);
				}
			});

			// The template is hidden after it has been handed to the atlas load.
			rewardTemplate.SetActive(false);
		}

		public void OnFindLevel() {
			// Does nothing when no key level is found for the current map.
			WorldLevelData mapLevelData = Singleton<MainDataManager>.Instance.FindKeyLevel(_currentMapId);
			if (mapLevelData == null) {
				return;
			}
			bool opened = SingletonOnce<WorldController>.Instance.JumpToMap(mapLevelData.mapId, delegate(bool move)
			{
				LevelBeginAndUpgradeController.LevelBeginAndUpgradeControllerArg levelArg = new LevelBeginAndUpgradeController.LevelBeginAndUpgradeControllerArg {
					MapData = Singleton<MainDataManager>.Instance.GetMapDataById(mapLevelData.mapId),
					OpenType = LevelBeginGroupController.OpenType.FindKey
				};
				BundleChecker.BundleState mapBundleState = SingletonPersistent<GameBundleUtils>.Instance.GetMapBundleState(mapLevelData.mapId);
				bool flag = true;
				if (mapBundleState == BundleChecker.BundleState.WaitDownLoad) {
					// The second argument is 100 + (100 - mapId), so mapId 5 gives 195 and lower
					// map ids give larger values.
					SingletonPersistent<GameBundleUtils>.Instance.StartDownloadMap(mapLevelData.mapId, 100 + (100 - mapLevelData.mapId));
					SingletonOnce<WorldController>.Instance.Refresh();
					flag = false;
				}
				else if (mapBundleState == BundleChecker.BundleState.Downloading) {
					flag = false;
				}
				// The start popup opens only when the bundle is neither waiting nor downloading;
				// if no move happened, this window closes once the popup opens.
				if (flag) {
					Singleton<UIManager>.Instance.OpenPopWindow("Level/Prefabs/start_group", delegate (UIPopWindow w)
					{
						if(!move)
							Close();
					}, levelArg);
					return;
				}
				// With the popup skipped, this window still closes when no move happened.
				if (!move)
					Close();
			});
			// A true result from JumpToMap closes this window immediately, whatever the callback
			// does later.
			if (opened) {
				Close();
			}
		}
	}
}
