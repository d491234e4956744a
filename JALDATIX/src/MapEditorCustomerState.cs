/*
 * Runs the editor mode for diner areas. It mirrors mem.m_Map.data.dinners with one edit item per
 * entry, each holding an area marker and one marker per service tile. Refresh builds and trims
 * these, and Clean releases them on exit. Hit-testing compares tiles rather than sprite bounds,
 * and a tap only changes which diner is current in editData.areaIdx and then redraws.
 */
using UnityEngine;

public class MapEditorCustomerState : MapEditorState {
	public override void OnEnter(MapEditorManager mem) {
		Refresh(mem);
	}

	public override void OnExit(MapEditorManager mem) {
		Clean(mem);
	}

	public override void Update(MapEditorManager mem) {
	}

	public override void Refresh(MapEditorManager mem) {
		CustomerEditData editData = (CustomerEditData)mem.EditData;
		if(editData == null) {
			Debug.LogError("Error: invalid MapEditData.");
			return ;
		}
		// While areaIdx points at no diner, nothing is built or trimmed.
		if(!(editData.areaIdx >= 0 && editData.areaIdx < mem.m_Map.data.dinners.Count)) {
			return ;
		}

		while(editData.dinners.Count < mem.m_Map.data.dinners.Count) {
			editData.dinners.Add(new CustomerEditItem());
		}

		// Trimming from the end keeps each remaining item at the same index as its diner.
		while(editData.dinners.Count > mem.m_Map.data.dinners.Count) {
			CleanDinner(editData, editData.dinners.Count-1);
		}

		for(int i=0; i<mem.m_Map.data.dinners.Count; i++) {
			RefreshDinner(mem, editData, i);
		}
	}

	/// <summary>
	/// The area marker is created on first use and reused afterwards. It sits on the diner's tile,
	/// is labelled with the index and is selected only for the current diner.
	/// </summary>
	private void RefreshDinner(MapEditorManager mem, CustomerEditData editData, int idx) {
		DinnerData dinnerData = mem.m_Map.data.dinners[idx];
		CustomerEditItem editItem = editData.dinners[idx];
		if(editItem.ptArea == null) {
			PrototypeCustomerArea ptArea = mem.m_EditorMap.LoadPrototype("PrototypeArea.prefab").gameObject.AddComponent<PrototypeCustomerArea>();
			PrototypeText pt = mem.m_EditorMap.LoadPrototypeText("PrototypeText.prefab");
			ptArea.m_Index = idx;
			ptArea.m_Text = pt;
			pt.m_Target = ptArea.transform;
			editItem.ptArea = ptArea;
		}
		editItem.ptArea.Refresh(mem.m_EditorMap.GetPostionByTile(dinnerData.p), idx.ToString());
		editItem.ptArea.Selected = (idx == editData.areaIdx);
		if(editData.showAll) {
			editItem.ptArea.SetVisible(true);
		} else {
			editItem.ptArea.SetVisible(idx == editData.areaIdx);
		}

		// Only the missing service markers are created, starting at the existing count.
		for(int i=editItem.ptServices.Count; i<dinnerData.ses.Count; i++) {
			PrototypeCustomerService ptService = mem.m_EditorMap.LoadPrototype("PrototypeService.prefab").gameObject.AddComponent<PrototypeCustomerService>();
			PrototypeText pt = mem.m_EditorMap.LoadPrototypeText("PrototypeText.prefab");
			ptService.m_Index = idx;
			ptService.m_ServiceIndex = i;
			ptService.m_Text = pt;
			pt.m_Target = ptService.transform;
			editItem.ptServices.Add(ptService);
		}
		// Labels read "diner-service", so service 1 of diner 0 is "0-1". Visibility follows
		// showAll or the current index.
		for(int i=0; i<dinnerData.ses.Count; i++) {
			Vector3 vPos = mem.m_EditorMap.GetPostionByTile(dinnerData.ses[i]);
			editItem.ptServices[i].Refresh(vPos, idx.ToString() + "-" + i.ToString());
			if(editData.showAll) {
				editItem.ptServices[i].SetVisible(true);
			} else {
				editItem.ptServices[i].SetVisible(idx == editData.areaIdx);
			}
			editItem.ptServices[i].Selected = (idx == editData.areaIdx);
		}

		// Extra markers are released from the end when the diner has fewer service tiles.
		while(editItem.ptServices.Count > dinnerData.ses.Count) {
			int lastIdx = editItem.ptServices.Count-1;
			editItem.ptServices[lastIdx].Release();
			editItem.ptServices.RemoveAt(lastIdx);
		}
	}

