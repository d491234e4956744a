/*
 * Models a waiter as a plain object updated with an explicit time step. It holds a first-in,
 * first-out task queue, up to foodLimit carried foods, and a state machine. State changes are
 * deferred: ChangeState only records the next state, and the following Update runs the old state's
 * OnExit, the new state's OnEnter, and then the new state's Update. Most changes to the carried
 * foods clear the current task and call OnHandsUpdated, which forwards the first and last foods to
 * the renderer's hands. Warmer exchanges alternate which slot is used through two counters, which
 * Clean resets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Waiter : LiteRole
{
    public Queue<BasicTask> taskQueue = new Queue<BasicTask>();
    /// <summary>
    /// The last task handed out by DequeueTask, or null after ClearCurrentTask.
    /// </summary>
    private BasicTask currentTask;

    public List<Food>   foodList            = new List<Food>();
    public int          foodLimit           = 2;
    public WaiterState  state               = new WaiterIdleState();
    public WaiterState  nextState;
    protected TableWaiter config;

    private float speedUp = 1;
    /// <summary>
    /// Speed is the configured speed times SpeedUp. For example, a config speed of 2, speedUp of 1,
    /// an avatar bonus of 10 and a fast-feet value of 20 give 2 * (1 + 0.3) = 2.6.
    /// </summary>
    public override float Speed
    {
        get
        {
            return config.speed * SpeedUp();
        }
    }

    public Waiter(TableWaiter config)
    {
        this.config = config;
        // Speed reads both config and the background data manager, so config must be assigned
        // before this log line runs.
        Debug.LogFormat("Debug: waiter's speed = {0}", this.Speed);
    }

    public float SpeedUp()
    {
        float temp = 0;
        // The avatar and prop bonuses are percentages; they are converted to a fraction and added
        // to the accumulated prop multiplier.
        temp = (Singleton<BackgroundDataManager>.Instance.UseAvataInfo().SpeedAdd + Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo().FastFeetValue) / 100f;

        return speedUp + temp;
    }

    public void AddPropsSpeedUp(float addUp)
    {
        speedUp += addUp;
    }

    public override void Update(float dt)
    {
        base.Update(dt);
        // The transition is applied here, at the start of the next tick, before the current
        // state's Update is called.
        if (nextState != null)
        {
            if (state != null)
                state.OnExit(this);
            state = nextState;
            nextState = null;
            state.OnEnter(this);
        }
        if (state != null)
            state.Update(this, dt);
    }

    public void ChangeState(WaiterState ns)
    {
        // Requesting the current instance is ignored. WalkTo builds a new state object each time,
        // so it always switches.
        if (ns != state)
            nextState = ns;
    }

    public void AddTask(BasicTask task)
    {
        taskQueue.Enqueue(task);
    }

    public void EnqueueTask(BasicTask task)
    {
        taskQueue.Enqueue(task);
    }

    public BasicTask DequeueTask()
    {
        // With an empty queue, the previous current task is returned again, which may be null.
        if (taskQueue.Count > 0)
            currentTask = taskQueue.Dequeue();
        return currentTask;
    }

    public void UpdateFoods(List<Food> foods)
    {
        // Held foods that are missing from the new list are destroyed; then this list is replaced
        // by the caller's list itself.
        for (int i=0;i<foodList.Count;++i)
        {
            Food food = foodList[i];
            if (!foods.Contains(food))
                food.DestroySelf();
        }
        foodList = foods;

        OnHandsUpdated();
    }

    public bool HasFood(int foodId)
    {
        return foodList.FindIndex(delegate(Food item)
        {
            return item.data.id == foodId;
        }) >= 0;
    }

	public bool HasFood(int foodId, bool isFoodScorched)
    {
        return foodList.FindIndex(item => item.data.id == foodId && item.Scorched == isFoodScorched) >= 0;
    }

    public void AddFood(Food food, Content cooker)
    {
        Debug.Log("Waiter AddFood " + food.data.id);
        foodList.Add(food);
        ClearCurrentTask();
        OnHandsUpdated();

        // The waiter turns toward the cooker's role direction only when a cooker is given, this is
        // the single carried food, and no task is queued. Directions other than left or right
        // leave it as it is.
        if (cooker && foodList.Count <= 1 && taskQueue.Count <= 0)
        {
            if(cooker.CookData.role_direction == (int)MapDirection.Left)
            {
                renderer.Walk(MapDirection.Left);
            }                
            else if(cooker.CookData.role_direction == (int)MapDirection.Right)
            {
                renderer.Walk(MapDirection.Right);
            }
        }

        if(food != null && food.data != null && !string.IsNullOrEmpty(food.data.audio))
        {
            SoundManager.Instance.PlayEffectMusic(food.data.audio);
        }
    }

    public void RemoveFood(Food food)
    {
        Debug.Log("Waiter RemoveFood " + food.data.id);
        foodList.Remove(food);
        food.DestroySelf();
        ClearCurrentTask();
        OnHandsUpdated();
    }

    public void RemoveFoodList(List<Food> food)
    {
        // An empty list returns early, without clearing the current task or refreshing the hands.
        if (food.Count == 0)
            return;
        for (int i = 0; i < food.Count; i++)
        {
            food[i].DestroySelf();
            foodList.Remove(food[i]);
        }
        ClearCurrentTask();
        OnHandsUpdated();

    }

    public void DropFood(List<Food> dropList)
    {
        RemoveFoodList(dropList);
    }

    /// <summary>
    /// The put counter starts at 0 and the take counter at 1, so the first put-down uses slot 0 and
    /// the first swap uses slot 1.
    /// </summary>
    private int _putWarmerTimes = 0;
    private int _takeWarmerTimes = 1;

    /// <summary>
    /// Returns whatever food is left in the warmer afterwards, or null if it ends up empty.
    /// </summary>
    public Food TakeWarmerFood(Food warmerFood)
    {
        if (foodList.Count <= 0 && warmerFood == null)
        {
            return null;
        }

        if(warmerFood != null)
        {
            // If there is a free slot, the warmer food is taken and the warmer is left empty.
            if (foodList.Count < foodLimit)
            {
                foodList.Add(warmerFood);
                warmerFood = null;
            }
            else
            {
                // swap warmerFood with foodList in service waiter
                int index = _takeWarmerTimes % 2;
                // The index alternates and is clamped to the last slot. For example, holding [A,
                // B] with C in the warmer, the first swap removes B, leaving [A, C] in hand and B
                // in the warmer.
                index = Mathf.Min(index, foodList.Count - 1);
                var oldFood = foodList[index];
                foodList.Remove(oldFood);
                foodList.Add(warmerFood);
                warmerFood = oldFood;
            }
            ++_takeWarmerTimes;
        }
        else 
        {
            // put warmerFood down
            int index = _putWarmerTimes % 2;
            // Clamping keeps a single held food at slot 0, whatever the counter says.
            index = Mathf.Min(index, foodList.Count - 1);
            warmerFood = foodList[index];
            warmerFood.PutInWarm();
            foodList.Remove(foodList[index]);
            ++_putWarmerTimes;
        }

        ClearCurrentTask();
        OnHandsUpdated();
        return warmerFood;
    }

    public void Clean()
    {
        // Counters go back to their starting values so that the next level begins with the same
        // slot order.
        _putWarmerTimes = 0;
        _takeWarmerTimes = 1;
        ClearTasks();
        for (int i=0;i<foodList.Count;++i)
        {
            foodList[i].DestroySelf();
        }
        foodList.Clear();
        OnHandsUpdated();
    }

    public void OnHandsUpdated()
    {
        // The left hand shows the first food. The right hand gets a food only when two or more are
        // held, and then shows the last one.
        renderer.UpdateHands(foodList.Count > 0 ? foodList[0].GetFoodObj(2) : null,
            foodList.Count > 1 ? foodList[foodList.Count-1].GetFoodObj(2) : null);
    }

    public void ClearTasks()
    {
        if (currentTask != null)
        {
            currentTask.Clean();
            currentTask = null;
        }
        while (taskQueue.Count > 0)
        {
            // Each queued task is cleaned as it is removed.
            taskQueue.Dequeue().Clean();
        }
    }

    public void ClearDiamondTask()
    {
        // Rotates the queue once through its starting count. DiamondTask entries are cleaned and
        // dropped, while the others go back in their original order.
        int len = taskQueue.Count;
        for (int i = 0; i < len; i++)
        {
            if (taskQueue.Count == 0) break;
            var task = taskQueue.Dequeue();
            if (task is DiamondTask)
            {
                task.Clean();
            }
            else
            {
                taskQueue.Enqueue(task);
            }
        }
    }

    public void ClearCurrentTask()
    {
        currentTask = null;
    }

    public void UseAccItem()
    {
    }

    public bool HasAvailableFoodPos()
    {
        return foodList.Count < foodLimit;
    }

    public void WalkTo(List<Tile2> endPoints)
    {
        ChangeState(new WaiterWalkingState(endPoints));
    }

    public void Celebrate(bool isVictory, Action onCelebrateEnded)
    {
        // The celebrate callback is registered after the animation starts. With no renderer, the
        // callback runs immediately, so the caller still receives it.
        if (renderer)
        {
            renderer.Celebrate(isVictory);
            renderer.AnimEventListener.onCelebrateEnded = onCelebrateEnded;
        }
        else
        {
            if (onCelebrateEnded != null)
                onCelebrateEnded();
        }
    }
}
