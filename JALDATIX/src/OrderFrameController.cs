/*
 * Drives one customer order frame: the patience bar, the food slots, the like and double-coin
 * markers, a low-patience warning, and an animator whose int "state" parameter moves between open,
 * idle, click and close. Start puts the frame into the open state. Animation callbacks return it
 * to idle, and Close either plays the close state or destroys it at once. OnFoodChanged keeps the
 * slots in step with the foods still wanted. It returns the screen positions of slots that were
 * just emptied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JALDATIX;

public class OrderFrameController : CanvasItemPositionFitter
{
    public Animator m_Animator;
    public PatienceBarController m_PatienceBar;
    public OrderFrameFood[] m_Foods;
    public Button m_FrameButton;
    public Action onFrameClicked;
    public GameObject center;
    public GameObject combo;
    public GameObject m_LikeObject;
    public GameObject m_DoubleObject;
    public GameObject m_WarningObject;

    /// <summary>
    /// Forwarded to each slot's AddFood. Special slots show a marker instead of a food model.
    /// </summary>
    public bool IsSpecial { get; set; }

    int state; // 0:show 1:open 2:close 3:click
    /// <summary>
    /// Holds the first food list passed to OnFoodChanged. Each later call is matched against this
    /// list.
    /// </summary>
    List<Food> foodList = new List<Food>();
    int canvasOrder;

    void Start()
    {
        m_FrameButton.onClick.AddListener(OnFrameClicked);

        // 设置喜欢标志位置
        if (LevelManager.Instance.GetGameBehaviour().GetLevelResult().Goal == GoalMode.Like)
        {
            float barheight = m_PatienceBar.GetComponent<RectTransform>().rect.height;
            Vector3 pos = m_LikeObject.transform.localPosition;
            // Places the like marker at likeRatio along the bar, measured from its centre. For
            // example, a 200 px bar with likeRatio 0.7 gives y = 40.
            pos.y = barheight * (Singleton<Globals>.Instance.V.likeRatio - 0.5f);
            m_LikeObject.transform.localPosition = pos;
        }
        else
        {
            m_LikeObject.SetActive(false);
        }

        if (m_DoubleObject != null)
        {
            m_DoubleObject.SetActive(Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo().UseDoubleCoins);
        }

        // The state field starts at 0, and SetState skips repeats, so the open state must be set
        // explicitly here.
        SetState(1);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        onFrameClicked = null;
    }

    public List<Vector3> OnFoodChanged(List<Food> foods)
    {
        List<Vector3> emptyPositions = new List<Vector3>();

        // Only the first call fills foodList, hides unused slots, and reads the parent canvas's
        // sorting order for the food models.
        if (foodList.Count <= 0)
        {
            foodList.AddRange(foods);

            for (int i = foodList.Count; i < m_Foods.Length; i++)
            {
                m_Foods[i].RemoveFood();
            }

            Canvas canvas = GetComponentInParent<Canvas>();
            if (canvas != null)
            {
                canvasOrder = canvas.sortingOrder;
            }
        }

        // 刷新
        int j = 0;
        // Walks the original list and the new list in order. A slot stays while its food id
        // matches the next remaining food. Otherwise it is emptied and set to null, so later calls
        // skip it. For example, [A,B,C] with [A,C] keeps A and C and empties B. m_Foods must have
        // at least foodList.Count entries.
        for (int i = 0; i < foodList.Count; i++)
        {
            if (m_Foods[i] == null)
            {
                continue;
            }
            if (j < foods.Count && foodList[i].data.id == foods[j].data.id)
            {
                m_Foods[i].AddFood(foodList[i], canvasOrder, IsSpecial);
                ++j;
            }
            else
            {
                m_Foods[i].RemoveFood();
                emptyPositions.Add(m_Foods[i].FoodRoot.position);
                m_Foods[i] = null;
            }
        }

        return emptyPositions;
    }

    public void OnPatienceChanged(float percent, PatienceStage stage)
    {
        m_PatienceBar.OnPatienceChanged(percent, stage);
        if (LevelManager.Instance.GetGameBehaviour().GetLevelResult().Goal == GoalMode.Like)
        {
            m_LikeObject.SetActive(percent >= Singleton<Globals>.Instance.V.likeRatio);
        }

        // The warning turns on below 0.45 and off above 0.45. At exactly 0.45 it keeps its current
        // state.
        if (percent < 0.45f && !m_WarningObject.activeSelf)
        {
            m_WarningObject.SetActive(true);
        }
        else if (percent > 0.45f && m_WarningObject.activeSelf)
        {
            m_WarningObject.SetActive(false);
        }
    }

    public void Close(bool playAnimation)
    {
        if (playAnimation == true && m_Animator != null)
        {
            SetState(2);
        }
        else
        {
            // With no animator, or when no animation is requested, the frame is destroyed at once.
            Destroy(gameObject);
        }
    }

    public void OnClosedAnimationEnded()
    {
        Destroy(this.gameObject);
    }

    public void OnFrameClicked()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        if (onFrameClicked != null)
        {
            onFrameClicked();
        }

        // The click animation only starts from idle, so clicks during opening or closing do not
        // interrupt those states.
        if (state == 0)
        {
            SetState(3);
        }
    }

    public void OnClickEnded()
    {
        // These end handlers move to idle only from their own state, so a late event cannot undo a
        // close that started meanwhile.
        if (state == 3)
        {
            SetState(0);
        }
    }

    public void OnOpenEnded()
    {
        if (state == 1)
        {
            SetState(0);
        }
    }

    void SetState(int s)
    {
        if (state == s)
        {
            return;
        }
        state = s;
        if (m_Animator != null)
        {
            m_Animator.SetInteger("state", state);
        }
    }
}
