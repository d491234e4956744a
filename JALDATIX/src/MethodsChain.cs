/*
 * A method made of ordered steps taken from the table's subMethods, all built for the same
 * content. Calls go to the first step that is not done, scanning every step except the last. A
 * step that is invalid, cooking or locked blocks the whole chain. When every earlier step is done,
 * the last step handles the call, and a successful take from it resets the whole chain.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MethodsChain : Methods
{
    public List<Methods> chain = new List<Methods>();

    public MethodsChain(TableMethods table, Content ct) : base(table, ct)
    {
        content = ct;
        var worldData = Singleton<MainDataManager>.Instance.GetMapDataById(LevelManager.m_MapId);
        if (worldData != null && table.subMethods != null)
        {
            for (int i = 0; i < table.subMethods.Length; ++i)
            {
                TableMethods methods = worldData.tableManager.GetMethodsByID(table.subMethods[i]);
                // Ids with no table row are skipped, so the chain can be shorter than subMethods.
                if(methods != null)
                {
                    Methods method = Methods.CreateMethods(methods, content);
                    chain.Add(method);
                }
            }
        }

        // Steps such as MethodsAuto set content.currentMethod in their constructors, so the chain
        // sets itself only after building them all.
        content.currentMethod = this;
    }

    public override bool CanBurn
    {
        get
        {
            // The chain can burn if any step can.
            for(int i=0;i<chain.Count;++i)
            {
                if(chain[i].CanBurn == true)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public override void ReloadData(StorageMap storageMap)
    {
        for(int i = 0; i < chain.Count; ++i)
        {
            chain[i].ReloadData(storageMap);
        }
    }

    public override void Update(float dt)
    {
        for(int i = 0; i < chain.Count; ++i)
        {
            chain[i].Update(dt);
        }
    }

    public override void Reset()
    {
        for(int i = 0; i < chain.Count; ++i)
        {
            chain[i].Reset();
        }
    }

    public override bool BeginCook(Waiter executer, Food food)
    {
        Methods startMethods = null;
        // try to find next usefull methods.
        for (int i = 0; i < chain.Count - 1; ++i)
        {
            // Done steps fall through to the next step. The first Idle, Burn or Prepare step is
            // the one to cook, and Invalid, Cooking or Lock stops the chain with false.
            var state = chain[i].GetCurrentStateType();
            switch (state)
            {
                case MethodStateType.Invalid:
                case MethodStateType.Cooking:
                case MethodStateType.Lock:
                    return false;
                case MethodStateType.Idle:
                case MethodStateType.Burn:
                case MethodStateType.Prepare:
                    startMethods = chain[i];
                    break;
                default:
                    break;
            }
            if (startMethods != null)
            {
                break;
            }
        }

        // just find rest methods of chain.
        bool isEnd = false;
        // No earlier step was pending, so the last step is used; with three steps and the first
        // two Done, the call goes to the third.
        if (startMethods == null)
        {
            startMethods = chain.StackPeek();
            isEnd = true;
        }

        bool hasCookDone = startMethods.BeginCook(executer, food);
        // Only a successful take from the last step resets every step, which starts the chain
        // over.
        if (hasCookDone && isEnd)
        {
            Reset();
        }

        if (hasCookDone)
        {
            EventManager.Instance.Trigger<CookerResponse>().Data(content).Trigger();
        }
        return hasCookDone;
    }

    public override bool StartFromMethod(int inputId, int inputCount, out int useCount)
    {
        useCount = 0;

        Methods startMethods = null;
        // try to find next usefull methods.
        for (int i = 0; i < chain.Count - 1; ++i)
        {
            // Same step choice as BeginCook; a blocked chain uses nothing.
            MethodStateType state = chain[i].GetCurrentStateType();
            switch (state)
            {
                case MethodStateType.Invalid:
                case MethodStateType.Cooking:
                case MethodStateType.Lock:
                    return false;
                case MethodStateType.Idle:
                case MethodStateType.Burn:
                case MethodStateType.Prepare:
                    startMethods = chain[i];
                    break;
                default:
                    break;
            }

            if (startMethods != null)
            {
                break;
            }
        }

        if (startMethods == null)
        {
            startMethods = chain.StackPeek();
        }

        return startMethods.StartFromMethod(inputId,inputCount, out useCount);
    }

    public override void StartFromPreCookDoneEnd()
    {
        // try to find next usefull methods.
        for (int i = 0; i < chain.Count-1; ++i)
        {
            // Unlike the choice above, a burned earlier step also stops this pass.
            MethodStateType state = chain[i].GetCurrentStateType();
            switch (state)
            {
                case MethodStateType.Invalid:
                case MethodStateType.Cooking:
                case MethodStateType.Burn:
                case MethodStateType.Lock:
                    return;
                default:
                    break;
            }
            // The first Idle or Prepare step with complete inputs advances, and the shared
            // InputsList is cleared. A step whose inputs are incomplete does not stop the scan.
            if (state == MethodStateType.Idle || state == MethodStateType.Prepare)
            {
                if (chain[i].CheckInputComplete() == true)
                {
                    chain[i].ChangeToNextState();
                    content.InputsList.Clear();
                    return;
                }
            }
        }

        // Reached only when no earlier step advanced and none blocked the pass.
        Methods lastMethods = chain.StackPeek();
        if (lastMethods.CheckInputComplete() == true)
        {
            lastMethods.ChangeToNextState();
            content.InputsList.Clear();
        }
    }

    public override MethodStateType GetCurrentStateType()
    {
        // Reports the first earlier step that is in one of the six listed states, passing over
        // Done steps; when all earlier steps are Done, the last step's state is returned.
        for(int i = 0; i < chain.Count - 1; ++i)
        {
            MethodStateType type = chain[i].GetCurrentStateType();
            switch(type)
            {
                case MethodStateType.Invalid:
                case MethodStateType.Lock:
                case MethodStateType.Cooking:{
                    return type;
                }
                case MethodStateType.Burn:
                case MethodStateType.Prepare:
                case MethodStateType.Idle:{
                    return type;
                }
            }
        }
        return chain.StackPeek().GetCurrentStateType();
    }

    public override bool IsCookingDone()
    {
        // all methods of this chain are Done
        for(int i = 0; i < chain.Count - 1; ++i)
        {
            // Counts as done once every step before the last is Done; the last step is not
            // checked.
            if(chain[i].GetCurrentStateType() != MethodStateType.Done)
            {
                return false;
            }
        }
        return true;
    }

    public override bool IsBurned()
    {
        // all methods of this chain are Burn
        for (int i = 0; i < chain.Count - 1; ++i)
        {
            // Same rule as IsCookingDone, with Burn in place of Done.
            if(chain[i].GetCurrentStateType() != MethodStateType.Burn)
            {
                return false;
            }
        }
        return true;
    }


    public override bool IsAutoStart()
    {
        // Auto-start follows the first step only.
        if(chain.Count > 0 && chain[0].IsAutoStart())
        {
            return true;
        }
        return false;
    }

    public override bool IsDefaultMethod()
    {
        return true;
    }

    public override void ResetState(bool immediately = false)
    {
        //Determine whether it needs reset.
        for (int i = 0; i < chain.Count - 1; ++i)
        {
            // Only burned earlier steps are reset; other steps and the last step keep their state.
            MethodStateType state = chain[i].GetCurrentStateType();
            if (state == MethodStateType.Burn)
            {
                chain[i].ResetState();
            }
        }
    }

}
