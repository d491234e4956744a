/*
 * Runs one level's lifecycle. GameBehaviour.OnGameInit sets the lose-retry buff, builds the
 * LevelResult record and charges entry energy. The subclasses then create a count-limited or
 * time-limited customer manager. While the level is active, the pause/resume, update, touch and
 * checkout hooks are forwarded to that manager or read from its customers. OnFinishGame clears it.
 * LevelPropsEffectRoot loads one to four LevelPropsEffect prefabs one after another, parents them
 * into its three-slot or four-slot layout and destroys them all when its animation ends. LevelInfo
 * splits a level id into logic level and stage.
 */
using JALDATIX.LevelBuff;
using JALDATIX.LevelLogic.UI.LevelGoal;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class GameBehaviour
{
	/// <summary>
	/// Set by ValidateEnterGame from the player buff cost, only when energy is actually charged; it
	/// keeps its previous value when entry is free.
	/// </summary>
	public int CostEnergy;

	protected TableLevel m_LevelData;

	protected CustomerManagerBase m_CustomerManage;
	protected LevelResult m_levelResult;

	protected LevelHeadLeftController m_LevelHeader;
	protected LevelHeadRightController m_RightHeader;
	protected LevelCurrencyController m_CurrencyController;

	/// <summary>
	/// Becomes true in OnGameStart, and it stays true; until then OnGameRunning does not update the
	/// customer manager.
	/// </summary>
	private bool m_IsGameStart = false;

	/// <summary>
	/// Subclasses call this before they create m_CustomerManage, so nothing here may touch the
	/// manager. It fills m_levelResult, which the subclasses then extend with CountLimit or
	/// TimeLimit.
	/// </summary>
	public virtual void OnGameInit(TableLevel levelData, int levelId)
	{
		// Normal levels register the lose-retry generator and log its ratio to two decimals, for
		// example 1.5 becomes "1.50". Bonus levels unregister it and log "0".
		if (!Singleton<BackgroundDataManager>.Instance.IsBonusLevel)
		{
			LoseRetryLevelBuffGenerator lrlevelBuffGenerator = new LoseRetryLevelBuffGenerator();
			lrlevelBuffGenerator.Init(levelData);
			LevelBuffManager.Instance.RegisterGenerator(lrlevelBuffGenerator);
			LevelManager.Instance.StatisticData.extra_data.addition_coefficient = LevelBuffManager.Instance.
				GetBuffRatio(typeof(LoseRetryLevelBuffGenerator)).ToString("F2");
		}
		else
		{
			LevelBuffManager.Instance.UnregisterGenerator(typeof(LoseRetryLevelBuffGenerator));
			LevelManager.Instance.StatisticData.extra_data.addition_coefficient = "0";
		}

		m_LevelData = levelData;

		m_levelResult = new LevelResult
		{
			MapId = LevelManager.Instance.m_Map.mapId,
			LevelId = m_LevelData.id,
			Mode = (GameMode)m_LevelData.mode,
			Goal = (GoalMode)m_LevelData.goal,
			GoalValue = m_LevelData.goalValue,
			Target = TableManager.GetLevelTarget(item => item.value == m_LevelData.target)
		};

		// The boolean result is not used here. A refusal only shows up as the buy-life popup
		// opened inside ValidateEnterGame.
		ValidateEnterGame();
	}

    /// <summary>
    /// Starts three asynchronous UI loads. m_LevelHeader and m_RightHeader stay null until their
    /// callbacks run, which is why the header methods below check them for null.
    /// </summary>
    public virtual void OnGameShowBeginUI()
	{
        LevelManager.Instance.levelPreLoader.GetLevelUI("Level/Prefabs/main_left", (obj) =>
		{
			m_LevelHeader = obj.GetComponent<LevelHeadLeftController>();
			UIManager.Instance.OpenLevelWindow(obj, m_LevelData);
		});
		LevelManager.Instance.levelPreLoader.GetLevelUI("Level/Prefabs/main_right", (rObj) =>
		{
			m_RightHeader = rObj.GetComponent<LevelHeadRightController>();
			UIManager.Instance.OpenLevelWindow(rObj);
            // Maps with id 1 or 2 get a NotForceGuideForLevel component on the right header; later
            // maps do not.
            if (LevelManager.Instance.m_Map.mapId <= 2)
            {
                rObj.GetOrCreateComponent<NotForceGuideForLevel>();
            }
		});
	    var levelDesign = LevelManager.Instance.CurrentWorlMap.GetTableLevelByStageId(LevelManager.m_LevelId);
	    bool isHard = levelDesign.IsHard();
	    // Bonus levels load the bonus goal prefab. Every other level resolves to the same goal
	    // path, whether or not it is hard.
	    string resPath = Singleton<BackgroundDataManager>.Instance.IsBonusLevel
	        ? "Level/Prefabs/goal_bonus"
	        : isHard ? "Level/Prefabs/goal" : "Level/Prefabs/goal";
	    
        LevelManager.Instance.levelPreLoader.GetLevelUI(resPath, goal =>
	    {
	        UIManager.Instance.OpenPopWindow(goal, LevelGoalController.GoalType.ShowGoal);
	    });
	}

    public CustomerManagerBase GetCustomerManager()
	{
		return m_CustomerManage;
	}

	public LevelHeadLeftController GetLevelHeadLeftController()
	{
		return m_LevelHeader;
	}

	/// <summary>
	/// Sums Estimate over the bar customers that still have an order open, giving the goal progress
	/// that has not been paid yet. It needs m_CustomerManage to be set, so it only works after a
	/// subclass OnGameInit and before OnFinishGame.
	/// </summary>
	public int GetUncheckedScores()
	{
		int scores = 0;
		List<AICustomer> list = m_CustomerManage.GetBarCustomerList();
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].customer != null && list[i].customer.IsOrderState())
			{
				scores += Estimate(list[i].customer);
			}
		}
		return scores;
	}

	public virtual void OnGamePrepare()
	{

	}

	public virtual void OnGameStart()
	{
		m_IsGameStart = true;
	}

	/// <summary>
	/// The customer manager only advances when it exists and OnGameStart has run.
	/// </summary>
	public virtual void OnGameRunning(float dt)
	{
		if (m_CustomerManage != null && m_IsGameStart)
		{
			m_CustomerManage.Update(dt);
		}
	}

	public virtual void OnGameTimeLinePause()
	{
		if (m_CustomerManage != null)
		{
			m_CustomerManage.PauseTimeline();
		}
	}

	public virtual void OnGameTimeLineResume()
	{
		if (m_CustomerManage != null)
		{
			m_CustomerManage.ResumeTimeline(0f);
		}
	}

	public virtual void OnGameCustomerPause(bool isAnimationPaused = false)
	{
		if (m_CustomerManage != null)
		{
			m_CustomerManage.PauseCustomer(isAnimationPaused);
		}
	}

	public virtual void OnGameCustomerResume(bool isAnimationResumed = false)
	{
		if (m_CustomerManage != null)
		{
			m_CustomerManage.ResumeCustomer(isAnimationResumed);
		}
	}

	public virtual void OnGameCustomerAIPause()
	{
		if (m_CustomerManage != null)
		{
			m_CustomerManage.PauseAI();
		}
	}

	public virtual void OnGameCustomerAIResume()
	{
		if (m_CustomerManage != null)
		{
			m_CustomerManage.ResumeAI();
		}
	}

	public virtual void OnGameEnd()
	{

	}

	public virtual void OnShowResult()
	{
	}

	/// <summary>
	/// Setting the manager to null turns the later pause, resume, touch and update forwards into
	/// no-ops. CheckGameEnd, IsAllCustomerLeaved and GetUncheckedScores still dereference the
	/// manager without a check.
	/// </summary>
	public virtual void OnFinishGame()
	{
		if (m_CustomerManage != null)
		{
			m_CustomerManage.Clear();
			m_CustomerManage = null;
		}
	}

	/// <summary>
	/// Returns true and charges nothing while the first level is not yet passed. Otherwise it tries
	/// to spend the buffed energy cost; on failure it opens the buy-life store popup and returns
	/// false.
	/// </summary>
	public virtual bool ValidateEnterGame()
	{
		if (!GameUtils.IsPassLevel(Globals.Instance.V.firstLevelId, true))
		{
			return true;
		}

		CostEnergy = PlayerBuffManager.Instance.GetEnergyCost();
		if (EnergyManager.Instance.CostEnergy(CostEnergy, "play_level"))
		{
			return true;
		}
		else
		{
			UIManager.Instance.OpenPopWindow("store/Prefabs/Buy_life", null, null, null, false);
			return false;
		}
	}

	/// <summary>
	/// Works out the coins one customer pays and updates the level statistics. The tip is applied
	/// to every checkout, but only customers with an empty order count as completed.
	/// </summary>
	public virtual int OnCheckout(Customer customer)
	{
		float prop = 0f;

		int baseReward = customer.foodPrice;
		float patientReward = customer.patientReward;
		float patiencePercent = customer.GetPatiencePercent();
		// prop is always 0 here. Example: foodPrice 10, patientReward 0.5, patience 0.75 gives 10
		// × 0.5 × 0.75 = 3.75, which rounds to tip 4 and total 14. A result of x.5 rounds away
		// from zero.
		int tipReward = (int)Math.Round(baseReward * (patientReward + prop) * patiencePercent, MidpointRounding.AwayFromZero);
		int totalReward = baseReward + tipReward;

		if (tipReward > 0)
		{
			customer.hasTip = true;
			m_levelResult.Tip += tipReward;
		}

		Debug.LogFormat("QA-DEBUG: per_ordercoin:[total:{0} dish:{1} tips:{2} patient:{3} props:{4}]", totalReward, baseReward, tipReward, patiencePercent, prop);
		GameLog.LevelEndInfo statisticData = LevelManager.Instance.StatisticData;
		if (customer.IsOrderEmpty())
		{
			statisticData.customer_complete_count++;
		}

		// Satisfaction is added on every checkout but divided only by completed customers.
		// Example: two completed checkouts at 0.8 and 0.6 give 1.4 / 2 = 0.7. The zero check keeps
		// the average unchanged until the first completion.
		statisticData.SatisfySum += patiencePercent;
		if (statisticData.customer_complete_count != 0)
		{
			statisticData.average_satisfy = statisticData.SatisfySum / (float)statisticData.customer_complete_count;
		}
		switch (LevelManager.m_LevelId)
		{
			case 1011:
				{
					if (statisticData.customer_complete_count == 1)
					{
						Singleton<LogMan>.Instance.UserStepRecord(UserStepType.FirstClickCustomer, true);
					}
					if (statisticData.customer_complete_count >= 1 && statisticData.customer_complete_count <= 5)
					{
						// Completion counts 1 to 5 map to step values 1410 to 1450; for example,
						// count 3 gives 1400 + 30 = 1430.
						Singleton<LogMan>.Instance.UserStepRecord((UserStepType)(1400 + statisticData.customer_complete_count * 10), true);
					}
					if (statisticData.customer_complete_count >= 1 && statisticData.customer_complete_count <= 6)
					{
						string[] array = new string[]
						{
							"Guest_1_Lv1",
							"Guest_2_Lv1",
							"Guest_3_Lv1",
							"Guest_4_Lv1",
							"Guest_5_Lv1",
							"Guest_6_Lv1"
						};
						// The array is indexed with count minus 1, so counts 1 to 6 pick the six
						// names in order and larger counts log nothing.
						FBUserStep.FBSetp(array[statisticData.customer_complete_count - 1]);
					}
					break;
				}
			case 1021:
				{
					if (statisticData.customer_complete_count == 1)
					{
						Singleton<LogMan>.Instance.UserStepRecord(UserStepType.SecondClickCustomer, true);
					}
					break;
				}
			default:
				{
					break;
				}
		}

		return totalReward;
	}

	/// <summary>
	/// Predicts what a customer is worth toward the level goal without touching statistics or
	/// m_levelResult. Goals other than Coin and Like score 0.
	/// </summary>
	public virtual int Estimate(Customer customer)
	{
		if (customer == null)
		{
			return 0;
		}
		switch (m_levelResult.Goal)
		{
			default:
				return 0;
			case GoalMode.Coin:
				{
					int scores2 = 0;
					if (customer.IsOrderEmpty())
					{
						float prop = 0f;

						int baseReward = customer.foodPrice;
						float patientReward = customer.patientReward;
						float patiencePercent = customer.GetPatiencePercent();
						int tipReward = (int)Math.Round(baseReward * (patientReward + prop) * patiencePercent, MidpointRounding.AwayFromZero);
						int totalReward = baseReward + tipReward;
						scores2 = totalReward;
					}
					else
					{
						scores2 = customer.foodPrice;
					}
					// Hungry customers count double. Example: a completed order worth 14 coins is
					// estimated at 28.
					if (customer.IsHungry)
					{
						scores2 *= 2;
					}
					return scores2;
				}
			case GoalMode.Like:
				{
					// A Like is counted only when the order is empty and patience is at least
					// Globals likeRatio; otherwise the customer scores 0.
					if (customer.IsOrderEmpty() &&
						customer.GetPatiencePercent() >= Globals.Instance.V.likeRatio)
					{
						return 1;
					}
					return 0;
				}
			case GoalMode.Dish:
				return 0;
		}
	}

	public bool CheckGameEnd()
	{
		return m_CustomerManage.IsCloseDoor();
	}

	/// <summary>
	/// Offers the touch to each customer in list order and stops at the first one that reports a
	/// hit, so at most one customer takes a touch begin.
	/// </summary>
	public void OnTouchBegan(Vector3 worldPosition)
	{
		if (m_CustomerManage == null)
		{
			return;
		}
		List<AICustomer> list = m_CustomerManage.GetCustomerList();
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].OnTouchBegan(worldPosition))
			{
				break;
			}
		}
	}

	/// <summary>
	/// Every customer receives the touch end. Once one reports a hit, the customers after it
	/// receive alreadyHit as true.
	/// </summary>
	public void OnTouchEnded(Vector3 worldPosition, bool alreadyHit)
	{
		if (m_CustomerManage == null)
		{
			return;
		}
		List<AICustomer> list = m_CustomerManage.GetCustomerList();
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].OnTouchEnded(worldPosition, alreadyHit))
			{
				alreadyHit = true;
			}
		}
	}

	public TableLevel GetLevelData()
	{
		return m_LevelData;
	}

	public LevelResult GetLevelResult()
	{
		return m_levelResult;
	}

	public virtual bool ForceAllCustomerLeave()
	{
		return false;
	}

	public bool IsAllCustomerLeaved()
	{
		return m_CustomerManage.IsAllCuntomerLeaved();
	}

	public void HideHeaderUI()
	{
		if (m_LevelHeader != null && m_LevelHeader.gameObject != null)
		{
			m_LevelHeader.gameObject.SetActive(false);
		}

		if (m_RightHeader != null && m_RightHeader.gameObject != null)
		{
			m_RightHeader.gameObject.SetActive(false);
		}
	}

	public void ShowHeaderUI()
	{
		if (m_LevelHeader != null && m_LevelHeader.gameObject != null)
		{
			m_LevelHeader.gameObject.SetActive(true);
		}

		if (m_RightHeader != null && m_RightHeader.gameObject != null)
		{
			m_RightHeader.gameObject.SetActive(true);
		}
	}

	public void PlayTargetAnimation(int state, Action<int> onAnimationEnded = null)
	{
		if (m_LevelHeader != null)
		{
			m_LevelHeader.PlayTargetAnimation(state, onAnimationEnded);
		}
	}

    public GameObject GetTargetObj()
    {
        return m_LevelHeader.m_TargetAnimator.gameObject;
    }

	public void PlayTargetFlyInAnim(Action<int> onAnimationEnded)
	{
		if (m_LevelHeader != null)
		{
			m_LevelHeader.PlayTargetFlyInAnim(onAnimationEnded);
		}
	}

	public void PlayTargetFlyOutAnim(Action<int> onAnimationEnded)
	{
		if (m_LevelHeader != null)
		{
			m_LevelHeader.PlayTargetFlyOutAnim(onAnimationEnded);
		}
	}

}
/// <summary>
/// Count-limited mode. The level ends after the timeline's customers are served, and that total is
/// also stored as the result's CountLimit.
/// </summary>
public class GameBehaviourCountLimit : GameBehaviour
{
	public override void OnGameInit(TableLevel levelData, int levelId)
	{
		base.OnGameInit(levelData, levelId);

		// The manager is created only after base.OnGameInit has built m_levelResult, because the
		// next lines write into that result.
		m_CustomerManage = new CustomerManagerCountLimit();
		m_CustomerManage.IniData(LevelManager.Instance.CurrentWorlMap.tableManager.GetTimelineByID(levelId));

		(m_CustomerManage as CustomerManagerCountLimit).CustomerCount = m_CustomerManage.GetTotalCustomerCount();

		m_levelResult.CountLimit = m_CustomerManage.GetTotalCustomerCount();
	}

