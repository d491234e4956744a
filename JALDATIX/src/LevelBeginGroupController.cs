/*
 * Builds and runs the level-selection panel for one world map. Init gathers the unlocked levels in
 * order, spawns an entrance item for each under the scroll content, and sets up the key box for
 * the current rounds. On the next frame it picks a level to select and scrolls to it. If the
 * player has just won a stage that carries an opener key, a DOTween sequence flies a key from that
 * stage's star to the key box and then scrolls back. The key guide pauses that sequence during its
 * first step, and a GuideSkipEvent resumes it. Opening a full key box either appends the next
 * rounds' levels on the same map or closes the panel and moves on to another map or a coming-soon
 * popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JALDATIX.Framework;

public class LevelBeginGroupController : MonoBehaviour, IEventHandler<GuideSkipEvent>
{
    /// <summary>
    /// FindKey makes the next-frame step jump straight to the first level holding a key to find,
    /// instead of the normal selection.
    /// </summary>
    public enum OpenType
    {
        Normal,
        FindKey,
    }

    public ScrollRect scrollView;
    public GameObject levelBeginEntranceItemPrefab;
    public LevelBeginKeyBoxItem levelKeyBoxItem;
    public LevelBeginController levelBeginCtrl;
    public GameObject levelCompleteObj;
    public Text levelCompleteNum;

    /// <summary>
    /// Stays index-aligned with _levelBeginEntranceItems, because every entry added here is
    /// followed by GenLevelEntranceItem in the same order. GetLevelEntranceItem depends on this.
    /// </summary>
    private List<WorldLevelData> _levelDatas;
    private List<LevelBeginEntranceItem> _levelBeginEntranceItems;
    private WorldMapData _mapData;
    /// <summary>
    /// Set by InitLevelDatas to the last unlocked rounds, and by AddUnlockedLevelDatas to newly
    /// opened rounds. The key box, InitKeyBox and OnOpenKeyBox all work on it.
    /// </summary>
    private TableRounds _currRounds;
    private LevelBeginAndUpgradeController _parentCtrl;

    /// <summary>
    /// True from ProcessGuide until step 3 finishes or a skip arrives. OnKeyGuideStep1Show reads it
    /// to decide whether to go on to step 2.
    /// </summary>
    private bool _processGuide;
    /// <summary>
    /// These two are held only while the step-1 dialog is open, so that a skip in that window can
    /// resume the paused sequence and key.
    /// </summary>
    private Sequence _guidePauseSeq;
    private WorldFlyKeyController _guidePauseKeyFly;

    public void Init(
        WorldMapData mapData, LevelResult levelResult, LevelBeginAndUpgradeController parentCtrl,
        OpenType openType)
    {
        _mapData = mapData;
        _parentCtrl = parentCtrl;

        // A key flies only for a successful result where the upgrade button was not clicked and
        // the won stage has an opener key.
        var needFlyKey = false;
        if (levelResult != null && levelResult.IsSuccess && !levelResult.clickedUpgrade)
        {
            var levelInfo = mapData.tableManager.GetLevelByID(levelResult.LevelId);
            if (levelInfo != null && levelInfo.HasOpenerKey())
            {
                needFlyKey = true;
            }
        }

        // The order matters. InitLevelDatas fills the list and _currRounds, InitLevelEntranceItems
        // needs the list, and InitKeyBox needs _currRounds. FindLevel later reads whether
        // InitKeyBox left the key box active.
        InitLevelDatas();
        InitLevelEntranceItems();
        InitKeyBox(true, levelResult, needFlyKey);

        // Selection and scrolling run one frame later through TimerUtil, after the items spawned
        // above are in the content that SnapTo measures.
        TimerUtil.Timer.StartNextFrame(() => {
            if (openType == OpenType.FindKey)
            {
                var levelData = FindKeyLevel();
                if (levelData != null)
                {
                    // In FindKey mode, when a key level exists, this scrolls there instantly,
                    // selects it and returns. The normal selection and the key fly are skipped.
                    ScrollToLevel(levelData, true, duration: 0);
                    return;
                }
            }

            var currentLevel = FindLevel();
            if (currentLevel != null)
            {
                var levelItem = GetLevelEntranceItem(currentLevel);
                SelectLevelItem(levelItem);
            }
            else
            {
                // With no level to pick, InitLevelBegin(null) hides both the level-begin panel and
                // the completed panel.
                InitLevelBegin(null);
            }

            if (needFlyKey)
            {
                var levelInfo = mapData.tableManager.GetLevelByID(levelResult.LevelId);
                // The won stage id is turned into a logic level id to find its WorldLevelData.
                // That level's entrance item supplies the star the key flies from.
                var logicLevelId = GameUtils.GetLogicLevelId(levelResult.LevelId);
                var levelData = mapData.GetWorldLevelData(logicLevelId);
                var levelItem = GetLevelEntranceItem(levelData);
                SnapTo(levelItem, levelItem.GetComponent<RectTransform>(), false, duration: 0);
                // keyIndex is the won stage's position within its level's stages. For stage ids
                // [a, b, c] and a win on b, keyIndex is 1 and the key starts at stars[1]. If the
                // id is not found, it stays -1 and no sequence is built.
                var keyIndex = -1;
                for (var i = 0; i < levelData.stages.Count; ++i)
                {
                    if (levelData.stages[i].id == levelInfo.id)
                    {
                        keyIndex = i;
                        break;
                    }
                }

                if (keyIndex >= 0)
                {
                    // Starts at 1 second for the later scroll to the key box. The value Fly
                    // returns replaces it if the key has loaded by then.
                    var duration = 1f;
                    var seq = DOTween.Sequence();
                    // Timeline: at 0.7s load and launch the key, at 1.6s scroll to the key box, at
                    // 3.6s scroll back to the current level over 1s. Pausing seq for the guide
                    // pushes back every later step.
                    seq
                        .AppendInterval(0.7f)
                        .AppendCallback(() => {
                            var fromPos = levelItem.stars[keyIndex].transform.position;

                            // The load is asynchronous. The this check destroys the loaded object
                            // if the panel has been destroyed, instead of parenting it to a dead
                            // transform.
                            ResourceManager.LoadUI("Level/Prefabs/fly_key", (obj) => {
                                if (obj != null)
                                {
                                    if (this)
                                    {
                                        var keyPrefab = obj.GetComponent<WorldFlyKeyController>();
                                        var key = keyPrefab.transform;
                                        key.SetParent(transform);
                                        key.Reset();
                                        key.position = fromPos;

                                        // Fly gets a callback that runs ProcessGuide and pauses
                                        // seq when the guide starts, plus OnKeyGuideStep1Show.
                                        // Fly's return value becomes the scroll duration used at
                                        // the next step.
                                        duration = keyPrefab.Fly(
                                            levelKeyBoxItem.key,
                                            () => {
                                                var ret = ProcessGuide(keyPrefab, seq);
                                                if (ret)
                                                {
                                                    seq.Pause();
                                                }
                                                return ret;
                                            },
                                            OnKeyGuideStep1Show);
                                    }
                                    else
                                    {
                                        UnityEngine.Object.Destroy(obj);
                                    }
                                }
                            });
                        })
                        .AppendInterval(0.9f)
                        .AppendCallback(() => {
                            // Each delayed step checks this, so a panel destroyed mid-sequence is
                            // not scrolled.
                            if (this)
                            {
                                SnapTo(
                                    null,
                                    levelKeyBoxItem.GetComponent<RectTransform>(),
                                    false,
                                    duration);
                            }
                        })
                        .AppendInterval(2f)
                        .AppendCallback(() => {
                            if (currentLevel != null && this)
                            {
                                var currentItem = GetLevelEntranceItem(currentLevel);
                                SnapTo(
                                    currentItem,
                                    currentItem.GetComponent<RectTransform>(),
                                    false,
                                    1f);
                            }
                        })
                        ;
                }
            }
            else
            {
                if (currentLevel != null)
                {
                    var levelItem = GetLevelEntranceItem(currentLevel);
                    // With no key to fly, the current level is snapped to and selected instantly.
                    SnapTo(
                        levelItem,
                        levelItem.GetComponent<RectTransform>(),
                        true,
                        duration: 0);
                }
                else
                {
                    // With no level to select, the view snaps to the key box, but only if it is
                    // shown.
                    if (levelKeyBoxItem.gameObject.activeSelf)
                    {
                        SnapTo(
                            null,
                            levelKeyBoxItem.GetComponent<RectTransform>(),
                            false,
                            duration: 0);
                    }
                }
            }
        });
    }

    /// <summary>
    /// Starts the key guide only when GuideUtils reports KeyGuide as triggered. It subscribes to
    /// skip events so a skip can resume the paused sequence. The caller pauses seq when this
    /// returns true.
    /// </summary>
    public bool ProcessGuide(WorldFlyKeyController keyFly, Sequence seq)
    {
        if (GuideUtils.IsGuideTrigged(UIGuideStep.KeyGuide))
        {
            _processGuide = true;
            EventManager.Instance.Subscribe<GuideSkipEvent>(this);
            DoKeyGuideStep1(UIGuideStep.KeyGuide, keyFly, seq);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Step 1 masks the flying key with a 100-unit radius. Closing its dialog resumes seq, lets the
    /// key continue its flight, clears the paused references, stops the guide and blocks touches
    /// until step 2.
    /// </summary>
    private void DoKeyGuideStep1(UIGuideStep step, WorldFlyKeyController keyFly, Sequence seq)
    {
        SingletonOnce<UIGuider>.Instance.StartGuide(step);
        _guidePauseSeq = seq;
        _guidePauseKeyFly = keyFly;
        var keyFlyGuideRect = keyFly.guideRect;
        SingletonOnce<UIGuider>.Instance.GMask.TargetRadius = 100f;
        SingletonOnce<UIGuider>.Instance.GuideWithDialog((int)step, 0, keyFlyGuideRect, false, () => {
            seq.Play();
            keyFly.OnFlyBegan();
            _guidePauseSeq = null;
            _guidePauseKeyFly = null;
            SingletonOnce<UIGuider>.Instance.StopGuide();
            UIRoot.Instance.SetTouchBlock(true);
        });
    }

    private void DoKeyGuideStep2(UIGuideStep step, RectTransform keyBox)
    {
        // Lifts the touch block that step 1 set, so the key-box dialog can be tapped.
        UIRoot.Instance.SetTouchBlock(false);
        SingletonOnce<UIGuider>.Instance.GuideWithDialog((int)step, 1, keyBox, false, () =>
        {
            SingletonOnce<UIGuider>.Instance.GuideDialog.Hide();
            DoKeyGuideStep3(step);
        });
    }

    /// <summary>
    /// Step 3 points at the start button. Closing it starts the level, stops the guide, marks
    /// KeyGuide finished and clears _processGuide.
    /// </summary>
    private void DoKeyGuideStep3(UIGuideStep step)
    {
        var startBtnRt = levelBeginCtrl.m_StartButton.GetComponent<RectTransform>();
        SingletonOnce<UIGuider>.Instance.GuideWithDialog((int) step, 2, startBtnRt, true, () =>
        {
            SingletonOnce<UIGuider>.Instance.GuideDialog.Hide();
            levelBeginCtrl.OnStart();
            SingletonOnce<UIGuider>.Instance.StopGuide();
            GuideUtils.FinishGuide(step);
            _processGuide = false;
        });
    }

    protected virtual void OnDestroy()
    {
        // Unsubscribing here stops the event manager from holding this destroyed component after a
        // guide that never finished.
        EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);
    }

    /// <summary>
    /// On a skip: unsubscribe, and clear _processGuide so OnKeyGuideStep1Show will not start step
    /// 2. If the skip came during step 1, the paused sequence and key are also resumed.
    /// </summary>
    public void OnNotify(GuideSkipEvent message)
    {
        EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);
        _processGuide = false;
        if (_guidePauseSeq != null)
        {
            _guidePauseSeq.Play();
        }
        if (_guidePauseKeyFly != null)
        {
            _guidePauseKeyFly.OnFlyBegan();
        }
    }

    /// <summary>
    /// Scrolling is enabled only while the panel is shown; OnHideBack turns it off again.
    /// </summary>
    public void OnShowOver()
    {
        scrollView.enabled = true;
    }

    public void OnHideBack()
    {
        scrollView.enabled = false;
    }

    private void InitLevelDatas()
    {
        _levelDatas = new List<WorldLevelData>(10);
        // Returning true ends the walk, which stops at the first locked rounds; so
        // _currRounds ends as the last unlocked rounds and the list holds only levels before that
        // point.
        _mapData.Visit(levelData =>
        {
            // A level's rounds is looked up through the id of its first stage.
            var rounds = Singleton<MainDataManager>.Instance.GetRounds(levelData.stages[0].id);
            if (Singleton<MainDataManager>.Instance.GetRoundsState(rounds) == MainDataManager.RoundsState.Locked)
            {
                return true;
            }
            else
            {
                _levelDatas.Add(levelData);
                _currRounds = rounds;
                return false;
            }
        });
    }
    
    /// <summary>
    /// Appends the levels of newly unlocked rounds to both lists, keeping their indices aligned,
    /// and makes those rounds current.
    /// </summary>
    private void AddUnlockedLevelDatas(TableRounds unlockedRounds)
    {
        var datas = _mapData.GetUnlockedLevels(unlockedRounds);
        _currRounds = unlockedRounds;
        foreach (var data in datas)
        {
            _levelDatas.Add(data);
            GenLevelEntranceItem(data);
        }
    }

    private void GenLevelEntranceItem(WorldLevelData levelData)
    {
        // Instantiating with worldPositionStays false places the item under the scroll content's
        // layout instead of keeping the prefab's world position.
        var item = Instantiate(
            levelBeginEntranceItemPrefab,
            scrollView.content,
            false).GetComponent<LevelBeginEntranceItem>();
        _levelBeginEntranceItems.Add(item);
        item.Init(levelData, this);
    }

    private void InitLevelEntranceItems()
    {
        _levelBeginEntranceItems = new List<LevelBeginEntranceItem>(_levelDatas.Count);
        for (var i = 0; i < _levelDatas.Count; ++i)
        {
            GenLevelEntranceItem(_levelDatas[i]);
        }
    }

    public void OnItemClicked(LevelBeginEntranceItem item)
    {
        SelectLevelItem(item);
    }

    /// <summary>
    /// Highlights only the matching item and fills the level-begin panel from it. A null item, such
    /// as the one SnapTo passes for the key box, matches nothing: every highlight is cleared and
    /// InitLevelBegin is not called.
    /// </summary>
    private void SelectLevelItem(LevelBeginEntranceItem item)
    {
        foreach (var i in _levelBeginEntranceItems)
        {
            if (item == i)
            {
                i.SetSelected(true);
                InitLevelBegin(item.LevelData);
            }
            else
            {
                i.SetSelected(false);
            }
        }
    }
    
    /// <summary>
    /// Clears every highlight and hides both the level-begin panel and the completed panel.
    /// </summary>
    private void ClearSelectedLevel()
    {
        foreach (var i in _levelBeginEntranceItems)
        {
            i.SetSelected(false);
        }
        levelBeginCtrl.gameObject.SetActive(false);
        levelCompleteObj.SetActive(false);
    }

    /// <summary>
    /// Makes up to three passes over the rounds in order, each stopping at the first locked rounds.
    /// First it looks for an unpassed stage-1 level, then for a key level, and then, only when the
    /// key box is hidden, for any level from _mapData.FindLevel. It returns null if all three find
    /// nothing.
    /// </summary>
    private WorldLevelData FindLevel()
    {
        WorldLevelData data = null;

        var roundsList = _mapData.GetRoundsList();
        for (var i = 0; i < roundsList.Count; ++i)
        {
            var rounds = roundsList[i];
            if (Singleton<MainDataManager>.Instance.GetRoundsState(rounds) == MainDataManager.RoundsState.Locked)
            {
                break;
            }

            data = _mapData.FindUnpassedStage1Level(rounds);
            if (data != null)
            {
                break;
            }
        }

        if (data == null)
        {
            for (var i = 0; i < roundsList.Count; ++i)
            {
                var rounds = roundsList[i];
                if (Singleton<MainDataManager>.Instance.GetRoundsState(rounds) == MainDataManager.RoundsState.Locked)
                {
                    break;
                }

                data = _mapData.FindKeyLevel(rounds);
                if (data != null)
                {
                    break;
                }
            }

            if (data == null && !levelKeyBoxItem.gameObject.activeSelf)
            {
                for (var i = 0; i < roundsList.Count; ++i)
                {
                    var rounds = roundsList[i];
                    if (Singleton<MainDataManager>.Instance.GetRoundsState(rounds) == MainDataManager.RoundsState.Locked)
                    {
                        break;
                    }

                    data = _mapData.FindLevel(rounds);
                    if (data != null)
                    {
                        break;
                    }
                }
            }
        }


        return data;
    }

    /// <summary>
    /// Scrolls to and selects the found level. Switching each visible key marker off and on re-runs
    /// whatever that marker does when enabled. The button sound plays even when no level is found.
    /// </summary>
    public void OnFindLevel()
    {
        var levelData = FindLevel();
        if (levelData != null)
        {
            ScrollToLevel(levelData, true, callback: () =>
            {
                var item = GetLevelEntranceItem(levelData);
                if (item)
                {
                    foreach (var key in item.keys)
                    {
                        if (key.activeSelf)
                        {
                            key.SetActive(false);
                            key.SetActive(true);
                        }
                    }
                }
            });
        }

        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(
            EnumAudioKey.snd_BtnNormal);
    }

    /// <summary>
    /// Matches on logicId rather than reference and returns the item at the same index. It returns
    /// null for null data or for a level not in the list.
    /// </summary>
    private LevelBeginEntranceItem GetLevelEntranceItem(WorldLevelData levelData)
    {
        if (levelData == null)
        {
            return null;
        }

        for (var i = 0; i < _levelDatas.Count; ++i)
        {
            if (levelData.logicId == _levelDatas[i].logicId)
            {
                return _levelBeginEntranceItems[i];
            }
        }

        return null;
    }

    /// <summary>
    /// A level with no entrance item falls back to the key box, if shown. ClearSelectedLevel then
    /// runs at once, even while that snap is still tweening.
    /// </summary>
    private void ScrollToLevel(WorldLevelData levelData, bool selectIt, float duration = 1, Action callback = null)
    {
        var item = GetLevelEntranceItem(levelData);
        if (!item)
        {
            if (levelKeyBoxItem.gameObject.activeSelf)
            {
                SnapTo(
                    null,
                    levelKeyBoxItem.GetComponent<RectTransform>(),
                    selectIt,
                    duration,
                    callback);
            }
            ClearSelectedLevel();
        }
        else
        {
            SnapTo(
                item,
                item.GetComponent<RectTransform>(),
                selectIt,
                duration,
                callback);
        }
    }
   
    /*
     * 注意只能纵向滚动
     */
    private void SnapTo(LevelBeginEntranceItem item, RectTransform target, bool selectIt, float duration = 1, Action callback = null)
    {
        // Measures how far the target's centre sits from the viewport's centre in viewport space,
        // and subtracts that distance in normalized scroll units. For example, from a position of
        // 0.5, a target below centre gives a positive diff. If that diff maps to 0.2, the result
        // is 0.3, which lowers the content toward the target. The value is clamped to 0..1.
        var viewportRect = scrollView.viewport.rect;
        var itemPos = Utils.TransformBoundsTo(target, scrollView.viewport);
        var diff = viewportRect.center.y - itemPos.center.y;
        var targetPosNormalized = scrollView.verticalNormalizedPosition - Utils.NormalizeScrollDistance(scrollView, 1, diff);
        targetPosNormalized = Mathf.Clamp(targetPosNormalized, 0, 1);
        var tmpPos = scrollView.verticalNormalizedPosition;
        // The move is animated only when the content can scroll, the duration is above 0.01 and
        // the move is over 0.01. Otherwise it jumps, and the selection and callback run
        // synchronously.
        if (Utils.IsScrollRectNeedScroll(scrollView) && duration > 0.01f && Mathf.Abs(tmpPos - targetPosNormalized) > 0.01f)
        {
            // The tween drives the local tmpPos, and OnUpdate copies it to the scroll view while
            // that still exists. Completion sets the exact target, then selects and calls back;
            // both are skipped if the scroll view is gone.
            DOTween.To(
                () =>
                {
                    return tmpPos;
                },
                (x) =>
                {
                    tmpPos = x;
                },
                targetPosNormalized,
                duration).OnUpdate(() =>
                {
                    if (scrollView)
                    {
                        scrollView.verticalNormalizedPosition = tmpPos;
                    }
                }).OnComplete(() =>
                {
                    if (scrollView)
                    {
                        scrollView.verticalNormalizedPosition = targetPosNormalized;
                        if (selectIt)
                        {
                            SelectLevelItem(item);
                        }
                        if (callback != null)
                        {
                            callback();
                        }
                    }
                });
        }
        else
        {
            scrollView.verticalNormalizedPosition = targetPosNormalized;
            if (selectIt)
            {
                SelectLevelItem(item);
            }
            if (callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// The key box is shown when there is no next rounds, when the next rounds is on the same map,
    /// or when it is on another map and still locked. It is hidden only when the next rounds is on
    /// another map that is already open.
    /// </summary>
    private void InitKeyBox(bool isInit, LevelResult levelResult, bool needFlyKey)
    {
        Func<bool> _CanShow = () => {
            var nextRounds = Singleton<MainDataManager>.Instance.GetNextRounds(_currRounds.id);
            if (nextRounds != null)
            {
                if (nextRounds.mapId != _currRounds.mapId)
                {
                    return Singleton<MainDataManager>.Instance.GetRoundsState(nextRounds)
                        == MainDataManager.RoundsState.Locked;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        };

        var storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy
            .GetStorageMap(_currRounds.mapId);

        if (_CanShow())
        {
            var claimedCnt = Singleton<MainDataManager>.Instance.GetClaimedKey(storageMap, _mapData, _currRounds);

            // 额外处理为了UI的表现, 当钥匙飞过来的过程中则显示上一把钥匙
            var tmpLevelResult = levelResult;
            // Takes one away from the claimed count when this is not a bonus level, the result is
            // a success on a stage inside the current rounds' region, and that stage has an opener
            // key. So 2 claimed shows as 1 until OnKeyGuideStep1Show re-runs InitKeyBox with a
            // null result.
            if (!Singleton<BackgroundDataManager>.Instance.IsBonusLevel && tmpLevelResult != null && tmpLevelResult.IsSuccess
                && _currRounds.levelRegion.Contains(tmpLevelResult.LevelId))
            {
                WorldMapData mapData = Singleton<MainDataManager>.Instance.GetMapDataById(tmpLevelResult.MapId);
                if (mapData != null)
                {
                    TableLevel tableLevel = mapData.GetTableLevelByStageId(tmpLevelResult.LevelId);
                    if (tableLevel != null && tableLevel.HasOpenerKey())
                    {
                        claimedCnt--;
                    }
                }
            }
            
            levelKeyBoxItem.Init(isInit, _currRounds, claimedCnt, this, needFlyKey);
            // Moving the box to the last sibling keeps it after every entrance item in the
            // content.
            levelKeyBoxItem.transform.SetAsLastSibling();

            // The arrow hint appears only when the box is full and no key is about to arrive.
            if (levelKeyBoxItem.IsFull() && !needFlyKey)
            {
                levelKeyBoxItem.GuideClick();
            }
        }
        else
        {
            levelKeyBoxItem.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs when the flying key reaches the box. It plays the arrival effect, then refreshes the
    /// box with the true count; isInit false leaves the effect running. Step 2 follows only if the
    /// guide is still active.
    /// </summary>
    private void OnKeyGuideStep1Show()
    {
        levelKeyBoxItem.ShowKeyArriveFx();
        InitKeyBox(false, null, false);
        if (_processGuide)
        {
            DoKeyGuideStep2(UIGuideStep.KeyGuide, levelKeyBoxItem.GetComponent<RectTransform>());
        }
    }

    /// <summary>
    /// Same as OnFindLevel but for key levels, and without a sound. This is the callback handed to
    /// the find_key popup.
    /// </summary>
    public void OnFindKey()
    {
        var levelData = FindKeyLevel();
        if (levelData != null)
        {
            ScrollToLevel(levelData, true, callback: () =>
            {
                var item = GetLevelEntranceItem(levelData);
                if (item)
                {
                    foreach (var key in item.keys)
                    {
                        if (key.activeSelf)
                        {
                            key.SetActive(false);
                            key.SetActive(true);
                        }
                    }
                }
            });
        }
    }

    /// <summary>
    /// Returns the key level of the first unlocked rounds, in order, that has one. It stops at the
    /// first locked rounds and returns null if none is found.
    /// </summary>
    private WorldLevelData FindKeyLevel()
    {
        WorldLevelData data = null;
        var roundsList = _mapData.GetRoundsList();
        for (var i = 0; i < roundsList.Count; ++i)
        {
            var rounds = roundsList[i];
            if (Singleton<MainDataManager>.Instance.GetRoundsState(rounds) == MainDataManager.RoundsState.Locked)
            {
                break;
            }

            data = _mapData.FindKeyLevel(rounds);
            if (data != null)
            {
                break;
            }
        }
        return data;
    }

    public void OnOpenKeyBox()
    {
        // Hides the box first, because the current rounds changes or the panel closes below.
        levelKeyBoxItem.gameObject.SetActive(false);

        var nextRounds = Singleton<MainDataManager>.Instance.GetNextRounds(_currRounds.id);
        var storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy
            .GetStorageMap(_currRounds.mapId);
        // The saved stage only ever moves up to the current rounds' id; it is never lowered.
        if (storageMap.stage < _currRounds.id)
        {
            storageMap.stage = _currRounds.id;
        }

        if (nextRounds != null)
        {
            if (nextRounds.mapId == _currRounds.mapId)
            {
                // On the same map: append the new levels, move the box to the end, and after 0.1s
                // scroll to and select that map's newest level.
                AddUnlockedLevelDatas(nextRounds);
                levelKeyBoxItem.transform.SetAsLastSibling();
                SingletonOnce<WorldController>.Instance.TopController.ShowLevelBtn();

                Utils.Delay(this, 0.1f, () =>
                {
                    var newestLevel = Singleton<MainDataManager>.Instance.GetNewestLevel(nextRounds.mapId);
                    ScrollToLevel(newestLevel, true);
                });
            }
            else
            {
                // On another map: log the unlock and close this panel. The popup's callback checks
                // resources, jumps to the new map and then tries to open its level-begin UI.
                Singleton<LogMan>.Instance.MapUnlockRecord(nextRounds.mapId);
                _parentCtrl.Close();

                SingletonOnce<WorldController>.Instance.TopController.ShowLevelBtn();
                Singleton<UIManager>.Instance.OpenPopWindow(
                    "map/popup/Prefabs/ck7_map_popup_unlock_restaurant",
                    null, nextRounds, () =>
                    {
                        SingletonPersistent<GameBundleUtils>.Instance.CheckGameResource();

                        SingletonOnce<WorldController>.Instance.JumpToMap(nextRounds.mapId, (move) =>
                        {
                            GameUtils.TryPopLevelBeginUI(nextRounds.mapId);
                        });
                    });
            }

            // Extra unlock records are sent only when the opened rounds has id 1 or 2.
            if (_currRounds.id == 1)
            {
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.UnlockFirstStage, true);
                FBUserStep.FBSetp("Unlock_region_1");
            }
            else if (_currRounds.id == 2)
            {
                FBUserStep.FBSetp("Unlock_region_2");
            }


        }
        else
        { 
            // With no next rounds, the panel closes and the coming-soon popup opens for the
            // current map.
            _parentCtrl.Close();
            var mapId = _currRounds.mapId;
            Singleton<UIManager>.Instance.OpenPopWindow(
                "map/popup/Prefabs/ck7_map_popup_comming_soon",
                null,
                new WorldComingsoonController.PopupArg
                {
                    mapId = mapId,
                }, null);
        }
    }

    /// <summary>
    /// Null hides both panels. Otherwise it opens LevelBeginController on the first unpassed stage,
    /// where unpassed means missing or p &lt;= 0, using that stage's timeline. If every stage is
    /// passed, it shows the completed panel instead.
    /// </summary>
    private void InitLevelBegin(WorldLevelData worldLevelData)
    {
        if (worldLevelData == null)
        {
            levelBeginCtrl.gameObject.SetActive(false);
            levelCompleteObj.SetActive(false);
            return;
        }

        var storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy
            .GetStorageMap(worldLevelData.mapId);
        for (var i = 0; i < worldLevelData.stages.Count; ++i)
        {
            var tableLevel = worldLevelData.stages[i];
            var strStageId = tableLevel.id.ToString();
            if (!storageMap.levs.ContainsKey(strStageId) || storageMap.levs[strStageId].p <= 0)
            {
                var tableTimeline = _mapData.tableManager.GetTimelineByID(tableLevel.id);
                var levelBeginControllerData = new LevelBeginController.LevelBeginControllerData()
                {
                    map = _mapData.Table,
                    timeLine = tableTimeline
                };
                levelCompleteObj.SetActive(false);
                levelBeginCtrl.gameObject.SetActive(true);
                levelBeginCtrl.Init(_parentCtrl, levelBeginControllerData);
                return;
            }
        }

        // 都通过了
        levelCompleteNum.text = worldLevelData.stages[0].display;
        // The title text key is set on the level-begin controller even though that controller is
        // hidden just after.
        Utils.SetTextByKey(levelBeginCtrl.m_Title, EnumTextKey.UI_find);
        levelBeginCtrl.gameObject.SetActive(false);
        levelCompleteObj.SetActive(true);
    }

    private void LateUpdate()
    {
    }
}
