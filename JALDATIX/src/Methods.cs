/*
 * Base class for a content's cooking method, plus the factory that builds the concrete kind. The
 * base defaults describe a method that accepts nothing and never cooks: no output, an Invalid
 * state, and no input accepted; subclasses override the parts they use. Inputs are collected on
 * the owning content's InputsList, which every method built for that content shares.
 * RefreshInputFoodPrefab rebuilds the food shown on the content's hang nodes from that list.
 */
using System.Collections.Generic;
using UnityEngine;

public class Methods
{

    public Content content;

    public MethodsType type;

    // Local methods
    protected TableMethods methodsData;

    /// <summary>
    /// The type is read from the table row, so it matches the branch CreateMethods chose for that
    /// row.
    /// </summary>
    public Methods(TableMethods table, Content content)
    {
        this.methodsData = table;
        this.content = content;
        this.type = (MethodsType)table.type;
    }

    /// <summary>
    /// Null without a table row; otherwise the same array the table holds, so callers should not
    /// change it.
    /// </summary>
    public int[] GetRequireInputs()
    {
        if (methodsData == null)
        {
            return null;
        }
        return methodsData.inputs;
    }

    public TableMethods MethodsData
    {
        get
        {
            return methodsData;
        }
    }

    public bool CanWaiterAddFood(Waiter executer, Food food, bool addInput = true)
    {
        // Null and scorched food are refused before any lookup.
        if(food == null || food.Scorched == true)
        {
            return false;
        }
        int belongId = food.data.id;
        // The food is taken from the waiter only once CanAddInput accepts its data id; the base
        // CanAddInput refuses every id.
        if(CanAddInput(belongId, addInput) == true)
        {
            executer.RemoveFood(food);
            return true;
        }
        return false;
    }
		

    // Methods(content bind)
    public virtual int OutputId
    {
        get
        {
            return -1;
        }
    }

    public virtual int OutputCount
    {
        get
        {
            return 0;
        }
    }

    public virtual bool IsEquals(int methodId)
    {
        return false;
    }

    public virtual bool CanBurn
    {
        get
        {
            return false;
        }
    }

    // Called after level started
    public virtual void ReloadData(StorageMap storageMap)
    {
        
    }

    public virtual void ChangeToNextState()
    {
    }

    public virtual MethodStateType GetCurrentStateType()
    {
        return MethodStateType.Invalid;
    }

    public virtual void Update(float dt) 
    {
        
    }

    public virtual void ResetState(bool immediately = false) 
    {

    }

    public virtual void Reset() 
    {

    }

    public virtual void CheckWaiterWait() 
    {

    }

    public virtual bool CheckInputComplete()
    {
        return false;
    }

    public virtual bool CanAddInput(int inputId, bool addInput = true) 
    {
        return false;
    }

    public virtual bool CanWaiterSwapFood(Waiter executer, Food food)
    {
        return false;
    }

    public virtual bool BeginCook(Waiter executer, Food food)
    {
        return false;
    }

    /// <summary>
    /// Tries to add input to this method
    /// </summary>
    /// <returns>True if the input was accepted, false if not</returns>
    public virtual bool StartFromMethod(int inputId, int inputCount, out int useCount)
    {
        bool hasStarted = false;
        useCount = 0;

        var state = GetCurrentStateType();
        // A method that holds output, or is not Idle or Prepare, takes nothing; otherwise it uses
        // at most one unit whatever inputCount is. The base state is Invalid, so this accepts only
        // in subclasses that report a state.
        if(!HaveOutput())
        {
            if (state == MethodStateType.Idle || state == MethodStateType.Prepare)
            {
                if(CanAddInput(inputId))
                {
                    useCount = 1;
                    hasStarted = true;
                }
            }
        }
        return hasStarted;
    }

    /// <summary>
    /// Called when animation has been executed
    /// </summary>
    public virtual void StartFromPreCookDoneEnd()
    {
    }

    public virtual bool CheckNextMethods()
    {
        return false;
    }

    public virtual void OnNextContentStart()
    {
    }

    public virtual void OnCookPrepare()
    {
    }

    public virtual void OnCookStart()
    {
    }

    public virtual void OnCooking(float dt)
    {
    }

    public virtual void CookingDone()
    {
    }

    public virtual bool IsCookingDone()
    {
        // Both checks depend only on the reported state, so subclasses that override
        // GetCurrentStateType get them for free.
        return this.GetCurrentStateType() == MethodStateType.Done;
    }

    public virtual bool IsBurned()
    {
        return this.GetCurrentStateType() == MethodStateType.Burn;
    }

    public virtual void OnBurning(float dt)
    {
    }

    public virtual void OnBurnDone()
    {
    }

    public virtual bool CanStart(Waiter executer, Food food)
    {
        return false;
    }

    public virtual bool IsAutoStart()
    {
        return false;
    }

    public virtual bool IsDefaultMethod()
    {
        return false;
    }

