using UnityEngine;

/// <summary>
/// Holds at most one food and shows its world object under this transform. AddFood(id) makes a
/// food for display; AddFood(food) takes a food in, moving its object here (from the waiter's hands
/// for a warmer). RemoveFood(true) destroys the food, RemoveFood(false) only lets go of it because
/// someone else (the waiter) now holds it. TakeFood lets go too and hides the object until the food
/// is added to a slot again; HideFood hides the food but keeps it, and adding the same food id
/// shows it again.
/// </summary>
public class FoodMount : MonoBehaviour
{
    private Food m_Food;

    public Food food
    {
        get { return m_Food; }
    }

    public bool HasFood()
    {
        return m_Food != null;
    }

    public void AddFood(int foodId)
    {
        if (m_Food != null && m_Food.data != null && m_Food.data.id == foodId)
        {
            Show(m_Food);
            return;
        }

        Food newFood = new Food();
        if (LevelManager.Instance != null && LevelManager.Instance.CurrentWorlMap != null)
        {
            newFood.data = LevelManager.Instance.CurrentWorlMap.tableManager.GetFoodByID(foodId);
        }
        if (newFood.data == null)
        {
            Debug.LogErrorFormat("Error: food mount {0}: food NOT found. id = {1}", name, foodId);
            return;
        }
        AddFood(newFood);
    }

    public void AddFood(Food newFood)
    {
        if (newFood == null || newFood == m_Food)
        {
            if (newFood != null)
            {
                Show(newFood);
            }
            return;
        }
        RemoveFood(true);
        m_Food = newFood;
        Show(newFood);
    }

    public void RemoveFood(bool destroyFood)
    {
        if (m_Food == null)
        {
            return;
        }
        if (destroyFood)
        {
            m_Food.DestroySelf();
        }
        m_Food = null;
    }

    public Food TakeFood()
    {
        Food taken = m_Food;
        if (taken != null)
        {
            taken.GetFoodObj(Food.OBJ_WORLD).SetActive(false);
            m_Food = null;
        }
        return taken;
    }

    public void HideFood()
    {
        if (m_Food != null)
        {
            m_Food.GetFoodObj(Food.OBJ_WORLD).SetActive(false);
        }
    }

    void Show(Food shown)
    {
        GameObject obj = shown.GetFoodObj(Food.OBJ_WORLD);
        obj.transform.SetParent(transform, false);
        obj.transform.Reset();
        FoodGroup group = obj.GetComponent<FoodGroup>();
        if (group != null)
        {
            group.SetOffset(Vector2.zero);
        }
        obj.SetActive(true);
    }
}
