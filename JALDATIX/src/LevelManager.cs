/*
 * Runs a single level from its map data through play, touch input, combos, customer bills, guide
 * steps and prop effects. Start loads the map JSON, then TryLoad, Load and Reload build the Map
 * and rebuild its contents. The static PreLoad is a stepped loader: the caller polls it with a
 * progress number, odd steps start work, and the async callbacks advance the shared static
 * _progress. OnPreLoadFinished then consumes props and calls InitGame, which resets per-level
 * counters and enters the START story state. Each frame, Update ticks the waiter, the game
 * behaviour and the current LevelState in that order. LevelPreLoadPool caches hidden UI templates
 * that are cloned on request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using JALDATIX.LevelBuff;
using JALDATIX.Robot;




/// <summary>
/// Single scene-level manager reached through Instance; the gesture callbacks below route screen
/// touches into map areas and the game behaviour.
/// </summary>
public class LevelManager : GestureSingleton
{
	public Canvas mapRootCanvas; 
    public Canvas m_TemplateCanvas;
	public Map m_Map;
    public Waiter m_Waiter;
    /// <summary>
    /// Set by PauseGame and cleared by ResumeGame; while true, Update returns early, so the waiter,
    /// behaviour and state machine do not advance.
    /// </summary>
    bool m_GamePause;//为了剧情能够暂停
    //----------------------------------
    public CustomerPool customerPool = new CustomerPool();
    /// <summary>
    /// Filled during PreLoad step 15 with the main_left, main_right, goal or goal_bonus and
    /// OrderFrame templates.
    /// </summary>
    public LevelPreLoadPool levelPreLoader = new LevelPreLoadPool();//预加载关卡UI资源，应在资源加载阶段进行加载，并在加载结束后才能使用
    //----------------------------------
    private Dictionary<int, Transform> m_GameUIItemMap = new Dictionary<int, Transform>();
    //----------------------------------
    // Combo
    public int ComboLevel { get; set; }
    /// <summary>
    /// Set back to 0 for each food served in CalculateCombo; if it is larger than combo.time at the
    /// next serve, the chain counts as broken.
    /// </summary>
    public float comboTime;
    public bool stopCombo;                  // 新手引导时，combo会被锁在一个值，直到引导步骤完成时，才清空
    public TableCombo combo;
    /// <summary>
    /// Largest comboCount found in the combo table, computed in InitGame; CalculateCombo wraps
    /// ComboLevel back down once it goes past this value.
    /// </summary>
    int comboMax;
    /// <summary>
    /// Highest ComboLevel seen since InitGame, compared after each CalculateCombo using the level
    /// after wrapping.
    /// </summary>
    public int MaxComboLevel { get; set; }
    public int ServiceCunstomerCount { get; set; }
    //-------------------
    // Statistic
    public GameLog.LevelEndInfo StatisticData;
    /// <summary>
    /// Null until InitGame creates it; AddCustomerBill ignores bills while it is null and
    /// GetFirstBill returns null, but the other bill methods expect it to exist.
    /// </summary>
    List<CustomerBill> m_CustomerBills;
    //---------------------------

    protected bool m_GameExited;
    /// <summary>
    /// Captured on finger down so that OnFingerUp can treat a gesture that began over UI as a UI
    /// gesture even if it ends over the map.
    /// </summary>
    private bool m_IsTouchOverUI;
    public bool GestureEnable { get; set; }
    /// <summary>
    /// Casts the shared GestureSingleton instance, so it is valid only while a LevelManager is that
    /// instance.
    /// </summary>
    public static LevelManager Instance
    {
        get { return (LevelManager)GestureSingleton.instance; }
    }
    /// <summary>
    /// Start sets it to false; when true, GetGameCanvas leaves the cloned canvas root unscaled
    /// instead of multiplying it by UIRoot's height scale.
    /// </summary>
    public static bool IS_EDITOR { get; set; }

    protected LevelState m_GameState;
    public Transform OrderRoot;
    /// <summary>
    /// -1 means no map has been chosen; Start loads map data only when this holds another id.
    /// </summary>
    public static int m_MapId = -1;
    public static int m_LevelId = -1;

    LevelGuider m_GuideController = null;
    ContentCheck m_CheckPrefab = null;
    /// <summary>
    /// Static and set by CreateGameBehaviour; RestartGame sets it to null, and several methods here
    /// call into it without a null check.
    /// </summary>
    public static GameBehaviour m_GameBehaviour = null;
    //角色特效
    StateAnimatorController m_CelebrateEffect;

    /// <summary>
    /// Looked up again on every access from the current static m_MapId.
    /// </summary>
    public WorldMapData CurrentWorlMap
    {
        get
        {
            return Singleton<MainDataManager>.Instance.GetMapDataById(m_MapId);
        }
    }

    protected virtual void Start() {
        IS_EDITOR = false;
        //先切换状态为不在海岛，隐藏海岛界面
        Singleton<BackgroundDataManager>.Instance.IsInIsland = false;
		// With the -1 marker, no map is loaded, and m_Map stays null, so Update does nothing.
		if (m_MapId != -1) {
            TryLoad();
        }
        
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Returns pooled customers when the manager is destroyed, after the base singleton
        // cleanup.
        customerPool.Clean();
    }

    /// <summary>
    /// 游戏循环或主逻辑
    /// </summary>
    protected virtual void Update() 
	{
		// Nothing runs until a map exists, and nothing runs while paused or after exit.
		if ( m_Map == null || m_GamePause || m_GameExited )
			return;
		float dt = Time.deltaTime;
        if (m_Waiter != null)
            m_Waiter.Update(dt);
        if (m_GameBehaviour != null)
            m_GameBehaviour.OnGameRunning(dt);
        if (m_GameState != null)
            m_GameState.OnExecute(dt); //状态每帧循环
    }

    /// <summary>
    /// Runs Execute on the cook content of every map area and skips areas that have none; Update
    /// does not call it, so the caller supplies dt.
    /// </summary>
    public void ContentUpdate(float dt)
    {
        List<AreaBase> listMapArea = m_Map.GetMapAreas();
        for (int i = 0; i < listMapArea.Count; i++)
        {
            Content content = listMapArea[i].CookContent;
            if (content != null)
                content.Execute(dt);
        }
    }
    /// 关卡数据
    private void TryLoad()
    {
        // Map data arrives in a callback; the Map component is added to this GameObject on the
        // first load and reused after that.
        ResourceManager.LoadMapData(LevelManager.m_MapId, (txt) => {
            if (m_Map == null)
            {
                m_Map = GameObject_MonoBehaviour.GetOrCreateComponent<Map>(base.gameObject);
            }
            m_Map.mapId = m_MapId;
            Load(txt); //拿到策划制作的关卡数据  变成Map
        });
    }

    /// 很重要的介面，游戏开始了，关卡执行的状态改变，Load完
    /// <summary>
    /// 改变游戏状态
    /// </summary>
    public void ChangeState(LevelState state) {
		
		// The old state's OnExit runs before the new state's OnEnter; passing null leaves the
		// level with no state, so Update skips the state tick.
		if (m_GameState!=null)
			m_GameState.OnExit();
        m_GameState = state; //关卡内控制各要素的控制状态机
        if (m_GameState != null)
            m_GameState.OnEnter();
    }

	/// <summary>
	/// 获取游戏状态
	/// </summary>
	/// <returns>The game state.</returns>
    public LevelState GetGameState() {
        return m_GameState;
    }
    //拿到关卡Map
    public Map GetMap() {
        return m_Map;
    }

	public Waiter GetWaiter(){
		return m_Waiter;
	}

    public GameBehaviour GetGameBehaviour()
    {
        return m_GameBehaviour;
    }

    /// <summary>
    /// 拿到客人列表(辅助用来控制UI)
    /// </summary>
    /// <returns>The customer list.</returns>
    public List<AICustomer> GetCustomerList() {
        List<AICustomer> listCustomer = null;
        // Goes through the static Instance and the current behaviour; the result is null when
        // there is no customer manager.
        var cm = Instance.GetGameBehaviour().GetCustomerManager();
        if (cm != null) {
            listCustomer = cm.GetCustomerList();
        }
        return listCustomer;
    }
	/// <summary>
	/// 克隆模板画布，用于放置冰冻、厨子标记等角色外的 UI
	/// </summary>
	/// <returns>The game canvas.</returns>
	public Canvas CloneGameCanvas()
	{
        // Returns null and logs when no template canvas is assigned, so callers must handle null.
        if (m_TemplateCanvas == null)
        {
            Debug.LogError("Error: clone game canvas failed. template canvas is null.");
            return null;
        }

        if (m_TemplateCanvas.worldCamera == null)
        {
            // The camera is set on the template before cloning so that the copy starts with the
            // same world camera.
            m_TemplateCanvas.worldCamera = Camera.main;
        }

		GameObject canvasObj = GameObject.Instantiate(m_TemplateCanvas.gameObject) as GameObject;
		canvasObj.SetActive(true);

		return canvasObj.GetComponent<Canvas>();
	}

    /// <summary>
    /// Caches one cloned canvas per sorting order. For example, the first call with order 5 clones
    /// a canvas, sets its sortingOrder to 5 and stores its Root; the next call with 5 returns that
    /// same Root.
    /// </summary>
    public Transform GetGameCanvas(int order)
    {
        if (m_GameUIItemMap.ContainsKey(order))
        {
            return m_GameUIItemMap[order];
        }
        Canvas canvas = CloneGameCanvas();  
        canvas.sortingOrder = order; 
        Transform root = canvas.transform.Find("Root");
        // OrderRoot always points at the most recently created root, not at the one a cached
        // lookup returns.
        OrderRoot=root;
        // Root scaling is skipped in the editor mode flagged by IS_EDITOR.
        if(!IS_EDITOR)
            root.localScale *= UIRoot.Instance.HeightScale;
        m_GameUIItemMap.Add(order, root);
        return root;
    }

    public void Load(string json) {
		// MapData is created on the first load and refilled from the JSON on later loads, before
		// Init and Reload rebuild the map.
		if (m_Map.data == null ){
           m_Map.data = MapData.Create(json);
        }
        else{
            m_Map.data.Load(json);
        }

		m_Map.Init();
        Reload();
    }

	public virtual void Reload(){
        // Cached canvases are destroyed so that later GetGameCanvas calls clone fresh ones for the
        // reloaded map.
        foreach (var item in m_GameUIItemMap)
        {
            Destroy(item.Value.gameObject);
        }
        m_GameUIItemMap.Clear();

		m_Map.FixCameraPosition();
		m_Map.ReloadMapContents();
	}

	/// <summary>
	/// Resets combo and statistics state, creates the bill list and enters the START story state;
	/// it must run before the bill methods and before any use of StatisticData.
	/// </summary>
	public void InitGame(){
		ComboLevel = 0;
		comboTime = 0;
		combo = null;
        // Takes the maximum comboCount across all combo rows; since it only ever raises the value,
        // it keeps the table maximum across restarts.
        TableManager.GetComboList().ForEach((obj) => { comboMax = Mathf.Max(comboMax, obj.comboCount); });
        MaxComboLevel = 0;

        ServiceCunstomerCount = 0;

		//----------
		StatisticData = null;
        StatisticData = new GameLog.LevelEndInfo(m_MapId, m_LevelId, "None");

		m_CustomerBills = new List<CustomerBill>();
        // Entering the state runs its OnEnter immediately, so everything above must be reset
        // first.
        ChangeState(new LevelStoryState(this, LevelStoryState.StoryType.START));
	}

    public void PauseGame() {
        m_GamePause = true;
        // Needs a game behaviour to exist; the timeline and customers are paused as well as the
        // frame loop.
        m_GameBehaviour.OnGameTimeLinePause();
        m_GameBehaviour.OnGameCustomerPause(true);//客人暂停
        if (m_Waiter!=null)
            m_Waiter.Pause();
    }

    public void ResumeGame() {
        m_GamePause = false;
        // The null-conditional calls let RestartGame resume after it has set the behaviour to
        // null.
        m_GameBehaviour?.OnGameTimeLineResume();
        m_GameBehaviour?.OnGameCustomerResume(true);//客人恢复
        if (m_Waiter != null)
            m_Waiter.Resume();
    }

    public void AbortGame()
    {
        SingletonPersistent<SoundManager>.Instance.StopAllEffects();
        // A running level that is aborted is recorded as a failure: stars -1, the level fail count
        // goes up and the statistics are logged.
        if (GetGameState().IsGameRunning())
        {
            StatisticData.stars = -1;
            StatisticData.SetLevelInfo(m_MapId);
            Singleton<BackgroundDataManager>.Instance.AddLevelFailCount(m_LevelId);
            Singleton<LogMan>.Instance.LevelInfoRecord(StatisticData);
        }
        
		m_GameBehaviour.OnFinishGame();
        ExitGame();
    }

    // 还回后门用
    public void ExitGame()
    {
        // Marking the level exited first stops Update from ticking while the world map is loaded.
        MarkExited();
        SingletonPersistent<RobotManager>.Instance.Clean();
        WorldLoader.ChangeToWorldByMap(m_MapId);
        
        var result = m_GameBehaviour.GetLevelResult();
        // When the target has not failed but the score is under the goal, the first such score is
        // stored. For example, with fls -1, score 120 and goal 200, fls becomes 120; a later loss
        // scoring 150 leaves it at 120 because fls is no longer negative.
        if (!result.CheckGameTargetFalse()
            && result.Score < result.GoalValue)
        {
            var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
            var map = StorageMapExtension.GetStorageMap(storage.mapProxy, result.MapId, true);
            var level = StorageMapExtension.GetOrCreateLevel(map, result.LevelId);
            if (level != null && level.fls < 0)
            {
                level.fls = result.Score;
                Debug.LogFormat("QA-LevelBuff: Record level lose score: {0}", level.fls);
            }
        }
    }

    public void MarkExited()
    {
        m_GameExited = true;
    }

    #region 关卡重玩功能相关
	/// <summary>
	/// Restart order matters: bills are aborted and the behaviour finished before the behaviour is
	/// dropped, then content reset, InitGame, waiter reset, and finally resume to clear the pause
	/// flag.
	/// </summary>
	public void RestartGame(){
        Singleton<UIManager>.Instance.ClearPopUpWindows();
        SingletonPersistent<SoundManager>.Instance.StopAllEffects();
        SingletonPersistent<RobotManager>.Instance.Clean();
        AbortAllCustomerBill();
        m_GameBehaviour.OnFinishGame();
        m_GameBehaviour = null;
        m_Map.ResetAllContent();
        InitGame();
        WaiterReset();
        // Set after InitGame because InitGame replaces StatisticData with a new object.
        StatisticData.isRestart = true;
        ResumeGame();
	}

    /// <summary>
    /// Empty body.
    /// </summary>
    public void RestarGameDebug(){

    }
    #endregion
    public bool IsPauseGame()
    {
        return m_GamePause;
    }
    public bool IsGameRunning()
    {
        // False while no state is set.
        return m_GameState != null && m_GameState.IsGameRunning();
    }

    public bool IsNewGuide()
    {
        return m_GuideController != null && m_GuideController.IsRunning;
    }

    /// <summary>
    /// 创建比赛方式，根据关卡配置的模式决定玩法
    /// </summary>
    public GameBehaviour CreateGameBehaviour()
    {
        // If the level row is missing or its mode is neither QuotaLimit nor TimeLimit,
        // m_GameBehaviour keeps its current value, and that value is what gets initialised and
        // returned.
        TableLevel l = this.CurrentWorlMap.GetTableLevelByStageId(m_LevelId);
        if (null != l)
        {
            GameMode mode = (GameMode) l.mode;
            switch (mode)
            {
                case GameMode.QuotaLimit:
                    m_GameBehaviour = new GameBehaviourCountLimit();
                    break;
                case GameMode.TimeLimit:
                    m_GameBehaviour = new GameBehaviourTimeLimit();
                    break;
            }
        }
        
        if (null != m_GameBehaviour)
        {
            m_GameBehaviour.OnGameInit(l, m_LevelId);
        }
        return m_GameBehaviour;
    }

    void CreatWaiter(Action onFinished)
	{
        // The waiter definition is chosen through the current map's table row.
        TableWaiter waiterTable = TableManager.GetWaiterByID(TableManager.GetMapByID(m_MapId).waiter) ;

		// The Waiter exists at once, but its renderer is attached only in the load callback, so
		// onFinished marks the point where it is parented and positioned at the map's prepare
		// point.
		m_Waiter = new Waiter(waiterTable);
		ResourceManager.LoadCharacter(waiterTable.assetsPah, (role) => {
            m_Waiter.renderer = role;
			role.transform.SetParent (m_Map.m_CookPanel);
			m_Waiter.InitPosition (m_Map.data.prepare);
            if (onFinished != null)
                onFinished();
		});
	}

	public void WaiterReset(){
		// Does nothing without a waiter; otherwise it clears it, makes it idle and queues a
		// ResetTask.
		if (m_Waiter != null) {
            m_Waiter.Clean();
            m_Waiter.ChangeState(new WaiterIdleState());
            ResetTask resetTask = new ResetTask(m_Waiter);
            m_Waiter.AddTask(resetTask);
		}
	}


	/// <summary>
	/// 点中物体动函数
	/// </summary>
	/// <param name="e">Finger down event.</param>
	public override void OnFingerDown(FingerDownEvent e)
	{
		// Recorded before any early return, so OnFingerUp sees it even when the press is ignored.
		m_IsTouchOverUI = IsTouchedOnGUI();

        // While a guide mask is shown, GestureEnable is ignored: tap-to-continue swallows the
        // press, presses outside the mask are dropped, and presses inside go through.
        if (m_GuideController != null && m_GuideController.HasMask())//点中物体动函数
        {
            // 关闭时，不需要转发时间
            if (m_GuideController.IsTapContinue())
            { 
                return;
            } 
            if (!m_GuideController.GMask.IsTouchMask(e.Position))
            {
                return;
            }
        }
        else if (!GestureEnable || IsTouchedOnGUI())
        {
            return;
        }
        
        // 检测是否点中了Content
        bool bTouchSucceed = false;
        // The first area that accepts the touch ends the search; the behaviour gets OnTouchBegan
        // only when no area took it.
        Vector3 pos = m_Map.m_GameCamera.ScreenToWorldPoint(e.Position);
        List<AreaBase> listMapArea = m_Map.GetMapAreas();
        for (int i = 0; i < listMapArea.Count; i++) {
            if (listMapArea[i].OnTouchBegan(pos)) {
                bTouchSucceed = true;
                break;
            }
        }
        if (!bTouchSucceed && m_GameBehaviour != null) {
            m_GameBehaviour.OnTouchBegan(pos);
        }
    }

    public override void OnFingerUp(FingerUpEvent e)
	{
        // Every release during a masked guide fires TouchAny before any filtering; TouchMask fires
        // only for releases inside the mask.
        if (m_GuideController != null && m_GuideController.HasMask())
        {
            // 引导需要监听，所有触发任何点击的tigger
            EventManager.Instance.Trigger<GuideEvent>().Data(GuideStepTriggerType.TouchAny).Trigger();

            if (m_GuideController.IsTapContinue()) { return; }
            
            if (!m_GuideController.GMask.IsTouchMask(e.Position))
            {
                return;
            }
            
            // 引导需要监听，点中Mask区域
            EventManager.Instance.Trigger<GuideEvent>().Data(GuideStepTriggerType.TouchMask).Trigger();
        }
        else if (!GestureEnable || IsTouchedOnGUI() || m_IsTouchOverUI)
        {
            // 处理从UITool返回的ACT
            if (m_GameBehaviour != null && m_Map != null && m_Map.m_GameCamera != null)
            {
                // A release over UI, or with gestures off, still tells the behaviour the touch
                // ended (as successful) so that a drag started from a UI tool can finish on the
                // map.
                Vector3 pos = m_Map.m_GameCamera.ScreenToWorldPoint(e.Position);
                m_GameBehaviour.OnTouchEnded(pos, true);    
            } 
            return;
        }

        // 检测是否点中了Content
        bool bTouchSucceed = false;
        // Unlike finger down, the behaviour always gets OnTouchEnded here, with a flag saying
        // whether some area handled the release.
        Vector3 posua = m_Map.m_GameCamera.ScreenToWorldPoint(e.Position);
        List<AreaBase> listMapArea = m_Map.GetMapAreas();
        for (int i = 0; i < listMapArea.Count; i++)
        {
            if (listMapArea[i].OnTouchEnded(posua))
            {
                bTouchSucceed = true;
                break;
            }
        }
        if (m_GameBehaviour != null) {
            m_GameBehaviour.OnTouchEnded(posua, bTouchSucceed);
        }
	}

    public Tile2 GetTileByPosition(Vector3 worldPosition) 
	{
		return m_Map.GetTileByPosition(worldPosition);
	}

    public Vector3 GetPostionByTile(Tile2 tile) {
		return m_Map.GetPostionByTile(tile);
    }

    public Vector2 GetTileSize() {
		// Built from the tile width and height in the loaded MapData, so the map must already be
		// loaded.
		return new Vector2(this.m_Map.data.tileWidth, this.m_Map.data.tileHeight);
    }

	public void AddUI(Transform ui){
		if (ui != null) {
			// Passing false keeps the UI's local transform instead of preserving its world
			// position.
			ui.SetParent ( this.m_Map.m_CanvasUI.transform, false );
		}
	}

	/// <summary>
	/// ui 放在哪一层，这里都进行处理
	/// </summary>
	/// <param name="ui">Ui.</param>
	/// <param name="relativeTarget">Relative target.</param>
	/// <param name="offset">Offset.</param>
	public void AddUI(Transform ui, Transform relativeTarget, Vector3 offset){
		if (ui != null) {
			ui.SetParent ( this.m_Map.m_CanvasUI.transform, false );
			if(relativeTarget){
				// The world position is set after reparenting, so the UI sits at the target's
				// position plus offset.
				Vector3 pos = relativeTarget.position + offset;
				ui.position = pos;
			}
		}
	}

	/// <summary>
	/// 添加角色，当前主要用于广场舞大妈的广场舞 UI
	/// </summary>
	/// <param name="role">Role.</param>
	public void AddCharacter(Transform role){
		if (role != null) {
			// Character transforms go under the cook panel, the same parent the waiter's renderer
			// uses.
			role.SetParent ( this.m_Map.m_CookPanel, false);
		}
	}

    #region 客人的小黑板管理
    public void AddCustomerBill(CustomerBill cb)
    {
        if (m_CustomerBills != null)
        {
            m_CustomerBills.Add(cb); 
        }
    }
    public void RemoveCustomerBill(CustomerBill cb)
    {
        // Needs the list created by InitGame.
        m_CustomerBills.Remove(cb);
    }

    /// <summary>
    /// Asks every bill to close but does not clear the list itself, unlike AbortAllCustomerBill.
    /// </summary>
    public void RemoveAllCustomerBill()
    {
        for (int i = 0; i < m_CustomerBills.Count; i++)
        {
            m_CustomerBills[i].CloseBill();
        }
    }

    /// <summary>
    /// 停止并移除所有未领取的小票
    /// </summary>
	public void AbortAllCustomerBill () {
		// Every bill is aborted before the list is emptied.
		for (int i = 0; i < m_CustomerBills.Count; i++) {
			m_CustomerBills [i].AbortBill();
		}
		m_CustomerBills.Clear ();
	}

	public bool IsAllBillClaimed () {
        // True when no bills remain in the list.
        return m_CustomerBills.Count == 0;
    }

	public CustomerBill GetFirstBill (){
		// Null when the list was never created or is empty.
		if (m_CustomerBills == null || m_CustomerBills.Count == 0) {
			return null;
		}
		return m_CustomerBills [0];
	}

	/// <summary>
	/// Sums EstimateScore over the pending bills; for example, bills estimated at 10, 20 and 30
	/// give 60.
	/// </summary>
	public int EstimateBillScores(){
		int scores = 0;
    	for (int i = 0; i < m_CustomerBills.Count; i++)
    	{
    		scores += m_CustomerBills [i].EstimateScore;
    	}
		return scores;
    }
    #endregion
    public void StartGuide()
    {
        // guideId stays 0 when no guide has triggerType 1 for this map and level; an existing
        // controller is re-initialised and hides its mask when Init fails, otherwise a new one is
        // created.
        int guideId = 0;
        //判断是否是引导关，修改引导的使用器为各个引导进行Mask和引导步骤
        var guideInfo = TableManager.GetGuide(item=> item.triggerValue.mapId == m_MapId && item.triggerValue.levelId == m_LevelId && item.triggerType==1);
        if (guideInfo != null)
        {
            guideId = guideInfo.id;
        }
        if (m_GuideController != null)
        {
            bool bResult = m_GuideController.Init(guideId);
            if (!bResult)
            {
                m_GuideController.GMask.Hide();
            }
        }
        else
        {
            m_GuideController = LevelGuider.CreateGuide(guideId, null);
        }
    }

    /// <summary>
    /// 强行终止当前正在进行的引导，一般用于剧情不同，强行结束（例如成功目标完成）
    /// </summary>
    public void AbortGuide()
    {
        // Only a running guide is ended, with true passed to OnGuideEnded.
        if (m_GuideController != null && m_GuideController.IsRunning)
        {
            m_GuideController.OnGuideEnded(true);
        }
    }

    /// <summary>
    /// 在引导中注意判断当前关卡是否有指引
    /// </summary>
    public void CheckGuide()
    {
        if(m_GuideController == null) return;
        // Moves the mask target to zero; nothing happens when no guide controller exists.
        m_GuideController.GMask.ChangeTarget(Vector2.zero, 0, true);
    }

    public void PreLoadGuide(Action onFinished)
    {
        if (m_GuideController != null)
        {
            // The old controller is destroyed first, so m_GuideController stays null until the new
            // one arrives in the callback.
            Destroy(m_GuideController.gameObject);
            m_GuideController = null;
        }
        LevelGuider.PreLoadGuide((controller)=> {
            m_GuideController = controller;
            if (onFinished != null) onFinished();
        });
    }

    public bool IsInGuide(){
        // Uses Unity's object-to-bool test, which is false for a destroyed controller as well as
        // for null.
        return m_GuideController && m_GuideController.IsRunning;
    }

    //预加载工作 
    private static int _progress = 0;
    /// <summary>
    /// The caller passes its current step and gets the next one. Odd steps 7, 9, 11, 13 and 15 set
    /// _progress to the even step after them and start a load whose callback adds one. Even steps 8
    /// to 16 return _progress unchanged until that happens. For example, passing 10 returns 10
    /// while bundles load and 11 afterwards. Values of 17 and above return progress + 10.
    /// </summary>
    public static int PreLoad(int progress)
    {
        // 角色资源、关卡资源、成功资源
        // 初期
        // 步骤1，加载顾客icon预设体
        if (progress == 1)
        {
            // Step 1 holds until a LevelManager instance exists.
            if (Instance == null) _progress = progress;
            else _progress = 2;
        }
        // 步骤2，加载食物icon预设体
        // 步骤3，加载地图资源
        else if (progress == 3)
        {
            // Step 3 holds until TryLoad has created the Map.
            if (Instance.m_Map == null) _progress = progress;
            else _progress = 4;
        }
        // 步骤4,等待地图加载，实例化厨子，加载非UGUI资源
        // 步骤5，等待ingredient预设体加载
        // 步骤6，加载服务员头顶UI资源预设体
        // 步骤7，加载订单条素材预设体
        // 步骤8，加载选中标记预设体，加载调料物体，加载小票
        else if (progress == 5)
        {
            // Step 5 holds until every cooker on the map has loaded.
            if (!Instance.m_Map.IsAllCookerLoaded) _progress = progress;
            else _progress = 6;
        }
        else if (progress == 7)
        {
            // _progress is set before the load starts, so repeated polls at step 8 do not start it
            // twice; the waiter is created only after the check prefab callback.
            _progress = 8;
            ResourceManager.LoadPrefab("UI/Level/Prefabs/select_check", (obj) => {
                if (obj != null) {
                    Instance.m_CheckPrefab = obj.GetComponent<ContentCheck>();
                    obj.SetActive(false);
                }
                Instance.CreatWaiter(() =>
                {
                    _progress++;
                });
            });    
        }
        // 步骤9，加载bundle资源，win、guide、combo、顾客，UI
        else if (progress == 9)
        {
            _progress = 10;
            // Collects unique bundle/group pairs for rows whose mapId is 0 (shared) or the current
            // map; a pair already listed is not added again.
            var dideo = new List<KeyValuePair<string, string>>();
            var reslist = TableManager.GetResourcesList();
            for (int i = 0; i < reslist.Count; i++)
            {
                if (reslist[i].mapId == 0 || reslist[i].mapId == m_MapId)
                {
                    var resItem = dideo.FindIndex((item) =>
                        item.Key == reslist[i].bundleName && item.Value == reslist[i].group);
                    if (resItem < 0)
                    {
                        dideo.Add(new KeyValuePair<string, string>(reslist[i].bundleName, reslist[i].group));
                    }
                }
            }
            ResourceManager.LoadGroupBundles(dideo, ()=>{
                _progress++;
            });
        }
        // 步骤10，bundle资源加载完成
        // 步骤11，加载引导资源
        else if (progress == 11)
        {
            _progress = 12;
            Instance.PreLoadGuide(() => {
                _progress++;
            });
        }
        // 步骤12，引导资源加载完成
        // 步骤13，根据选取的座位实例化对应顾客
        else if (progress == 13)
        {
            _progress = 14;
            Instance.customerPool.Preload(() =>
            {
                _progress++;
            });
        }
        // 步骤14，实例化顾客完成，预加载UI物品定义
        else if (progress == 15)
        {
            _progress = 16;
            List<string> assetPathList = new List<string>();
            assetPathList.Add("Level/Prefabs/main_left");
            assetPathList.Add("Level/Prefabs/main_right");
            // Bonus levels preload goal_bonus instead of goal.
            if(Singleton<BackgroundDataManager>.Instance.IsBonusLevel)
            {
                assetPathList.Add("Level/Prefabs/goal_bonus");
            }
            else
            {
                assetPathList.Add("Level/Prefabs/goal");
            }
            assetPathList.Add("Level/Prefabs/OrderFrame");
            Instance.levelPreLoader.PreLoadLevelUI(assetPathList, () => {
                _progress++;  
            });
        }
        // 步骤8、10、12、14、16，等待异步加载完成
		else if (progress == 8 || progress == 10 || progress == 12 || progress == 14 || progress == 16)
        {
        }
        // 程序结束
        else if (progress < 17)
        {
            // Plain steps such as 0, 2, 4 and 6 simply advance by one.
            _progress = progress + 1;
        }
        else
        {
            // Values past the last step jump by ten.
            _progress = progress + 10;
        }
        return _progress;
    } 

    //这个时候可以消耗道具
    public static void OnPreLoadFinished(LevelBeginParam param)
    {
        // Each entry in costPropList deducts one of that prop, so an id listed twice is deducted
        // twice.
        foreach (int itemId in param.costPropList)
        {
            Singleton<CurrencyManager>.Instance.DecProps(itemId, 1, "use_item", "-1");
        }
        Camera camera = Camera.main;
        // Both canvases get the main camera before InitGame, so later canvas clones inherit it.
        LevelManager.Instance.mapRootCanvas.worldCamera = camera;
        LevelManager.Instance.m_TemplateCanvas.worldCamera = camera;

		LevelManager.Instance.InitGame();
    }

    public ContentCheck GetNewCheck()
    {
        ContentCheck check = null;
        // Returns null until PreLoad step 7 has loaded the check prefab.
        if (m_CheckPrefab != null)
        {
            check = GameObject.Instantiate<ContentCheck>(m_CheckPrefab);
            check.gameObject.SetActive(true);
        }
        return check;
    }

    //客户端combo数计算(可扔出多个餐品)
    public void CalculateCombo(int serverFoodCount, Customer customer) {
        // A chain is broken when the time since the last serve exceeds the current combo's time;
        // then the level resets to 0 and an interruption is counted. Each served food then raises
        // the level by one.
        stopCombo = false;
        if (combo != null && comboTime > combo.time) {
            comboTime = 0;
            ComboLevel = 0;
            StatisticData.combo_interrupt_count ++;
        }
        bool shown = false;
        bool bEndlessMode = false;
        for (int i = 0; i < serverFoodCount; i++)
        {
            ComboLevel++;
            // Past comboMax, the level wraps around. For example, with comboMax 10 and ComboLevel
            // 9, serving 3 foods gives 10, then 11 wraps to 1 (endless mode), then 2.
            if (ComboLevel > comboMax)
            {
                ComboLevel -= comboMax;
                bEndlessMode = true;
            }
            comboTime = 0;
            combo = GetComboData(ComboLevel);
            // A missing combo row is logged and skipped; combo stays null, and that is what the
            // head controller receives.
            if (combo == null) {
                Debug.LogErrorFormat("Error: combo NOT found. combo = {0}", ComboLevel);
                continue;
            }
            LevelResult lr = GetGameBehaviour().GetLevelResult();
            int coin = combo.coin;
            // Buffed and doubled coins are banked only when a level result exists; the effect
            // still shows the coin value computed here.
            if (lr != null)
            {
                coin = Singleton<LevelBuffManager>.Instance.GetCoinBuffedValue(coin);
                if (Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo().UseDoubleCoins)
                    coin *= 2;
                lr.DelayComboCoin += coin;
            }
            if (combo.display == 1)
            {
                // The first displayed combo shows at once; later ones start coroutines in the same
                // frame, so each of them waits the same 0.1 seconds.
                if (shown)
                {
                    StartCoroutine(ShowNextCombo(combo.comboCount, coin, combo.audio, customer));
                }
                else
                {
                    shown = true;
                    ShowComboEffect(combo.comboCount, coin, combo.audio, customer);
                }
            }
        }
        MaxComboLevel = Mathf.Max(MaxComboLevel, ComboLevel);
        LevelHeadLeftController lctrl = GetGameBehaviour().GetLevelHeadLeftController();
        if (lctrl != null) {
            // The endless flag reaches the UI only if a wrap happened during this call.
            lctrl.RefreshCombo(ComboLevel, combo, comboTime, bEndlessMode && serverFoodCount > 0);
        }
    }

    /// <summary>
    /// Delays one combo effect by 0.1 seconds so it does not start in the same frame as the first.
    /// </summary>
    IEnumerator ShowNextCombo(int comboCnt, int coin, string audio, Customer customer)
    {
        yield return new WaitForSeconds(0.1f);
        ShowComboEffect(comboCnt, coin, audio, customer);
    }


    //获得combo表的数据
    public TableCombo GetComboData (int level)
    {
        // Levels above the table's row count are clamped to it; for example, with 10 rows, level
        // 12 looks up comboCount 10. The result is null if no row has that count.
        int nextLevel = level;
        List<TableCombo> tabList = TableManager.GetComboList();
        if (nextLevel > tabList.Count)
        {
            nextLevel = tabList.Count;
        }
        return TableManager.GetCombo((item) => item.comboCount == nextLevel);
    }

    //播放Combo特效，音效
    private void ShowComboEffect (int comboCnt, int coin, string audio, Customer customer)
    {
        // Audio plays only when the combo row names a clip.
        if (!string.IsNullOrEmpty(audio)
         )
        {
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(audio);
        }

        // The icon loads asynchronously; it is placed at the customer's combo position under the
        // effect layer, and its Init gets that layer canvas's sorting order.
        ResourceManager.LoadLevelUI("Combo_icon", (obj) => {
            if (obj != null) {
                int comboListOrder = UIRoot.Instance.m_Effect.GetComponentInParent<Canvas>().sortingOrder;
                var position = customer.GetOrderComboPosition();
                var orderRoot = GetGameCanvas(comboListOrder);

                var combo = obj.GetComponent<ComboController>();
                obj.transform.SetParent(UIRoot.Instance.m_Effect, false);
                obj.transform.Reset();
                obj.transform.position = position;
                obj.transform.ResetPositionZ();
                combo.Init(comboListOrder);
                combo.Play(comboCnt);
            }
        });
    }

    /// <summary>
    /// Holds the combo at level 2 with a full countdown during the guide; the next CalculateCombo
    /// clears stopCombo.
    /// </summary>
    public void StopComboDuringGuide()
    {
        stopCombo = true;
        ComboLevel = 2;
        combo = GetComboData(ComboLevel);
        comboTime = 0;
        GetGameBehaviour().GetLevelHeadLeftController().m_ComboCountdown.value = 1f;
    }

    /// <summary>
    /// Clears the held guide combo and empties the countdown bar.
    /// </summary>
    public void SkipComboGuide()
    {
        stopCombo = false;
        ComboLevel = 0;
        combo = null;
        GetGameBehaviour().GetLevelHeadLeftController().m_ComboCountdown.value = 0f;
    }

    #region 道具buff关卡开始状态调整
    //vip关或沙漏关并且使用道具的检测
    public void CheckPropsUse()
    {
        // Copies the prop states into the statistics extra data, so StatisticData must already
        // exist from InitGame.
        var useInfo = Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo();
        StatisticData.extra_data.super_cooker = useInfo.SuperCookerState;
        StatisticData.extra_data.double_coins = useInfo.DoubleCoinsState;
        StatisticData.extra_data.instance_cook = useInfo.InstanceState;
        StatisticData.extra_data.magical_shoes = useInfo.FastFeetState;
    }
    //刷新道具的效果
    public void RefreshCookPropState()
    {
        // Only areas with cook content get the super-cooker and instant-cook values from the
        // current prop info.
        var areaList = m_Map.GetMapAreas();
        foreach (var item in areaList)
        {
            if (item.CookContent)
            {
                item.CookContent.IsSuperState = Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo().UseSuperCooker;
                item.CookContent.InstanceCook = Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo().InstanceValue;
            }
        }
    }

    /// <summary>
    /// Builds one effect per requested prop; the super-cooker effect is added only when the map has
    /// super cookers. The effects play from the waiter's effect object, one sorting step above the
    /// waiter, and onFinish is called immediately when the list is empty.
    /// </summary>
    public void ShowUsingPropsAnim(
        bool fastFeet, bool instanceCook, bool doubleCoins, bool superCooker, Action onFinish = null)
    {
        List<string> effectNames = new List<string>();
        var useInfo = Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo();
        if (fastFeet) { effectNames.Add("Common/Effect/Prefabs/buff_move_effect");}
        if (instanceCook) { effectNames.Add("Common/Effect/Prefabs/buff_quick_effect"); }
        if (doubleCoins) { effectNames.Add("Common/Effect/Prefabs/buff_tip_effect"); }
        var superCookers = m_Map.FindSuperCookers();
        if (superCooker && superCookers.Count > 0)
        {
            effectNames.Add("Common/Effect/Prefabs/buff_notburn_effect");
        }
        if (effectNames.Count > 0)
        {
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_ItemEffect);
            ResourceManager.LoadLevelObject("Common/Effect/Prefabs/buff_root",
                (obj) =>
                {
                    // The waiter's renderer must be a WaiterRenderer that is already loaded when
                    // the root effect arrives.
                    WaiterRenderer waiterRenderer = GetWaiter().renderer as WaiterRenderer;
                    obj.GetComponent<LevelPropsEffectRoot>().Play(effectNames, waiterRenderer.m_EffectObject.transform.position,
                        waiterRenderer.SortedOrder+1, onFinish);
                });
        }
        else
        {
            if (onFinish != null) onFinish();
        }
    }

    public void PlayCelebrateEffect()
    {
        // Any previous celebration is destroyed before a new one is loaded.
        if (m_CelebrateEffect != null)
        {
            m_CelebrateEffect.DestroySelf();
            m_CelebrateEffect = null;
        }
        ResourceManager.LoadUI("Level/Prefabs/partical_fireworks", (obj) =>
        {
            if (obj != null)
            {
                m_CelebrateEffect = obj.GetComponent<StateAnimatorController>();
                obj.transform.SetParent(UIRoot.Instance.m_Effect, false);
                obj.transform.Reset();
            }
        });
    }
    
    public void StopCelebrateEffect()
    {
        // The field is cleared right away; the local copy is destroyed only when the close state
        // calls back, so a new PlayCelebrateEffect is not touched by this shutdown.
        if (m_CelebrateEffect == null) return;
        StateAnimatorController closedEffect = m_CelebrateEffect;
        m_CelebrateEffect = null;
        closedEffect.ChangeState((int)StateAnimatorController.humsType.close,
            (state)=>
            {
                if (closedEffect != null)
                {
                    closedEffect.DestroySelf();
                    closedEffect = null;
                }
            });
    }
    #endregion 
    // 进入关卡场景开始背景音乐
    public void PlayBackgroundMusic(){
        var mapData = TableManager.GetMapByID (LevelManager.m_MapId);
        // Music plays only when the map row exists and names a clip.
        if(mapData != null && !string.IsNullOrEmpty(mapData.bgm)){
            SingletonPersistent<SoundManager>.Instance.PlayBackgroundMusic(mapData.bgm);
        }
    }

	//进入关卡back钻石死亡
	public void PlayDiamondMusic(){
	}
}

/// <summary>
/// 是手动预加载的关卡UI，非引导
/// </summary>
public class LevelPreLoadPool
{
    /// <summary>
    /// Maps an asset path to an inactive template object; a path that failed to load can map to
    /// null.
    /// </summary>
    private Dictionary<string, GameObject> pool = new Dictionary<string, GameObject>();

    /// <summary>
    /// Destroys every template that is not null and empties the map.
    /// </summary>
    public void Clean()
    {
        foreach (var item in pool)
        {
            if (item.Value != null)
            {
                GameObject.Destroy(item.Value);
            }
        }
        pool.Clear();
    }

    /// <summary>
    /// Pop takes one path from the list, and each load's callback starts the next, so loads run one
    /// at a time; onFinished runs when the list is empty, or at once for a null or empty list.
    /// </summary>
    public void PreLoadLevelUI(List<string> assetPathList, Action onFinished)
    {
        if (assetPathList == null || assetPathList.Count == 0)
        {
            if (onFinished != null) onFinished();
            return;
        }
        string assetPath = assetPathList.Pop();
        ResourceManager.LoadUI(assetPath, (obj) => {
            // A path loaded again replaces its old entry, and a null result is stored as well.
            if (pool.ContainsKey(assetPath)) { pool[assetPath] = obj; }
            else { pool.Add(assetPath, obj); }
            // Templates are kept inactive so that they never show until they are cloned.
            if (obj != null) { obj.SetActive(false); }
            PreLoadLevelUI(assetPathList, onFinished);
        });
    }

    /// <summary>
    /// A cached template is cloned and activated for the callback, and nothing is created when
    /// onFinished is null; an uncached or null entry falls back to ResourceManager.LoadUI.
    /// </summary>
    public void GetLevelUI(string assetPath, Action<GameObject> onFinished)
    {
        if (pool.ContainsKey(assetPath) && pool[assetPath] != null)
        {
            if (onFinished != null)
            {
                GameObject go = GameObject.Instantiate(pool[assetPath]);
                go.SetActive(true);
                onFinished(go);
            }
            return;
        }
        ResourceManager.LoadUI(assetPath, onFinished);
    }
}
