/*
 * Runs in-level guides. It extends BaseGuider with a GuideStepRunner per step and pauses customers
 * and the timeline while a guide runs. GuideEvent is forwarded to the current runner,
 * FoodBurnEvent can start a burn guide while idle during play, and GuideSkipEvent ends the guide.
 * CreateGuide and PreLoadGuide each make a new GameObject and load the overlays through PreLoad.
 * CreateGuide then calls Init itself, while PreLoadGuide hands the controller back to the caller.
 */
using System;
using UnityEngine;

public class LevelGuider : BaseGuider
    , IEventHandler<GuideEvent>
    , IEventHandler<FoodBurnEvent>
    , IEventHandler<GuideSkipEvent>
{
    public AICustomer AI { get; set; }
    /// <summary>
    /// Set only just before the burn guide's Init. The "burn" lookups and the food-limit swap
    /// depend on it, and it is cleared when the guide ends.
    /// </summary>
    public FoodBurnEvent burnEvent = null;

    void Start()
    {
        EventManager.Instance.Subscribe<GuideEvent>(this);
        EventManager.Instance.Subscribe<FoodBurnEvent>(this);
        EventManager.Instance.Subscribe<GuideSkipEvent>(this);
    }

    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<GuideEvent>(this);
        EventManager.Instance.Unsubscribe<FoodBurnEvent>(this);
        EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);
    }

    /// <summary>
    /// Customers and the timeline pause before the base call, because the base call starts the
    /// first step at once. During a burn guide the waiter's limit is saved in foodLimit and set to
    /// 3, and OnGuideEnded restores it.
    /// </summary>
    public override void OnGuideBegan()
    {
        CustomerManagerBase cm = LevelManager.Instance.GetGameBehaviour().GetCustomerManager();
        if (cm != null)
        {
            cm.PauseTimeline();
            cm.PauseCustomer();
        }
        if (burnEvent != null)
        {
            Waiter waiter = LevelManager.Instance.GetWaiter();
            if (waiter != null)
            {
                foodLimit = waiter.foodLimit;
                waiter.foodLimit = 3;
            }
        }
        base.OnGuideBegan();
    }

    /// <summary>
    /// Replaces the base method instead of calling it. Here isAbort true skips recording the id, so
    /// that guide can run again. The food limit is restored while burnEvent is still set, and only
    /// then is burnEvent cleared.
    /// </summary>
    public override void OnGuideEnded(bool isAbort = false)
    {
        if (!isRunning)
        {
            return;
        }

        isRunning = false;
        if (!isAbort && m_GuideId > 0 && !SingletonPersistent<StorageManager>.Instance.GetStorage().guide.steps.Contains(m_GuideId))
        {
            System.Collections.Generic.List<int> steps = SingletonPersistent<StorageManager>.Instance.GetStorage().guide.steps;
            steps.Add(m_GuideId);
            SingletonPersistent<StorageManager>.Instance.GetStorage().guide.steps = steps;
        }

        if (GMask != null)
        {
            GMask.Hide();
        }
        if (GuideArrow != null)
        {
            GuideArrow.Hide();
        }
        if (GuideDialog != null)
        {
            GuideDialog.Hide();
        }
        if (GSkip != null)
        {
            GSkip.Hide();
        }

        if (burnEvent != null)
        {
            Waiter waiter = LevelManager.Instance.GetWaiter();
            if (waiter != null)
            {
                waiter.foodLimit = foodLimit;
            }
        }

        AI = null;
        burnEvent = null;
        CustomerManagerBase cm = LevelManager.Instance.GetGameBehaviour().GetCustomerManager();
        if (cm != null)
        {
            cm.ResumeCustomer();
            cm.ResumeTimeline();
        }
        
        // currentRunner still holds the last runner here, whether the guide ran past its final
        // step or was skipped.
        if (currentRunner != null && currentRunner.step.actionType == (int)GuideStepActionType.ShowComboCountDown)
        {
            LevelManager.Instance.SkipComboGuide();
        }

        if (m_GuideId == 101)
        {
            FBUserStep.FBSetp("Guide_End_Lv1");
        }

        currentRunner = null;
    }

    /// <summary>
    /// A fresh runner per step starts with stepFinished false and content null.
    /// </summary>
    protected override void Step()
    {
        if (m_Step >= m_GuideSteps.Count)
        {
            OnGuideEnded();
            return;
        }
        if (GMask != null)
        {
            GMask.ChangeTarget(UnityEngine.Vector2.zero, 0, false);
        }
        if (GuideArrow != null)
        {
            GuideArrow.Hide();
        }
        if (GuideDialog != null)
        {
            GuideDialog.Hide();
        }

        currentRunner = new GuideStepRunner(m_GuideSteps[m_Step]);
        currentRunner.OnStepBegan(this);
    }

    /// <summary>
    /// The runner only flags stepFinished; the next Update ends the step and advances.
    /// </summary>
    public void OnNotify(GuideEvent msg)
    {
        if (currentRunner != null)
        {
            currentRunner.OnStepEvent(this, msg);
        }
    }

    /// <summary>
    /// Ignored while a guide runs, outside play, or when the level target is NoBurn or NoGarbage.
    /// Otherwise the first guide whose triggerType is 2 starts, and Init skips it once storage
    /// lists that id.
    /// </summary>
    public void OnNotify(FoodBurnEvent msg)
    {
        if (isRunning)
        {//正在引导中
            return;
        }
        if (!LevelManager.Instance.IsGameRunning())
        {//未处于游戏运行时
            return;
        }
        GameBehaviour gameBehv = LevelManager.Instance.GetGameBehaviour();
        if (gameBehv != null)
        {
            LevelResult lResult = gameBehv.GetLevelResult();
            if (lResult != null && lResult.Target != null)
            {
                if (lResult.Target.levelTarget == EnumLevelTarget.NoBurn.ToString() ||
                    lResult.Target.levelTarget == EnumLevelTarget.NoGarbage.ToString())
                {//不能有焦食物,被这个关卡条件相关所占用
                    return;
                }
            }
        }
        TableGuide guide = 
            TableManager.GetGuide((item) => item.triggerType == 2);
        if (guide == null)
        {
            return;
        }
        burnEvent = msg;
        Init(guide.id);
    }

    /// <summary>
    /// Ends with isAbort false, so a skipped guide is recorded as finished.
    /// </summary>
    public void OnNotify(GuideSkipEvent msg)
    {
        OnGuideEnded();
    }

    /// <summary>
    /// Returns at once. Init and onFinished run only after every overlay loads, and onFinished runs
    /// even when Init returns false.
    /// </summary>
    public static LevelGuider CreateGuide(int guideId, Action onFinished = null)
    {
        GameObject guiderGO = new GameObject("LevelGuider");
        LevelGuider controller = guiderGO.AddComponent<LevelGuider>();
        controller.PreLoad(() =>
        {
            controller.Init(guideId);
            if (onFinished != null)
            {
                onFinished();
            }
        });

        return controller;
    }

    public static void PreLoadGuide(Action<LevelGuider> onFinished)
    {
        GameObject guiderGO = new GameObject("LevelGuider");
        LevelGuider controller = guiderGO.AddComponent<LevelGuider>();
        controller.PreLoad(() =>
        {
            if (onFinished != null)
            {
                onFinished(controller);
            }
        });
    }

    /// <summary>
    /// Keeps the waiter limit saved during a burn guide; 2 holds only until the first save.
    /// </summary>
    private int foodLimit = 2;
}
