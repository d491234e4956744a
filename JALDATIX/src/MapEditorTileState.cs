/*
 * Paints map tiles. A finger down, and every finger move, applies mem.CurrentTileState to the tile
 * under the finger. Leaving the mode reloads the A* map from the edited map data, so pathfinding
 * sees the new tiles.
 */
using UnityEngine;

public class MapEditorTileState : MapEditorState {
    public override void OnEnter(MapEditorManager mem) {
	}

	public override void OnExit(MapEditorManager mem) {
        MapData data = mem.GetMap().data;
        NewAStar.SpatialAStar.Instance.ResetMap(data);
	}

	public override void Update(MapEditorManager mem) {
	}

	public override void OnFingerDown(MapEditorManager mem, FingerDownEvent e) {
        OnHover(mem, e.Position);
	}

	public override void OnFingerMove(MapEditorManager mem, FingerMotionEvent e) {
        OnHover(mem, e.Position);
	}

	private void OnHover(MapEditorManager mem, Vector2 screenPosition) {
        MapEditorTile tile = mem.GetSelectedTile(screenPosition);
		if(tile) {
			tile.OnStateChanged(mem.CurrentTileState);
		}
    }

	/// <summary>
	/// The empty override replaces the base drag-ending handler, so this mode never ends a drag.
	/// </summary>
	public override void OnFingerUp(MapEditorManager mem, FingerUpEvent e) {
    }

	public override void Refresh(MapEditorManager mem) {
	}
}
