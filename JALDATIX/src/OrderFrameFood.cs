/*
 * One food slot in an order frame: AddFood places the food's model under the slot with a sorting
 * order above the UI canvas and triggers "show". RemoveFood triggers "hide", or deactivates the
 * slot at once when it is empty. OnRemoveEnded then clears the models and deactivates the slot.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using JALDATIX;

public class OrderFrameFood : MonoBehaviour
{
    public Animator m_Animator;
    public GameObject m_FoodRoot;
    public float m_Duration = 1.2f;
    public UnityEngine.UI.Image m_FlagImage;
    public GameObject m_SpecialObject;
    public bool isSpecial;
    Food food;

    public Transform FoodRoot
    {
        get { return m_FoodRoot.transform; }
    }

    public void AddFood(Food food, int uiOrder, bool isSpecial)
    {
        this.isSpecial = isSpecial;
        if (m_SpecialObject)
            m_SpecialObject.SetActive(isSpecial);

        // Special slots show only the special marker, and no food model is placed.
        if (isSpecial)
            return;

        // The same food id is ignored. A different id is logged, but the new food still replaces
        // the reference and adds another model.
        if (this.food != null)
        {
            if (this.food.data.id == food.data.id)
            {
                return;
            }
            else
            {
                Debug.LogErrorFormat("Error: Order Frame already has food. old id = {0}, new id = {1}", this.food.data.id, food.data.id);
            }
        }

        this.food = food;

        GameObject foodObject = food.GetFoodObj(1);

        {
            foodObject.transform.SetParent(FoodRoot);
            foodObject.transform.Reset();
            var edgeRender = GameObject_MonoBehaviour.GetOrCreateComponent<UnityEngine.Rendering.SortingGroup>(foodObject);
            // The sorting group makes the 3D model draw one step above the UI canvas order. The
            // outline manager is set higher, at the canvas order plus 5.
            edgeRender.sortingOrder = uiOrder + 1;
            if (OutlineManager.Instance != null)
            {
                OutlineManager.Instance.SortingOrder = uiOrder + 5;
            }
        }

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        m_Animator.SetTrigger("show");
    }

    [ContextMenu("Remove Food")]
    public void RemoveFood()
    {
        food = null;

        // A slot with a model or a special marker plays the hide animation first. An empty slot
        // has nothing to animate, so it is deactivated directly.
        if (m_FoodRoot.transform.childCount > 0 || isSpecial)
        {
            m_Animator.SetTrigger("hide");
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void OnRemoveEnded()
    {
        GameObjectVisitor.RemoveAllChildren(m_FoodRoot);

        if (m_SpecialObject)
            m_SpecialObject.SetActive(false);

        m_FlagImage.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the flag image for m_Duration seconds, which defaults to 1.2. It then waits one more
    /// frame, deactivates the slot, and marks the outline manager dirty.
    /// </summary>
    IEnumerator OnFoodRemoved()
    {
        GameObjectVisitor.RemoveAllChildren(m_FoodRoot);
        if (m_SpecialObject)
            m_SpecialObject.SetActive(false);

        m_FlagImage.gameObject.SetActive(true);

        yield return new WaitForSeconds(m_Duration);

        m_FlagImage.gameObject.SetActive(false);

        yield return null;

        gameObject.SetActive(false);

        if (OutlineManager.Instance != null)
        {
            OutlineManager.Instance.SetDirty();
        }
    }
}
