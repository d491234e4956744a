/*
 * The base method behind most cookers: a list-driven state machine plus input and output
 * bookkeeping. The constructor reads cook time, burn time and batch size from the upgrade row for
 * the content's level, falls back to the method table, and builds the step list from the method
 * type. ChangeToNextState queues the next listed step, and Update applies it by calling OnExit and
 * OnEnter before OnExecute. Inputs gathered on the content are matched against the required list,
 * and finished output goes to a waiter or to the next method on the map.
 */
using QUARINIX;
using System.Collections.Generic;
using UnityEngine;

public class MethodsProto : Methods
{
    /// <summary>
    /// Step types in order, always starting with Idle. stateIndex points into this list, and
    /// running past its end resets the method.
    /// </summary>
    private List<MethodStateType> stateList = new List<MethodStateType>();

    private MethodState state;
    /// <summary>
    /// The pending state. Update swaps it in, so every change takes effect one Update later.
    /// </summary>
    private MethodState nextState;
    private int stateIndex;
    /// <summary>
    /// Set by a deferred ResetState; Update performs the Reset before anything else.
    /// </summary>
    private bool isResetState;

    protected int id;

    /// <summary>
    /// Required input ids, with duplicates kept. It is null when the table lists no inputs or the
    /// first entry is -1.
    /// </summary>
    protected List<int> InputsDataList;

    public int CookTime { get; set; }
    public int BurnTime { get; set; }
    public float ElapsedTime { get; set; }
    public bool IsAlwaysShowOutput { get { return methodsData != null && methodsData.showOutput == 1; } }

    protected int outputId = -1;
    protected int outputCount;
    protected int canOutputCount = 1;
    protected int nextId = -1;
    /// <summary>
    /// Set after the last output is taken, so CheckWaiterWait calls the content's BeginCook again.
    /// </summary>
    public bool m_NeedCheckWaiter = false;

    private List<Content> nextContents = new List<Content>();

    public MethodsProto(TableMethods table, Content content) : base(table, content)
    {
        methodsData = table;

        id = methodsData.id;

        StorageManager storageMgr = SingletonPersistent<StorageManager>.Instance;
        StorageMap storageMap = storageMgr.GetStorage().mapProxy.GetStorageMap(LevelManager.m_MapId);

        var upgradeInfo = LevelManager.Instance.CurrentWorlMap.upgradeTable.GetLevelDataByTargetId(content.id, content.Level, UpgradeType.Cook);
        int cookTime = 0, burnTime = 0,outPutCount = 0;
        if (upgradeInfo != null)
        {
            cookTime = upgradeInfo.cookTime;
            burnTime = upgradeInfo.burnTime;
            outPutCount = upgradeInfo.outputCount;
        }        
        // An upgrade value of 0 keeps the table value. An upgrade cookTime of 8 over a table value
        // of 10 gives 8; an upgrade value of 0, or no upgrade row, gives 10.
        CookTime = cookTime == 0 ? methodsData.cookTime : cookTime;
        BurnTime = burnTime == 0 ? methodsData.burnTime : burnTime;
        canOutputCount = outPutCount == 0 ? methodsData.outputCount : outPutCount;

        if (methodsData.inputs != null && methodsData.inputs.Length > 0 && methodsData.inputs[0] != -1)
        {
            InputsDataList = new List<int>();
            for (int i = 0; i < methodsData.inputs.Length; i++)
            {
                InputsDataList.Add(methodsData.inputs[i]);
            }
        }

        outputId = methodsData.outputs;
        nextId = methodsData.nextId;

        InitStateList();
    }

