/*
 * Holds two event payloads and the per-step runner that LevelGuider creates. GuideEvent carries a
 * trigger type, which OnStepEvent matches against the step's trigger; GuideSkipEvent carries
 * nothing. OnStepBegan performs the step's action: it spawns the guide customer, aims the mask and
 * arrow at a cooker, a customer or a HUD element, and shows the dialog. The guider's Update polls
 * IsFinished each frame, and IsFinished tests the step's trigger against live game state.
 * OnStepEnded undoes the step's side effects before the guider advances to the next step.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideEvent : Subject<GuideEvent>
{
    public GuideStepTriggerType trigger;

    /// <summary>
    /// Sets the trigger and returns the same instance so the call can be chained.
    /// </summary>
    public GuideEvent Data(GuideStepTriggerType trigger)
    {
        this.trigger = trigger;
        return this;
    }
}

public class GuideSkipEvent : Subject<GuideSkipEvent>
{
    public GuideSkipEvent Data()
    {
        return this;
    }
}

public class GuideStepRunner : BaseGuideStepRunner
{
    /// <summary>
    /// Holds the cooker or bin found by OnStepBegan or IsFinished until OnStepEnded clears it. A
    /// fresh runner is made for each step, so it starts null.
    /// </summary>
    private Content content = null; // 厨具
    /// <summary>
    /// Written only by the OrderReady check.
    /// </summary>
    private CustomerBill bill = null; // 订单

    public GuideStepRunner(TableGuideStep step) : base(step)
    {
    }

    /// <summary>
    /// Each trigger type has its own state test. Types with no branch here fall through to
    /// stepFinished, which only OnStepEvent sets, for TouchAny and TouchMask.
    /// </summary>
    public override bool IsFinished(BaseGuider baseGuider)
    {
        LevelGuider guider = baseGuider as LevelGuider;
        // With no trigger the step ends on the first poll, one frame after it began.
        if (step.triggerType == (int)GuideStepTriggerType.None) // 无条件
        {
            return true;
        }
        if (step.triggerType == (int)GuideStepTriggerType.PushFood || 
            step.triggerType == (int)GuideStepTriggerType.RecycleFood || 
            step.triggerType == (int)GuideStepTriggerType.RecycleTwice)
        {
            // With no waiter, the food triggers fall through to the stepFinished result.
            Waiter waiter = LevelManager.Instance.GetWaiter();
            if (waiter != null)
            {
                int foodId = 0;
                // triggerValue holds a numeric food id. "burn" parses to 0 and, when a burn event
                // is recorded, takes that event's food with isBurn true; without a burn event the
                // id stays 0.
                int.TryParse(step.triggerValue, out foodId);
                bool isBurn = false;
                if (foodId <= 0 && guider.burnEvent != null && step.triggerValue == "burn")
                {
                    foodId = guider.burnEvent.foodId;
                    isBurn = true;
                }
                if (step.triggerType == (int)GuideStepTriggerType.PushFood)
                {
                    // PushFood finishes once the waiter holds the food; RecycleFood finishes once
                    // it no longer does.
                    return waiter.HasFood(foodId, isBurn);
                }
                else if (step.triggerType == (int)GuideStepTriggerType.RecycleTwice)
                {
                    // Both of the first two entries must be that food: triggerValue "5" needs a
                    // list starting 5, 5.
                    return (waiter.foodList.Count > 1 && waiter.foodList[0].data.id == foodId && waiter.foodList[1].data.id == foodId);
                }
                else
                {
                    return (!waiter.HasFood(foodId, isBurn));
                }
            }
        }
        else if ((int)GuideStepTriggerType.OrderReady == step.triggerType) // 做好披萨
        {
            // Finishes when the first bill exists and reports IsReady.
            bill = LevelManager.Instance.GetFirstBill();
            if (bill != null && bill.IsReady())
            {
                return true;
            }
            return false;
        }
        else if ((int)GuideStepTriggerType.PatienceZero == step.triggerType) // 进度条走完
        {
            // Finishes when there is no guide customer, or when that customer's state is OutRoom.
            if (guider.AI == null || guider.AI.customer == null)
            {
                return true;
            }
            if (guider.AI.state == CustomerState.OutRoom)
            {
                return true;
            }
            return false;
        }
        else if ((int)GuideStepTriggerType.TouchFood == step.triggerType)
        {
            // With no customer the step finishes; otherwise it waits until the customer is AtBar
            // and in its order state.
            if (guider.AI == null || guider.AI.customer == null)
            {
                return true;
            }
            if (guider.AI.state == CustomerState.AtBar && guider.AI.customer.IsOrderState())
            {
                return true;
            }
            return false;
        }
        else if ((int)GuideStepTriggerType.CookShow == step.triggerType)
        {
            // triggerValue is a cooker id, and the step finishes once the cooker's current method
            // has output. A missing cooker logs an error on every poll and the step never
            // finishes.
            int contentId = 0;
            int.TryParse(step.triggerValue, out contentId);
            content = LevelManager.Instance.GetMap().FindCooker(contentId);
            if (content != null)
            {
                if (content.currentMethod != null && content.currentMethod.HaveOutput())
                {
                    return true;
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Error: Guide cooker NOT found. id = " + step.triggerValue);
            }
            return false;
        }
        else if ((int)GuideStepTriggerType.CookCompleted == step.triggerType)
        {
            // Finishes once the cooker's current method is in the Cooking state.
            int contentId = 0;
            int.TryParse(step.triggerValue, out contentId);
            content = LevelManager.Instance.GetMap().FindCooker(contentId);
            if (content != null)
            {
                if (content.currentMethod != null && content.currentMethod.GetCurrentStateType() == MethodStateType.Cooking)
                {
                    return true;
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Error: Guide cooker NOT found. id = " + step.triggerValue);
            }
            return false;
        }
        else if ((int)GuideStepTriggerType.AddMaterial == step.triggerType)
        {
            // "1-1006-6" reads as cooker 1 and input 1006; the third part is ignored. With fewer
            // than two parts both ids stay 0. The step finishes once the cooker's InputsList
            // contains the input id.
            int contentId = 0;
            int inputId = 0;
            if (!string.IsNullOrEmpty(step.triggerValue))
            {//1-1006-6
                string[] triggers = step.triggerValue.Split(new char[] { '-' });
                if (triggers != null && triggers.Length >= 2)
                {
                    int.TryParse(triggers[0], out contentId);
                    int.TryParse(triggers[1], out inputId);
                }
            }
            content = LevelManager.Instance.GetMap().FindCooker(contentId);
            if (content != null)
            {
                if (content.currentMethod != null && content.InputsList.IndexOf(inputId) >= 0)
                {
                    return true;
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Error: Guide cooker NOT found. id = " + step.triggerValue);
            }
            return false;
        }

        return this.stepFinished;
    }

    /// <summary>
    /// Precondition: GMask and GuideDialog are loaded, since both are used without null checks.
    /// Transparency is set first from hasMask. Then the action matching actionType runs, and any
    /// non-empty dialogText is shown after it.
    /// </summary>
    public override void OnStepBegan(BaseGuider baseGuider)
    {
        LevelGuider guider = baseGuider as LevelGuider;
        guider.GMask.SetTransparent(!step.hasMask);
        if ((int)GuideStepActionType.ShowCustomer == step.actionType) // 创建客人
        {
            CustomerManagerBase cm = LevelManager.Instance.GetGameBehaviour().GetCustomerManager();
            CustomerConfig config = CustomerConfig.Parse(step.actionValue);
            // The created customer is stored on the guider, where the later customer actions and
            // triggers read it.
            guider.AI = cm.CreateGuideCustomer(config.customerType, config.posIndex, config.foods);
            if (LevelManager.m_LevelId == 1011)
            {
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.Welcome, true);
            }
        }
        else if ((int)GuideStepActionType.ShowMask == step.actionType) // 出示半透光圈
        {
            GuideMaskConfig maskConfig = GuideMaskConfig.Parse(step.actionValue);
            // A maskRadius of 0 passes isTransparent true to the mask.
            guider.GuidePoint(maskConfig.center, step.maskRadius, step.hasArrow, step.maskRadius == 0);
        }
        else if ((int)GuideStepActionType.ShowCookTool == step.actionType) // 出示半透光圈和厨具
        {
            int contentId = 0;
            int.TryParse(step.actionValue, out contentId);
            // "burn" and "garbage" parse to 0 and pick the burn event's cooker or the bin, but
            // only while a burn event is recorded.
            if (contentId <= 0 && guider.burnEvent != null)
            {
                if (step.actionValue == "burn") // 烧焦的披萨
                {
                    content = guider.burnEvent.content;
                }
                else if (step.actionValue == "garbage") // 垃圾
                {
                    content = LevelManager.Instance.GetMap().FindGarbage();
                }
            }
            // Otherwise the cooker is looked up by the parsed id, which is 0 for a non-numeric
            // value.
            if (content == null)
            {
                content = LevelManager.Instance.GetMap().FindCooker(contentId);
            }
            if (content != null)
            {
                UnityEngine.Vector3 target = content.transform.position;
                // Aims at the cooker's check child when it has one, else at the cooker itself.
                if (content.check != null)
                {
                    target = content.check.transform.position;
                }
                content.IsGuide = true;
                guider.GuidePoint(target, step.maskRadius, step.hasArrow);
                // The trigger's food id is passed as GuideFood. "burn" fails to parse, and
                // TryParse then writes 0, so GuideFood becomes 0.
                if (step.triggerType == (int)GuideStepTriggerType.PushFood ||
                    step.triggerType == (int)GuideStepTriggerType.RecycleTwice)
                {
                    int foodId = -1;
                    int.TryParse(step.triggerValue, out foodId);
                    content.GuideFood = foodId;
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Error: Guide mask cooker NOT found. id = " + step.actionValue);
            }
        }
        else if ((int)GuideStepActionType.ShowCustomerRoomMask == step.actionType)
        {
            if (guider.AI != null && guider.AI.customer != null)
            {
                Vector3 target = guider.AI.customer.GetCustomerCenter();
                guider.GuidePoint(target, step.maskRadius, step.hasArrow);
                if (LevelManager.m_LevelId == 1011 && guider.m_Step == 1)
                {
                    Singleton<LogMan>.Instance.UserStepRecord(UserStepType.FirstCustomer, true);
                }
            }
        }
        else if ((int)GuideStepActionType.ShowCustomerOrderMask == step.actionType)
        {
            if (guider.AI != null && guider.AI.customer != null)
            {
                Vector3 target = guider.AI.customer.GetOrderLikePosition();
                guider.GuidePoint(target, step.maskRadius, step.hasArrow);
            }
        }
        else if ((int)GuideStepActionType.ShowCustomerOrderFrameMask == step.actionType)
        {
            if (guider.AI != null && guider.AI.customer != null)
            {
                Vector3 target = guider.AI.customer.GetOrderFramePosition();
                guider.GuidePoint(target, step.maskRadius, step.hasArrow);
            }
        }
        else if ((int)GuideStepActionType.ShowDiamondFood == step.actionType)
        {
            LevelHeadLeftController headLeft = LevelManager.Instance.GetGameBehaviour().GetLevelHeadLeftController();
            if (headLeft != null)
            {
                BuffController foodBuff = headLeft.GetBuff(BuffController.BufferType.DiamondFood);
                if(foodBuff != null)
                {
                    guider.GuidePoint(foodBuff.transform.position, step.maskRadius, step.hasArrow);
                }
            }
        }
        else if ((int)GuideStepActionType.ShowTimeCountDown == step.actionType)
        {
            LevelHeadLeftController headLeft = LevelManager.Instance.GetGameBehaviour().GetLevelHeadLeftController();
            if (headLeft != null && headLeft.m_ModeController != null)
            {
                Text t = headLeft.m_ModeController.m_TimeText;
                if (t != null)
                {
                    guider.GuidePoint(t.transform.position, step.maskRadius, step.hasArrow);
                }
            }
        }
        else if ((int)GuideStepActionType.ShowComboCountDown == step.actionType)
        {
            LevelHeadLeftController headLeft = LevelManager.Instance.GetGameBehaviour().GetLevelHeadLeftController();
            if (headLeft != null && headLeft.m_ComboCountdown != null)
            {
                guider.GuidePoint(headLeft.m_ComboCountdown.transform.position, step.maskRadius, step.hasArrow);
                // The combo countdown stops while the guide runs. LevelGuider.OnGuideEnded calls
                // SkipComboGuide when the guide ends on such a step.
                LevelManager.Instance.StopComboDuringGuide();
            }
        }
        else if (!string.IsNullOrEmpty(step.dialogText))
        {
            if (!guider.GMask.gameObject.activeSelf)
            {
                guider.GMask.ChangeTarget(UnityEngine.Vector2.zero, 0, false);
            }
        }

        if (!string.IsNullOrEmpty(step.dialogText))
        {
            guider.GuideDialog.ShowDialog(step.dialogText, step.dialogPos, step.hasNext);
        }
    }

    /// <summary>
    /// Runs before the guider increments m_Step. The food triggers clear the waiter's tasks, and
    /// GetWaiter is assumed non-null here. The diamond-food step invokes the buff's OnClick.
    /// </summary>
    public override void OnStepEnded(BaseGuider baseGuider)
    {
        LevelGuider guider = baseGuider as LevelGuider;
        if (content != null)
        {
            content = null;
        }
        if (step.triggerType == (int)GuideStepTriggerType.PushFood ||
            step.triggerType == (int)GuideStepTriggerType.RecycleFood ||
            step.triggerType == (int)GuideStepTriggerType.RecycleTwice)
        {
            LevelManager.Instance.GetWaiter().ClearTasks();
        }
        if (step.actionType == (int)GuideStepActionType.ShowDiamondFood)
        {
            LevelHeadLeftController headLeft = LevelManager.Instance.GetGameBehaviour().GetLevelHeadLeftController();
            if (headLeft != null)
            {
                BuffController foodBuff = headLeft.GetBuff(BuffController.BufferType.DiamondFood);
                if (foodBuff != null)
                {
                    foodBuff.OnClick();
                }
            }
        }
        // A TouchMask tap on the order-frame step is forwarded to the customer's
        // OnOrderFrameClicked.
        if ((int)GuideStepActionType.ShowCustomerOrderFrameMask == step.actionType && step.triggerType == (int)GuideStepTriggerType.TouchMask)
        {
            if (guider.AI != null && guider.AI.customer != null)
            {
                guider.AI.customer.OnOrderFrameClicked();
            }
        }
    }

    /// <summary>
    /// Only a TouchAny or TouchMask event that matches the step's trigger sets stepFinished. The
    /// other triggers are decided by IsFinished's state checks, so their events are ignored here.
    /// </summary>
    public override void OnStepEvent(BaseGuider baseGuider, GuideEvent msg)
    {
        if (step.triggerType == (int)msg.trigger)
        {
            if (msg.trigger == GuideStepTriggerType.TouchAny || msg.trigger == GuideStepTriggerType.TouchMask)
            {
                stepFinished = true;
            }
        }
    }
}
