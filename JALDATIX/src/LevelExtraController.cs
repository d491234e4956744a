/*
 * Offered after a lost level: OnOpened picks one offer from the level result (try again as prop
 * 13, more time as 12, more customers as 11). It shows that offer's owned count, diamond cost and
 * texts, and logs the popup. OnBuy uses an owned item or spends diamonds, then ChangeToNextState
 * moves the level into the extra or try-again state before closing. Closing without buying goes
 * through OnBtnClose, which resumes into the celebrate state, first via a lose-info popup when
 * there is one; a currency bar accompanies the popup while nothing is owned.
 */
using UnityEngine;
using UnityEngine.UI;
////////////////////////////////////////////////////
/// @file LevelExtraController.cs
/// @details 关卡额外玩法弹窗类
////////////////////////////////////////////////////

public class LevelExtraController : UIPopWindow 
{
  public GameObject m_MoreTime;     // 加时额外玩法
  public GameObject m_MoreCustomer; // 加顾客额外玩法
  public GameObject m_TryAgain;     // 再玩一次

  /// 再试一次/额外玩法按钮的文本
  public Text btnText;

  /// 额外玩法按钮
  public GameObject m_Buy;

  /// 使用额外玩法按钮
  public GameObject m_Use;

  public Text m_BuyTip;
  public Text m_CostText;
  public Text m_CountText;
  public Text m_TitleText;
  public Text m_NameText;
  /// <summary>
  /// Currency bar opened as its own top window in OnShow; this popup hides it on hide and destroys
  /// it on its own destruction.
  /// </summary>
  private LevelCurrencyController _currencyCtr;

  // 显示数据
  private int m_Cost = 0;
  private TableProps prop;
  private int m_Count = 0;

  /// <summary>
  /// Guards OnBuy against repeated taps; reset on each open and after a failed diamond payment.
  /// </summary>
  private bool m_IsUsed = false;

  protected override void OnOpened(object arg = null) {
    base.OnOpened(arg);

    // 背景音效以及播放音效
    SingletonPersistent<SoundManager>.Instance.StopMusic(true);
    SingletonPersistent<SoundManager>.Instance.StopAllEffects();
    SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_GameLoseLight, false, false);

    m_IsUsed = false;

    // 关卡信息
    LevelResult levelInfo = LevelManager.Instance.GetGameBehaviour().GetLevelResult();
    
    string resultType = "";
    // 首先展示再试一次的指引
    int id = 0;
    // Try again takes priority over the extra offers, and time over customers, e.g. a level with
    // both a time and a count limit offers more time.
    if (levelInfo.NeedTryAgain) {
      id = 13;
      prop = TableManager.GetPropsByID(id);
      m_MoreTime.SetActive(false);
      m_MoreCustomer.SetActive(false);
      m_TryAgain.SetActive(true);
      resultType = "try again";
    } // 否则
    else if (levelInfo.NeedExtra) {
      // 如果时间大于0，展示额外玩法
      if (levelInfo.TimeLimit > 0) {
        id = 12;
        prop = TableManager.GetPropsByID(id);
        m_MoreTime.SetActive(true);
        m_MoreCustomer.SetActive(false);
        m_TryAgain.SetActive(false);
        resultType = "time";
      }// 否则，如果客户人数大于0
      else if (levelInfo.CountLimit > 0) {
        id = 11;
        prop = TableManager.GetPropsByID(id);
        m_MoreTime.SetActive(false);
        m_MoreCustomer.SetActive(true);
        m_TryAgain.SetActive(false);
        resultType = "customer";
      }
    }

    m_Count = Singleton<CurrencyManager>.Instance.GetPropsCount(id);
    m_Cost = (int)prop.price;
    m_CostText.text = m_Cost.ToString();
    // E.g. 3 owned shows "x3", while more than 10 shows ShortCount's text without the "x".
    m_CountText.text = m_Count > 10 ? GameUtils.ShortCount(m_Count) : "x" + GameUtils.ShortCount(m_Count);
    m_TitleText.text = prop.title.L();
    m_NameText.text = prop.name.L();
    m_BuyTip.text = m_Count > 0 ? EnumTextKey.key_props_buybooster_des2.L() : EnumTextKey.key_props_buybooster_des3.L();

    // marked as using extra customer
    LevelManager.Instance.StatisticData.extraCustomer.isPoped = true;
    LevelManager.Instance.StatisticData.extraCustomer.popedCount++;
    LevelManager.Instance.StatisticData.extraCustomer.status = resultType;

