/// <summary>
/// Singleton holding one shared instance of each editor mode, created with the factory and returned
/// on every access. Because each mode object is reused across entries, per-entry data lives in
/// mem.EditData rather than in the modes.
/// </summary>
public class MapEditorStateFactory : Singleton<MapEditorStateFactory> {
	private MapEditorIdleState idle = new MapEditorIdleState();
	public MapEditorIdleState IdleState { get { return idle; }}

	private MapEditorAreaState area = new MapEditorAreaState();
	public MapEditorAreaState AreaState { get { return area; }}

	private MapEditorCustomerState customer = new MapEditorCustomerState();
	public MapEditorCustomerState CustomerState { get { return customer; }}

	private MapEditorInOutState inout = new MapEditorInOutState();
	public MapEditorInOutState InOutState { get { return inout; }}

	private MapEditorPlayState play = new MapEditorPlayState();
	public MapEditorPlayState PlayState { get { return play; }}

	private MapEditorPrepareState prepare = new MapEditorPrepareState();
	public MapEditorPrepareState PrepareState { get { return prepare; }}

	private MapEditorTileState tile = new MapEditorTileState();
	public MapEditorTileState TileState { get { return tile; }}
}
