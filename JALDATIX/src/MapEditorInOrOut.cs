/// <summary>
/// Names for the map editor's in/out choice (MapEditorManager.InOrOut), as used by
/// MapEditorInOutState.
/// </summary>
public static class MapEditorInOrOut
{
    public const EnumInOut In = EnumInOut.IN;
}