    private void InitStateList()
    {
        stateList.Add(MethodStateType.Idle);

        switch (type)
        {
            case MethodsType.Auto:
                stateList.Add(MethodStateType.Cooking);
                stateList.Add(MethodStateType.Done);
                break;
            case MethodsType.FastFood:
                stateList.Add(MethodStateType.Done);
                break;
            case MethodsType.Cook:
                // For Cook, two or more inputs add Prepare and a positive BurnTime adds Burn. Two
                // inputs with burning give Idle, Prepare, Cooking, Done, Burn; one input without
                // burning gives Idle, Cooking, Done. Exchange keeps only Idle.
                if (methodsData.inputs.Length >= 2)
                {
                    stateList.Add(MethodStateType.Prepare);
                }
                stateList.Add(MethodStateType.Cooking);
                stateList.Add(MethodStateType.Done);
                
                if (BurnTime > 0)
                {
                    stateList.Add(MethodStateType.Burn);
                }
                break;
            case MethodsType.Garbage:
                stateList.Add(MethodStateType.Done);
                break;
            case MethodsType.Manu:
                stateList.Add(MethodStateType.Cooking);
                stateList.Add(MethodStateType.Done);
                if (BurnTime > 0)
                {
                    stateList.Add(MethodStateType.Burn);
                }
                break;
            case MethodsType.Multi:
                stateList.Add(MethodStateType.Done);
                break;
            case MethodsType.Exchange:              
                break;
        }

        // The list is built once from the BurnTime known now, and ReloadData changes BurnTime
        // without rebuilding it. The immediate reset queues Idle.
        ResetState(true);
    }



    private void ChangeState(MethodState s)
    {
        if (s != state)
        {
            nextState = s;
        }
    }

    public override int OutputId { get { return outputId; } }
    public override int OutputCount { get { return outputCount; } }

    public override bool IsEquals(int methodId)
    {
        return (id == methodId);
    }

    public override bool CanBurn
    {
        get
        {
            // Reads the table's burn time, not the upgraded BurnTime.
            return methodsData != null ? methodsData.burnTime > 0 : false;
        }
    }

    public override void ReloadData(StorageMap storageMap)
    {
        int contentLevel = storageMap.GetContentLevel((int)content.id);
        var upgradeInfo = LevelManager.Instance.CurrentWorlMap.upgradeTable.GetLevelDataByTargetId(content.id, contentLevel, UpgradeType.Cook);
        int cookTime = 0, burnTime = 0,outPutCount=0;
        if (upgradeInfo != null)
        {
            cookTime = upgradeInfo.cookTime;
            burnTime = upgradeInfo.burnTime;
            outPutCount = upgradeInfo.outputCount;
        }    
        CookTime = cookTime == 0 ? methodsData.cookTime : cookTime;
        BurnTime = burnTime == 0 ? methodsData.burnTime : burnTime;
        canOutputCount = outPutCount == 0 ? methodsData.outputCount : outPutCount;
    }

    public override void ChangeToNextState()
    {
        {
            // The index moves now, while the state object changes at the next Update. Two calls
            // before an Update skip a step, and the later target replaces the earlier one.
            stateIndex++;
            if (stateIndex < stateList.Count)
            {
                MethodStateType type = stateList[stateIndex];
                ChangeStateByStateType(type);
            }
            else
            {
                Reset();
            }
        }
    }

    public override MethodStateType GetCurrentStateType()
    {
        if (state == null)
        {
            // Invalid before the first Update, and between a Reset and the next Update.
            return MethodStateType.Invalid;
        }

        return state.GetCurrentStateType();
    }

    public override void Update(float dt)
    {
        // change state
        if (isResetState)
        {
            // Reset runs before the swap below, so a deferred reset replaces any state queued in
            // the meantime with Idle.
            Reset();

            isResetState = false;
        }

        // The old state exits before the new one enters, and the new state also gets its first
        // OnExecute in this same Update.
        if (nextState != state)
        {
            if (state != null)
            {
                state.OnExit(this);
            }
            state = nextState;
            state.OnEnter(this);
        }

        if (state != null)
        {
            state.OnExecute(this, dt);
        }
    }

    public override void ResetState(bool immediately = false)
    {
        if (immediately)
        {
            Reset();
        }
        else
        {
            isResetState = true;
        }
    }

