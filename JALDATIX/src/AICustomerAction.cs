/*
 * Static action callbacks for the customer behaviour trees. Each one casts the BTreeInput to
 * AICustomer and works on its customer object, turning the customer's queries into SUCCESS,
 * FAILURE or RUNNING. Some actions issue one command and succeed at once. Others poll on every
 * tick and return RUNNING until a condition holds, such as WalkToAim, CelebrateEndedAction,
 * WaitBorn, OnThinking and WalkToBar. They share customer.dineArea: WalkToBar sets it, ArrivedBar
 * seats the customer with it, and CelebrateAction clears it.
 */
using UnityEngine;
using JALDATIX.Framework;

public class AICustomerAction
{
    public static BTreeResult CelebrateAction(BTreeInput input, float dt)
    {
        // The cast requires the tree input to be an AICustomer; any other input type throws
        // InvalidCastException here, and the same holds in every action below.
        var ai = (AICustomer)input;
        ai.customer.Celebrate();
        // The dine area is told to Leave only when no checkout is pending; with a checkout still
        // needed the area is not released here.
        if (!ai.customer.NeedCheckout())
        {
            ai.customer.dineArea.Leave();
        }
        // The reference is cleared on both paths, so later steps that test dineArea, such as
        // ArrivedBar, skip their seating work.
        ai.customer.dineArea = null;
        return BTreeResult.SUCCESS;
    }

    public static BTreeResult CelebrateEndedAction(BTreeInput input, float dt)
    {
        var ai = (AICustomer)input;
        // Polled on every tick, so the sequence stays on this step until the celebration finishes.
        if(ai.customer.IsCelebrateEnded()) return BTreeResult.SUCCESS;
        return BTreeResult.RUNNING;
    }

    public static BTreeResult WalkOutRoom(BTreeInput input, float dt)
    {
        var ai = (AICustomer)input;
        // The exit tile is turned into a world position, then passed through FixScreenEdge before
        // the path is requested.
        var tile = ai.customer.GetExit();
        var pos = LevelManager.Instance.GetPostionByTile(tile);
        pos = GameUtils.FixScreenEdge(pos);
        ai.customer.FindPath(pos);
        // walkingTime is reset before OnLeaveBegan; SetTargetExit follows the same path but does
        // neither of these.
        ai.customer.walkingTime = 0;
        ai.customer.OnLeaveBegan();
        return BTreeResult.SUCCESS;
    }

    public static BTreeResult WalkToAim(BTreeInput input, float dt)
    {
        var ai = (AICustomer)input;
        // WalkStep advances the walk by dt and returns true once the customer arrives; until then
        // the node reports RUNNING.
        bool b = ai.customer.WalkStep(dt);
        if(b) return BTreeResult.SUCCESS;
        return BTreeResult.RUNNING;
    }

    public static BTreeResult DecPatience(BTreeInput input, float dt)
    {
        var ai = (AICustomer)input;
        var b = ai.customer.DecPatience(dt);
        // Only a positive result counts as success; a result of 0 or below gives FAILURE, and the
        // trees use that to branch into their patience-out handling.
        if(b > 0) return BTreeResult.SUCCESS;
        return BTreeResult.FAILURE;
    }

    public static BTreeResult NeedCheckout(BTreeInput input, float dt)
    {
        var ai = (AICustomer)input;
        if(ai.customer.NeedCheckout()) return BTreeResult.SUCCESS;
        return BTreeResult.FAILURE;
    }

    public static BTreeResult AskToCheckout(BTreeInput input, float dt)
    {
        var ai = (AICustomer)input;
        ai.customer.AskToCheckout();
        return BTreeResult.SUCCESS;
    }

    public static BTreeResult IsWaitCheckout(BTreeInput input, float dt)
    {
        var ai = (AICustomer)input;
        // The result is inverted: SUCCESS means the customer is still waiting to check out, and
        // FAILURE means checkout is done.
        if (ai.customer.IsCheckedout()) return BTreeResult.FAILURE;
        return BTreeResult.SUCCESS;
    }

