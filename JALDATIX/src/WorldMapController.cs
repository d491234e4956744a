/*
 * Drives one map slot on the world screen. Init looks up the map data and derives a State from
 * whether this map and its neighbours (mapId ± 1) are unlocked; Refresh then resets every button
 * and shows the ones for that state. Opened maps also show download controls based on the bundle
 * state, resuming a download already running. Taps open the level begin window, start a pending
 * download, or hand off to the key controller.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WorldMapController : MonoBehaviour
{
    /// <summary>
    /// Derived in UpdateState; e.g. with maps 1 and 2 unlocked and maps 3 and 4 locked, map 1 is
    /// Passed, map 2 is Doing, map 3 is WaitingKeys and map 4 is Locked.
    /// </summary>
    public enum State
    {
        Passed,
        Doing,
        WaitingKeys,
        Locked,
    }

    public int mapId;

    public Text mapNameLabel;

    public Image mainImage;

    public Button worldMapBtn;

    public Button btnOpening;

    public Button btnKeys;

    public GameObject btnDownload;

    public Slider downloadSlider;

    public WorldMapKeyController keysBtnController;

    public WorldMapData MapData { get { return _mapData; } }

    private State _state;

    private WorldMapData _mapData;

    /// <summary>
    /// Set by OnDownload; a failed download shows the retry box only while this is true, and the
    /// flag is cleared when that box shows.
    /// </summary>
    private bool _clickToDownload;

    /// <summary>
    /// Returns the computed state so WorldController can find the Doing slot. With no map data the
    /// slot is disabled and reported as Locked without being activated.
    /// </summary>
    public State Init(int worldId)
    {
        _mapData = Singleton<MainDataManager>.Instance.GetMapDataById(mapId);
        if (_mapData == null)
        {
            InitForNotHave();
            return State.Locked;
        }
        Utils.SetTextByKey(mapNameLabel, _mapData.Table.name);

        gameObject.SetActive(true);

        UpdateState();
        Refresh();

        return _state;
    }

    private void InitForNotHave()
    {
        btnOpening.gameObject.SetActive(false);
        btnKeys.gameObject.SetActive(false);
        btnDownload.SetActive(false);
        downloadSlider.gameObject.SetActive(false);
        worldMapBtn.interactable = false;
    }

	/// <summary>
	/// A locked map waits for keys when the previous map is unlocked or absent, as for the first
	/// map; an unlocked map stays Doing until the next map unlocks, or for good if there is no next
	/// map.
	/// </summary>
	private void UpdateState()
	{
        if (!_mapData.IsUnlocked())
        {
            var prevData = Singleton<MainDataManager>.Instance.GetMapDataById(mapId - 1);
            if (prevData == null || prevData.IsUnlocked())
            {
                _state = State.WaitingKeys;
            }
            else
            {
                _state = State.Locked;
            }
        }
        else
        {
            var nextData = Singleton<MainDataManager>.Instance.GetMapDataById(mapId + 1);
            if (nextData == null || !nextData.IsUnlocked())
            {
                _state = State.Doing;
            }
            else
            {
                _state = State.Passed;
            }
        }
    }

    private void Refresh()
    {
        // Everything is reset first so a state change, e.g. after an unlock event, leaves no stale
        // buttons or grey tint.
        mainImage.color = Color.white;
        btnOpening.gameObject.SetActive(false);
        btnKeys.gameObject.SetActive(false);
        btnDownload.SetActive(false);
        downloadSlider.gameObject.SetActive(false);
        worldMapBtn.interactable = true;

		bool isOpened = false;
        switch (_state)
        {
            case State.Passed:
				isOpened = true;
                break;
            case State.Doing:
				isOpened = true;
                btnOpening.gameObject.SetActive(true);
                break;
            case State.WaitingKeys:
                btnKeys.gameObject.SetActive(true);
                // The key controller counts the keys earned on the previous map.
                var prevData = Singleton<MainDataManager>.Instance.GetMapDataById(mapId - 1);
                btnKeys.GetComponent<WorldMapKeyController>().Init(prevData, mapId);
                break;
            case State.Locked:
                mainImage.color = new Color(0.5f, 0.5f, 0.5f, 1f);
                worldMapBtn.interactable = false;
                break;
        }
		if (isOpened)
		{
			InitDownloadInfo();
		}
    }

    /// <summary>
    /// A download already in progress is started again with this slot's callbacks so the slider
    /// follows it; a pending one shows only the download button.
    /// </summary>
    private void InitDownloadInfo()
    {
        var state = SingletonPersistent<GameBundleUtils>.Instance.GetMapBundleState(mapId);
        if (state == JALDATIX.Framework.BundleChecker.BundleState.Downloading)
        {
            btnDownload.SetActive(true);
            downloadSlider.gameObject.SetActive(true);
            SingletonPersistent<GameBundleUtils>.Instance.StartDownloadMap(mapId, 10000, true, OnDownloadFinished, OnDownloadProgress, notifyEvent: true);
        }
        else if (state == JALDATIX.Framework.BundleChecker.BundleState.WaitDownLoad)
        {
            btnDownload.SetActive(true);
            downloadSlider.gameObject.SetActive(false);
        }
        else
        {
            btnDownload.SetActive(false);
            downloadSlider.gameObject.SetActive(false);
        }
    }

	private void OnDownloadFinished(bool success)
	{
        // Unity's bool check on the component: the callback can arrive after this slot is
        // destroyed, and then it returns without touching UI.
        if (!this)
        {
            return;
        }
		if (success)
		{
            btnDownload.SetActive(false);
            downloadSlider.gameObject.SetActive(false);
		}
        else
        {
            btnDownload.SetActive(true);
            downloadSlider.gameObject.SetActive(false);
            if (this && _clickToDownload)
            {
                _clickToDownload = false;
                var desc = JALDATIX.Localization.L(EnumTextKey.download_fail_desc);
                var title = JALDATIX.Localization.L(EnumTextKey.download_fail_title);
                var retry = JALDATIX.Localization.L(EnumTextKey.common_retry);
                Singleton<UIManager>.Instance.ShowMsgBox(desc, retry, (object btnIndex) => {
                    // Button index 0 retries, and only if this slot still exists.
                    if ((int)btnIndex == 0 && this)
                    {
                        OnDownload();
                    }
                }, true, true, title);
            }
        }
	}

    private void OnDownloadProgress(float p)
    {
        if (!this)
        {
            return;
        }
        downloadSlider.value = p;
    }

    public bool IsDoing()
    {
        return _state == State.Doing;
    }

    /// <summary>
    /// Locked slots ignore taps.
    /// </summary>
    public void OnClick()
    {
        switch (_state)
        {
            case State.Doing:
            case State.Passed:
                OpenBeginLevelUI();
                break;
            case State.WaitingKeys:
                keysBtnController.OnClick();
                break;
        }
    }

    private void OpenBeginLevelUI()
    {
        // A pending bundle starts downloading instead of opening the level, and a tap while
        // downloading is ignored.
        var state = SingletonPersistent<GameBundleUtils>.Instance.GetMapBundleState(mapId);
        if (state == JALDATIX.Framework.BundleChecker.BundleState.WaitDownLoad)
        {
            OnDownload();
            return;
        }
        if (state == JALDATIX.Framework.BundleChecker.BundleState.Downloading)
        {
            return;
        }
        var arg = new LevelBeginAndUpgradeController.LevelBeginAndUpgradeControllerArg()
        {
            MapData = Singleton<MainDataManager>.Instance.GetMapDataById(mapId),
            OpenType = LevelBeginGroupController.OpenType.Normal
        };
        Singleton<UIManager>.Instance.OpenPopWindow("Level/Prefabs/start_group", null, arg);
    }

    public void OnDownload()
    {
        _clickToDownload = true;
        var state = SingletonPersistent<GameBundleUtils>.Instance.GetMapBundleState(mapId);
        if (state == JALDATIX.Framework.BundleChecker.BundleState.WaitDownLoad)
        {
            downloadSlider.gameObject.SetActive(true);
            // The second argument is 100 + (100 - mapId), e.g. 197 for map 3; nothing starts
            // unless the bundle is waiting to download.
            SingletonPersistent<GameBundleUtils>.Instance.StartDownloadMap(mapId, 100 + (100 - mapId), true, OnDownloadFinished, OnDownloadProgress, notifyEvent: true);
        }
    }
}
