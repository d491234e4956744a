/*
 * Edits the map's single prepare tile through one marker. Refresh creates the marker on first use
 * and places it at mem.m_Map.data.prepare. Clean destroys it on exit. The hit-test compares tiles,
 * so the marker can be dragged only from the prepare tile itself.
 */
using UnityEngine;

public class MapEditorPrepareState : MapEditorState {
	public override void OnEnter(MapEditorManager mem) {
		Refresh(mem);
	}

	public override void OnExit(MapEditorManager mem) {
		Clean(mem);
	}

	public override void Update(MapEditorManager mem) {
	}

	public override void Refresh(MapEditorManager mem) {
		PrepareEditData editData = (PrepareEditData)mem.EditData;
		if(editData == null) {
			Debug.LogError("Error: invalid MapEditData.");
			return ;
		}
		if(editData.prototype == null) {
			// Created once and kept in the edit data, so later refreshes only move it.
			editData.prototype = mem.m_EditorMap.LoadPrototype("PrototypePrepare.prefab").gameObject.AddComponent<PrototypePrepare>();
		}
		editData.prototype.Refresh(mem.m_Map.GetPostionByTile(mem.m_Map.data.prepare), "prepare");
	}

	public void Clean(MapEditorManager mem) {
		PrepareEditData editData = (PrepareEditData)mem.EditData;
		if(editData == null) {
			Debug.LogError("Error: invalid MapEditData.");
			return ;
		}
		// The game object is destroyed and the reference cleared, so the next Refresh makes a new
		// marker.
		if(editData.prototype) {
			Object.DestroyObject(editData.prototype.gameObject);
			editData.prototype = null;
		}
	}

	public override MouseDragger FindSeletedPrototype(MapEditorManager mem, Vector3 position) {
		PrepareEditData editData = (PrepareEditData)mem.EditData;
		if(editData == null) {
			Debug.LogError("Error: invalid MapEditData.");
			return null;
		}

		Tile2 prepareTile = mem.GetTileByPosition(position);
		if(prepareTile.Equals(mem.m_Map.data.prepare)) {
			return editData.prototype;
		}
		return null;
	}
}
