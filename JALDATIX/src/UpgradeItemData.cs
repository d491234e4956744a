/// <summary>
/// One row of the upgrade window: the upgrade item and whether it has reached its top level.
/// </summary>
public class UpgradeItemData
{
    public UpgradeData Data { get; private set; }
    public bool IsMaxLevel { get; private set; }

    public UpgradeItemData(UpgradeData data, bool isMaxLevel)
    {
        Data = data;
        IsMaxLevel = isMaxLevel;
    }
}
