/// <summary>
/// Sound keys of the game: SoundManager plays a key by its name (ToString), which must match
/// audioKey in the audio table.
/// </summary>
public enum EnumAudioKey
{
    // buttons and panels
    snd_BtnNormal,
    snd_BtnClose,
    snd_BtnSpecial,
    snd_PanelIn,
    snd_PanelOut,
    snd_PanelReward,
    snd_LoadingIn,
    snd_LoadingOut,
    snd_Camera,
    snd_ItemSelect,
    snd_ItemEffect,
    snd_UpgradeEffect,
    snd_CardAppear,

    // resources
    snd_ResCoinAdd,
    snd_ResGemAdd,
    snd_ResEnergyAdd,
    snd_CoinsBegin,
    snd_CoinCombo,

    // world map
    snd_LevelBtnClick,
    snd_LevelBtnFinish,
    snd_LevelBtnUnlock,
    snd_LevelKeyFly,
    snd_ChestFall,
    snd_HardBox,
    snd_DeliveryOrder,

    // level
    snd_LevelStart,
    snd_OrderShow,
    snd_FoodClick,
    snd_TimeClock,
    snd_Closed,
    snd_Target,
    snd_AimArrive,
    snd_AimCoin,
    snd_AimDish,
    snd_AimGood,
    snd_Cheer,
    snd_GameWinPre,
    snd_GameWin,
    snd_GameLosePre,
    snd_GameLose,
    snd_GameLoseLight,
    snd_GameLoseCircle,
}