    // 是否显示使用物品按钮
    m_Use.gameObject.SetActive(m_Count > 0);
    EnumTextKey strId = (m_Count > 0) ? EnumTextKey.key_props_buybooster_use : EnumTextKey.UI_starlevel_win_buy;
    btnText.text = strId.L();
    // 是否显示购买按钮
    m_Buy.gameObject.SetActive(m_Count == 0);
  }

  protected override void OnShow()
  {
    base.OnShow();
    // Loaded only when nothing is owned and no bar exists yet; loading is asynchronous, so
    // _currencyCtr stays null until the callback runs.
    if (m_Count <= 0 && _currencyCtr == null) {
      ResourceManager.LoadUI("Level/Prefabs/currencyui", obj => {
        if (obj != null) {
          UIManager.Instance.OpenTopWindow(obj, null);
          _currencyCtr = obj.GetComponent<LevelCurrencyController>();
          _currencyCtr.Show(false, true);
          RectTransform transform = obj.transform.GetComponent<RectTransform>();
          transform.anchoredPosition = new Vector2(-360, transform.anchoredPosition.y);
        }
      });
    } else if (_currencyCtr != null) {
      _currencyCtr.Show(false, true);
    }
  }

  protected override void OnHide() {
    base.OnHide();
    if (_currencyCtr) {
      _currencyCtr.Hide();
    }
  }

  private void OnDestroy() {
    if (_currencyCtr) {
      Destroy(_currencyCtr.gameObject);
    }
  }

  // 购买物品
  public void OnBuy() {
    SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
    // The state change comes first, then one item is removed. base.OnBtnClose is called directly,
    // so this class's OnBtnClose, with its resume into the celebrate state, is skipped.
    if (m_Count > 0) {
      if (m_IsUsed) {
        return;
      }
      m_IsUsed = true;
      // 改变关卡状态
      ChangeToNextState();
      // 减去使用的道具
      Singleton<CurrencyManager>.Instance.DecProps(prop.id, 1, "use_item", "-1");
      base.OnBtnClose();
      return;
    }

    // 花钱的情况
    if (m_IsUsed) {
      return;
    }
    m_IsUsed = true;

    // 钻石
    int cur_diamond = Singleton<DiamondManager>.Instance.GetDiamond(false);
    if(Singleton<DiamondManager>.Instance.CostDiamond(m_Cost, "buy_one_item", prop.id.ToString(), "")) {
      // 改变关卡状态
      ChangeToNextState();

      LevelManager.Instance.StatisticData.extraCustomer.buyCount++;
      Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_BUYMORE_USE_DIAMOND, cur_diamond.ToString(), "", "");
      base.OnBtnClose();
    }else {
      // The guard is lifted so a later tap can retry the purchase.
      m_IsUsed = false;
      GameUtils.PopWindowWhenGemNotEnough();
    }
  }

  // 改变关卡状态
  private void ChangeToNextState()
  {
    // 如果编号为加时，或者加客户，则改变关卡为额外额外玩法关卡
    if (prop.id == 12 || prop.id == 11) {
      LevelManager.Instance.ChangeState(new LevelExtraState(LevelManager.Instance));
    } // 否则是再试一次，则状态为再试一次状态
    else {
      LevelManager.Instance.ChangeState(new LevelTryAgainState(LevelManager.Instance));
    }
  }

  // 这个在销毁之前回调
  protected override void OnBtnClose()
  {
    // 涉及到跳界面，这里需要处理
    LevelManager level = LevelManager.Instance;
    GameBehaviour gameBehaviour = level.GetGameBehaviour();
    var infos = Singleton<ActivityManager>.Instance.GetShowLevelLoseInfo(gameBehaviour.GetLevelResult(), level.StatisticData);
    // 如果有额外的关卡，则打开额外关卡列表，然后执行关卡恢复逻辑
    if (infos.Count > 0) {
      m_CallBack = () => {
        UIManager.Instance.OpenPopWindow("Level/Prefabs/level_progress_fail", null, infos, () => {
          AfterClose(level, gameBehaviour);
        });
      };
    } // 否则，执行关卡恢复逻辑
    else {
      AfterClose(level, gameBehaviour);
    }
    // execute close logic
    base.OnBtnClose();
  }

  /// <summary>
  /// Resumes the level and customers, calls OnGameTimeLinePause, then switches to the celebrate
  /// state and logs the close click.
  /// </summary>
  private void AfterClose(LevelManager level, GameBehaviour gameBehaviour)
  {
    // 恢复游戏
    level.ResumeGame();
    gameBehaviour.OnGameCustomerPause(false);
    gameBehaviour.OnGameTimeLinePause();
    LevelManager.Instance.ChangeState(new LevelCelebrateState(LevelManager.Instance));

    Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_BUYMORE_CLOSE);
  }
}
