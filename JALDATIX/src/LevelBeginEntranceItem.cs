/*
 * Shows one level button in the level list. Init stores the level data and the owning group
 * controller, asks MainDataManager once whether the level is unlocked, and draws either the locked
 * look or the unlocked look. The unlocked look has a star for each passed stage and a key marker
 * for each unpassed stage that carries an opener key. A click is passed to the group controller
 * only when the level is unlocked. The group controller then moves the highlight through
 * SetSelected.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelBeginEntranceItem : MonoBehaviour
{
    private enum State
    {
        Locked,
        Unlocked,
    }

    public GameObject selectedObj;
    public GameObject unlockedObj;
    public GameObject lockedObj;
    public GameObject allPassedObj;
    public GameObject[] stars;
    public GameObject[] keys;
    public Text levelNameText;

    private State _state;
    private WorldLevelData _levelData;
    private LevelBeginGroupController _parentCtrl;

    public WorldLevelData LevelData
    {
        get
        {
            return _levelData;
        }
    }

    public void Init(WorldLevelData levelData, LevelBeginGroupController parentCtrl)
    {
        _levelData = levelData;
        _parentCtrl = parentCtrl;
        // The highlight starts off; the group controller turns it on later through SetSelected.
        selectedObj.SetActive(false);
        // InitState must run before Refresh, because Refresh branches on _state.
        InitState();
        Refresh();
    }

    private void InitState()
    {
        _state = Singleton<MainDataManager>.Instance.IsLevelUnlocked(LevelData) ?
            State.Unlocked : State.Locked;
    }

    private void Refresh()
    {
        levelNameText.text = LevelData.GetFirstStage().display;
        switch (_state)
        {
            case State.Locked:
                lockedObj.SetActive(true);
                unlockedObj.SetActive(false);
                break;
            case State.Unlocked:
                lockedObj.SetActive(false);
                unlockedObj.SetActive(true);
                var storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy
                    .GetStorageMap(LevelData.mapId);
                var passedCount = 0;
                // The loop count comes from stars.Length, and the same i indexes LevelData.stages
                // and keys, so both need at least as many entries as stars.
                for (var i = 0; i < stars.Length; ++i)
                {
                    var stage = LevelData.stages[i];
                    var strStageId = stage.id.ToString();
                    // A stage counts as passed only when its id string is in the saved map and its
                    // p value is above zero. A missing entry, or a p of 0, reads as unpassed.
                    var passed = storageMap.levs.ContainsKey(strStageId) && storageMap.levs[strStageId].p > 0;
                    stars[i].SetActive(passed);
                    if (passed)
                    {
                        ++passedCount;
                    }
                    // A stage shows either its star (passed) or its key marker (unpassed with an
                    // opener key), never both.
                    keys[i].SetActive(!passed && stage.HasOpenerKey());
                }
                // The all-passed mark compares against a fixed 3, not stars.Length. With three
                // stars it lights only when every one of them is passed.
                allPassedObj.SetActive(passedCount == 3);
                break;
        }
    }

    public void SetSelected(bool selected)
    {
        selectedObj.SetActive(selected);
    }

    public void OnClick()
    {
        if (_state == State.Unlocked)
        {
            _parentCtrl.OnItemClicked(this);
        }

        // The click sound plays for locked levels too.
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(
            EnumAudioKey.snd_LevelBtnClick);
    }
}