    public virtual bool HaveOutput()
    {
        return false;
    }
    public virtual void TakeOutput(Waiter executer)
    {
    }

    public virtual void AddOutput(int addCount)
    {

    }

    public virtual void MinusOutput(int minusCount)
    {

    }

    public void AddInput(int inputId)
    {
        // Goes onto the content's list, so sibling methods of the same content see the same
        // inputs.
        content.InputsList.Add(inputId);
    }

    public virtual bool IsInputContains(int foodId)
    {
        return false;
    }

    protected virtual void RefreshInputFoodPrefab(int[] requireInputs)
    {
        if (content == null)
        {
            return;
        }

        if (content.InputsList == null || content.InputsList.Count == 0)
        {
            return;
        }

        List<Food> unhangedFoods = new List<Food>();
        FoodMount fhn = null;
        // Every food on the first requireInputs.Length hang nodes is taken off first, so the nodes
        // can be refilled in the order below and those foods reused.
        for (int i = 0; i < requireInputs.Length; ++i)
        {
            fhn = content.GetFoodHangNode(i);
            if (fhn != null)
            {
                Food f = fhn.TakeFood();
                if (f != null)
                {
                    unhangedFoods.Add(f);
                }
            }
        }

        // Some node may not correct, index need to be mapped to correct position.
        var hangedIndex = new Dictionary<int, int>();
        // Each collected input goes to the first slot whose required id matches and that is still
        // free. For example, required [5, 7, 5] with inputs [5, 5] fills slots 0 and 2 and leaves
        // slot 1 empty.
        for (int i = 0; i < content.InputsList.Count; ++i)
        {
            int foodId = content.InputsList[i];
            int hangIndex = -1;
            for (int j = 0; j < requireInputs.Length; ++j)
            {
                if (requireInputs[j] == foodId && !hangedIndex.ContainsKey(j))
                {
                    // find one index
                    hangIndex = j;
                    break;
                }
            }

            // An input with no free matching slot is logged and left off the nodes.
            if (hangIndex == -1)
            {
                // something wrong with hanged foods.
                Debug.LogErrorFormat("Error: RefreshInputFoodPrefab NOT found pos for food[{0}].", foodId);
                continue;
            }
            // Maps slot to food id; the keys act as the set of slots already taken.
            hangedIndex.Add(hangIndex, foodId);

            fhn = content.GetFoodHangNode(hangIndex);
            if (fhn != null)
            {
                // A taken-off food with the same id is put back rather than built anew; only when
                // none is left does AddFood build one from the id.
                int ufIndex = unhangedFoods.FindIndex(item => { return item.data != null && item.data.id == foodId; });
                if (ufIndex >= 0)  // found in need
                {
                    fhn.AddFood(unhangedFoods[ufIndex]);
                    // remove from need-clear list
                    unhangedFoods.RemoveAt(ufIndex);
                }
                else
                {
                    fhn.AddFood(foodId);
                }

            }
        }
        
    }

    // create methods
    public static Methods CreateMethods(TableMethods methodsData, Content content)
    {
        if (methodsData == null)
        {
            return null;
        }
        MethodsType type = (MethodsType)methodsData.type;
        Methods methods = null;
        // The table type picks the class. A Cook row with two or more inputs gets the panel
        // variant, MultiTiled reuses MethodsMulti with its extra flag set, and any other type
        // falls back to this base class.
        switch(type)
        {
            case MethodsType.Chain:
            {
                methods = new MethodsChain(methodsData, content);
                break;
            }
            case MethodsType.Auto:
            {
                methods = new MethodsAuto(methodsData, content);
                break;
            }
            case MethodsType.Manu:
            {
                methods = new MethodsManu(methodsData, content);
                break;
            }
            case MethodsType.FastFood:
            {
                methods = new MethodsFast(methodsData, content);
                break;
            }
            case MethodsType.Cook:
            {
                if (methodsData.inputs.Length >= 2)
                {
                    methods = new MethodsCookPanel(methodsData, content);
                }
                else
                {
                    methods = new MethodsCook(methodsData, content);
                }
                break;
            }
            case MethodsType.Garbage:
            {
                methods = new MethodsGarbage(methodsData, content);
                break;
            }
            case MethodsType.Warmer:
            {
                methods = new MethodsWarmer(methodsData, content);
                break;
            }
            case MethodsType.Group:
            {
                methods = new MethodsGroup(methodsData, content);
                break;
            }
            case MethodsType.Multi:
            {
                methods = new MethodsMulti(methodsData, content);
                break;
            }
            case MethodsType.MultiTiled:
            {
                methods = new MethodsMulti(methodsData, content, true);
                break;
            }
            case MethodsType.Exchange:
            {
                methods = new MethodsExchange(methodsData, content);
                break;
            }
            case MethodsType.Combiner:
            {
                methods = new MethodsCombiner(methodsData, content);
                break;
            }
            default:
            {
                methods = new Methods(methodsData, content);
                break;
            }
        }
        return methods;
    }

}