	/// <summary>
	/// Ignores an index outside the list. Releases the area marker and every service marker before
	/// removing the item.
	/// </summary>
	private void CleanDinner(CustomerEditData editData, int idx) {
		if(!(idx >= 0 && idx < editData.dinners.Count)) {
			return ;
		}
		CustomerEditItem editItem = editData.dinners[idx];
		if(editItem.ptArea) {
			editItem.ptArea.Release();
			editItem.ptArea = null;
		}
		for(int i=0; i<editItem.ptServices.Count; i++) {
			editItem.ptServices[i].Release();
		}
		editItem.ptServices.Clear();
		editData.dinners.RemoveAt(idx);
	}

	public void Clean(MapEditorManager mem) {
		CustomerEditData editData = (CustomerEditData)mem.EditData;
		if(editData == null) {
			Debug.LogError("Error: invalid MapEditData.");
			return ;
		}
		while(editData.dinners.Count > 0) {
			CleanDinner(editData, editData.dinners.Count-1);
		}
	}

	/// <summary>
	/// Only switches the current diner. A tap on the current diner's marker, or on empty space,
	/// changes nothing.
	/// </summary>
	public override void OnTap(MapEditorManager mem, TapGesture g) {
		CustomerEditData editData = (CustomerEditData)mem.EditData;
        Vector3 pos = mem.m_Map.m_GameCamera.ScreenToWorldPoint(g.Position);
		MouseDragger prototype = FindSeletedPrototype(mem, pos);
		if(prototype is PrototypeCustomerArea) {
			PrototypeCustomerArea pa = prototype as PrototypeCustomerArea;
			if(pa.m_Index != editData.areaIdx) {
				editData.areaIdx = pa.m_Index;
				Refresh(mem);
				return ;
			}
		} else if(prototype is PrototypeCustomerService) {
			PrototypeCustomerService ps = prototype as PrototypeCustomerService;
			if(ps.m_Index != editData.areaIdx) {
				editData.areaIdx = ps.m_Index;
				Refresh(mem);
				return ;
			}
		}
	}

	/// <summary>
	/// The position is first turned into a tile. Diners are checked in list order, each area tile
	/// before its service tiles, and the first match wins.
	/// </summary>
	public override MouseDragger FindSeletedPrototype(MapEditorManager mem, Vector3 position) {
		CustomerEditData editData = (CustomerEditData)mem.EditData;
		if(editData == null) {
			Debug.LogError("Error: invalid MapEditData.");
			return null;
		}

		if(!(editData.areaIdx >= 0 && editData.areaIdx < mem.m_Map.data.dinners.Count)) {
			return null;
		}

		if(mem.m_Map.data.dinners.Count > editData.dinners.Count) {
			Debug.LogError("Error: invalid. EditData count NOT equals MapData.");
			return null;
		}

		Tile2 tile = mem.GetTileByPosition(position);

        for (int i=0; i<mem.m_Map.data.dinners.Count; i++) {
            DinnerData dinnerData = mem.m_Map.data.dinners[i];

            if(dinnerData.p.Equals(tile))
            {
                return editData.dinners[i].ptArea;
            }

            // When a diner has fewer service markers than service tiles, an error is logged and
            // that diner's services are skipped, so indexing stays inside the list.
            if (editData.dinners[i].ptServices.Count < dinnerData.ses.Count) {
				Debug.LogError("Error: invalid. EditData count NOT equals MapData. service");
			} else {
				for(int j=0; j<dinnerData.ses.Count; j++) {
                    if (dinnerData.ses[j].Equals(tile))
                    {
                        return editData.dinners[i].ptServices[j];
                    }
                }
			}
		}

        return null;
	}
}