    public override void Reset()
    {
        // Exits the current state, clears the content's inputs, restores the output id and count,
        // and resets the content. It then queues the first listed step, Idle; state stays null
        // until the next Update enters it.
        stateIndex = 0;
        if (state != null)
        {
            state.OnExit(this);
        }

        state = null;
        nextState = null;
        content.InputsList.Clear();
        outputId = methodsData.outputs;
        outputCount = 0;

        content.Reset();

        if (stateIndex < stateList.Count)
        {
            MethodStateType type = stateList[stateIndex];
            ChangeStateByStateType(type);
        }
    }

    protected void ChangeStateByStateType(MethodStateType type)
    {
        switch (type)
        {
            case MethodStateType.Idle:
                ChangeState(new MethodIdleState());
                break;
            case MethodStateType.Prepare:
                ChangeState(new MethodPrepareState());
                break;
            case MethodStateType.Cooking:
                ChangeState(new MethodCookingState());
                break;
            case MethodStateType.Done:
                ChangeState(new MethodDoneState());
                break;
            case MethodStateType.Burn:
                ChangeState(new MethodBurnState());
                break;
        }
    }

    public override void CheckWaiterWait()
    {
        if (m_NeedCheckWaiter)
        {
            m_NeedCheckWaiter = false;
            content.BeginCook(LevelManager.Instance.GetWaiter());
        }
    }

