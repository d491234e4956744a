/*
 * Shows either a download button or a progress slider for one map's asset bundle, based on the
 * state GameBundleUtils reports, and hides itself when the bundle needs no download. Init records
 * the map id and picks the view. OnClick, or a Downloading state, starts the download with the
 * finish and progress callbacks below. A matching StartDownloadMapBundle event runs Init again.
 */
using UnityEngine;
using JALDATIX.Framework;
using UnityEngine.UI;

public class MapDownloadController : MonoBehaviour, IEventHandler<StartDownloadMapBundle>
{
    public GameObject btnRoot;

    public Text btnText;
    public Slider slider;

    int _mapId;

    void Start()
    {
        EventManager.Instance.Subscribe(this);
    }

    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe(this);
    }

    /// <summary>
    /// Acts only when the event's map id equals the one Init stored, so Init must run before events
    /// can reach this panel.
    /// </summary>
    public void OnNotify(StartDownloadMapBundle sdb)
    {
        if (sdb.mapId == _mapId)
        {
            Init(sdb.mapId);
        }
    }

    public void Init(int mapId)
    {
        _mapId = mapId;
        var state = SingletonPersistent<GameBundleUtils>.Instance.GetMapBundleState(mapId);
        if (state == BundleChecker.BundleState.Downloading)
        {
            btnRoot.SetActive(false);
            slider.gameObject.SetActive(true);
            SingletonPersistent<GameBundleUtils>.Instance.StartDownloadMap(_mapId, 10000, true, OnDownloadFinished, OnDownloadProgress);
        }
        else if (state == BundleChecker.BundleState.WaitDownLoad)
        {
            btnRoot.SetActive(true);
            slider.gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public void OnClick()
    {
        btnRoot.SetActive(false);
        slider.gameObject.SetActive(true);
        SingletonPersistent<GameBundleUtils>.Instance.StartDownloadMap(_mapId, 100 + (100 - _mapId), true, OnDownloadFinished, OnDownloadProgress);
    }

    void OnDownloadFinished(bool success)
    {
        // The download callback can arrive after this component is destroyed. Unity's bool check
        // on a destroyed object is false, so the method returns without touching the UI.
        if (!this)
            return;

        if (success)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            btnRoot.SetActive(true);
            slider.gameObject.SetActive(false);
            Utils.SetTextByKey(btnText, EnumTextKey.common_retry);
        }
    }

    void OnDownloadProgress(float p)
    {
        if (!this)
            return;

        slider.value = p;
    }
}
