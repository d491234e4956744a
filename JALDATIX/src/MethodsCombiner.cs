/*
 * Offers several recipes, each a sub-method from the table, over one shared pool of collected
 * inputs in the content's InputsList. Each input unit goes to the first free recipe that can still
 * take it. A waiter's BeginCook hands over the output of the first free recipe whose inputs match
 * exactly, and then all recipes and the pool are reset. The combiner itself always reports Idle
 * and never burns.
 */
using System.Collections.Generic;

public class MethodsCombiner : Methods
{
	public List<Methods> subMethods = new List<Methods>();

    public MethodsCombiner(TableMethods table, Content ct) : base(table, ct)
    {
        content = ct;
        var worldData = Singleton<MainDataManager>.Instance.GetMapDataById(LevelManager.m_MapId);
        var worldLevel = Singleton<MainDataManager>.Instance.GetNewestLevel(LevelManager.m_MapId);

        if (worldData != null && table.subMethods != null)
        {
            for (int i = 0; i < table.subMethods.Length; ++i)
            {
                TableMethods methods = worldData.tableManager.GetMethodsByID(table.subMethods[i]);
                if(methods != null)
                {
                    // Recipes with no open level are always built; the others are built only when
                    // worldLevel exists and CompareLevel on their open level returns anything but
                    // 1.
                    if (methods.OpenLevel <= 0)
                    {
                        Methods method = Methods.CreateMethods(methods, content);
                        subMethods.Add(method);
                    }
                    else if (worldLevel != null && worldLevel.CompareLevel(methods.OpenLevel) != 1)
                    {
                        Methods method = Methods.CreateMethods(methods, content);
                        subMethods.Add(method);
                    }
                }
            }
        }

        // Set after the recipes are built, so it replaces any method their constructors
        // registered.
        this.content.currentMethod = this;
    }

    public override bool CanBurn
    {
        get
        {
            return false;
        }
    }

    public override void ReloadData(StorageMap storageMap)
    {
        for(int i = 0; i < subMethods.Count; ++i)
        {
            subMethods[i].ReloadData(storageMap);
        }
    }

    public override void Update(float dt) 
    {
        for(int i = 0; i < subMethods.Count; ++i)
        {
            subMethods[i].Update(dt);
        }
    }

    public override void Reset() 
    {
        for (int i = 0; i < subMethods.Count; ++i)
        {
            subMethods[i].Reset();
        }

        // The pool of collected inputs is emptied together with the recipes.
        if (this.content)
        {
            this.content.InputsList.Clear();
        }
    }

    public override bool BeginCook(Waiter executer, Food food)
    {
        // Nothing is handed out unless the waiter has a free food slot.
        if(executer == null || executer.HasAvailableFoodPos() == false)
        {
            return false;
        }

        for(int i = 0; i < subMethods.Count; ++i)
        {
            // Cooking or locked recipes are skipped; among the rest, the first in list order whose
            // inputs match exactly wins.
            MethodStateType state = subMethods[i].GetCurrentStateType();
            switch(state)
            {
                case MethodStateType.Cooking:
                case MethodStateType.Lock:
                    continue;
                default:
                    break;
            }
            if(IsInputMatched(subMethods[i].GetRequireInputs()))
            {
                TakeOutput(executer, subMethods[i]);
                Reset();
                EventManager.Instance.Trigger<CookerResponse>().Data(content).Trigger();
                return true;
            }
            
        }
        return false;
    }

    public override bool StartFromMethod(int inputId, int inputCount, out int useCount)
    {
        useCount = 0;

        // Each unit is placed separately. Once a unit finds no recipe, later units fail too, since
        // neither the id nor the pool has changed.
        for (int j = 0; j < inputCount; ++j)
        {
            for (int i = 0; i < subMethods.Count; ++i)
            {
                MethodStateType state = subMethods[i].GetCurrentStateType();
                switch (state)
                {
                    case MethodStateType.Cooking:
                    case MethodStateType.Lock:
                        continue;
                    default:
                        break;
                }

                int[] requireInputs = subMethods[i].GetRequireInputs();
                if (CanAddInput(inputId, requireInputs))
                {
                    // The unit joins the pool, the hang nodes are redrawn for the recipe that took
                    // it, and the start sound plays when one is set.
                    AddInput(inputId);
                    useCount++;
                    RefreshInputFoodPrefab(requireInputs);

                    if (content.CookData != null && !string.IsNullOrEmpty(content.CookData.soundBegan))
                    {
                        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(content.CookData.soundBegan);
                    }
                    break;
                }
            }
        }

        // True when at least one unit was used.
        return useCount != 0;
    }

    public override void StartFromPreCookDoneEnd()
    {
    }

    public override MethodStateType GetCurrentStateType()
    {
        // Always Idle, whatever its recipes are doing.
        return MethodStateType.Idle;
    }

    public override bool IsAutoStart()
    {
        return false;
    }

    public override bool IsDefaultMethod()
    {
        return true;
    }

    // Have inputs, can output
    protected bool IsInputMatched(IEnumerable<int> requireInputs)
    {
        // A recipe with no inputs always matches; otherwise the pool must equal the recipe as a
        // multiset. For example, [1, 2] matches a pool of [2, 1], a pool of [1] leaves 2
        // unmatched, and [1, 2, 3] fails on 3.
        if(requireInputs == null)
        {
            return true;
        }

        if(content.InputsList.Count == 0)
        {
            return false;
        }

        List<int> inputs = new List<int>(requireInputs);
        // one by one remove, until find failed
        int start = 0;
        for (; start < content.InputsList.Count; ++start)
        {
            if (!inputs.Remove(content.InputsList[start]))
            {
                break;
            }
        }
        return inputs.Count == 0 && start == content.InputsList.Count;
    }

    // Can input
    protected bool CanAddInput(int inpudId, IEnumerable<int> requireInputs)
    {
        // Accepts when the pool so far fits inside the recipe and what the recipe still lacks
        // includes the id. Recipe [1, 2, 2] with pool [2] lacks [1, 2], so ids 1 and 2 are
        // accepted and 3 is not. A null recipe accepts nothing.
        if(requireInputs == null)
        {
            return false;
        }

        List<int> inputs = new List<int>(requireInputs);
        // one by one remove, until find failed
        int start = 0;
        for (; start < content.InputsList.Count; ++start)
        {
            if (!inputs.Remove(content.InputsList[start]))
            {
                break;
            }
        }
        if (start != content.InputsList.Count)
        {
            return false;
        }

        if(inputs.Contains(inpudId))
        {
            return true;
        }

        return false;
    }

    protected void TakeOutput(Waiter executer, Methods subMethods)
    {
        WorldMapData worldData = LevelManager.Instance.CurrentWorlMap;
        // The handed-over food is built from the recipe's OutputId and marked as an order.
        Food food = new Food {
            data = worldData.tableManager.GetFoodByID(subMethods.OutputId),
            Scorched = this.GetCurrentStateType() == MethodStateType.Burn,
            IsOrder = true
        };

        executer.AddFood(food, content);

        if (content != null)
        {
            // Clears the content's guide marking and tells it that its output was taken.
            content.IsGuide = false;
            content.GuideFood = -1;
            content.OnTook();
        }
    }

}
