/// <summary>
/// TunerConfig.FoodCookingQuickly starts each cook at a random point of its cook time, so tests of
/// the level flow get dishes sooner.
/// </summary>
public class BaseTunerManager
{
    public class Config
    {
        public bool FoodCookingQuickly;
    }

    private readonly Config m_Config = new Config();

    public Config TunerConfig
    {
        get { return m_Config; }
    }
}