	public override void OnGameEnd()
	{
		LevelManager.Instance.RemoveAllCustomerBill();
	}

	public override bool ForceAllCustomerLeave()
	{
		return m_CustomerManage.ForceAllCuntomerLeave(true);
	}
}
/// <summary>
/// Time-limited mode. The table timeout, after any goal-specific time buff, is handed to the
/// manager and recorded as the result's TimeLimit.
/// </summary>
public class GameBehaviourTimeLimit : GameBehaviour
{
	private int m_levelTime;

	public override void OnGameInit(TableLevel levelData, int levelId)
	{
		base.OnGameInit(levelData, levelId);

		m_levelTime = levelData.timeout;
		// A goal value of 2 goes through the dish more-time buff and 3 through the like more-time
		// buff; any other goal keeps the table timeout unchanged.
		if (levelData.goal == 2)
		{
            m_levelTime = LevelBuffManager.Instance.GetDishMoreTimeBuffedValue(m_levelTime);
        }
		else if (levelData.goal == 3)
        {
            m_levelTime = LevelBuffManager.Instance.GetLikeMoreTimeBuffedValue(m_levelTime);
        }

		m_CustomerManage = new CustomerManagerTimeLimit();
		m_CustomerManage.IniData(LevelManager.Instance.CurrentWorlMap.tableManager.GetTimelineByID(levelId));

		(m_CustomerManage as CustomerManagerTimeLimit).LevelTime = m_levelTime;

		m_levelResult.TimeLimit = m_levelTime;
	}

