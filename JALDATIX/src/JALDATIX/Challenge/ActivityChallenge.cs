/*
 * Runs a timed challenge in which the player races a bot opponent toward a task target. Init loads
 * the persisted challenge record and the opponent, then the Check methods set the unlock,
 * time-window and in-task flags that CanShow combines. UpdateTaskStage moves the task along: while
 * it runs, opponent progress is simulated from elapsed time; once a result has been seen and the
 * cooldown has passed, a new task and opponent are chosen. Level success events add the player's
 * progress, and OnShowOver stamps the begin and result-seen times. Init must run first, because
 * nearly every member reads _storage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using Spine;

namespace JALDATIX.Challenge {
	public class ActivityChallenge : IconActivity, IEventHandler<LevelSuccessEvent>, IActivityTaskTypeInterface{
		/// <summary>
		/// Global local-storage key holding the LocalInfo JSON. ClearLocalInfo writes an empty
		/// string here, and ReadLocalInfo treats that as no info.
		/// </summary>
		readonly string LocalStorageChallengeKey = "__ChallengeKey__";

		/// <summary>
		/// Parsed from the activity's args JSON. taskCD is the number of seconds added to
		/// resultedTime before the next task may start, and taskIds is the pool a new task is drawn
		/// from.
		/// </summary>
		[Serializable]
		class ChallengeInfo
		{
			public int taskCD;
			public int[] taskIds;
		}

		/// <summary>
		/// Saved as JSON by SaveLocalInfo and read back by ReadLocalInfo. It is cleared whenever
		/// the task fields of the storage are reset.
		/// </summary>
		[Serializable]
		public class LocalInfo {
			public int SeenSelfProgress;
			public int SeenOppoProgress;
		}

		/// <summary>
		/// Persisted challenge record, taken from the storage manager in Init and changed in place
		/// by every stage method.
		/// </summary>
		private StorageChallenge _storage;
		private TableChallengeTask _currTask;
		private TableChallengeBot _oppo;
		private ChallengeInfo _currChallengeInfo;
		private bool _duringTask;
		private bool _duringChallenge;
		private bool _challengeUnlocked;
		/// <summary>
		/// Progress the player gained in the last level that has not yet been animated on the icon.
		/// OnNotify sets it and FlyProgress consumes it.
		/// </summary>
		private int _challengeFlyProgressCnt = 0;
		bool _isAutoPopUp = false;
		public bool IsAutoPopUp {
			get { return _isAutoPopUp;}
			set { _isAutoPopUp = value; }
		}
		/// <summary>
		/// Gates are checked in order and the first failure returns false. UpdateTaskStage runs
		/// before CheckDuringTask, so a task that has just rolled over after its cooldown already
		/// counts as active.
		/// </summary>
		private bool CanShow()
		{
			if (IsVersionLimit()) {
				return false;
			}
			// A true result is cached, so once unlocked this is not checked again.
			CheckChallengeUnlocked();
			if(!_challengeUnlocked)
			{
				return false;
			}
			// This only ever sets _duringChallenge to true. Each call made inside the time window
			// parses args again and calls InitTask.
			CheckDuringChallenge();
			if(!_duringChallenge)
			{
				return false;
			}
			UpdateTaskStage();
			CheckDuringTask();
			if(!_duringTask)
			{
				return false;
			}
			return true;
		}

        /// <summary>
        /// Auto-pops only when online and open, and only if a task is assigned but not started
        /// (beginTime 0) or a result exists that has not been seen. Otherwise any pending progress
        /// is flown onto the icon.
        /// </summary>
        public override bool CanAutoPop(int showCount)
        {
			if (! Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline (LoginStatus.OfflineNoNet) && IsOpen ()) {
				Debug.Log ("IsOpen: " + true);
				if (_storage.taskId > 0 && _storage.beginTime == 0) {
					_isAutoPopUp = true;
					return true;
				}
				if (_storage.resultedTime > 0 && _storage.seeResultTime == 0) {
					_isAutoPopUp = true;
					return true;
				}
			}
			FlyProgress(null);
            return false;
        }

		/// <summary>
		/// Plays the pending progress count on the icon once, then zeroes it. With nothing pending,
		/// flyOver runs at once. With no icon, the count is still dropped and flyOver runs at once.
		/// </summary>
		private void FlyProgress(Action flyOver){
			if (_challengeFlyProgressCnt > 0) {
				if (Icon) {
					Icon.FlyReward (_challengeFlyProgressCnt, flyOver);
				} else if (flyOver != null) {
					flyOver ();
				}
				_challengeFlyProgressCnt = 0;
			} else {
				if (flyOver != null) {
					flyOver ();
				}
			}
		}
        
		public override bool IsOpen()
		{
			return CanShow ();
		}

		public override void PopByClick(Action callback = null){
			Show (callback);
		}

		/// <summary>
		/// Set from the current task's taskType whenever a task is loaded or chosen. It selects
		/// which of the bot's progress ranges UpdateOppoProgress uses.
		/// </summary>
		private ActivityTaskType _taskType = ActivityTaskType.None;
		public ActivityTaskType CurrTaskType{
			get { return _taskType;}
		}

		/// <summary>
		/// Clears all cached state so that Init can run again, as GMClear does.
		/// </summary>
		private void Reset(){
			_storage = null;
			_currTask = null;
			_oppo = null;
			_currChallengeInfo = null;
			_duringTask = false;
			_duringChallenge = false;
			_challengeUnlocked = false;
			_challengeFlyProgressCnt = 0;
			_taskType = ActivityTaskType.None;
			_isAutoPopUp = false;
		}

		public ActivityChallenge(EnumActivityType type, TableActivity activityData) : base(type, activityData) {}

		/// <summary>
		/// Storage must be loaded before the bot lookup by oppoId and before CheckAll, which may
		/// wipe the storage and roll a new task.
		/// </summary>
		public override void Init()
		{
			Reset ();
			base.Init ();
			Debug.Log("ChallengeManager");
			_storage = StorageManager.Instance.GetStorage().activity.challenge;
			_oppo = TableManager.GetChallengeBot((TableChallengeBot bot) => {
				return bot.id == _storage.oppoId;
			});
			CheckAll();
			UpdateTaskStage();
			EventManager.Instance.Subscribe<LevelSuccessEvent>(this);
			Debug.Log("Subscribe LevelSuccessEvent");
		}

		public override void Release()
		{
			EventManager.Instance.Unsubscribe<LevelSuccessEvent>(this);
		}

		private void CheckAll()
		{
			CheckChallengeUnlocked();
			CheckDuringChallenge();
			CheckDuringTask();
		}

		/// <summary>
		/// The challenge is unlocked when the map holding LimitLevel has storage and its newest
		/// level does not compare as 1 against LimitLevel.
		/// </summary>
		private void CheckChallengeUnlocked()
		{
			if(_challengeUnlocked)
			{
				return;
			}
			
			var createWorldKey = GameUtils.GetMapIdByLevelId(LimitLevel);
			var storageMap = StorageMapExtension.GetStorageMap(StorageManager.Instance.GetStorage().mapProxy,createWorldKey);
			if(storageMap != null)
			{
				var level = MainDataManager.Instance.GetNewestLevel(createWorldKey);
				if(level == null || level.CompareLevel(LimitLevel) == 1)
				{
					_challengeUnlocked = false;
				}
				else
				{
					_challengeUnlocked = true;
				}
			}
			else{
				_challengeUnlocked = false;
			}
		}

		/// <summary>
		/// Inside [BeginTime, EndTime) it loads the config and the task. Outside that window it
		/// leaves every flag unchanged.
		/// </summary>
		private void CheckDuringChallenge()
		{
			if(this.ActivityTimeProprty != null)
			{
				DateTime now = NowTimeInDateTime;
				DateTime openTime = NewTimeUtils.TimeStampToUtcDateTime(this.ActivityTimeProprty.BeginTime);
				DateTime endTime = NewTimeUtils.TimeStampToUtcDateTime(this.ActivityTimeProprty.EndTime);
				if (openTime <= now && now < endTime) {
					_currChallengeInfo = JsonUtility.FromJson<ChallengeInfo>(m_ActivityData.args);
					_duringChallenge = true;
					InitTask();
				}
			}
		}

		/// <summary>
		/// A task counts as running from assignment until its result is seen. taskId is -1 after a
		/// reset.
		/// </summary>
		private void CheckDuringTask(){
			if (_storage.taskId > 0 && _storage.seeResultTime == 0) {
				_duringTask = true;
			} else {
				_duringTask = false;
			}
		}

		private void InitTask()
		{
			if(_duringChallenge)
			{
				// A stored instId that differs from this activity instance means the saved data
				// belongs to another run, so it is wiped and a fresh task is rolled.
				if (InstancId != _storage.instId) {
					ResetStorageAll();
					CheckInitNewTask ();
					return;
				}
				_currTask = TableManager.GetChallengeTaskByID(_storage.taskId);
				if (_currTask != null) {
					_taskType = (ActivityTaskType)_currTask.taskType;
					UpdateTaskStage ();
				}
			}
		}

		/// <summary>
		/// Also runs after each finished task. No task starts once all level stages are passed.
		/// leftSeconds holds TotalHours, so a task starts only when more than one hour of the
		/// activity remains.
		/// </summary>
		private void CheckInitNewTask(){
			if(InstancId != _storage.instId)
			{
				_storage.instId = InstancId;
			}
			if(MainDataManager.Instance.IsAllLevelStagePassed())
			{
				_currTask = null;
				_oppo = null;
			}
			else
			{
				try {
					double leftSeconds = (NewTimeUtils.TimeStampToUtcDateTime(this.ActivityTimeProprty.EndTime) - NowTimeInDateTime).TotalHours;
					if (leftSeconds > 1){
						InitNewTask();
					}
				} catch (Exception ex) {
					// Any exception is logged, and no new task is chosen.
					Debug.LogError (ex);
				}
			}
		}

		/// <summary>
		/// After a result is seen and the cooldown is over, the task advances. Example:
		/// resultedTime 1000 and taskCD 600 allow the advance once now exceeds 1600. If the current
		/// date is later than the date of beginTime, taskCnt and hasWin reset first. On the same
		/// date, a next task is rolled only while taskCnt is below 3.
		/// </summary>
		private void UpdateTaskStage ()
		{
			if(_currTask == null)
			{
				return;
			}

			if (_storage.taskId > 0 && _storage.beginTime > 0) {
				if (_storage.resultedTime == 0) {
					UpdateOppoProgress();
				}else if(_storage.seeResultTime > 0 && NowTimeInSec > _storage.resultedTime + _currChallengeInfo.taskCD)
				{
					if(NowTimeInDateTime.Date > NewTimeUtils.TimeStampToUtcDateTime(_storage.beginTime).Date){
						_storage.taskCnt = 0;
						_storage.hasWin = 0;
						ResetStorageToNextTask();	
						CheckInitNewTask();
					}else if(_storage.taskCnt < 3){
						// hasWin latches to 1 the first time a same-day task ends with the player
						// at target. GetRewardId then returns secondRewardId.
						if(_storage.hasWin == 0 && _storage.sProgress >= _currTask.target){
							_storage.hasWin = 1;
						}
						ResetStorageToNextTask();	
						CheckInitNewTask();
					}
				}
			}
		}

		/// <summary>
		/// Full wipe, including prevResult -1, taskCnt and canOppoWin, so the next GenOppo picks
		/// the opponent by world map.
		/// </summary>
		private void ResetStorageAll(){
			_storage.cId = -1;
			_storage.instId = "";
			_storage.taskId = -1;
			_storage.beginTime = 0;
			_storage.sProgress = 0;
			_storage.resultedTime = 0;
			_storage.seeResultTime = 0;
            _storage.oppoId = 0;
            _storage.oProgress = 0;
            _storage.oUpTime = 0;
            _storage.canOppoWin = 1;
            _storage.prevResult = -1;
            _storage.prevOppoId = 0;
            _storage.taskCnt = 0;
			_storage.hasWin = 0;
			_storage.oName = "";
			_storage.oClothesId = -1;

			ClearLocalInfo();
		}

		/// <summary>
		/// Keeps taskCnt, hasWin and canOppoWin. It records prevResult (1 when sProgress reached
		/// the target, else 0) and prevOppoId for GenOppo. It must run while _currTask is still the
		/// finished task, because it reads that task's target.
		/// </summary>
		private void ResetStorageToNextTask(){
			_storage.prevResult = _storage.sProgress < _currTask.target ? 0 : 1;
			_storage.prevOppoId = _storage.oppoId;
			_storage.cId = -1;
			_storage.instId = "";
			_storage.taskId = -1;
			_storage.beginTime = 0;
			_storage.sProgress = 0;
			_storage.resultedTime = 0;
			_storage.seeResultTime = 0;
			_storage.oppoId = 0;
			_storage.oProgress = 0;
			_storage.oUpTime = 0;
			_storage.oName = "";
			_storage.oClothesId = -1;

			ClearLocalInfo ();
		}

		public void SaveLocalInfo(LocalInfo info){
			string val = JsonUtility.ToJson (info);
			if (!string.IsNullOrEmpty (val)) {
				LocalStorage.SetGlobalString (LocalStorageChallengeKey, val);
			}
		}

		public LocalInfo ReadLocalInfo(){
			string val = LocalStorage.GetGlobalString (LocalStorageChallengeKey, null);
			// A cleared value and "{}" both read back as null.
			if (string.IsNullOrEmpty (val) || val == "{}") {
				return null;
			}
			return JsonUtility.FromJson<LocalInfo> (val);
		}

		private void ClearLocalInfo(){
			LocalStorage.SetGlobalString (LocalStorageChallengeKey, "");
		}

		/// <summary>
		/// Picks uniformly among the configured ids that exist in the table, skipping unknown ids.
		/// If none exist, no task is set and taskCnt is unchanged. The taskCnt increment feeds the
		/// same-day limit in UpdateTaskStage.
		/// </summary>
		private void InitNewTask()
		{
			List<TableChallengeTask> inEffect = new List<TableChallengeTask>();
			int[] taskIds = _currChallengeInfo.taskIds;
			for (int index = 0; index < taskIds.Length; ++index) {
				int taskId = taskIds[index];
				TableChallengeTask table = TableManager.GetChallengeTaskByID (taskId);
				if (table != null) {
					inEffect.Add (table);
				}
			}
			if (inEffect.Count == 0) {
				Debug.LogErrorFormat ("Task of 'Challenge {0}' not found.", InstancId);
				return;
			}
			int newTaskIndex = UnityEngine.Random.Range (0, inEffect.Count);
			_currTask = inEffect [newTaskIndex];
			_storage.taskId = _currTask.id;
			_taskType = (ActivityTaskType)_currTask.taskType;
			GenOppo ();
			_storage.taskCnt ++;
		}

		/// <summary>
		/// With no previous result (-1), the maps of the newest unlocked world are scanned from
		/// last to first. The first map that has a newest level decides, and its map bot is used if
		/// one exists.
		/// </summary>
		private void GenOppo(){
			if (_storage.prevResult < 0) {
				var unlockedWorld = MainDataManager.Instance.GetUnlockedNewestWorld();
				if (unlockedWorld == null) {return;}
				var worldMaps = unlockedWorld.table.maps;
				for (var index = worldMaps.Length-1; index >=0; index--) {
					var mapId = worldMaps[index];
					var storageMap = MainDataManager.Instance.GetNewestLevel(mapId,false);
					if(storageMap != null)
					{
						var mapBot = TableManager.GetChallengeMapBot ((TableChallengeMapBot mb) => {
							return mb.mapId == mapId;
						});
						if (mapBot != null) {
							_oppo = TableManager.GetChallengeBot ((TableChallengeBot bot) => {
								return bot.id == mapBot.botId;
							});
							_storage.oppoId = _oppo.id;
						}
						break;
					}
				}
			} else {
				// The list's first id is used as the minimum and its last id as the maximum.
				var allOpponents = TableManager.GetChallengeBotList ();
				int newQuestId;
				// After a win there is a 30% chance to move to the next id, for example prevOppoId
				// 5 becomes 6, clamped to the last id; otherwise the opponent stays the same.
				// After a loss the id steps down by one, and at the minimum canOppoWin becomes 0.
				if (_storage.prevResult == 1) {
					if (UnityEngine.Random.Range (0f, 1f) < 0.3f) {
						newQuestId = _storage.prevOppoId + 1;
						var maxId = allOpponents [allOpponents.Count - 1].id;
						newQuestId = Mathf.Clamp (newQuestId, 0, maxId);
					} else {
						newQuestId = _storage.prevOppoId;
					}
					_storage.canOppoWin = 1;
				} else {
					var minId = allOpponents [0].id;
					newQuestId = _storage.prevOppoId - 1;
					if (newQuestId < minId) {
						newQuestId = minId;
						_storage.canOppoWin = 0;
					} else {
						_storage.canOppoWin = 1;
					}

				}
				_oppo = TableManager.GetChallengeBot ((TableChallengeBot bot) => {
					return bot.id == newQuestId;
				});
				_storage.oppoId = _oppo.id;
			}
		}

		/// <summary>
		/// The pending progress animation finishes first. Then the flags are refreshed and touch is
		/// blocked while the avatar graphic loads. The block is lifted when the window opens, or
		/// when loading fails, in which case callback runs directly.
		/// </summary>
		private void Show(Action callback = null){
			FlyProgress (delegate() {
				CheckAll();
				UIRoot.Instance.SetTouchBlock(true);
				ResourceManager.LoadAvatarGraphicLite (delegate(GameObject obj) {
					if (obj != null) {
						obj.SetActive(false);
						UIManager.Instance.OpenPopWindow ("challenge/Prefabs/cooking_challenge", delegate(UIPopWindow wnd) {
							UIRoot.Instance.SetTouchBlock(false);
						}, obj, callback);
					} else {
						UIRoot.Instance.SetTouchBlock(false);
						if (callback != null) {
							callback ();
						}
					}
				});
			});
		}
		
		/// <summary>
		/// The first view of a new task starts its clock by setting beginTime and oUpTime to now.
		/// The first view after a result sets seeResultTime, which UpdateTaskStage requires before
		/// it advances.
		/// </summary>
		public void OnShowOver(){
			UpdateTaskStage();
			if (_storage.taskId > 0) {
				if (_storage.beginTime == 0) {
					int now = NowTimeInSec;
					_storage.beginTime = now;
					_storage.oUpTime = now;
				}else if (_storage.resultedTime > 0) {
					if (_storage.seeResultTime <= 0) {
						 _storage.seeResultTime = NowTimeInSec;
					}
				}
			}

		}

		/// <summary>
		/// Either side reaching the target ends the task at the given time. Otherwise, once past
		/// beginTime + duration, the deadline itself is stored. Example: beginTime 1000, duration
		/// 3600 and now 5000 give resultedTime 4600.
		/// </summary>
		private void CheckTaskResulted(int updateProgressTime){
			if (_storage.sProgress >= _currTask.target || _storage.oProgress >= _currTask.target) {
				_storage.resultedTime = updateProgressTime;
			} else {
				int now = NowTimeInSec;
				int maxSec = _storage.beginTime + _currTask.duration;
				if (now > maxSec) {
					_storage.resultedTime = maxSec;
				}
			}
		}

		/// <summary>
		/// Simulates the opponent lazily for the time since oUpTime, capped at the task deadline.
		/// It draws random order times and gains, adding each order whose running total of time
		/// stays below the elapsed period. Example: period 100 with draws of 30, 40 and 40 adds two
		/// orders, oUpTime grows by 70, and the remaining 30 carries over.
		/// </summary>
		private void UpdateOppoProgress(){
			if (_currTask == null || _storage == null || _storage.beginTime == 0 ||
				_oppo == null || _storage.resultedTime > 0) {
				return;
			}
			int now = NowTimeInSec;
			int endTime = _storage.beginTime + _currTask.duration;
			//计算时间判断极限值
			if (now > endTime) {
				now = endTime;
			}
			//得到一个相差事件间隔
			int period = now - _storage.oUpTime;
			//取得每单做菜用时区间
			IntRegion servePeriod = _oppo.servePeriod;
			//取得每单做菜得分的区间_随任务类型而变化
			IntRegion progressPeriod = null;
			switch (_taskType) {
			case ActivityTaskType.ServeCustomer:
				progressPeriod = _oppo.serveCustomerNum;
				break;
			case ActivityTaskType.GetCoin:
				progressPeriod = _oppo.getCoinNum;
				break;
			case ActivityTaskType.ServeFood:
				progressPeriod = _oppo.serveFoodNum;
				break;
			case ActivityTaskType.PassLevel:
				progressPeriod = _oppo.passLevelNum;
				break;
			default:
				break;
			}
			if (servePeriod == null || progressPeriod == null) {
				return;
			}


			int progressAdded = 0;
            int spendTimeAdded = 0;

            int cookSpendTimeInRandom = 0;
            int progressInRandom = 0;

            int currProgress = _storage.oProgress;

			//是否是失败的对手
			if (_storage.canOppoWin == 0) {
				if (currProgress > 0) {
					progressAdded = 0;
				}
				else {
					// Random.Range with ints excludes the max, so +1 makes the ranges inclusive.
					cookSpendTimeInRandom = UnityEngine.Random.Range(servePeriod.min, servePeriod.max + 1);
					progressInRandom = UnityEngine.Random.Range(progressPeriod.min, progressPeriod.max + 1);
					if ( (spendTimeAdded + cookSpendTimeInRandom) < period ) {
						spendTimeAdded += cookSpendTimeInRandom;
						progressAdded += progressInRandom;
					}
				}
			} else {
				while (spendTimeAdded < period) {
					cookSpendTimeInRandom = UnityEngine.Random.Range (servePeriod.min, servePeriod.max + 1);
					progressInRandom = UnityEngine.Random.Range (progressPeriod.min, progressPeriod.max + 1);
					if ( (spendTimeAdded + cookSpendTimeInRandom) >= period ) {
						break;
					}
					spendTimeAdded += cookSpendTimeInRandom;
					progressAdded += progressInRandom;
				}
			}
			// Nothing is stored when no order fits, so a short period keeps its elapsed time for
			// the next call.
			if (progressAdded > 0) {
				currProgress = currProgress + progressAdded;
				if (currProgress > _currTask.target) {
					currProgress = _currTask.target;
				}
				_storage.oProgress = currProgress;
				_storage.oUpTime = _storage.oUpTime + spendTimeAdded;

				CheckTaskResulted(_storage.oUpTime);
			}
		}

		private int NowTimeInSec{
			get{
				return Now;
			}
		}

		/// <summary>
		/// Converts the Now seconds into a DateTime counted from NewTimeUtils.EpochStart.
		/// </summary>
		private DateTime NowTimeInDateTime{
			get{
				return NewTimeUtils.EpochStart + TimeSpan.FromSeconds(NowTimeInSec);
			}
		}

		/// <summary>
		/// Returns the time left while the task runs. It returns Zero once the task has a result,
		/// or when it is overdue, and the overdue case also records the result. It returns MinValue
		/// when no task has started.
		/// </summary>
		public TimeSpan CalcLeftTime()
		{
			if (_duringTask && _currTask != null && _storage.beginTime > 0) {
				if (_storage.resultedTime == 0) {
					TimeSpan leftTime = NewTimeUtils.TimeStampToUtcDateTime (_storage.beginTime + _currTask.duration) - NowTimeInDateTime;
					if (leftTime.Ticks >= 0) {
						return leftTime;
					}else{
						CheckTaskResulted(NowTimeInSec);
						return TimeSpan.Zero;
					}
				}else{
					return TimeSpan.Zero;
				}
			}
			return TimeSpan.MinValue;
		}

        /// <summary>
        /// Opponent progress is updated first, so a result reached in the meantime suppresses the
        /// info. It returns null when this level result adds no progress.
        /// </summary>
        public override ActivityInLevelLoseInfo GetShowLevelLoseInfo(LevelResult result, GameLog.LevelEndInfo endInfo)
		{
			if (_currTask == null || _storage == null || _storage.beginTime <= 0) {
				return null;
			}
			if (Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline (LoginStatus.OfflineNoNet)) {
				return null;
			}
			UpdateOppoProgress ();
			if(_storage.resultedTime > 0) {return null;}
			int progress = ActivityUtil.CalcProgressAdded (_taskType, result, endInfo);
			if (progress > 0) {
				ActivityInLevelLoseInfo info = new ActivityInLevelLoseInfo ();
				info.Type = _taskType;
				info.ProgressNum = progress;
				info.ActivityType = EnumActivityType.Challenge;
				return info;
			}
			return null;
		}

		/// <summary>
		/// Returns -1 when storage, task or opponent is missing.
		/// </summary>
		public int GetRewardId(){
			if (_storage == null || _currTask == null || _oppo == null) {
				return -1;
			}
			if (_storage.hasWin == 1) {
				return _oppo.secondRewardId;
			} else {
				return _oppo.firstRewardId;
			}
		}

		/// <summary>
		/// The opponent catches up first, so if it has already finished, the player's gain is
		/// ignored. Example: sProgress 8, a gain of 5 and target 10 give progressTo 10 and a delta
		/// of 2. The delta is logged, queued for FlyProgress, stored and shown in the in-level
		/// window.
		/// </summary>
		public void OnNotify(LevelSuccessEvent message)
		{
			if (_currTask == null || _storage == null || _storage.beginTime == 0) {
				return;
			}
			if (Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline (LoginStatus.OfflineNoNet)) {
				return;
			}
			UpdateOppoProgress ();
			if (_storage.resultedTime > 0) {
				return;
			}
			int progressFrom = _storage.sProgress;
			int progressTo = progressFrom + ActivityUtil.CalcProgressAdded(CurrTaskType,message.Result, message.LevelEndInfo);
			if (progressTo > _currTask.target) {
				progressTo = _currTask.target;
			}
			if (progressTo > progressFrom) {
				LogMan.Instance.ChallengeRecord(LogActionEventId.AddProgress,"",_storage.taskCnt.ToString(),_storage.oppoId.ToString(),_currTask.taskType.ToString(),(progressTo - progressFrom).ToString());
				_challengeFlyProgressCnt = progressTo - progressFrom;
				_storage.sProgress = progressTo;
				CheckTaskResulted(NowTimeInSec);
				ResourceManager.LoadUI ("challenge/Prefabs/cooking_challenge_in_level", delegate(GameObject obj) {
					if (obj != null) {
						UIManager.Instance.OpenTopWindow (obj);
						ChallengeInLevelWinController ctrl = obj.GetComponent<ChallengeInLevelWinController> ();
						if (ctrl) {
							ctrl.Show (progressFrom, progressTo, _currTask.target, _taskType);
						}
					}
				});
			}
		}

		/// <summary>
		/// Action ids passed to ChallengeRecord. Only AddProgress is used in this class.
		/// </summary>
		public class LogActionEventId
		{
			public static string NoneResultDialogShow = "eventPop";
			public static string Play = "eventEnter";
			public static string AddProgress = "eventGrow";
			public static string ResultWinDialogShow = "eventReward";
			public static string ResultLoseDialogShow = "eventEnd";
		}

		public void GMClear(){
			ResetStorageAll();
			ClearLocalInfo ();
			Init ();
		}

		/// <summary>
		/// Sets the player's progress to the target and resolves the task at the current time,
		/// unless offline or already resolved.
		/// </summary>
		public void GMWin(){
			if (_currTask == null || _storage == null) {
				return;
			}
			if (Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline (LoginStatus.OfflineNoNet)) {
				return;
			}
			if (_storage.resultedTime > 0) {
				return;
			}
			_storage.sProgress = _currTask.target;
			CheckTaskResulted (NowTimeInSec);
		}
	}
}
