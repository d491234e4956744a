/*
 * Drives one level icon on the world map through locked, playable and finished states by writing
 * an integer to its animator, with one stage sub-icon per stage of the level. Init reads stored
 * progress and the last level result to pick the state. It may queue a pre-stage step that hides
 * the just-passed stage, and a next-level step that unlocks this icon after the previous level was
 * won. Callers run these through PlayPreStage and PlayNextStage; each step runs once and then
 * clears, and Reset drops both.
 */
using UnityEngine;

public class WorldLevelController : WorldIcon
{
    public Animator m_Animator;
    public WorldLevelStageController[] m_Stages;
    public GameObject m_LockedObject;
    public GameObject m_FinObject;
    public UnityEngine.UI.Text m_DisplayText;

    /// <summary>
    /// These numeric values are written as the animator's integer parameter, so renumbering them
    /// changes what the animator receives.
    /// </summary>
    enum LevelIconState
    {
        Default = 0,
        Locked = 1,
        Normal0 = 2,
        Normal1 = 3,
        Fin = 4,
        StartLock = 5,
        StartNormal0 = 6,
    }

    LevelIconState state = LevelIconState.Default;

    WorldLevelData data;
    /// <summary>
    /// Queued steps filled by Init and each consumed once, by PlayPreStage, PlayNextStage and
    /// OnNormalStartEnded.
    /// </summary>
    System.Action<System.Action> preLevelAnimation;
    System.Action<System.Action> nextLevelAnimation;
    System.Action onNormalStartEnded;

    /// <summary>
    /// Hash of the animator parameter name, computed on first use; -1 means it has not been
    /// computed yet.
    /// </summary>
    int _stateID = -1;
    int StateID
    {
        get
        {
            if (_stateID == -1)
            {
                _stateID = Animator.StringToHash("state");
            }
            return _stateID;
        }
    }

    void Start()
    {
    }

    public bool IsLocked
    {
        get
        {
            return m_LockedObject.activeSelf;
        }
        set
        {
            // Locking also hides the finished marker and every stage at once, with no animation.
            m_LockedObject.SetActive(value);
            if (value)
            {
                m_FinObject.SetActive(false);
                for (var i = 0; i < m_Stages.Length; i++)
                {
                    m_Stages[i].Hide(null);
                }
            }
        }
    }

    /// <summary>
    /// A pending onNormalStartEnded is run before being cleared, so a caller waiting on the unlock
    /// step still gets its callback.
    /// </summary>
    public void Reset()
    {
        state = LevelIconState.Default;
        preLevelAnimation = null;
        nextLevelAnimation = null;
        if (onNormalStartEnded != null)
        {
            onNormalStartEnded.Invoke();
            onNormalStartEnded = null;
        }
    }