	public override bool ForceAllCustomerLeave()
	{
		return m_CustomerManage.ForceAllCuntomerLeave(false);
	}

	public override void OnGameEnd()
	{
		LevelManager.Instance.RemoveAllCustomerBill();
	}
}
/// <summary>
/// RequireComponent makes Unity add a SortingGroup, so the GetComponent calls below find one.
/// </summary>
[RequireComponent(typeof(SortingGroup))]
public class LevelPropsEffect : MonoBehaviour
{
	private Action onAnimationEnded;

	private void Start()
	{

	}

	/// <summary>
	/// Parents the effect under the shared effect layer without keeping its world position, then
	/// places it at the given world position. It stores the callback that OnAnimationEnded will
	/// invoke.
	/// </summary>
	public void Play(Vector3 position, int order, Action onAnimationEnded)
	{
		transform.SetParent(UIRoot.Instance.m_Effect, false);
		this.onAnimationEnded = onAnimationEnded;
		transform.position = position;
		GetComponent<SortingGroup>().sortingOrder = order;
	}

	/// <summary>
	/// Used by LevelPropsEffectRoot to seat an effect in one of its slot transforms and give it the
	/// root's sorting order.
	/// </summary>
	public void SetParent(Transform parent, int order)
	{
		transform.SetParent(parent, false);
		transform.Reset();
		GetComponent<SortingGroup>().sortingOrder = order;
	}

