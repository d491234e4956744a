/// <summary>
/// Extra targets a level can set (TableLevelTarget.levelTarget holds the name): no unhappy
/// customer, no burnt food, nothing thrown away.
/// </summary>
public enum EnumLevelTarget
{
    AllHappy,
    NoBurn,
    NoGarbage,
}
