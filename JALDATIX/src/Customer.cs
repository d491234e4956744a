/*
 * Models one customer in a level. The constructor reads a timeline entry, picks a config and
 * avatar, and sets the patience limits. It also turns the entry's food ids into a sorted order
 * list and keeps a copy in originalOrders. Each tick DecPatience drains patience,
 * UpdatePatienceStage maps the resulting percent to a stage through config.patientSteps, and
 * OnPatienceChanged sends that stage to the renderer's emotion and the order frame. Each phase's
 * behaviour is left to a CustomerBarState set through ChangeState. The renderer, frames and
 * effects all load asynchronously, so each callback checks fields such as isLeaveEnded and
 * m_UseFullPatient before using what arrives.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using JALDATIX.LevelBuff;
using Spine.Unity;
using Spine;
using UnityEngine.Rendering;

public class Customer : LiteRole {
	public DineArea dineArea;
	public InOutData inOutData;
	public TableCustomer config;
	public TableCustomerAvatar avatar;
	public LevelTimelineItem timeline;

	public float patience = 0.0f;
	public float patienceSpeed = 0.0f;
	public float patientReward = 0.0f;
	/// <summary>
	/// Buffed upper bound; every patience percentage in this class is patience divided by this
	/// value through MaxPatience.
	/// </summary>
	int patienceMax = 0;

	public bool hadDiamondFood = false;
	public int foodPrice = 0;//美食节活动 只是用来统计食物价值
	private bool isLeaveEnded = false;

	/// <summary>
	/// Set by ForceLeave even when it returns false; it changes how Celebrate picks happy, stops
	/// OnDecPatienceOut from counting an unhappy customer, and makes NeedTryAgain return false.
	/// </summary>
	private bool isForceLeaved;
	public PatienceStage stage = PatienceStage.Happy;
	/// <summary>
	/// Foods still owed, removed as they are served; originalOrders keeps the full sorted list so
	/// NeedCheckout can compare the two counts.
	/// </summary>
	public List<Food> orders = new List<Food>();
	public List<Food> originalOrders = new List<Food>();
	protected CustomerBarState m_BarState = null;
	protected OrderFrameController orderFrame = null;

	protected ThinkFrameController thinkFrame = null;
	protected bool isThinking = false;
	/// <summary>
	/// While set, DecPatience counts m_FullPatientTime down instead of draining patience, and
	/// IsPatienceFull reports true.
	/// </summary>
	private bool m_UseFullPatient = false;
	private float m_FullPatientTime = 0.0f;
	private bool m_UseTryAgain = false;

	protected bool m_IsVip = false;
	public bool hasTip = false;

	/// <summary>
	/// Also forwards the order to the full-patience effect so it stays layered with the customer as
	/// it moves.
	/// </summary>
	public override int SortedOrder
	{
		set
		{
			base.SortedOrder = value;
			if(m_FullPatientEffect != null)
			{
				m_FullPatientEffect.SortedOrder = value;
			}
		}
	}
	public Customer(LevelTimelineItem timeline, bool isVip)
	{
		m_IsVip = isVip;
		this.timeline = timeline;
		int id = timeline.customerType;//角色类型随机
		var _tableLevel = LevelManager.Instance.CurrentWorlMap.GetTableLevelByStageId(LevelManager.m_LevelId);
		// A VIP uses the first config of type 1 and falls back to the timeline's customerType id
		// when there is none.
		if (m_IsVip)
		{
			config = TableManager.GetCustomer(item => item.type == 1);
            if (config == null)
            {
				config = TableManager.GetCustomerByID(id);
			}
		}
		else
		{
            config = TableManager.GetCustomerByID(id);
		}
		int avatarId = LevelManager.Instance.customerPool.RandomAvatar(config.avatars);
		// A negative pool result falls back to the config's first avatar id.
		if (avatarId < 0)
		{
			avatarId = config.avatars[0];
		}
		avatar = TableManager.GetCustomerAvatarByID(avatarId);
		// A positive patienceModify on the level table replaces config.maxPatience as the base
		// before the patience buff is applied.
		if (_tableLevel != null && _tableLevel.patienceModify > 0)
        {
			patienceMax = LevelBuffManager.Instance.GetPatienceBuffedValue(_tableLevel.patienceModify);
		}
        else
        {
			patienceMax = LevelBuffManager.Instance.GetPatienceBuffedValue(config.maxPatience);
		}
		// When the config's default equals its max, the customer starts at the buffed max, so a
		// buff that lifts 100 to 120 still starts it full at 120; otherwise it starts at the
		// unbuffed default.
		if(config.defaultPatience == config.maxPatience)
        {
			patience = patienceMax;
        }
        else
        {
			patience = config.defaultPatience;
		}
		// Only the first entries of decPatience and patientRewards are read here.
		patienceSpeed = config.decPatience[0];
		patientReward = config.patientRewards[0];
		for (int i = 0; i < timeline.foods.Length; i++) {

			Food food = new Food();
			food.data = LevelManager.Instance.CurrentWorlMap.tableManager.GetFoodByID(timeline.foods[i]);
			food.IsOrder = true;
			orders.Add(food);
		}
		if (orders.Count > 1)
			orders.Sort();

		// Copied after sorting, so both lists hold the same Food objects in the same order.
		originalOrders.AddRange(orders);

		// Sets the starting stage; no renderer exists yet, so the emotion update has nothing to
		// show until OnBorn calls it again.
		OnPatienceChanged();
	}

	public override float Speed
	{
		get
		{
			return config.speed;
		}
	}

	public float MaxPatience
	{
		get
		{
			return patienceMax;
		}
	}

    public bool IsVip
    {
        get
        {
			return m_IsVip;
        }
    }

	public bool IsVipServed
    {
        get
        {
			return m_IsVip && IsOrderEmpty();
        }
    }

	public bool IsHungry 
	{
		get
		{
			return (config.type == 2);
		}
	}

	public bool IsLike
	{
		get
		{
			// True when the current fraction of max patience reaches the global likeRatio.
			return (patience / MaxPatience >= Singleton<Globals>.Instance.V.likeRatio);
		}
	}

	public bool IsPatienceFull
    {
        get
        {
			return m_UseFullPatient || Math.Abs(patience - MaxPatience) < Single.Epsilon;
        }
    }

	public void ChangeState(CustomerBarState state)
	{
		if (m_BarState != null) {
			m_BarState.OnExit (this);			
		}

		m_BarState = state;

		if (m_BarState != null) {
			m_BarState.OnEnter (this);
		}
	}
	public Tile2 GetEntrance()
	{
		return inOutData.i;
	}

	public Tile2 GetExit()
	{
		return inOutData.o;
	}

	/// <summary>
	/// True once any food has left orders: for example 3 original foods with 2 remaining gives
	/// true.
	/// </summary>
	public bool NeedCheckout()
	{
		return !(orders.Count == originalOrders.Count);
	}

	/// <summary>
	/// Requires a bar state to have been set.
	/// </summary>
	public bool IsCheckedout()
	{
		return m_BarState.IsCheckedout();
	}

	public bool IsInOrder(int foodId)
	{
		foreach(Food food in orders){
			if(food.data!=null && food.data.id == foodId){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first order whose inputs include foodId.
	/// </summary>
	public bool IsRawInOrder(int foodId, out Food foodResult)
    {
		foodResult = null;
		foreach (Food food in orders)
		{
			if (food.IsMyInput(foodId))
			{
				foodResult = food;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Adds up a score over every order, so duplicate foods count more than once. With a raw level
	/// of 2, an exact match adds (2+1)*100 = 300 and an input match adds 1 + 10*2 = 21.
	/// </summary>
	public int GetFoodScore(int foodId)
    {
		int finalScore = 0;

		foreach (Food food in orders)
        {
			if(food.data != null)
            {
				if (food.data.id == foodId)
				{
					var map = LevelManager.Instance.CurrentWorlMap.tableManager;
					int rawLevel = 0;
					map.GetFoodRawLevel(foodId, ref rawLevel);
					finalScore += (rawLevel + 1) * 100;
				}
				else if (food.IsMyInput(foodId))
				{
					finalScore += 1;
					var map = LevelManager.Instance.CurrentWorlMap.tableManager;
					int rawLevel = 0;
					map.GetFoodRawLevel(foodId, ref rawLevel);
					finalScore += (10 * rawLevel);
				}
			}
        }

		return finalScore;
	}

	public void AskToCheckout()
	{
		ChangeState (Singleton<CustomerBarStateFactory>.Instance.Checkingout);
	}
	/// <summary>
	/// In full-patience mode, patience is left alone while the timer runs down and a change is
	/// reported every tick; at zero the mode ends and its effect is removed. Otherwise patience
	/// falls by speed*dt and stops at 0: speed 2 and dt 0.5 take 1 off.
	/// </summary>
	public float DecPatience(float dt)
    {
        if (m_UseFullPatient)//使用了时隙，消耗时隙
        {
			m_FullPatientTime -= dt;
			if (m_FullPatientTime <= 0)
			{
				m_FullPatientTime = 0;
				m_UseFullPatient = false;
				HideFullPatientEffect();
			}
			OnPatienceChanged();
		}
        else
        {
			//正常消耗耐心
			float originalPatience = patience;
			patience -= patienceSpeed * dt;
			if (patience < 0)
			{
				patience = 0;
			}
			// Reports only when something actually changed, so a customer already at 0 sends no
			// more updates.
			if (Math.Abs(originalPatience - patience) > 0)
            {
				OnPatienceChanged();
			}
        }
		return patience;
	}
	//fullPatientTime:S     客户耐心能满值的时间
	public void PatientFull(int fullPatientTime)
    {
		m_UseFullPatient = true;
		patience = MaxPatience;
		// Added rather than assigned, so repeated uses stack their seconds.
		m_FullPatientTime += fullPatientTime;
		ShowDiamondFly();
	}

	/// <summary>
	/// Refills patience without entering full-patience mode and records that the retry was used,
	/// which UseTryAgain reports.
	/// </summary>
	public void PatientFullByTryAgain()
	{
		patience = MaxPatience;
		m_UseTryAgain = true;
	}

	/// <summary>
	/// Acts only on a seated customer with pending orders. After patience is set to 0,
	/// DecPatience(0) reports a change only if full-patience mode is still on, so in normal mode
	/// the stage and frame refresh only through the isAngry call.
	/// </summary>
	public void PatienceOut(bool isAngry)
	{
		if (dineArea != null && orders != null && orders.Count > 0)
		{
			patience = 0;
			DecPatience(0f);
			if (isAngry)
			{
				OnPatienceChanged();
			}
		}
	}

	/// <summary>
	/// The emotion is forced to normal unless isAngry. A customer with no pending orders is left
	/// alone and the method returns false.
	/// </summary>
	public bool ForceLeave(bool isAngry)
    {
		isForceLeaved = true;
		HideFullPatientEffect();

		//顾客等待的直接订单为空的话，不能强制离开
		if (!IsOrderEmpty())
        {
			OnEmotionChanged(!isAngry);
			PatienceOut(isAngry);
			return true;
		}
		return false;
	}

	/// <summary>
	/// UnHappyCustomer keeps only the latest customer that ran out on its own.
	/// </summary>
	public void OnDecPatienceOut()
    {
		if (!isForceLeaved)
        {
			LevelManager.Instance.GetGameBehaviour().GetLevelResult().UnHappyCount++;
			LevelManager.Instance.GetGameBehaviour().GetLevelResult().UnHappyCustomer = this;
		}
	}

	/// <summary>
	/// A retry is offered only under the AllHappy level target, and only to customers that were not
	/// forced to leave.
	/// </summary>
	public bool NeedTryAgain()
    {
		var target = LevelManager.Instance.GetGameBehaviour().GetLevelResult().Target;
		if (!isForceLeaved && target != null)
		{
			if (target.levelTarget == EnumLevelTarget.AllHappy.ToString())
			{
				return true;
			}
		}        
        return false;
    }

	public bool UseTryAgain()
    {
		return m_UseTryAgain;
	}

	public bool IsLeaved()
	{
		return m_BarState == Singleton<CustomerBarStateFactory>.Instance.Leaved;
	}

	public bool IsOrderState()
    {
		// The order frame component is tested as a Unity object, so a destroyed frame also makes
		// this false.
		return m_BarState == Singleton<CustomerBarStateFactory>.Instance.Ordered && orderFrame;
    }

	public bool IsOrderEmpty()
    {
		return (orders == null || orders.Count == 0);
    }

	public void Order()
	{
		// Counts the order and its food count in the level statistics before switching state and
		// raising the Order event.
		LevelManager.Instance.StatisticData.customer_order += 1;
		LevelManager.Instance.StatisticData.food_total_count += orders.Count;
		ChangeState (Singleton<CustomerBarStateFactory>.Instance.Ordered);
		EventManager.Instance.Trigger<CustomerEvent>().Data(this, CustomerEvent.CustomerState.Order).Trigger();
		if (avatar != null && avatar.CanPlaySound(0))
		{
			SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(avatar.soundShow);
		}
	}

	public void CancelOrder()
    {
		ChangeState(Singleton<CustomerBarStateFactory>.Instance.Leaved);
	}

	public void Sit()
	{
		// Requires the renderer from OnBorn.
		renderer.Sit ();
	}
	public bool IsCelebrateEnded()
	{		
		return !renderer.IsCurrentState (RoleAnimState.Celebrate);
	}
	public void Celebrate()
	{
		HideFullPatientEffect();
		//Set Animation
		bool happy = true;
		if (isForceLeaved)
        {
			// A forced leaver is happy unless its stage is Angry or Upset; any other leaver is
			// happy only if every order was served.
			happy = !(stage == PatienceStage.Angry || stage == PatienceStage.Upset);
		}
		else
        {
			happy = IsOrderEmpty();
		}

		// Once the celebrate animation ends, the renderer goes back to sitting.
		renderer.AnimEventListener.onCelebrateEnded = new Action(renderer.Sit);
		renderer.Celebrate (happy);

		if (happy)
		{
			if (avatar != null && avatar.CanPlaySound(1))
			{
				SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(avatar.soundHappy);
			}
		}
		else if (avatar != null && avatar.CanPlaySound(2))
		{
			SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(avatar.soundAngry);
		}
	}

	public bool IsSitAtTable()
    {
		return (dineArea != null);
	}

    /// <summary>
    /// The loaded object flies from the diamond-food buff icon to the customer and then shows the
    /// full-patience effect. Without the head controller or that buff, the object is destroyed and
    /// no effect appears.
    /// </summary>
    private void ShowDiamondFly()
    {
		ResourceManager.LoadLevelUI("DiamondFly", (GameObject obj) =>
		{
			if (obj != null)
			{
				LevelHeadLeftController rightController = LevelManager.Instance.GetGameBehaviour().GetLevelHeadLeftController();
				if (rightController != null)
				{
					var buff = rightController.GetBuff(BuffController.BufferType.DiamondFood);
					if (buff != null)
					{
						Vector3 startFlyWorldPos = buff.transform.position;
						obj.transform.SetParent(UIRoot.Instance.m_Effect, false);
						obj.transform.position = Position;
						var sortGroup = obj.GetOrCreateComponent<SortingGroup>();
						sortGroup.sortingOrder = UIRoot.Instance.m_Effect.GetComponentInParent<Canvas>().sortingOrder;
						DiamondFly diamondFly = obj.GetComponent<DiamondFly>();
						diamondFly.CallBack = () => ShowFullPatientEffect();
						diamondFly.StartFly(startFlyWorldPos, Position);
					}
					else
                    {
						GameObject.Destroy(obj);
					}
				}
				else
                {
					GameObject.Destroy(obj);
				}
			}
		});
    }

	private CustomerPatientController m_FullPatientEffect;

	private void ShowFullPatientEffect()
    {
		if (m_FullPatientEffect != null)
		{
			return;
		}
		ResourceManager.LoadLevelObject("Common/Effect/Prefabs/happy_effect", (GameObject obj) =>
		{
			// Full-patience mode may have ended while the prefab loaded, so the late object is
			// discarded.
			if (!m_UseFullPatient)
            {
				GameObject.Destroy(obj);
				return;
            }
			m_FullPatientEffect = obj.AddComponent<CustomerPatientController>();
			m_FullPatientEffect.m_Group = obj.AddComponent<SortingGroup>();
			m_FullPatientEffect.SortedOrder = renderer.SortedOrder;
			m_FullPatientEffect.period = 0.1f;
			m_FullPatientEffect.Follow(renderer.transform, Vector3.zero);
		});
	}

	private void HideFullPatientEffect()
    {
		if (m_FullPatientEffect != null)
        {
			GameObject.Destroy(m_FullPatientEffect.gameObject);
			m_FullPatientEffect = null;
		}
	}

	/// <summary>
	/// The pool hands over the renderer asynchronously. If the customer has already finished
	/// leaving, the renderer is recycled at once. Otherwise it is placed at the entrance, pulled
	/// back to the screen edge when out of screen, and given its current patience and emotion.
	/// </summary>
	public void OnBorn(Tile2 entrance, bool isOutOfScreen)
	{
		LevelManager.Instance.customerPool.Create(avatar, (RoleRenderer obj) =>
		{
			if (isLeaveEnded)
			{
				if (LevelManager.Instance != null && LevelManager.Instance.customerPool != null)
					LevelManager.Instance.customerPool.Recycle(obj, avatar);
				else
					GameObject.Destroy(obj);
				return;
			}
			renderer = obj;
            LevelManager.Instance.AddCharacter(renderer.transform);
            Vector3 pos = LevelManager.Instance.GetPostionByTile(entrance);
			this.Position = isOutOfScreen ? GameUtils.FixScreenEdge(pos) : pos;
			OnPatienceChanged();
			OnEmotionChanged();
		});
	}

	public void OnLeaveBegan()
    {
		if (renderer != null)
		{
			(renderer as CustomerRenderer).ResetTouchBlock();
		}

		EventManager.Instance.Trigger<CustomerEvent>().Data(this, CustomerEvent.CustomerState.Leave).Trigger();
	}

	public void OnLeaveEnded()
    {
		HideFullPatientEffect();
		LevelManager.Instance.customerPool.Recycle(renderer, avatar);
		renderer = null;
		// Lets a pool callback still pending from OnBorn recycle its renderer instead of using it.
		isLeaveEnded = true;
	}

	public void OnThinkBegan()
    {
		// Customers without a slogan never think.
		if (string.IsNullOrEmpty(config.slogan))
		{
			return;
		}
		isThinking = true;
		ShowThinkFrame();
	}

	public bool IsThinking()
    {
		if (string.IsNullOrEmpty(config.slogan))
		{
			return false;
		}
		else
        {
			return isThinking;
        }
    }

	public void OnThinkEnded()
    {
		// isThinking is cleared by the callback passed to the frame's Show, not here.
		HideThinkFrame();
	}

	void ShowThinkFrame()
	{
		if (thinkFrame == null)
		{
			LevelManager.Instance.levelPreLoader.GetLevelUI("Level/Prefabs/Order_foodking", (GameObject obj) =>
			{
				if (obj != null)
				{
					int orderPos = LevelManager.Instance.GetMap().GetOrderByPosition(renderer.transform.position);
					var parent = LevelManager.Instance.GetGameCanvas(orderPos - 63);

					thinkFrame = obj.GetComponent<ThinkFrameController>();
					thinkFrame.transform.SetParent(parent.transform);
					thinkFrame.transform.Reset();
					// The frame follows the renderer's hanging point if set, else its root
					// transform.
					Transform target = (renderer as CustomerRenderer).m_OrderHanging ?? renderer.transform;
					thinkFrame.Follow(target, Vector3.zero);
					thinkFrame.Show(config.slogan, () => isThinking = false);
				}
			});
		}
	}

	public void HideThinkFrame()
	{
		if (thinkFrame != null)
		{
			thinkFrame.Close();
			thinkFrame = null;
		}
	}

	public void OnPatienceChanged()
	{
		float percent = patience / MaxPatience;
		UpdatePatienceStage(percent);
		if (orderFrame)
		{
			orderFrame.OnPatienceChanged(percent, stage);
		}
	}
	/// <summary>
	/// Thresholds are checked in order with &lt;=: with steps {0.2, 0.5, 0.8}, a percent of 0.4
	/// gives Upset. A stage change refreshes the emotion and restarts idle.
	/// </summary>
	public void UpdatePatienceStage(float percent)
	{
		PatienceStage oldStage = stage;
		float[] steps = config.patientSteps;
		if (percent <= steps[0])
		{
			stage = PatienceStage.Angry;
		}
		else if (percent <= steps[1])
		{
			stage = PatienceStage.Upset;
		}
		else if (percent <= steps[2])
		{
			stage = PatienceStage.Normal;
		}
		else
		{
			stage = PatienceStage.Happy;
		}
		if (stage != oldStage)
		{
			OnEmotionChanged(false, true);
		}
	}

	public float GetPatiencePercent()
	{
		return patience / MaxPatience;
	}

	public void OnEmotionChanged(bool forceNormal = false, bool isIdle = false)
	{
		CustomerRenderer customer = (CustomerRenderer)renderer;
		if (customer != null)
		{
			customer.OnEmotionChanged(stage, forceNormal);
			if (isIdle)
            {
				customer.StartIdle();
			}
		}
	}

	//客户点菜
	public void ShowOrderFrame()
	{
		if (orderFrame == null)
		{
			LevelManager.Instance.levelPreLoader.GetLevelUI("Level/Prefabs/OrderFrame", (GameObject obj) =>
			{
				if (obj != null)
				{
					int orderPos = LevelManager.Instance.GetMap().GetOrderByPosition(renderer.transform.position);
					var parent = LevelManager.Instance.GetGameCanvas(orderPos - 63);

					orderFrame = obj.GetComponent<OrderFrameController>();
					// Hungry customers get the special frame style; clicks on the frame go to the
					// bar state like clicks on the avatar.
					orderFrame.IsSpecial = IsHungry;
					orderFrame.transform.SetParent(parent.transform);
					orderFrame.transform.Reset();
					Transform target = (renderer as CustomerRenderer).m_OrderHanging ?? renderer.transform;
					orderFrame.Follow(target, Vector3.zero);
					orderFrame.OnFoodChanged(orders);
					orderFrame.onFrameClicked = OnAvatarClicked;
					float percent = patience / MaxPatience;
					orderFrame.OnPatienceChanged(percent, stage);
				}
				// Plays even when the prefab failed to load.
				SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_OrderShow);
			});
		}
	}

	public void HideOrderFrame(bool playAnimation = true)
	{
		if (orderFrame != null)
		{
			orderFrame.Close(playAnimation);
			orderFrame = null;
		}
	}

	public void OnOrderFrameClicked()
    {
		if(orderFrame != null)
        {
			orderFrame.OnFrameClicked();
        }
    }

	/// <summary>
	/// Returns the frame's positions for the remaining foods, or null with no frame.
	/// </summary>
	public List<Vector3> OnOrderChanged()
	{
		if (orderFrame != null)
		{
			return orderFrame.OnFoodChanged(orders);
		}
		return null;
	}



	/// <summary>
	/// Falls back from the frame's center to the frame root, then to the customer's position; the
	/// two methods below follow the same pattern.
	/// </summary>
	public Vector3 GetOrderFramePosition()
	{
		if (orderFrame != null)
		{
			if (orderFrame.center != null)
			{
				return orderFrame.center.transform.position;
			}
			else
			{
				return orderFrame.transform.position;
			}
		}
		else
		{
			return Position;
		}
	}

	public Vector3 GetOrderLikePosition()
	{
		if (orderFrame != null)
		{
			if (orderFrame.m_LikeObject != null)
			{
				return orderFrame.m_LikeObject.transform.position;
			}
			else
			{
				return orderFrame.transform.position;
			}
		}
		else
		{
			return Position;
		}
	}

	public Vector3 GetOrderComboPosition()
	{
		if (orderFrame != null)
		{
			if (orderFrame.combo != null)
			{
				return orderFrame.combo.transform.position;
			}
			else
			{
				return orderFrame.transform.position;
			}
		}
		else
		{
			return Position;
		}
	}
	//客户的中心点，为了显示最佳款待动画
	public Vector3 GetCustomerCenter()
	{
		Vector3 offset = Vector3.zero;
		// Two tiles up: a tile height of 0.5 lifts the point by 1.
		offset.y = LevelManager.Instance.m_Map.data.tileHeight * 2;
		offset.x = 0;
		return Position + offset;
	}

	public override bool OnTouchEnded(Vector3 worldPosition, bool alreadyHit)
	{
		// Only a hit on the renderer reaches the bar state.
		if (base.OnTouchEnded(worldPosition, alreadyHit))
		{
			OnAvatarClicked();
			return true;
		}
		else
		{
			return false;
		}
	}

	protected void OnAvatarClicked()
	{
		if (m_BarState != null)
		{
			m_BarState.OnAvatarClicked(this);
		}
	}
	public void OnServed(Waiter waiter)
	{
		// Requires a bar state to have been set.
		m_BarState.OnServed(this, waiter);
	}

}
