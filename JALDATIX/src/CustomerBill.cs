/*
 * Turns a served customer's payment into a flying reward effect that adds the bill's score to the
 * level result. ShowPayFrame picks where the effect starts, records the score and customer flags,
 * then closes the bill. CloseBill frees the dine area and loads an effect chosen by mode, and that
 * effect's landing calls AddScore. AddScore adds the score through AddScoreImpl and then asks
 * LevelManager to remove this bill. AbortBill sets a flag that turns the scoring step into a
 * no-op.
 */
using UnityEngine;

public class CustomerBill
{
    private DineArea    m_Dine;
    private int         m_Score;
    private bool        m_HasTip;
    private bool        m_IsVipServed;
    private bool        isAbort;
    private bool        isClosed = false;
    /// <summary>
    /// This is set only by the two-argument ShowPayFrame, from the customer's hunger. In Coin mode
    /// it spawns a second coin effect, so the score is added twice.
    /// </summary>
    private bool        isSpecial = false;

    private Vector3 _position = Vector3.zero;

    private GoalMode    mode;
    private int m_DinePos = -1;

    public CustomerBill(GoalMode mode, DineArea dine, int dinePos)
    {
        this.mode = mode;
        m_Dine = dine;
        m_DinePos = dinePos;
    }
    
    public bool IsReady() { return true; }

    public Vector3 Position
    {
        get { return _position; }
        set { _position = value; }
    }

    public bool IsAutoClaim
    {
        get { return true; }
    }

    /// <summary>
    /// Hungry customers count double.
    /// </summary>
    public int EstimateScore
    {
        get
        {
            // For example, a hungry customer with score 15 estimates 30. In Coin mode that matches
            // the two AddScoreImpl calls, one from the extra coin and one from the main effect.
            // Other modes add 15 only once.
            return isSpecial ? m_Score * 2 : m_Score;
        }
    }

    public void ShowPayFrame(Customer customer, int score)
    {
        isSpecial = customer.IsHungry;
        Vector3 showPos = Vector3.zero;
        // In Like mode the effect starts at the customer's order-like position. Other modes start
        // it two tile heights above the customer, so a tileHeight of 0.5 lifts it by 1 unit.
        if (mode == GoalMode.Like)
        {
            showPos = customer.GetOrderLikePosition();
        }
        else
        {
            showPos = customer.Position;
            showPos.y += LevelManager.Instance.m_Map.data.tileHeight * 2;
        }
        ShowPayFrame(customer, score, showPos);
    }

    public void ShowPayFrame(Customer customer, int score,Vector3 position)
    {
        Position = position;
        m_Score = score;
        m_HasTip = customer.hasTip;
        m_IsVipServed = customer.IsVipServed;

        // The bill closes at once, since IsAutoClaim is always true.
        CloseBill();

        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_OrderShow);
    }

    
    /// <summary>
    /// This replaces the dine area that CloseBill and AbortBill later free with Leave.
    /// </summary>
    public void SetMoveNumber(DineArea area)
    {
        m_Dine = area;
    }

    /// <summary>
    /// The dine area is freed at once. A bill whose effect is already flying still lands and is
    /// removed.
    /// </summary>
    public void AbortBill()
    {
        if (m_Dine != null)
        {
            m_Dine.Leave();
        }
        isAbort = true;
    }

    public void CloseBill()
    {
        // Guards against a second close that would free the dine area again and spawn another
        // effect.
        if (isClosed)
            return;
        isClosed = true;

        if (m_Dine != null)
            m_Dine.Leave();

        string resPath;
        if (mode == GoalMode.Coin)
        {
            // Only Coin mode also opens a floating text window at the bill position, and m_Score
            // is passed to it.
            Singleton<UIManager>.Instance.OpenLevelWindow("Level/Prefabs/add_font", (obj) =>
            {
                obj.transform.Reset();
                obj.transform.position = Position;
            }, m_Score);

            resPath = "effect_money";
            SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_AimCoin);
        }
        else if (mode == GoalMode.Dish)
        {
            resPath = "ck7_main_plate";
            SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_AimDish);
        }
        else
        {
            resPath = "ck7_main_like";
            SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_AimGood);
        }

        ResourceManager.LoadLevelUI(resPath, delegate(GameObject obj)
        {
			if (obj != null)
			{
                var winCoinController = LevelManager.Instance.GetGameBehaviour().GetLevelHeadLeftController();
                if (winCoinController != null)
                {
                    var endPos = winCoinController.GetFlyEndPosition();

                    // for special
                    if(mode == GoalMode.Coin && isSpecial)
                    {
                        // The extra coin is a copy of the loaded effect, and its callback is
                        // AddScoreImpl alone. It adds the score after a 0.8 delay but does not
                        // remove the bill, which is left to the main effect.
                        GameObject special = GameObject.Instantiate(obj);
                        special.transform.SetParent(UIRoot.Instance.m_Effect, false);
                        special.transform.position = Position;
                        special.GetOrCreateComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = UIRoot.Instance.m_Effect.GetComponentInParent<Canvas>().sortingOrder;

                        var specialMoney = special.GetComponent<EffectMoney>();

                        specialMoney.CallBack = AddScoreImpl;
                        specialMoney.StartFlyPos = m_DinePos;
                        specialMoney.DelayFly(Position, endPos, 0.8f);
                    }

                    obj.transform.SetParent(UIRoot.Instance.m_Effect, false);
                    obj.transform.position = Position;
                    obj.GetOrCreateComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = UIRoot.Instance.m_Effect.GetComponentInParent<Canvas>().sortingOrder;
                    var effectMoney = obj.GetComponent<EffectMoney>();

                    effectMoney.StartFlyPos = m_DinePos;
                    if (mode == GoalMode.Like)
                    {
                        effectMoney.StartFly(Position, endPos, true);
                    }
                    else
                    {
                        effectMoney.StartFly(Position, endPos);
                    }
                    // The bill is removed when the main effect lands; when no UI or effect is
                    // present the score is added at once, so the bill is still freed.
                    effectMoney.CallBack += AddScore;
                }
				else
				{
					// Without a head-left controller there is no fly target, so the loaded effect
					// is thrown away.
					Object.Destroy(obj);
					AddScore();
				}
			}
			else
            {
                AddScore();
            }
		});
    }

    private void AddScoreImpl()
    {
        // An aborted bill still completes and is removed, but it adds no score.
        if (!isAbort)
        {
            LevelManager.Instance.GetGameBehaviour().GetLevelResult().AddScore(m_Score);
            var headLeftController = LevelManager.Instance.GetGameBehaviour().GetLevelHeadLeftController();
            if (headLeftController != null)
                headLeftController.OnProgressChanged();
            SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_AimArrive);
        }
    }

    /// <summary>
    /// This is reached along one path per closed bill: either the main effect's callback or one of
    /// the two fallbacks in CloseBill. The score is added before the bill is removed.
    /// </summary>
    private void AddScore()
    {
        AddScoreImpl();
        LevelManager.Instance.RemoveCustomerBill(this);
    }

}
