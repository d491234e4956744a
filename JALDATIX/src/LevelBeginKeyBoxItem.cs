/*
 * Shows the key box at the end of the level list, with claimed keys against the rounds' unlock
 * count. The group controller calls Init with the count, and ShowKeyArriveFx clears the flying-key
 * flag when the key lands. A click is ignored while a key is still flying. Otherwise it opens the
 * find_key popup when keys are short, or asks the group controller to open the box when full.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelBeginKeyBoxItem : MonoBehaviour
{
    public Text numText;
    public Transform key;
    public GameObject arrowObj;
    public GameObject fxArrive;

    private TableRounds _tableRounds;
    private int _claimedCnt;
    private LevelBeginGroupController _parentCtrl;
    private bool _needFlyKey;

    public void Init(bool isInit, TableRounds tableRounds, int claimedCnt, 
        LevelBeginGroupController parentCtrl, bool needFlyKey)
    {
        _tableRounds = tableRounds;
        _claimedCnt = claimedCnt;
        _parentCtrl = parentCtrl;
        _needFlyKey = needFlyKey;
        if (isInit)
        {
            // The arrival effect is reset only on the first Init, so the re-Init after a key lands
            // keeps it playing.
            fxArrive.SetActive(false);
        }
        // Every Init hides the arrow; only GuideClick turns it on.
        arrowObj.SetActive(false);

        Refresh();
    }

    public void ShowKeyArriveFx()
    {
        fxArrive.transform.position = transform.position;
        fxArrive.SetActive(true);
        _needFlyKey = false;
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(
            EnumAudioKey.snd_AimArrive);
    }

    private void Refresh()
    {
        // For example, 2 claimed of 3 needed reads "2/3".
        numText.text = string.Format("{0}/{1}", _claimedCnt, _tableRounds.unlockCount);
    }

    public bool IsFull()
    {
        // Counts above unlockCount still count as full.
        return _claimedCnt >= _tableRounds.unlockCount;
    }

    public void GuideClick()
    {
        // The arrow appears 0.4 seconds later, placed at the box's position.
        Utils.Delay(this, 0.4f, () =>
        {
            arrowObj.SetActive(true);
            arrowObj.transform.position = transform.position;
        });
    }

    public void OnClick()
    {
        // Clicks do nothing until the flying key has arrived.
        if (_needFlyKey)
        {
            return;
        }

        if (_claimedCnt < _tableRounds.unlockCount)
        {
            Singleton<UIManager>.Instance.ShowSubPopWindow(
                "Level/Prefabs/find_key", null, new FindKeyController.PopupArg
                {
                    ownedCnt = _claimedCnt,
                    unlockCnt = _tableRounds.unlockCount,
                    findKeyCallback = _parentCtrl.OnFindKey
                }, null);
        }
        else
        {
            _parentCtrl.OnOpenKeyBox();
        }

        // The arrow hides after a handled click, but not after an ignored one.
        arrowObj.SetActive(false);
    }
}
