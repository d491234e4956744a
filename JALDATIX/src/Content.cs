/*
 * Represents one cooker in a level and drives its cooking flow. Init looks up the cooker's table
 * row by id, picks the visible level object through RefreshShape, loads a progress bar and builds
 * MethodsList through InitMethods, so it must run before any cooking call. A waiter then calls
 * BeginCook, which chooses a method either by random weights or by ranking methods against current
 * customer orders. StartWork, StartCookDone and StartBurn pass each stage to the active level
 * visual, play the matching sounds and notify GroupParent. StartCookDone also raises a CookerDone
 * event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Content : MonoBehaviour
{
    public int id;
    /// <summary>
    /// InitMethods replaces this when the table row lists methods, and StartFromMethod refuses any
    /// method id not in it.
    /// </summary>
    public List<int> MethodsId;
    public GameObject[] contentLevels;
    public GameObject locked;
    public GameObject check;
    /// <summary>
    /// Indexed by level like contentLevels: RefreshShape sets check to checks[Level - 1] when that
    /// slot exists.
    /// </summary>
    public GameObject[] checks;
    public ContentGroup GroupParent;
    /// <summary>
    /// Set only by RefreshShape to the ContentLevel of the active level object, so it stays null
    /// until then and the flow methods guard against that.
    /// </summary>
    private ContentLevel currentLevelContent;
    public Collider2D collider2d;
    public GameObject decoration;
    public void Awake()
    {
        // Fallback only: RefreshShape later prefers a collider on the active level object.
        if (collider2d == null) {
            collider2d = GetComponentInChildren<Collider2D>();
        }
    }

    void Start()
    {

    }

    public List<int> InputsList = new List<int>();

    public TableCooker CookData { get; set; }
	public AreaBase Area { get; set; }
	public AreaBase AreaFrom { get; set; }
	public virtual bool IsSuperState { get; set; }
    public virtual int InstanceCook { get; set; }

    public virtual bool IsGuide { get; set; }

    public int GuideFood { get; set; }
    public int Level { get; set; }

    public bool IsLocked { get; set; }

    public virtual bool IsContentGroup
    {
        get { return false; }
    }

    #region 流程操作

    /// <summary>
    /// Clamps the index into the mount array, so with 3 mounts an idx of 5 gives mount 2 and an idx
    /// of -1 gives mount 0.
    /// </summary>
    public FoodMount GetFoodHangNode(int idx)
    {
        if(currentLevelContent == null) {
            Debug.LogError("Error: food hang node NOT found. currentLevelContent is null. prefab = " + name);
            return null;
        }

        // With no mounts, creates one empty mount under the level object so that callers still get
        // a node back.
        if (currentLevelContent.foodMounts == null || currentLevelContent.foodMounts.Length == 0) {
            Debug.LogError("Error: food hang node NOT found. prefab = " + name);
            GameObject go = new GameObject("food1");
            FoodMount foodMount = go.AddComponent<FoodMount>();
            foodMount.transform.SetParent(currentLevelContent.transform, false);
            currentLevelContent.foodMounts = new FoodMount[] { foodMount };
        }

        idx = Mathf.Min(idx, currentLevelContent.foodMounts.Length-1);
		idx = Mathf.Max(idx, 0);

        return currentLevelContent.foodMounts[idx];
    }

    public int GetFoodHangCount()
    {
        return (currentLevelContent.foodMounts.Length);
    }

    /// <summary>
    /// The begin sound plays once and the working sound loops (second argument true) until
    /// StartCookDone stops it.
    /// </summary>
    public void StartWork()
    {
        if (currentLevelContent != null) {
            currentLevelContent.StartWork();
        }

        if (CookData != null && !string.IsNullOrEmpty(CookData.soundBegan))
        {
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(CookData.soundBegan);
        }

        if (CookData != null && !string.IsNullOrEmpty(CookData.soundWorking))
        {
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(CookData.soundWorking, true);
        }

        if (GroupParent != null) {
            GroupParent.StartBGWork();
        }
    }

    /// <summary>
    /// Stops the looping working sound before the end sound plays. The CookerDone event, carrying
    /// this content, goes out last, after the visuals and group background have changed.
    /// </summary>
    public void StartCookDone()
    {
        if (currentLevelContent != null) {
            currentLevelContent.StartCookDone();
        }

        if (CookData != null && !string.IsNullOrEmpty(CookData.soundWorking))
        {
            SingletonPersistent<SoundManager>.Instance.StopMusic(false, CookData.soundWorking);
        }
        if (CookData != null && !string.IsNullOrEmpty(CookData.soundEnded))
        {
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(CookData.soundEnded);
        }

        if (GroupParent != null) {
            GroupParent.StartBGCookDone();
        }

        EventManager.Instance.Trigger<CookerDone>().Data(this).Trigger();
    }

    public void StartBurn()
    {
        if(currentLevelContent != null) {
            currentLevelContent.StartBurn();
        }

        if (CookData != null)
        {
            if (!string.IsNullOrEmpty(CookData.soundBurnt))
            {
                SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(CookData.soundBurnt);
            }
        }
    }

    public void Reset()
    {
        // Hides the progress bar; it stays loaded for the next cook.
        ProgressActive = false;
        if (currentLevelContent != null) {
            currentLevelContent.Reset();
        }

        if (GroupParent != null)
        {
            GroupParent.ResetBG();
        }
    }

	public void RemoveAllFood()
	{
		if (currentLevelContent != null) {
			currentLevelContent.RemoveAllFood();
		}
	}

	/// <summary>
	/// Reloads every method from the saved map. The current method survives only when it
	/// auto-starts or is the default, and it is reset first. The shape and lock state are then
	/// reapplied, the click marker is removed and the food count is hidden.
	/// </summary>
	public virtual void ResetAllState(StorageMap mapData)
    {
        for (int i = 0; i < MethodsList.Count; i++) {
            Methods met = MethodsList [i];
            if (met != null) {
                met.ReloadData(mapData);
            }
        }

        if (currentMethod != null) {
            currentMethod.Reset ();

            if (!currentMethod.IsAutoStart() && !currentMethod.IsDefaultMethod()) {
                currentMethod = null;
            }
        }

		RefreshShape (CookData, mapData);

        RemoveClickCheck();

        HideFoodsNumber();
    }

    public void Done()
    {
        StartCookDone();
    }

    /// <summary>
    /// Lets the finished method hand over to the next content before it is reset.
    /// </summary>
    public void CookDoneAnimationEnd()
    {
        if(currentMethod != null) {
            currentMethod.OnNextContentStart();
            currentMethod.Reset();
        }
    }
    #endregion

    #region 响应操作

    //能否被玩家点击
    public virtual bool IsTouched(Vector3 position)
    {
        if (collider2d == null)
        {
            return false;
        }
        return collider2d.OverlapPoint(position);
    }
    
    /// <summary>
    /// Same test as the base IsTouched, but not virtual, so overrides of IsTouched do not change
    /// it.
    /// </summary>
    public bool IsTouchedPure(Vector3 position)
    {
        if (collider2d == null)
        {
            return false;
        }
        return collider2d.OverlapPoint(position);
    }
    //被玩家点击后的响应
    public virtual void OnTouched()
    {
        Animation anim = GetComponent<Animation>();
        if (anim != null) {
            anim.Play();
        }
    }
    //食物被其他角色取走
    public virtual void OnTook()
    {
        if (currentLevelContent != null) {
            currentLevelContent.OnTook();
        }
    }
    #endregion

    #region 给玩家显示的标记
    protected ContentCheck m_ClickCheck;
    /// <summary>
    /// Creates the marker only once and keeps it until RemoveClickCheck. It sorts one above the
    /// tile at Area.data.p. It turns red when any method is of Garbage type. It is attached to
    /// check when set, otherwise to the given content. The click sound plays on every call, even
    /// when the marker already exists.
    /// </summary>
    public virtual void SetClickCheck(Content content)
    {
        if (m_ClickCheck == null && LevelManager.Instance != null)
        {
            m_ClickCheck = LevelManager.Instance.GetNewCheck();
            if (m_ClickCheck != null)
            {
                m_ClickCheck.SortedOrder = LevelManager.Instance.GetMap().GetOrderByTile(Area.data.p) + 1;

                m_ClickCheck.IsRed = false;
                if(MethodsList != null) {
                    for(int i = 0; i < MethodsList.Count; i++) {
                        Methods methods = MethodsList[i];
                        if(methods != null && methods.type == MethodsType.Garbage) {
                            m_ClickCheck.IsRed = true;
                            break;
                        }
                    }
                }
                if (check != null)
                {
                    m_ClickCheck.transform.SetParent(check.transform);
                    m_ClickCheck.transform.position = check.transform.position;
                }
                else
                {
                    m_ClickCheck.transform.SetParent(content.transform);
                    m_ClickCheck.transform.position = content.transform.position;
                }
            }
        }

        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_FoodClick);
    }

    public virtual void RemoveClickCheck()
    {
        if (m_ClickCheck != null)
        {
            Destroy(m_ClickCheck.gameObject);
            m_ClickCheck = null;
        }
    }
    #endregion

    #region 干活相关

    public virtual int SortedOrder
    {
        get
        {
            return sortingOrder;
        }
        // Applies the change, not the absolute value, to the SortingGroup. Example: sortingOrder 0
        // and the group at 5; setting 3 moves the group to 8, and sortingOrderReal records 8. A
        // SortingGroup is added if missing.
        set
        {
            int diff = value - sortingOrder;
            sortingOrder = value;
            var sg = GetComponent<UnityEngine.Rendering.SortingGroup>();
            if (sg == null)
            {
                sg = gameObject.AddComponent<UnityEngine.Rendering.SortingGroup>();
            }

            sg.sortingOrder += diff;
            sortingOrderReal = sg.sortingOrder;
        }
    }

    public float ElapsedTime { get; set; }

    protected int sortingOrder = 0;
    protected int sortingOrderReal = 0;
    public int groupOrder;

    public virtual void Execute(float dt)
    {
        // Updates every method each frame, not only currentMethod.
        for(int i = 0; i < MethodsList.Count; i++) {
            MethodsList[i].Update(dt);
        }
        
    }

	/// <summary>
	/// Does nothing in editor mode. Level defaults to 1. If the cooker's unlock level is above the
	/// current level id, every level object and the decoration are hidden and the lock shown.
	/// Otherwise the stored level is clamped to the number of level objects, for example 4 with 3
	/// objects gives 3, so only index 2 is shown. A stored level below 1 matches no index and hides
	/// them all.
	/// </summary>
	public void RefreshShape(TableCooker cookData, StorageMap storageMap)
	{
		if (LevelManager.IS_EDITOR) {
			return;
		}

		int unlockLevel = cookData.unlocklevelId;
		int curLevel = LevelManager.m_LevelId;
		Level = 1;
		if (unlockLevel > curLevel) {
            IsLocked = true;
			if (locked != null) {
				locked.SetActive (true);
			}
			for (int i = 0; i < contentLevels.Length; i++) {
				if (!contentLevels [i]) {
					Debug.LogErrorFormat ("Error: content[{0}:{1}] 's level[{2}] is null.", id, name, i + 1);
				}
				contentLevels [i].SetActive (false);
			}

            if (decoration) {
                decoration.SetActive (false);
            }
		} else {
            IsLocked = false;
            if (locked != null) {
                locked.SetActive (false);
            }

            if (decoration) {
                decoration.SetActive (true);
            }

            if (storageMap != null) {
                Level = storageMap.GetContentLevel(id);
                if (Level > contentLevels.Length) {
                    Level = contentLevels.Length;
                }
            }
			for (int i = 0; i < contentLevels.Length; i++) {
				if (i == Level - 1) {
					GameObject go = contentLevels [i];
					if (go != null) {
						currentLevelContent = go.GetComponent<ContentLevel>();
						currentLevelContent.content = this;

						go.SetActive (true);

						if (currentLevelContent == null) {
							DebugUtil.LogError("Content currentLevel content is null");
						}

						// Takes the active level's own collider when it has one. Otherwise a
						// collider kept from another object is replaced by a fresh search of this
						// object and its children, and one on this object is kept.
						var col = currentLevelContent.GetComponent<Collider2D>();
						if (col != null) {
							collider2d = col;
						} else if (collider2d != null) {
							if (collider2d.gameObject != gameObject) {
								collider2d = GetComponentInChildren<Collider2D>();
							}
						} else {
							Debug.LogFormat("Error: collider NOT found. content name = {0}, level = {1}", name, Level);
						}
					}

					if (checks.Length > i) {
						check = checks [i];
					}
				} else {
					contentLevels [i].SetActive (false);
				}
			}
		}
	}

    //加载子模块
    public virtual void Init(StorageMap storageMap, bool isGroupItem = false)
    {
		TableCooker tableCooker = LevelManager.Instance.CurrentWorlMap.tableManager.GetCookerByID(id);
		if (tableCooker == null) {
			Debug.LogErrorFormat("cookData is null, this content id is {0}",id);
			return;
		}   

		RefreshShape (tableCooker, storageMap);

		CookData = tableCooker;

        if (!isGroupItem && Area != null)
        {
            Area.RefreshSortedOrder();
        }

        if (tableCooker != null && Area != null && tableCooker.progress != -1 && m_Progress == null)
        {
            ResourceManager.LoadLevelUI("main_slider", (obj) => {
                if (obj != null) {
                    var tran = transform;
                    if (currentLevelContent != null && currentLevelContent.progress)
                    {
                        tran = currentLevelContent.progress.transform;
                    }

                    // The bar goes on the canvas one layer above this cooker's real sorting order
                    // plus its group order, follows the level's progress anchor or this transform,
                    // and starts hidden.
                    int order = sortingOrderReal + groupOrder + 1;
                    var parent = LevelManager.Instance.GetGameCanvas(order);

                    obj.transform.SetParent(parent.transform);
                    obj.transform.SetAsFirstSibling();
                    obj.transform.Reset();

                    m_Progress = obj.GetComponent<ColorProgressController>();
                    m_Progress.Follow(tran, Vector3.zero);
                    obj.SetActive(false);
                }
            });
        }
        
        if (!LevelManager.IS_EDITOR) {
            InitMethods();
        }
    }

    /// <summary>
    /// A number at or above maxCount becomes -1, so 99 with the default cap sends -1. The first
    /// call loads the widget asynchronously and sets the number in the callback. Later calls reuse
    /// the widget.
    /// </summary>
    public void ShowFoodsNumber(int number, int maxCount = 99)
    {
        if(number >= maxCount)
        {
            number = -1;
        }
        if (m_FoodsNumber == null)
        {
            {
                ResourceManager.LoadLevelUI("main_number", (obj) => {
                    if (obj != null)
                    {
                        var tran = transform;
                        if (currentLevelContent != null && currentLevelContent.foodsNumber)
                        {
                            tran = currentLevelContent.foodsNumber.transform;
                        }

                        // Reads the SortingGroup that the SortedOrder setter adds.
                        int order = GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder + 1;
                        var parent = LevelManager.Instance.GetGameCanvas(order);

                        obj.transform.SetParent(parent.transform);
                        obj.transform.Reset();

                        m_FoodsNumber = obj.GetComponent<FoodsNumberController>();
                        m_FoodsNumber.gameObject.SetActive(true);
                        m_FoodsNumber.Follow(tran, Vector3.zero);
                        m_FoodsNumber.SetNumber(number);
                    }
                });
            }
        } else {
            m_FoodsNumber.gameObject.SetActive(true);
            m_FoodsNumber.SetNumber(number);
        }
        
    }
    public void HideFoodsNumber()
    {
        if (m_FoodsNumber != null)
        {
            m_FoodsNumber.gameObject.SetActive(false);
        }
    }

    public int state = -1;
    protected ColorProgressController m_Progress;
    protected FoodsNumberController m_FoodsNumber;

    public int stateIndex;

    /// <summary>
    /// Refuses only while the current method is Lock or Cooking; with no current method it allows a
    /// start.
    /// </summary>
    public virtual bool CanStart()
    {
        if(currentMethod != null) {
            if(currentMethod.GetCurrentStateType() == MethodStateType.Lock
                  || currentMethod.GetCurrentStateType() == MethodStateType.Cooking) {
                    return false;
            }
        }

        return true;
    }

    public bool IsCookingDone()
    {
        return currentMethod != null && currentMethod.IsCookingDone();
    }

    public bool IsBurned()
    {
        return currentMethod != null && currentMethod.IsBurned();
    }

    public Methods currentMethod;
    public Methods nextMethod;

    public List<Methods> MethodsList = new List<Methods>();

    public virtual bool IsWeightDrived()
    {
        if (CookData != null && CookData.weights != null && CookData.weights.Length > 0) {
            return true;
        }

        return false;
    }
    /// <summary>
    /// A locked cooker never starts. A non-empty weights array in the table row selects weighted
    /// random methods; otherwise methods are matched to the waiter's food.
    /// </summary>
    public virtual bool BeginCook(Waiter executer)
    {
        if (IsLocked) {
            return false;
        }

        if (CookData != null && CookData.weights != null && CookData.weights.Length > 0) {
            return BeginCookByWeights(executer);
        }

        return BeginCookByInputs(executer);
    }
    
    /// <summary>
    /// Returns without sorting anything when there is no customer list. It sorts the methods, then
    /// sorts the waiter's food indices in ascending order. The key for each food is the best total
    /// order score among the methods that accept it, summed over customers who are ordering and not
    /// hungry. BeginCookByInputs reads the indices from the end, so the highest-scoring food is
    /// tried first.
    /// </summary>
    void SortMethod(List<Methods> methodsList,Waiter waiter, List<int> waiterFoodIndexList) {
        var objs = LevelManager.Instance.GetCustomerList();
        if (objs == null) {
            return;
        }
        SortMethod(methodsList, waiter, objs, true);

        if (waiterFoodIndexList.Count > 1) {
            waiterFoodIndexList.Sort(delegate (int a, int b) {
                Food fooda = waiter.foodList[a];
                Food foodb = waiter.foodList[b];
                int maxa = 0;
                int maxb = 0;
                foreach (var m in methodsList) {
                    if (m.IsInputContains(fooda.data.id)) {
                        int temp = 0;
                        foreach (var item in objs) {
                            if (item.customer.IsOrderState() && !item.customer.IsHungry) {
                                temp += item.customer.GetFoodScore(m.OutputId);
                            }
                        }
                        if (temp > maxa) {
                            maxa = temp;
                        }
                    }
                    if (m.IsInputContains(foodb.data.id)) {
                        int temp = 0;
                        foreach (var item in objs) {
                            if (item.customer.IsOrderState() && !item.customer.IsHungry) {
                                temp += item.customer.GetFoodScore(m.OutputId);
                            }
                        }
                        if (temp > maxb) {
                            maxb = temp;
                        }
                    }
                }
                return maxa - maxb;
            });
        }
    }
    /// <summary>
    /// Ranks methods from highest to lowest score, because the comparison returns sortb - sorta.
    /// Each ordering, non-hungry customer adds 10 times their score for the method's output and,
    /// with considerInput, subtracts 5 times their score for each required input. The method then
    /// gains 1 per waiter food it accepts. Example: output scored 2, one input scored 0 and one
    /// matching food gives 20 + 1 = 21.
    /// </summary>
    public void SortMethod(List<Methods> methodsList, Waiter waiter, List<AICustomer> customerList, bool considerInput = true) {
        methodsList.Sort(delegate(Methods a, Methods b) {
            int sorta = 0;
            int sortb = 0;
            foreach (var item in customerList) {
                if (item.customer.IsOrderState() && !item.customer.IsHungry) {
                    if (considerInput) {
                        var inpts = a.GetRequireInputs();
                        if (inpts != null && inpts.Length > 0) {
                            foreach (var input in inpts) {
                                sorta -= item.customer.GetFoodScore(input) * 5;
                            }
                        }
                        var inptb = b.GetRequireInputs();
                        if (inptb != null && inptb.Length > 0) {
                            foreach (var input in inptb) {
                                sortb -= item.customer.GetFoodScore(input) * 5;
                            }
                        }
                    }
                    sorta += item.customer.GetFoodScore(a.OutputId) * 10;
                    sortb += item.customer.GetFoodScore(b.OutputId) * 10;
                }
            }
            if (waiter.foodList.Count > 0) {
                foreach (var food in waiter.foodList) {
                    if (a.IsInputContains(food.data.id)) {
                        sorta++;
                    }
                    if (b.IsInputContains(food.data.id)) {
                        sortb++;
                    }
                }
            }
            return sortb - sorta;
        } );
    }
    protected bool BeginCookByInputs(Waiter executer)
    {
        // Kept so that a failed attempt can restore the previous current method.
        Methods firstMethod = currentMethod;

        List<int> waiterFoodIndexList = new List<int>();
        for (int i = executer.foodList.Count - 1;i >=0 ;i--) {
            waiterFoodIndexList.Add(i);
        }

        SortMethod(MethodsList, executer, waiterFoodIndexList);
        
        bool res = false;
        int idxInWaiterFoodList = -1;
        int idxInWaiterVerify = -1;

        // Starts at the end of the sorted index list, so the best-scoring food is tried first;
        // with no food the loop runs once with food null.
        if (waiterFoodIndexList.Count > 0) {
            idxInWaiterVerify = waiterFoodIndexList.Count - 1;
        }

        do {
            Food food = null;
            
            if(idxInWaiterVerify >= 0 && idxInWaiterVerify < waiterFoodIndexList.Count) {
                idxInWaiterFoodList = waiterFoodIndexList[idxInWaiterVerify];
            }
            
            if(idxInWaiterFoodList >= 0 && idxInWaiterFoodList < executer.foodList.Count) {
                food = executer.foodList[idxInWaiterFoodList];
            }

            idxInWaiterVerify--;
            // Tries methods in ranked order. One that fails while None, Idle or Prepare clears
            // currentMethod; a failing method in any other state stays current until the next one
            // is tried.
            for (int j = 0; j < MethodsList.Count; j++) {
                currentMethod = MethodsList[j];
                res = currentMethod.BeginCook(executer, food);
                if (res
                || currentMethod.GetCurrentStateType() == MethodStateType.None
                || currentMethod.GetCurrentStateType() == MethodStateType.Idle
                || currentMethod.GetCurrentStateType() == MethodStateType.Prepare) {

                    if (res) {
                        break;
                    } else {
                        currentMethod = null;
                    }
                }
            }
        } while (!res && idxInWaiterVerify >= 0);

        if (!res) {
            currentMethod = firstMethod;
        }

        return res;
    }

    /// <summary>
    /// A guide food picks the method whose output matches it, falling back to the first method.
    /// Otherwise the prepared nextMethod is used (one is drawn first if none is ready), and the one
    /// after it is drawn at once, so nextMethod always holds the upcoming choice. No food is passed
    /// in.
    /// </summary>
    protected bool BeginCookByWeights(Waiter executer)
    {
        if (GuideFood > 0) {
            currentMethod = MethodsList.Find(item => (item.OutputId == GuideFood));
            if (currentMethod == null) {
                Debug.LogErrorFormat("Error: BeginCookByWeights guide food method NOT found. foodId = {0}", GuideFood);
                currentMethod = MethodsList[0];
            }
        } else {
            
            if (nextMethod == null) {
                MakeMethodByWeight();
            }

            currentMethod = nextMethod;

            MakeMethodByWeight();
        }

        return currentMethod.BeginCook(executer, null);
    }

    /// <summary>
    /// The position drawn from the table weights is used as a position in MethodsList; an
    /// out-of-range draw falls back to 0.
    /// </summary>
    public void MakeMethodByWeight()
    {
        if (IsWeightDrived()) {
            int methodIdx = Utils.RandomByWeight(CookData.weights);
            if(methodIdx < 0 || methodIdx >= MethodsList.Count) {
                Debug.LogErrorFormat("Error: BeginCookByWeights random invalid idx[{0}]. cooker id = {1}", methodIdx, CookData.id);
                methodIdx = 0;
            }
            nextMethod = MethodsList[methodIdx];
        }
    }

    /// <summary>
    /// Tries the current method first, then the others in order; the first that accepts becomes
    /// currentMethod.
    /// </summary>
    public bool CanWaiterSwapFood(Waiter executer, Food food)
    {
        bool res = false;

        if (currentMethod != null) {
            res = currentMethod.CanWaiterSwapFood(executer, food);
        }
        if (!res) {
            for (int i = 0; i < MethodsList.Count; i++) {
                if (currentMethod != MethodsList[i]) {
                    res = MethodsList[i].CanWaiterSwapFood(executer, food);
                    if (res) {
                        currentMethod = MethodsList[i];
                        break;
                    }
                }
            }
        }

        return res;
	}

    /// <summary>
    /// Reports 0 used when methodId is not one of this cooker's methods. Otherwise it tries the
    /// current method, then each other method. On success it adds this cooker to nextContents and
    /// moves the method to its next state once its inputs are complete. useCount holds the count
    /// from the last attempt.
    /// </summary>
    public virtual void StartFromMethod(int methodId, int inputId, int inputCount, List<Content> nextContents, out int useCount)
    {
        int count = 0;
        if (!MethodsId.Contains(methodId))
        {
            useCount = count;
            return;
        }

        bool res = false;
        if(currentMethod != null) {
            res = currentMethod.StartFromMethod(inputId, inputCount, out count);
            if (currentMethod.GetCurrentStateType() != MethodStateType.Idle
                && currentMethod.GetCurrentStateType() != MethodStateType.Prepare) {
                useCount = count;
            }
        }

        if (!res) {
            for (int i = 0; i < MethodsList.Count; i++) {        // 此处表示可以不是当前method不是此锅
                if (currentMethod != MethodsList[i]) {//必须是不同的锅:相同可行的话一个锅倒食物进另一个锅，而且同时也在做，
                    res = MethodsList[i].StartFromMethod(inputId, inputCount, out count);
                    if (res) {
                        currentMethod = MethodsList[i];
                        break;
                    }
                }
            }
        }

        useCount = count;

        if (res) {                             // 可以倒食物进另一个锅
            nextContents.Add(this);
            if (currentMethod != null && currentMethod.CheckInputComplete()) {
                currentMethod.ChangeToNextState();
            }
        }
    }

    /// <summary>
    /// MethodsId is replaced only when the table row lists methods, while MethodsList is always
    /// cleared and rebuilt. A method is included when its OpenLevel is 0 or less, or when saved
    /// level data exists and CompareLevel does not return 1. With no saved data, methods with a
    /// positive OpenLevel are left out.
    /// </summary>
    public void InitMethods()
    {
        if(CookData.methods != null && CookData.methods.Length > 0) {
            MethodsId = new List<int>(CookData.methods);
        }
        MethodsList.Clear();
        if (CookData.methods != null) {
            var m = LevelManager.Instance.CurrentWorlMap;
            var levelData = Singleton<MainDataManager>.Instance.GetNewestLevel(LevelManager.m_MapId, false);
            for (int i = 0; i < CookData.methods.Length; i++) {
                var tableMethod = m.tableManager.GetMethodsByID(CookData.methods[i]);  // CookData.methods[i]该锅支持的方法
                if (tableMethod != null) {
                    if (tableMethod.OpenLevel <= 0 || (levelData != null && levelData.CompareLevel(tableMethod.OpenLevel) != 1)) {
                        MethodsList.Add(Methods.CreateMethods(tableMethod, this));
                    }
                }
            }
        }
    }

    public virtual bool HaveMethods()
    {
        return MethodsList.Count > 0;
    }

    public virtual Content GetUnlockedContent()
	{
		// Null when locked.
		if (!IsLocked) {
			return this;
		}
		return null;
	}

    public virtual List<Content> GetAllUnlockedContents()
    {
        var list = new List<Content>();
        // Empty list when locked.
        if (!IsLocked) {
			list.Add(this);
		}
		return list;
    }

	public virtual bool HaveMethods(int methodId)
    {
        List<Methods> list = this.MethodsList;
        for (int i = 0; i < list.Count; i++)
        {
            Methods methods = list[i];
            if (methods != null && methods.IsEquals(methodId))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// These setters do nothing until the asynchronously loaded bar exists.
    /// </summary>
    public bool IsProgressRed
    {
        set { if (m_Progress) m_Progress.IsRed = value; }
    }
    public float ProgressValue
    {
        set { if (m_Progress) m_Progress.Progress = value; }
    }
    public bool ProgressActive
    {
        get { return m_Progress != null && m_Progress.gameObject.activeSelf; }
        set { if (m_Progress) m_Progress.gameObject.SetActive(value); }
    }
    // The cooking progress in percent; the bar takes it as 0 to 1.
    public void UpdateRadio(float radio)
    {
        // For example 45 percent becomes 0.45.
        ProgressValue = radio / 100f;
    }
    // A dish that cannot burn is done: the bar leaves its red burn look for the next cook.
    public void OnBurnEnd()
    {
        IsProgressRed = false;
    }


    #endregion

    public void Destory()
    {
        // The bar sits on a game canvas outside this object, so it is destroyed separately.
        if (m_Progress)
        {
            Destroy(m_Progress.gameObject);
        }
        Destroy(gameObject);
    }
}
