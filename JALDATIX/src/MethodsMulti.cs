/*
 * A method that stacks ready servings up to a capacity, with no cooking step. Each matching food a
 * waiter brings, or a count passed from an earlier method, becomes output directly. Capacity is at
 * least 1 and is raised by the cook upgrade for the content's level. Servings are taken one at a
 * time, and the display is either a count badge or, when isTiled, one food per hang node.
 */
using UnityEngine;

/// <summary>
/// 多个食材的方式. example:嗯. 粉圆. 冰块. 布丁. 糖
/// </summary>
public class MethodsMulti : MethodsProto
{
    protected bool isTiled;
    /// <summary>
    /// Capacity. It starts at 1 and only grows, taken from the upgrade's capacity.
    /// </summary>
    protected int maxMultiNum = 1;
    /// <summary>
    /// The count reserved by StartFromMethod and added later by StartFromPreCookDoneEnd.
    /// </summary>
    protected int inputCount = 1;

    public MethodsMulti(TableMethods methodsData, Content ct,bool isTiled = false) : base(methodsData, ct)
    {
        this.isTiled = isTiled;
        TableUpgrade upgradeInfo = LevelManager.Instance.CurrentWorlMap.upgradeTable.GetLevelDataByTargetId(ct.id, ct.Level, UpgradeType.Cook);
        if (upgradeInfo != null)
        {
            maxMultiNum = Mathf.Max(maxMultiNum, upgradeInfo.capacity);
        }
    }

    public override void ReloadData(StorageMap storageMap)
    {
        base.ReloadData(storageMap);
        UpgradeTableData upgradeTable = LevelManager.Instance.CurrentWorlMap.upgradeTable;
        int contentLevel = storageMap.GetContentLevel(content.id);
        TableUpgrade upgradeInfo = upgradeTable.GetLevelDataByTargetId(content.id, contentLevel, UpgradeType.Cook);
        if (upgradeInfo != null)
        {
            // Mathf.Max with the current value means a reload never lowers capacity: 3 stays 3
            // when the stored level gives 2.
            maxMultiNum = Mathf.Max(maxMultiNum, upgradeInfo.capacity);
        }
    }

    public override bool BeginCook(Waiter executer, Food food)
    {
        // While servings are ready, a request only serves, and no new food is added until the
        // stack is empty.
        if (HaveOutput())
        {
            if ((executer != null && executer.HasAvailableFoodPos()))
            {
                TakeOutput(executer);
                return true;
            }
            return false;
        }
        else
        {
            if (CanStart(executer, food))
            {
                EventManager.Instance.Trigger<CookerResponse>().Data(content).Trigger();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Has side effects: on success it adds one serving and removes the food from the waiter.
    /// </summary>
    public override bool CanStart(Waiter executer, Food food)
    {
        if (executer != null)
        {
            if (food == null || food.Scorched)
            {
                return false;
            }
            if (OutputCount >= maxMultiNum)
            {
                return false;
            }
            int id = food.data.id;
            if (InputsDataList.Contains(id))
            {
                AddOutput(1);
                executer.RemoveFood(food);
                return true;
            }
        }
        return false;
    }

    public override bool StartFromMethod(int inputId, int inputCount, out int useCount)
    {
        // Reserves only the room left. With capacity 4, 1 ready and 5 offered, it reserves 3; a
        // tiled method takes one at a time. useCount reports that amount to the caller.
        this.inputCount = Mathf.Min(inputCount, maxMultiNum - OutputCount);
        useCount = this.inputCount;
        if (isTiled)
        {
            this.inputCount = useCount = 1;
        }
        bool res = false;
        if (OutputCount >= maxMultiNum)
        {
            res = false;
        }
        else if (InputsDataList.Contains(inputId))
        {
            if (OutputCount == maxMultiNum)
            {
                res = false;
            }
            else
            {
                // Marks this as the content's current method, so OnNextContentStart later calls
                // StartFromPreCookDoneEnd here.
                content.currentMethod = this;
                res = true;
            }
        }

        return res;
    }

    public override void StartFromPreCookDoneEnd()
    {
        AddOutput(inputCount);
        CookingDone();
    }

    public override void OnCooking(float dt)
    {

    }

    public override void OnBurning(float dt)
    {

    }

    public override void CookingDone()
    {
        if (!isTiled)
        {
            // The badge reads OutputCount out of capacity, and the newest serving goes on node
            // OutputCount - 1.
            content.ShowFoodsNumber(OutputCount, maxMultiNum);
            AddCookedFoodPrefab();
        }
        else
        {
            RefreshAllCookedFoodPrefab(true);
        }

        content.StartCookDone();
    }

    public override void TakeOutput(Waiter executer)
    {
        // Takes one serving per call, unlike the methods that take a whole batch.
        MinusOutput(1);
    
        base.TakeOutput(executer);

        if (!HaveOutput())
        {
            if (!isTiled)
            {
                content.HideFoodsNumber();
            }
            else
            {
                RefreshAllCookedFoodPrefab();
            }
            ResetState();
        }
        else
        {
            if (!isTiled)
            {
                content.ShowFoodsNumber(OutputCount, maxMultiNum);
            }
            else
            {
                RefreshAllCookedFoodPrefab();
            }
        }
    }

    public override bool HaveOutput()
    {
        return OutputCount > 0;
    }

    public override void AddOutput(int addCount)
    {
        base.AddOutput(addCount);
        // Clamps overflow: with 3 ready and capacity 4, adding 3 leaves 4.
        outputCount = Mathf.Min(OutputCount, maxMultiNum);
    }

    public void RefreshAllCookedFoodPrefab(bool isCookDown = false)
    {
        if (content == null)
        {
            return;
        }

        // Shows food on the first OutputCount nodes and hides the rest. With 2 servings on 4
        // nodes, nodes 0 and 1 show and nodes 2 and 3 are hidden.
        for (int i = 0; i < OutputCount; i++)
        {
            var foodMountNode = content.GetFoodHangNode(i);
            foodMountNode.AddFood(OutputId);
        }

        if (isCookDown && OutputCount > 0)
        {
            content.StartCookDone();
        }

        var totalCount = content.GetFoodHangCount();
        for (int i = OutputCount; i < totalCount; i++)
        {
            content.GetFoodHangNode(i).HideFood();
        }
    }
}
