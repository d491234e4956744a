/*
 * Colours the entry and exit tiles of the in/out pair at mem.IndexInOut. A tap writes the tapped
 * tile into that pair's entry or exit, chosen by mem.InOrOut. The old tiles' colours are reset
 * before the write, and the new ones are coloured after it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapEditorInOutState : MapEditorState {
	public override void OnEnter(MapEditorManager mem) {
		Refresh(mem);
	}

	public override void OnExit(MapEditorManager mem) {
		Clean(mem);
	}

	public override void Update(MapEditorManager mem) {
	}

	public override void OnTap(MapEditorManager mem, TapGesture g) {
		MapEditorTile tile = mem.GetSelectedTile(g.Position);
		if(tile) {
			// Clean must run before the write, because afterwards the pair no longer points at the
			// old tiles, and their colours would stay set.
			Clean(mem);

			List<InOutData> inouts = mem.m_Map.data.inouts;
			if(!(mem.IndexInOut >= 0 && mem.IndexInOut < inouts.Count)) {
				return ;
			}
			if(mem.InOrOut == MapEditorInOrOut.In) {
				inouts[mem.IndexInOut].i = tile.GetTile();
			} else {
				inouts[mem.IndexInOut].o = tile.GetTile();
			}
			Refresh(mem);
		}
	}

	public override void Refresh(MapEditorManager mem) {
		List<InOutData> inouts = mem.m_EditorMap.data.inouts;
		// An out-of-range index colours nothing. A tile that cannot be found is skipped.
		if(!(mem.IndexInOut >= 0 && mem.IndexInOut < inouts.Count)) {
			return ;
		}
		InOutData inout = inouts[mem.IndexInOut];
		MapEditorTile tile1 = mem.m_EditorMap.GetTile(inout.i);
		if(tile1) {
			tile1.SetColor(mem.InColor);
		}
		MapEditorTile tile2 = mem.m_EditorMap.GetTile(inout.o);
		if(tile2) {
			tile2.SetColor(mem.OutColor);
		}
	}

	public void Clean(MapEditorManager mem) {
		List<InOutData> inouts = mem.m_EditorMap.data.inouts;
		if(!(mem.IndexInOut >= 0 && mem.IndexInOut < inouts.Count)) {
			return ;
		}
		InOutData inout = inouts[mem.IndexInOut];
		MapEditorTile tile1 = mem.m_EditorMap.GetTile(inout.i);
		if(tile1) {
			tile1.ResetColor();
		}
		MapEditorTile tile2 = mem.m_EditorMap.GetTile(inout.o);
		if(tile2) {
			tile2.ResetColor();
		}
	}
}