	public void OnAnimationEnded()
	{
		if (onAnimationEnded != null)
		{
			onAnimationEnded();
		}
	}

	public void DestroySelf()
	{
		if (gameObject != null)
		{
			Destroy(gameObject);
		}
	}
}
/// <summary>
/// Groups one to four loaded effects. One or three effects use the ThreeObjs slots, and two or four
/// use the FourObjs slots.
/// </summary>
public class LevelPropsEffectRoot : MonoBehaviour
{
    public enum RootType
    {
        Zero,
        One,
        Two,
        Three,
        Four
    }

    List<LevelPropsEffect> m_Effects = new List<LevelPropsEffect>();

    [Header("3 obj")]
    public GameObject ThreeObjRoot;
	public List<GameObject> ThreeObjs;

    [Header("4 obj")]
    public GameObject FourObjRoot;
	public List<GameObject> FourObjs;

	public Animator Animator;

	private Action m_OnAnimationEnded;
	private RootType m_Type;

	/// <summary>
	/// Reads m_Type, so the animator state is only chosen if Play set the type before Unity calls
	/// Start. The default type Zero leaves the state untouched.
	/// </summary>
	private void Start()
	{
		switch (m_Type)
		{
			case RootType.One:
			case RootType.Three:
				Animator.SetInteger("state", 3);
				break;
			case RootType.Two:
			case RootType.Four:
				Animator.SetInteger("state", 4);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// An empty name list does nothing at all: the callback is not stored and the object is not
	/// moved.
	/// </summary>
	public void Play(List<string> effectNames, Vector3 position, int order, Action onAnimationEnded)
	{
		if (effectNames.Count > 0)
		{
			// The enum values match their counts, so three names give RootType.Three.
			m_Type = (RootType)effectNames.Count;
			m_OnAnimationEnded = onAnimationEnded;
			transform.SetParent(UIRoot.Instance.m_Effect, false);
			transform.position = position;

			LoadEffect(effectNames, () =>
			{
				switch (m_Type)
				{
					case RootType.One:
						{
							m_Effects[0].SetParent(ThreeObjs[0].transform, order);
						}
						break;
					case RootType.Two:
						{
							m_Effects[0].SetParent(FourObjs[0].transform, order);
							m_Effects[1].SetParent(FourObjs[1].transform, order);
						}
						break;
					case RootType.Three:
						{
							m_Effects[0].SetParent(ThreeObjs[0].transform, order);
							m_Effects[1].SetParent(ThreeObjs[1].transform, order);
							m_Effects[2].SetParent(ThreeObjs[2].transform, order);
						}
						break;
					case RootType.Four:
						{
							m_Effects[0].SetParent(FourObjs[0].transform, order);
							m_Effects[1].SetParent(FourObjs[1].transform, order);
							m_Effects[2].SetParent(FourObjs[2].transform, order);
							m_Effects[3].SetParent(FourObjs[3].transform, order);
						}
						break;
				}
				// Only one slot root stays active, chosen by whether the effect count is odd or
				// even.
				ThreeObjRoot.gameObject.SetActive(m_Type == RootType.One || m_Type == RootType.Three);
				FourObjRoot.gameObject.SetActive(m_Type == RootType.Two || m_Type == RootType.Four);
			});
		}
	}

	/// <summary>
	/// Loads the effects one at a time, each load starting in the previous one's callback, until
	/// Pop has used up the list. The list passed in is consumed, and m_Effects fills in the order
	/// the names are popped.
	/// </summary>
	private void LoadEffect(List<string> effectNames, Action callBack)
	{
		if (effectNames.Count == 0)
		{
			callBack();
			return;
		}

		// The order in which Pop yields names decides which slot each effect lands in, because
		// Play assigns m_Effects by index.
		ResourceManager.LoadLevelObject(effectNames.Pop(), (obj) =>
		{
			LevelPropsEffect effect = obj.GetComponent<LevelPropsEffect>();
			m_Effects.Add(effect);
			LoadEffect(effectNames, callBack);
		});
	}

	/// <summary>
	/// Runs the stored callback first, then destroys every child effect and finally this root.
	/// </summary>
	public void OnAnimationEnded()
	{
		if (m_OnAnimationEnded != null)
		{
			m_OnAnimationEnded();
		}
		m_Effects.ForEach(obj => obj.DestroySelf());
		DestroySelf();
	}

	public void DestroySelf()
	{
		if (gameObject != null)
		{
			Destroy(gameObject);
		}
	}
}
/// <summary>
/// Holds a level id together with the logic level and stage that GameUtils derives from it.
/// </summary>
public class LevelInfo
{
	public int Id { get; set; }
	public int Level { get;  set; }
	public int Stage { get;  set; }

	/// <summary>
	/// Reset can reuse an existing instance; Parse builds a new one through the same call.
	/// </summary>
	public void Reset(int levelId)
	{
		Id = levelId;
		Level = GameUtils.GetLogicLevelId(levelId);
		Stage = GameUtils.GetLevelStageId(levelId);
	}

	public static LevelInfo Parse(int levelId)
	{
		var info = new LevelInfo();
		info.Reset(levelId);
		return info;
	}
}
