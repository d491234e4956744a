/// <summary>
/// One upgrade item the player has already seen as new on a map (saved as "mapId,itemId" in the
/// new-upgrade save).
/// </summary>
public class ReadNewUpgradeData
{
    public int MapId;
    public int UpgradeItemId;
}