    /// <summary>
    /// Consumes a copy of the required ids with the content's inputs, in order, and is complete
    /// when the copy is empty. Required 3, 3, 5 with inputs 3, 5, 3 is complete; inputs 3, 5 are
    /// not. Scanning stops at the first input not left in the copy, and no required inputs counts
    /// as complete.
    /// </summary>
    public override bool CheckInputComplete()
    {
        if (this.InputsDataList == null || this.InputsDataList.Count == 0)
        {
            return true;
        }

        if (content.InputsList.Count == 0)
        {
            return false;
        }

        List<int> list = new List<int>(InputsDataList);
        for (int i = 0; i < content.InputsList.Count; i++)
        {
            if (!list.Contains(content.InputsList[i]))
            {
                break;
            }

            list.Remove(content.InputsList[i]);
        }

        if (list.Count == 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Accepts inputId only if every input already on the content fits the required list and
    /// inputId is still among the unused ids. For required 3, 3, 5 with input 3 present, it accepts
    /// 3 or 5 but not 7. Passing addInput false only checks.
    /// </summary>
    public override bool CanAddInput(int inputId,bool addInput= true)
    {
        if (this.InputsDataList == null || this.InputsDataList.Count == 0)
        {
            return false;
        }

        List<int> list = new List<int>(InputsDataList);
        bool contains = true;
        for (int i = 0; i < content.InputsList.Count; i++)
        {
            if (!list.Contains(content.InputsList[i]))
            {
                contains = false;
                break;
            }

            list.Remove(content.InputsList[i]);
        }

        if (contains && list.Contains(inputId))
        {
            if (addInput)
            {
                AddInput(inputId);
            }
            return true;
        }

        return false;
    }

    public override bool CanWaiterSwapFood(Waiter executer, Food food)
    {
        if (food == null || food.Scorched || food.data == null)
        {
            return false;
        }

        int id = food.data.id;
        if (InputsDataList != null)
        {
            if (InputsDataList.Contains(id))
            {
                return true;
            }
        }
        return false;
    }

    public override bool BeginCook(Waiter executer, Food food)
    {
        bool start = false;
        m_NeedCheckWaiter = false;
        if (HaveOutput())
        {
            // Output is given when a waiter exists and either has a free slot or the content lets
            // it swap food; otherwise the request fails.
            if (executer == null || (!executer.HasAvailableFoodPos() && !content.CanWaiterSwapFood(executer,food)))
            {
                start = false;
            }
            else
            {
                TakeOutput(executer);

                // Emptying the cooker queues a reset and flags CheckWaiterWait to call the
                // content's BeginCook again with the level's waiter.
                if (!HaveOutput())
                {
                    ResetState();
                    m_NeedCheckWaiter = true;
                }

                start = true;
            }
        }
        else
        {
            // Without output, a successful CanStart advances one listed step.
            if (CanStart(executer,food))
            {
                start = true;
                ChangeToNextState();
            }
        }


        
        if (start)
        {
            EventManager.Instance.Trigger<CookerResponse>().Data(content).Trigger();
        }

        return start;
    }

    public override bool CheckNextMethods()
    {
        bool start = false;
        // Only a next method other than this one is tried. Without one, the result is true and the
        // count is left unchanged.
        if (nextId > 0 && nextId != id)
        {
            nextContents.Clear();

            int startOutputCount = 0;

            var areaList = LevelManager.Instance.GetMap().GetMapAreas();
            foreach (var area in areaList)
            {
                // Each area's cook content is asked only for what is left: with canOutputCount 3,
                // if the first area takes 2, the next is asked for 1. Once nextContents holds
                // anything, later results keep adding to the count.
                if (startOutputCount < canOutputCount && area.CookContent != null)
                {
                    int resultCount = 0;
                    area.CookContent.StartFromMethod(nextId, outputId, canOutputCount - startOutputCount, nextContents, out resultCount);

                    if (nextContents.Count > 0)
                    {
                        start = true;
                        startOutputCount += resultCount;
                    }
                }
            }

            if (start)
            {
                MinusOutput(startOutputCount);
            }

            // The output count ends at 0 here whether or not any area took the batch.
            outputCount = 0;
        }
        else
        {
            start = true;
        }

        return start;
    }

    public override void OnNextContentStart()
    {
        foreach (var c in nextContents)
        {
            c.currentMethod.StartFromPreCookDoneEnd();
        }
    }

    public override void TakeOutput(Waiter executer)
    {
        WorldMapData mapData = LevelManager.Instance.CurrentWorlMap;

        // Makes one Food from outputId, scorched when taken in Burn, without changing outputCount;
        // subclasses subtract what they hand over. It also clears the content's guide.
        Food food = new Food();

        food.data = mapData.tableManager.GetFoodByID(outputId);
        food.Scorched = GetCurrentStateType() == MethodStateType.Burn;
        food.IsOrder = true;

        executer.AddFood(food, content);

        if (content != null)
        {
            content.IsGuide = false;
            content.GuideFood = -1;
            content.OnTook();
        }
    }

    public override bool HaveOutput()
    {
        return outputCount > 0;
    }

    public override void AddOutput(int addCount)
    {
        outputCount += addCount;
    }

    public override void MinusOutput(int minusCount)
    {
        outputCount -= minusCount;
    }

    public void AddOutputPrefab()
    {
        if (this.content != null && IsAlwaysShowOutput)
        {
            // Only for always-shown output: fills nodes 0 to outputCount - 1 using the table's
            // outputCount.
            if (methodsData.outputs > 0 && methodsData.outputCount > 0)
            {
                for (int i = 0; i < methodsData.outputCount; i++)
                {
                    var numNode = this.content.GetFoodHangNode(i);
                    if (numNode != null)
                    {
                        numNode.AddFood(OutputId);
                    }
                }
            }
        }
    }

    protected virtual void AddCookFoodPrefab()
    {
        if (content == null || methodsData == null)
        {
            return;
        }

        if (!IsAlwaysShowOutput)
        {
            if (methodsData.inputs == null || methodsData.inputs.Length == 0)
            {
                return;
            }

            // Uses the node of the last input, so two inputs put the output on node 1.
            var hangNode = content.GetFoodHangNode(methodsData.inputs.Length - 1);
            if (hangNode != null)
            {
                hangNode.AddFood(OutputId);
            }
        }
    }

    protected void AddCookedFoodPrefab()
    {
        if (content == null)
        {
            return;
        }

        if (OutputCount <= 0 && !IsAutoStart())
        {
            return;
        }

        // Places the newest output, so the third output goes on node 2.
        var hangNode = content.GetFoodHangNode(OutputCount - 1);
        if (hangNode != null)
        {
            hangNode.AddFood(OutputId);
        }
    }

    public override bool IsInputContains(int foodId)
    {
        return this.InputsDataList != null && this.InputsDataList.Contains(foodId);
    }
}
