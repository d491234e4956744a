/// <summary>
/// Item kinds the store grants, numbered as their prop ids (a diamond is prop 1, see
/// PropsID.Diamond).
/// </summary>
public enum ItemType
{
    Diamond = 1,
}
