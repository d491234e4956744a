/*
 * Runs the level-failed screen. OnOpened builds the title, target and goal progress from the
 * current level result, runs Calculate, creates the booster buttons once, refreshes them and
 * updates the upgrade button. OnContinue restarts the level if energy allows, passing each booster
 * through CheckUse(true); otherwise it opens the life store. OnUpgrade and the first OnBtnClose
 * leave for the map, and Start requests an interstitial ad.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

////////////////////////////////////////////////////
/// @file LevelFailController.cs
/// @details 失败界面控制
////////////////////////////////////////////////////

public class LevelFailController : LevelResultController
{
  // 标题
	public Text m_Title;
  // 目标
	public LevelTarget m_TargetController;
  // 主目标
  public LevelFailPrimaryTarget m_PrimaryController;
  // 轻点尝试
	public UpgradeBtn m_UpgradeBtn;

	[Header("Buffer")]
  // 增幅器列表
  private List<LevelBeginBufferController> m_Props;
  public LevelBeginBufferController BufferController; // 增幅器预制体
  public GameObject BufferRoot;

  // 是否已经关闭了
  private bool m_IsClosed = false;

  // 展示插屏广告
  private void Start()
  {
    SingletonPersistent<AdManager>.Instance.ShowInterstitalAds(AdDefine.GameInterstitialAdsPlace.Play_level_fail);
  }

  // 界面初始化
  protected override void OnOpened(object arg = null) {
    base.OnOpened(arg);

    // 关卡结果
    LevelResult result = LevelManager.Instance.GetGameBehaviour().GetLevelResult();

    // 通过mapID，levelID获得等级信息
    TableLevel tableLevelInfo = Singleton<MainDataManager>.Instance.GetMapDataById(result.MapId).tableManager.GetLevelByID(result.LevelId);
    bool isHardLevel = tableLevelInfo.IsHard();

    // 奖励关卡标题
    if (Singleton<BackgroundDataManager>.Instance.IsBonusLevel) {
      string prefix = "";
      StorageBonusLevel storageBonusLevel = SingletonPersistent<StorageManager>.Instance.GetStorage().activity.bonusLevel;
      if (storageBonusLevel != null) {
        // E.g. GetStars() of 2 with 5 stored levels gives "3/5"; with no bonus storage the prefix
        // stays empty and the title ends in a space.
        prefix = string.Format("{0}/{1}", storageBonusLevel.GetStars() + 1, storageBonusLevel.lvs.Count);
      }
      m_Title.text = string.Format("{0} {1}",
                     Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.UI_starlevel_leveltitle),
                     prefix);
    } else {
      // Hard levels use their own fail text, followed by the level's display value.
      EnumTextKey id = isHardLevel ? EnumTextKey.UI_starlevel_fail1 : EnumTextKey.UI_starlevel_fail;
      m_Title.text = string.Format("{0} {1}",
                     Singleton<LanguageManager>.Instance.GetStringByKey(id),
                     tableLevelInfo.display);
    }

    // 显示目标
    m_TargetController.ShowTarget(result.Target != null ? result.Target.value : -1, !result.CheckGameTargetFalse());

    // 打开公共的目标界面
    int completedVal = 0;
    switch (result.Goal) {
      // Coin goals count combo coins too, e.g. 120 coins plus 30 combo coins give 150; any other
      // goal leaves 0.
      case GoalMode.Coin: completedVal = result.Coin + result.ComboCoinLogic; break;
      case GoalMode.Dish: completedVal = result.Dish; break;
      case GoalMode.Like: completedVal = result.Like; break;
    }
    m_PrimaryController.Init(result.Goal, completedVal, result.GoalValue);

    // 统计结果
    Calculate(result, true);

    // 创建购买Buffer
    CreateBuffers(isHardLevel, result.LevelId, result.Goal, result.Target);
    
    // 简化升级
    m_UpgradeBtn.UpdateUi(result.MapId);
  }

  // 创建增幅器列表
  private void CreateBuffers(bool isHard, int levelId, GoalMode goal, TableLevelTarget target)
  {
    // 首先判定是否满足推荐条件
    bool recommend = Singleton<BackgroundDataManager>.Instance.IsLevelFailRecommend(levelId, isHard);
    LevelBeginBufferController.BufferType bufferType = LevelBeginBufferController.BufferType.Unused;
    if(recommend) {
      // E.g. a recommended coin level with target value 1 gets DoubleCoins, a dish level with
      // value 0 gets InstanceCook, value 2 gets SupperCook, and any other value or no
      // recommendation leaves Unused.
      int mid = (target == null) ? -1 : target.value;
      if((mid == -1) || (mid == 1) || (mid == 0)) {
        if (goal == GoalMode.Coin) {
          bufferType = LevelBeginBufferController.BufferType.DoubleCoins;
        } else {
          bufferType = LevelBeginBufferController.BufferType.InstanceCook;
        }
      }else if(mid == 2) {
        bufferType = LevelBeginBufferController.BufferType.SupperCook;
      }
    }
    // 判定
    if (m_Props == null) {
      // Four buttons take the first four BufferType values by index. On later opens they are only
      // refreshed, so their level id, hard flag and recommend type stay as first set.
      int count = 4;
      m_Props = new List<LevelBeginBufferController>();
      for (int i = 0; i < count; i++) {
        LevelBeginBufferController obj = GameObject.Instantiate<LevelBeginBufferController>(BufferController);
        obj.transform.SetParent(BufferRoot.transform, false);
        obj.m_Type = (LevelBeginBufferController.BufferType)i;
        obj.Init(levelId);
        obj.SetIsHard(isHard);
        obj.SetRecommendType(bufferType);
        m_Props.Add(obj);
      }
    }
    m_Props.ForEach((obj) =>{
      obj.Refresh(false);
    });
  }

  //重玩游戏
  public void OnContinue()
  {
    // Energy cost comes from PlayerBuffManager; without enough energy the life store opens and
    // nothing is reset.
    int energy = Singleton<PlayerBuffManager>.Instance.GetEnergyCost();
    if (Singleton<EnergyManager>.Instance.CheckEnergy(energy)) {
      Singleton<BackgroundDataManager>.Instance.UseAvataInfo().CalculateAvataInfo();
      Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo().Reset();
      // Relies on OnOpened having already created m_Props.
      m_Props.ForEach((obj) =>{
        obj.CheckUse(true);
      });
      LevelManager.Instance.RestartGame();
      SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_LevelStart);
      EventManager.Instance.Trigger<AnimatorStateEvent>().Data(0).Trigger();
    } else {
      UIManager.Instance.OpenPopWindow("store/Prefabs/Buy_life");
    }
  }

  //从升级按钮重回地图
  public void OnUpgrade()
  {
    SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
    // The flag is set on the level result before the scene change to the map.
    LevelManager.Instance.GetGameBehaviour().GetLevelResult().clickedUpgrade = true;
    WorldLoader.ChangeToWorldByMap(LevelManager.m_MapId);
  }

  // 关闭回到地图
  protected override void OnBtnClose()
  {
    // 只响应第一次关闭
    if (!m_IsClosed) {
      // The base close is not called here; the scene change is the only action.
      WorldLoader.ChangeToWorldByMap(LevelManager.m_MapId);
    }
    m_IsClosed = true;
  }
}