    public void Init(WorldLevelData data, bool isFromEvent)
    {
        if (data == null)
            return;
        this.data = data;
        if (!Singleton<MainDataManager>.Instance.IsLevelOpenByKey(this.data))
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        // Until the preceding level is passed, the icon shows locked, using the Start variant when
        // the call comes from an event.
        if (!Singleton<MainDataManager>.Instance.IsPreLevelPass(this.data))
        {
            IsLocked = true;
            SetState(isFromEvent ? LevelIconState.StartLock : LevelIconState.Locked);
            return;
        }

        IsLocked = false;

        var sm = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(data.mapId);
        var allPass = true;
        var notPass = true;
        var result = Singleton<BackgroundDataManager>.Instance.PreLevelResult;
        var resultIndex = 0;
        // m_Stages is indexed in step with data.stages, so it needs at least as many entries. The
        // display text ends up set from the last stage.
        for (var i = 0; i < data.stages.Count; i++)
        {
            var stage = data.stages[i];
            m_DisplayText.text = stage.display;
            var ssIndex = stage.id.ToString();
            // A stage counts as passed when its stored entry has p above zero. The passed stage
            // that matches the last non-bonus result stays visible and gets a queued hide
            // animation; other passed stages are hidden at once.
            if (sm.levs.ContainsKey(ssIndex) && sm.levs[ssIndex].p > 0)
            {
                if (Singleton<BackgroundDataManager>.Instance.IsBonusLevel == false &&
                   result != null && result.LevelId == stage.id)
                {
                    m_Stages[i].Show(stage.IsHard(), stage.HasOpenerKey());
                    preLevelAnimation = GetPreAnimation(m_Stages[i], stage, i);
                    resultIndex = i;
                }
                else
                {
                    m_Stages[i].Hide(null);
                }

                notPass = false;
            }
            else
            {
                // An unpassed stage stays shown and sets a locked state, which the checks after
                // the loop then overwrite.
                allPass = false;
                m_Stages[i].Show(stage.IsHard(), stage.HasOpenerKey());
                SetState(isFromEvent ? LevelIconState.StartLock : LevelIconState.Locked);
            }
        }

        // When every stage is passed, the state is Normal1 while the just-passed stage still has
        // to animate out, and Fin otherwise.
        if (allPass)
        {
            if (preLevelAnimation != null)
            {
                SetState(LevelIconState.Normal1);
            }
            else
            {
                SetState(LevelIconState.Fin);
            }
        }
        else if (notPass)
        {
            var level = default(LevelInfo);
            if (result != null)
            {
                level = LevelInfo.Parse(result.LevelId);
            }

            // After a win on a stage-1 level whose Level + 1 equals this logicId (for example,
            // Level 4 won with logicId 5), the icon starts locked and waits for PlayNextStage to
            // play StartNormal0.
            if (result != null && result.IsSuccess && level != null && level.Stage == 1 && level.Level + 1 == data.logicId)
            {
                SetState(LevelIconState.Locked);
                nextLevelAnimation = delegate (System.Action callback)
                {
                    SetState(LevelIconState.StartNormal0);
                    onNormalStartEnded = callback;
                };
            }
            else
            {
                SetState(isFromEvent ? LevelIconState.StartNormal0 : LevelIconState.Normal0);
            }
        }
        else
        {
            // When only some stages are passed, the state is Normal0 only if the pending stage is
            // the first, and Normal1 otherwise.
            if (preLevelAnimation != null)
            {
                SetState(resultIndex == 0 ? LevelIconState.Normal0 : LevelIconState.Normal1);
            }
            else
            {
                SetState(LevelIconState.Normal1);
            }
        }
    }

    System.Action<System.Action> GetPreAnimation(WorldLevelStageController preStage, TableLevel preStageData, int index)
    {
        return delegate (System.Action callback)
        {
            var nextStep = callback;
            var nextController = default(WorldLevelController);

            if (nextController != null)
            {
                nextStep = delegate ()
                {
                    nextController.PlayNextStage(callback);
                };
            }

            // After the stage's hide animation, the icon moves to Fin if that stage was the last
            // slot, or to Normal1 otherwise, and then the caller's step runs.
            preStage.Hide(delegate ()
            {
                if (index == m_Stages.Length - 1)
                {
                    SetState(LevelIconState.Fin);
                }
                else
                {
                    SetState(LevelIconState.Normal1);
                }

                if (nextStep != null)
                {
                    nextStep();
                }
            });
        };
    }

    public void PlayPreStage(System.Action callback)
    {
        if (preLevelAnimation != null)
        {
            preLevelAnimation.Invoke(callback);
            preLevelAnimation = null;
        }
        else
        {
            if (callback != null)
            {
                callback();
            }
        }
    }

    public void PlayNextStage(System.Action callback)
    {
        if (nextLevelAnimation != null)
        {
            nextLevelAnimation.Invoke(callback);
            nextLevelAnimation = null;
        }
        else
        {
            if (callback != null)
            {
                callback();
            }
        }
    }

    void SetState(LevelIconState s)
    {
        state = s;
        if (m_Animator != null)
        {
            // Playing "default" before setting the integer puts the animator back in that state on
            // every change.
            m_Animator.Play("default");
            m_Animator.SetInteger(StateID, (int)state);
        }
    }

    public void OnNormalStartEnded()
    {
        if (onNormalStartEnded != null)
        {
            onNormalStartEnded();
            onNormalStartEnded = null;
        }
    }

    /// <summary>
    /// Locked icons ignore clicks. Otherwise the click sound plays and the level begin UI is
    /// requested for this level's map.
    /// </summary>
    public void OnClicked()
    {
        if (IsLocked)
            return;
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_LevelBtnClick, false);
        GameUtils.TryPopLevelBeginUI(data.mapId, null, null);
    }

    public void PlayUnlockAudio()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_LevelBtnUnlock, false);
    }

    public void _ShowInEditor(int index)
    {
        m_FinObject.SetActive(false);
        m_LockedObject.SetActive(false);
        for (var i = 0; i < m_Stages.Length; i++)
        {
            m_Stages[i].Show(i == 0, i == 1);
        }
        m_DisplayText.text = index.ToString();
    }
}
