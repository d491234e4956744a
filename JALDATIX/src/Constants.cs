/// <summary>
/// CustomerSortOrder: offsets added to a customer's row order (rows are Map.TILE_ORDERS = 10
/// apart, so offsets stay within ±9). A walking customer draws above its row (Hand); a seated one
/// below it (BoundBack), so the table and dishes on the same row cover it.
/// </summary>
public static class Constants
{
    public enum CustomerSortOrder
    {
        BoundBack = -5,
        Default = 0,
        Hand = 5,
    }
}
