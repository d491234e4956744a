/*
 * Holds one cooker level's visuals. State changes are queued for the Animator, which receives them
 * one per frame in Update, and are passed on to the food on each mount. When a took animation
 * exists, the TOOK state holds back later changes in stateLast until the animation reports its
 * end, and then the newest one is replayed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContentLevel : MonoBehaviour
{

    public enum LevelStates
    {
        IDLE = 0,
        WORKING = 1,
        DONE = 2,
        BURN = 3,
        TOOK = 7,
        END
    }

    public Animator animator;

    public FoodMount[] foodMounts;

    public GameObject progress;

    public GameObject foodsNumber;

    public Content content;

    public bool hasTookAnimation = false;

    private int state;

    private int stateLast;

    List<int> stateQueue = new List<int>();

    private void Update()
    {
        // Takes one queued state per frame, so two changes made in the same frame reach the
        // animator on separate frames; nothing is taken while animator is null.
        if (stateQueue.Count > 0 && animator != null)
        {
            int nextState = stateQueue.Dequeue();
            animator.SetInteger("state", nextState);
        }
    }

    void ChangeState(int newState)
    {
        if (hasTookAnimation)
        {
            // While TOOK plays, any other state is only remembered, the newest one winning, and
            // OnTookAnimtionEnded replays it.
            if (state == (int)LevelStates.TOOK && newState != (int)LevelStates.TOOK)
            {
                stateLast = newState;
                return;
            }

        }
        state = newState;
        stateQueue.Add(state);
    }

    public void StartWork()
    {
        // The level's own state changes first, then every mount holding food passes the same step
        // to its food.
        ChangeState((int)LevelStates.WORKING);
        if(foodMounts != null)
        {
            for(int i = 0; i < foodMounts.Length; ++i)
            {
                if(foodMounts[i] != null && foodMounts[i].HasFood())
                {
                    foodMounts[i].food.StartWork();
                }
            }
        }
    }

    public void StartCookDone()
    {
        ChangeState((int)LevelStates.DONE);
        if(foodMounts != null)
        {
            for(int i = 0; i < foodMounts.Length; ++i)
            {
                if(foodMounts[i] != null && foodMounts[i].HasFood())
                {
                    foodMounts[i].food.StartCookDone();
                }
            }
        }
    }

    public void StartBurn()
    {
        ChangeState((int)LevelStates.BURN);
        if(foodMounts != null)
        {
            for(int i = 0; i < foodMounts.Length; ++i)
            {
                if(foodMounts[i] != null && foodMounts[i].HasFood())
                {
                    foodMounts[i].food.StartBurn();
                }
            }
        }
    }


    public void Reset()
    {
        ChangeState((int)LevelStates.IDLE);
        RemoveAllFood();
    }

    [ContextMenu("Took")]
    public void OnTook()
    {
        if (!hasTookAnimation)
        {
            return;
        }

        // stateLast keeps the state from before the took, so that state returns if nothing else
        // arrives in the meantime.
        if (state != (int)LevelStates.TOOK)
        {
            stateLast = state;
            ChangeState((int)LevelStates.TOOK);
        }
    }

    public void OnTookAnimtionEnded()
    {
        if (state == (int)LevelStates.TOOK)
        {
            // state is moved off TOOK first so ChangeState does not divert stateLast back into
            // itself. For example, DONE, then a took, then StartWork during it, ends with WORKING
            // queued.
            state = (int)LevelStates.IDLE;
            ChangeState(stateLast);
        }
    }


    public void Done()
    {
        StartCookDone();
    }

    // call by animtor: CookDoneAnimation
    public void CookDoneAnimationEnd()
    {
        if (content != null)
        {
            content.CookDoneAnimationEnd();
        }
    }

    public void RemoveAllFood()
    {
        // Clears every mount that exists, whether or not it holds food.
        for (int i = 0; i < foodMounts.Length; ++i)
        {
            if (foodMounts[i] != null)
            {
                foodMounts[i].RemoveFood(true);
            }
        }
    }



}
