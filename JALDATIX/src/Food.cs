using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Holds the food table row and makes the food's objects on demand. GetFoodObj(1) is the icon shown
/// in an order bubble; any other value gives the food's object in the world, one object that moves
/// between a cooker's food mount and the waiter's hands. Their parts come from the map's food icons
/// (orderIcon for the bubble, scenIcon for the world) and load asynchronously into a FoodGroup.
/// Foods sort by the table's orderSort, then id, which is the order customers list them in.
/// </summary>
public class Food : IComparable<Food>
{
    public const int OBJ_ORDER = 1;
    public const int OBJ_WORLD = 2;

    /// <summary>
    /// After being put in a warmer, the dish cannot be taken out again for this long (seconds), so
    /// one tap cannot store and collect it at once.
    /// </summary>
    const float PUT_IN_WARM_GUARD = 0.3f;

    public TableFood data;

    public bool Scorched { get; set; }

    public bool IsOrder { get; set; }

    private GameObject m_OrderObj;
    private GameObject m_WorldObj;
    private FoodAction m_Action = FoodAction.Default;
    private float m_PutInWarmTime = -1f;
    private int m_SortedOrder;

    public bool IsDish
    {
        get { return data != null && data.dish != 0; }
    }

    public int CompareTo(Food other)
    {
        if (other == null || other.data == null)
        {
            return data == null ? 0 : -1;
        }
        if (data == null)
        {
            return 1;
        }
        if (data.orderSort != other.data.orderSort)
        {
            return data.orderSort.CompareTo(other.data.orderSort);
        }
        return data.id.CompareTo(other.data.id);
    }

    #region objects
    public GameObject GetFoodObj(int type)
    {
        bool isOrder = type == OBJ_ORDER;
        GameObject obj = isOrder ? m_OrderObj : m_WorldObj;
        if (obj != null)
        {
            return obj;
        }

        obj = new GameObject(data != null ? "food_" + data.id : "food");
        FoodGroup group = obj.AddComponent<FoodGroup>();
        if (isOrder)
        {
            m_OrderObj = obj;
        }
        else
        {
            m_WorldObj = obj;
            obj.AddComponent<SortingGroup>().sortingOrder = m_SortedOrder;
        }

        List<FoodIcon> icons = data == null ? null : (isOrder ? data.orderIcon : data.scenIcon);
        TableMap map = TableManager.GetMapByID(LevelManager.m_MapId);
        if (icons != null && icons.Count > 0 && map != null)
        {
            ResourceManager.LoadFoodPrefabs(map.assetsPah, icons, data.id, (parts) =>
            {
                if (group == null)
                {
                    // The food went away while its parts were loading.
                    for (int i = 0; i < parts.Count; i++)
                    {
                        GameObject.Destroy(parts[i]);
                    }
                    return;
                }
                group.AddParts(parts);
                group.SetAction(CurrentAction);
            });
        }
        return obj;
    }

    /// <summary>
    /// The world object's draw order; a warmer puts its stored dish at its own order.
    /// </summary>
    public int SortedOrder
    {
        get { return m_SortedOrder; }
        set
        {
            m_SortedOrder = value;
            if (m_WorldObj != null)
            {
                SortingGroup sg = m_WorldObj.GetComponent<SortingGroup>();
                if (sg != null)
                {
                    sg.sortingOrder = value;
                }
            }
        }
    }

    /// <summary>
    /// Destroys every object of this food; a later GetFoodObj makes new ones.
    /// </summary>
    public void DestroySelf()
    {
        if (m_OrderObj != null)
        {
            GameObject.Destroy(m_OrderObj);
        }
        if (m_WorldObj != null)
        {
            GameObject.Destroy(m_WorldObj);
        }
        m_OrderObj = null;
        m_WorldObj = null;
    }
    #endregion

    #region look
    public void StartWork()
    {
        ChangeAction(FoodAction.Working);
    }

    public void StartCookDone()
    {
        ChangeAction(FoodAction.Done);
    }

    public void StartBurn()
    {
        ChangeAction(FoodAction.Burn);
    }

    FoodAction CurrentAction
    {
        get { return Scorched ? FoodAction.Burn : m_Action; }
    }

    void ChangeAction(FoodAction action)
    {
        m_Action = action;
        if (m_WorldObj != null)
        {
            FoodGroup group = m_WorldObj.GetComponent<FoodGroup>();
            if (group != null)
            {
                group.SetAction(CurrentAction);
            }
        }
    }
    #endregion

    #region warmer
    public void PutInWarm()
    {
        m_PutInWarmTime = Time.time;
    }

    public bool IsJustPutInWarm()
    {
        return m_PutInWarmTime >= 0f && Time.time - m_PutInWarmTime < PUT_IN_WARM_GUARD;
    }
    #endregion

    #region rules
    /// <summary>
    /// True when foodId is an ingredient of this food, directly or through the dishes it is made
    /// from, following the map's methods table (a method's inputs make its output).
    /// </summary>
    public bool IsMyInput(int foodId)
    {
        return data != null && IsInputOf(data.id, foodId, 0);
    }

    static bool IsInputOf(int outputId, int inputId, int depth)
    {
        // The depth limit stops a table with a loop of outputs and inputs.
        if (depth > 8 || LevelManager.Instance == null || LevelManager.Instance.CurrentWorlMap == null)
        {
            return false;
        }
        MapTableManager tables = LevelManager.Instance.CurrentWorlMap.tableManager;
        List<TableMethods> methods = tables != null ? tables.GetAllMethods(item => item.outputs == outputId) : null;
        if (methods == null)
        {
            return false;
        }
        for (int i = 0; i < methods.Count; i++)
        {
            int[] inputs = methods[i].inputs;
            if (inputs == null)
            {
                continue;
            }
            for (int j = 0; j < inputs.Length; j++)
            {
                if (inputs[j] == inputId)
                {
                    return true;
                }
                if (inputs[j] > 0 && inputs[j] != outputId && IsInputOf(inputs[j], inputId, depth + 1))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The food's price at the player's upgrade level of it on this map (the upgrade table's
    /// foodPrice); 0 when the map has no upgrade row for it.
    /// </summary>
    public int GetScore()
    {
        if (data == null || LevelManager.Instance == null || LevelManager.Instance.CurrentWorlMap == null)
        {
            return 0;
        }
        UpgradeTableData upgrades = LevelManager.Instance.CurrentWorlMap.upgradeTable;
        if (upgrades == null)
        {
            return 0;
        }
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        StorageMap storageMap = storage != null ? storage.mapProxy.GetStorageMap(LevelManager.m_MapId, true) : null;
        int level = storageMap != null ? storageMap.GetFoodLevel(data.id) : 1;
        TableUpgrade upgrade = upgrades.GetLevelDataByTargetId(data.id, level, UpgradeType.Food);
        return upgrade != null ? upgrade.foodPrice : 0;
    }
    #endregion
}
