/// <summary>
/// Which end of a customer in/out pair the map editor is setting: the entrance or the exit tile.
/// </summary>
public enum EnumInOut
{
    IN,
    OUT,
}
