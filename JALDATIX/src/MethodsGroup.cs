/*
 * A composite method that owns the sub-methods opened for the current level and acts for them.
 * Update, Reset, ReloadData and the burn query go to every sub-method, while starting work goes to
 * the first eligible one in list order. While any sub-method is cooking or burned, the group
 * refuses new work and reports that state; otherwise it reports Idle.
 */
using QUARINIX;
using System.Collections.Generic;
public class MethodsGroup : Methods
{

    public List<Methods> subMethods = new List<Methods>();

    public MethodsGroup(TableMethods table, Content ct) : base(table, ct)
    {
        content = ct;

        WorldMapData mapData = Singleton<MainDataManager>.Instance.GetMapDataById(LevelManager.m_MapId);
        
        WorldLevelData level = Singleton<MainDataManager>.Instance.GetNewestLevel(LevelManager.m_MapId);

        if (mapData != null && table.subMethods != null)
        {
            for (int i = 0; i < table.subMethods.Length; i++)
            {
                TableMethods table2 = mapData.tableManager.GetMethodsByID(table.subMethods[i]);
                if (table2 != null)
                {
                    // A sub-method is built only when its table row exists and either has no open
                    // level (OpenLevel of 0 or less) or the newest level's CompareLevel against
                    // OpenLevel does not return 1. When there is no newest level, gated rows are
                    // skipped.
                    if (table2.OpenLevel <= 0 || (level != null && level.CompareLevel(table2.OpenLevel) != 1))
                    {
                        Methods method = Methods.CreateMethods(table2, content);
                        subMethods.Add(method);
                    }
                }
            }
        }
    }

    public override bool CanBurn
    {
        get
        {
            for (int i = 0; i < subMethods.Count; i++)
            {
                // True as soon as one sub-method can burn.
                if (subMethods[i].CanBurn)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public override void ReloadData(StorageMap storageMap)
    {
        for (int i = 0; i < subMethods.Count; i++)
        {
            subMethods[i].ReloadData(storageMap);
        }
    }

    public override void Update(float dt)
    {
        for (int i = 0; i < subMethods.Count; i++)
        {
            subMethods[i].Update(dt);
        }
    }

    public override void Reset()
    {
        for (int i = 0; i < subMethods.Count; i++)
        {
            subMethods[i].Reset();
        }
    }

    public override bool BeginCook(Waiter executer, Food food)
    {

        for (int i = 0; i < subMethods.Count; i++)
        {
            var c = subMethods[i].GetCurrentStateType();
            // One cooking or burned sub-method blocks the whole group, even when the others are
            // free.
            if (c == MethodStateType.Cooking || c == MethodStateType.Burn)
            {
                return false;
            }
        }

        bool res = false;

        var customers = LevelManager.Instance.GetCustomerList();
        // With customers present, content.SortMethod gets the list first, and the order it leaves
        // decides which sub-method is tried first.
        if (customers != null && customers.Count > 0)
        {
            content.SortMethod(subMethods, executer, customers);
        }

        for (int i = 0; i < subMethods.Count; i++)
        {
            var c = subMethods[i].GetCurrentStateType();
            // Idle and Lock sub-methods are skipped. The first sub-method that accepts wins, and
            // later ones are not tried.
            if (c != MethodStateType.Idle && c != MethodStateType.Lock)
            {
                res = subMethods[i].BeginCook(executer, food);
                if (res)
                {
                    break;
                }
            }
        }
		if (res)
		{
            EventManager.Instance.Trigger<CookerResponse>().Data(content).Trigger();
        }
        return res;
    }

    public override bool StartFromMethod(int inputId, int inputCount, out int useCount)
    {
        // Stays 0 unless a sub-method accepts; then it carries that sub-method's count.
        useCount = 0;
        for (int i = 0; i < subMethods.Count; i++)
        {
            var c = subMethods[i].GetCurrentStateType();
            if (c == MethodStateType.Cooking || c == MethodStateType.Burn)
            {
                return false;
            }
        }

        bool res = false;
        for (int i = 0; i < subMethods.Count; i++)
        {
            var c = subMethods[i].GetCurrentStateType();
            if (c != MethodStateType.Idle && c != MethodStateType.Lock)
            {
                res = subMethods[i].StartFromMethod(inputId, inputCount,out useCount);
                if (res)
                {
                    break;
                }
            }
        }

        return res;
    }

    public override void StartFromPreCookDoneEnd()
    {
        // Stops at the first cooking or burned sub-method. Otherwise the first Idle or Prepare
        // sub-method whose inputs are complete advances one step, and the shared content inputs
        // are cleared so no later sub-method uses them.
        for (int i = 0; i < subMethods.Count; i++)
        {
            var c = subMethods[i].GetCurrentStateType();
            if (c == MethodStateType.Cooking || c == MethodStateType.Burn)
            {
                break;
            }
            if (c == MethodStateType.Idle || c == MethodStateType.Prepare)
            {
                if (subMethods[i].CheckInputComplete())
                {
                    subMethods[i].ChangeToNextState();
                    content.InputsList.Clear();
                    break;
                }
            }
        }
    }

    public override MethodStateType GetCurrentStateType()
    {
        for (int i = 0; i < subMethods.Count; i++)
        {
            var c = subMethods[i].GetCurrentStateType();
            if (c == MethodStateType.Cooking || c == MethodStateType.Burn)
            {
                return c;
            }
        }

        // Done and Prepare sub-methods are not reported, so the group reads as Idle while they are
        // in those states.
        return MethodStateType.Idle;
    }

    public override bool IsAutoStart()
    {
        return false;
    }

    public override bool IsDefaultMethod()
    {
        return false;
    }
}
