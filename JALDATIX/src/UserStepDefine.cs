/// <summary>
/// Holds the level IDs used as user-step markers, alongside UserStepType, the numbered steps from
/// app launch through the early levels. The IDs for the first to sixth levels go up by 10, from
/// 1011 to 1061, and the tenth and twentieth levels are 1101 and 2101. Each UserStepType value is
/// distinct, and most of the numbers rise by tens or hundreds. Each ShowDoubleCoin step is one
/// above its DoubleCoin step, for example 1601 against 1600, even though it is declared first.
/// Sorting by value therefore puts DoubleCoin before ShowDoubleCoin.
/// </summary>
public static class UserStepLevel
{
    public const int FirstLevel     = 1011;
    public const int SecondLevel    = 1021;
    public const int ThirdLevel     = 1031;
    public const int FourthLevel    = 1041;
    public const int FifthLevel     = 1051;
    public const int SixthLevel     = 1061;
    public const int TenthLevel     = 1101;
    public const int TwentyLevel    = 2101;
}

public enum UserStepType
{
    AppLaunch               = 100,
    LoadResource            = 110,
    TryConnect              = 120,
    Offline                 = 130,
    OfflineHaveStorage      = 131,
    OfflineNoStorage        = 132,
    NeedUpdate              = 140,
    NoUpdate                = 141,
    ChooseUpdate            = 142,
    ForceUpdate             = 143,
    GetStorage              = 150,
    LoadStorage             = 151,
    CreateStorage           = 152,
    StartGame               = 200,
    Welcome                 = 1000,
    FirstCustomer           = 1100,
    FirstClickChipRaw       = 1200,
    FirstClickChip          = 1300,
    FirstClickCustomer      = 1400,
    CompleteOne             = 1410,
    CompleteTwo             = 1420,
    CompleteThree           = 1430,
    CompleteFour            = 1440,
    CompleteFive            = 1450,
    CompleteFirstLEvel      = 1500,
    FirstShowDoubleCoin     = 1601,
    FirstDoubleCoin         = 1600,
    FirstBackLobby          = 1700,
    BeginLoading            = 1800,
    EndLoading              = 1900,
    StartSecondLevel        = 2000,
    SecondClickChipRaw      = 2100,
    SecondClickChip         = 2200,
    SecondWarmerClick       = 2300,
    SecondWarmerTake        = 2400,
    SecondClickCustomer     = 2500,
    CompleteSecondLevel     = 2600,
    SecondShowDoubleCoin    = 2701,
    SecondDoubleCoin        = 2700,
    SecondBackLobby         = 2800,
    UnlockFirstStage        = 2900,
    StartThirdLevel         = 3000,
    CompleteThridLevel      = 3100,
    ThirdShowDoubleCoin     = 3201,
    ThirdDoubleCoin         = 3200,
    ThirdBackLobby          = 3300,
    StartFourthLevel        = 4000,
    CompleteFourthLevel     = 4100,
    FourthBackLobby         = 4200,
    FifthUpgrade            = 5000,
    FifthUpgradeClick       = 5100,
    FifthUpgradeSkip        = 5200,
    FifthUpgradeClose       = 5300,
    StartFifthLevel         = 5400,
    CompleteFifthLevel      = 5500,
    RateUsPop               = 5600,
    FourStar                = 5700,
    FiveStar                = 5800,
    RateUsClose             = 5900,
}