    public static BTreeResult CancelOrder(BTreeInput input, float dt)
    {
        var ai = (AICustomer)input;
        ai.customer.CancelOrder();
        return BTreeResult.SUCCESS;
    }

    public static BTreeResult WalkToBar(BTreeInput input, float dt)
    {
        var ai = (AICustomer)input;
        // Returns RUNNING until a Movenumber with a dine area is assigned. It then reserves the
        // area with Order, copies it onto the customer and paths to its tile data.p.
        if(ai.number != null && ai.number.dineArea != null)
        {
            ai.number.dineArea.Order();
            ai.customer.dineArea = ai.number.dineArea;
            Vector3 pos = LevelManager.Instance.GetPostionByTile(ai.customer.dineArea.data.p);
            ai.customer.FindPath(pos);
            return BTreeResult.SUCCESS;
        }
        else
        {
            return BTreeResult.RUNNING;
        }
    }

    public static BTreeResult ArrivedBar(BTreeInput input, float dt)
    {
        var ai = (AICustomer)input;
        if (ai.number != null)
        {
            // Frees the Movenumber by clearing its flag; if no number is assigned, this step is
            // skipped.
            ai.number.bUsing = false;
        }
        // Both the area and the customer sit only when a dine area was recorded; without one the
        // action still succeeds.
        if (ai.customer.dineArea != null)
        {
            ai.customer.dineArea.Sit();
            ai.customer.Sit();
        }
        
        return BTreeResult.SUCCESS;
    }

    public static BTreeResult SetTargetExit(BTreeInput input, float dt)
    {
        var ai = (AICustomer)input;
        var tile = ai.customer.GetExit();
        var pos = LevelManager.Instance.GetPostionByTile(tile);
        pos = GameUtils.FixScreenEdge(pos);
        ai.customer.FindPath(pos);
        return BTreeResult.SUCCESS;
    }

    public static BTreeResult OnBorn(BTreeInput input, float dt)
    {
        var ai = (AICustomer)input;
        // Takeout customers spawn at the entrance with the flag true; the guide tree spawns on the
        // dine area tile with false.
        var tile = ai.customer.GetEntrance();
        ai.customer.OnBorn(tile, true);
        return BTreeResult.SUCCESS;
    }

    public static BTreeResult WaitBorn(BTreeInput input, float dt)
    {
        var ai = (AICustomer)input;
        // A null renderer means spawning has not finished, so this step waits until one exists.
        if(ai.customer.renderer == null) return BTreeResult.RUNNING;
        return BTreeResult.SUCCESS;
    }

    public static BTreeResult OnThinkBegan(BTreeInput input, float dt)
    {
        var ai = (AICustomer)input;
        ai.customer.OnThinkBegan();
        return BTreeResult.SUCCESS;
    }

    public static BTreeResult OnThinking(BTreeInput input, float dt)
    {
        var ai = (AICustomer)input;
        if (ai.customer.IsThinking()) return BTreeResult.RUNNING;
        return BTreeResult.SUCCESS;
    }

    public static BTreeResult OnThinkEnded(BTreeInput input, float dt)
    {
        var ai = (AICustomer)input;
        ai.customer.OnThinkEnded();
        return BTreeResult.SUCCESS;
    }

    public static BTreeResult OnOrder(BTreeInput input, float dt)
    {
        var ai = (AICustomer)input;
        ai.customer.Order();
        return BTreeResult.SUCCESS;
    }

    public static BTreeResult CheckOrder(BTreeInput input, float dt)
    {
        var ai = (AICustomer)input;
        // Success means the order still has contents; an empty order gives FAILURE, which the
        // WaitService loops use as their condition.
        if(!ai.customer.IsOrderEmpty()) return BTreeResult.SUCCESS;
        return BTreeResult.FAILURE;
    }
}
