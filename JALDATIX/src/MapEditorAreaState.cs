/*
 * Runs the editor mode for map areas. For each entry in mem.m_Map.data.areas it keeps an edit item
 * holding an area marker and one marker per service tile, and Refresh rebuilds these to mirror the
 * map. Taps and drags hit-test those markers first and the cooked map contents second, then store
 * the choice in mem.EditData.selected and the area's index in editData.areaIdx. Only the area at
 * areaIdx shows as selected, and unless showAll is set it is also the only visible one. Update
 * nudges the selected content with the input axes, and OnExit releases every marker.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapEditorAreaState : MapEditorState {
	/// <summary>
	/// Clears the selection before building markers, so no content carries over from another mode.
	/// </summary>
	public override void OnEnter(MapEditorManager mem) {
		mem.EditData.selected = null;
		Refresh(mem);
	}

	/// <summary>
	/// After Clean releases the markers, the loop walks the map areas directly to unmark each
	/// cooked content and restore its sort order.
	/// </summary>
	public override void OnExit(MapEditorManager mem) {
		Clean(mem);
		if(mem.EditData != null) {
			for(int i=0; i<mem.m_Map.data.areas.Count; i++) {
				AreaData areaData = mem.m_Map.data.areas[i];
				AreaBase areaBase = mem.m_Map.GetMapArea(areaData.id);
				if(areaBase != null) {
					Content content = areaBase.CookContent;
					if(content) {
						content.GetOrCreateComponent<PrototypeContent>().Selected = false;
					}
					areaBase.RefreshSortedOrder();
				}
			}
		}
	}

	/// <summary>
	/// Moves the selection only when its area is unlocked. Holding an axis moves the content one
	/// unit per step.
	/// </summary>
	public override void Update(MapEditorManager mem) {
		PrototypeContent content = mem.EditData.selected;
		if(content != null && !IsContentLocked(mem, content)) {
			// timer counts Update calls and caps at 21. Starting from 0, the 21st call raises it
			// to 21 and passes the check below; any move resets it to 0, so a held key repeats
			// every 21 calls.
			if(mem.EditData.timer <= 20) {
				mem.EditData.timer ++;
			}
			if(mem.EditData.timer > 20) {
				float hor = Input.GetAxisRaw("Horizontal");
				float ver = Input.GetAxisRaw("Vertical");
				Vector3 pos = content.transform.position;
				// Both axes can fire in one call. The vertical step reuses pos, which already
				// holds the horizontal change, so diagonal input keeps both moves.
				if(Mathf.Abs(hor) > 0) {
					Debug.Log("Axis Horizontal: " + hor);
					pos.x += hor;
					content.ResetPosition(pos);
					mem.EditData.timer = 0;
				}
				if(Mathf.Abs(ver) > 0) {
					Debug.Log("Axis Vertical: " + ver);
					pos.y += ver;
					content.ResetPosition(pos);
					mem.EditData.timer = 0;
				}
			}
		}
	}

	/// <summary>
	/// The selection is cleared first, so a tap on empty space leaves nothing selected. An area or
	/// service marker selects the cooked content of its area. A content hit is mapped back to its
	/// area index by AreaId.
	/// </summary>
	public override void OnTap(MapEditorManager mem, TapGesture g) {
		AreaEditData editData = (AreaEditData)mem.EditData;
        Vector3 pos = mem.m_Map.m_GameCamera.ScreenToWorldPoint(g.Position);
		mem.EditData.selected = null;
		MouseDragger prototype = FindSeletedPrototype(mem, pos);
		if(prototype is PrototypeArea) {
			PrototypeArea pa = prototype as PrototypeArea;
			PrototypeContent content = FindContentByAreaIndex(mem, pa.m_Index);
			mem.EditData.selected = content;

			// Markers are rebuilt only when the tapped area differs from the current one.
			if(pa.m_Index != editData.areaIdx) {
                editData.areaIdx = pa.m_Index;
				Refresh(mem);
			}
		} else if(prototype is PrototypeService) {
			PrototypeService ps = prototype as PrototypeService;
			PrototypeContent content = FindContentByAreaIndex(mem, ps.m_Index);
			mem.EditData.selected = content;

			if(ps.m_Index != editData.areaIdx) {
                editData.areaIdx = ps.m_Index;
				Refresh(mem);
			}
		} else if(prototype is PrototypeContent) {
			PrototypeContent pt = prototype as PrototypeContent;
			mem.EditData.selected = pt;
			
			int contentId = pt.content.Area.AreaId;
			int idx = mem.m_Map.data.areas.FindIndex(areaData => {
				return areaData.id == contentId;
			});
			if(idx >= 0 && idx != editData.areaIdx) {
                editData.areaIdx = idx;
				Refresh(mem);
				return ;
			}
		}
	}

	/// <summary>
	/// The base class handles the drag itself. When the drag ends, the areas are re-sorted and the
	/// markers are rebuilt to match the new order.
	/// </summary>
	public override void OnDrag(MapEditorManager mem, DragGesture g) {
		base.OnDrag(mem, g);
		if(g.Phase == ContinuousGesturePhase.Ended) {
			mem.m_Map.SortAreas();
			Refresh(mem);
		}
	}

	/// <summary>
	/// Returns null for an out-of-range index, a missing map area or an area without cooked
	/// content. Unlike GetOrCreateComponent, this lookup never adds the component.
	/// </summary>
	private PrototypeContent FindContentByAreaIndex(MapEditorManager mem, int idx) {

		if(idx >= 0 && idx < mem.m_Map.data.areas.Count) {
			AreaData areaData = mem.m_Map.data.areas[idx];
			AreaBase areaBase = mem.m_Map.GetMapArea(areaData.id);
			if(areaBase != null) {
				Content content = areaBase.CookContent;
				if(content != null) {
					return content.GetComponent<PrototypeContent>();
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Until areaIdx points at a real area, nothing is built or trimmed. When it does, the edit
	/// list is grown or shrunk to one item per map area, then every item is refreshed.
	/// </summary>
	public override void Refresh(MapEditorManager mem) {
		AreaEditData editData = (AreaEditData)mem.EditData;
		if(editData == null) {
			Debug.LogError("Error: invalid MapEditData.");
			return ;
		}

        if (!(editData.areaIdx >= 0) || !(editData.areaIdx < mem.m_Map.data.areas.Count))
        {
            return;
        }
        while (editData.areas.Count < mem.m_Map.data.areas.Count) {
			editData.areas.Add(new AreaEditItem());
		}

		// Trimming from the end keeps the indexes of the remaining items in step with their map
		// areas.
		while(editData.areas.Count > mem.m_Map.data.areas.Count) {
			CleanItem(mem, editData, editData.areas.Count-1);
		}

		for(int i=0; i<mem.m_Map.data.areas.Count; i++) {
			RefreshItem(mem, editData, i);
		}
	}

	/// <summary>
	/// The area marker and its label are created lazily on first use and then only moved and
	/// relabelled, so repeated refreshes reuse the same objects.
	/// </summary>
	private void RefreshItem(MapEditorManager mem, AreaEditData editData, int idx) {
		AreaData areaData = mem.m_Map.data.areas[idx];
		AreaEditItem editItem = editData.areas[idx];
		if(editItem.ptArea == null) {
			PrototypeArea ptArea = mem.m_EditorMap.LoadPrototype("PrototypeArea.prefab").gameObject.AddComponent<PrototypeArea>();
			PrototypeText pt = mem.m_EditorMap.LoadPrototypeText("PrototypeText.prefab");
			ptArea.m_Index = idx;
			ptArea.m_Text = pt;
			pt.m_Target = ptArea.transform;
			editItem.ptArea = ptArea;
		}
		editItem.ptArea.Refresh(mem.m_EditorMap.GetPostionByTile(areaData.p), idx.ToString());
		editItem.ptArea.Selected = (idx == editData.areaIdx);
		if(editData.showAll) {
			editItem.ptArea.SetVisible(true);
		} else {
			editItem.ptArea.SetVisible(idx == editData.areaIdx);
		}

		// New service markers are added only from the current count upward. Existing ones are kept
		// and reused by position in the list.
		for(int i=editItem.ptServices.Count; i<areaData.ses.Count; i++) {
			PrototypeService ptService = mem.m_EditorMap.LoadPrototype("PrototypeService.prefab").gameObject.AddComponent<PrototypeService>();
			PrototypeText pt = mem.m_EditorMap.LoadPrototypeText("PrototypeText.prefab");
			ptService.m_Index = idx;
			ptService.m_ServiceIndex = i;
			ptService.m_Text = pt;
			pt.m_Target = ptService.transform;
			editItem.ptServices.Add(ptService);
		}
		// Each service label joins the area and service indexes, so service 0 of area 2 reads
		// "2-0".
		for(int i=0; i<areaData.ses.Count; i++) {
			Vector3 vPos = mem.m_Map.GetPostionByTile(areaData.ses[i]);
			editItem.ptServices[i].Refresh(vPos, idx.ToString() + "-" + i.ToString());
			if(editData.showAll) {
				editItem.ptServices[i].SetVisible(true);
			} else {
				editItem.ptServices[i].SetVisible(idx == editData.areaIdx);
			}
			editItem.ptServices[i].Selected = (idx == editData.areaIdx);
		}

		// Surplus service markers are released from the end when the area now has fewer service
		// tiles.
		while(editItem.ptServices.Count > areaData.ses.Count) {
			int lastIdx = editItem.ptServices.Count-1;
			editItem.ptServices[lastIdx].Release();
			editItem.ptServices.RemoveAt(lastIdx);
		}

		AreaBase areaBase = mem.m_Map.GetMapArea(areaData.id);
		if(areaBase != null) {
			Content content = areaBase.CookContent;
			if(content != null) {
				content.GetOrCreateComponent<PrototypeContent>().Selected = (idx == editData.areaIdx);
			}
			areaBase.RefreshSortedOrder();
		}
	}

	/// <summary>
	/// Ignores an index outside the edit list. The edit item is removed before the content lookup,
	/// which reads the map data by the same index.
	/// </summary>
	private void CleanItem(MapEditorManager mem, AreaEditData editData, int idx) {
        if (!(idx >= 0) || !(idx < editData.areas.Count))
        {
            return;
        }
		AreaEditItem editItem = editData.areas[idx];
		if(editItem.ptArea) {
			editItem.ptArea.Release();
			editItem.ptArea = null;
		}
		for(int i=0; i<editItem.ptServices.Count; i++) {
			editItem.ptServices[i].Release();
		}
		editItem.ptServices.Clear();
		editData.areas.RemoveAt(idx);

		
		PrototypeContent pt = FindContentByAreaIndex(mem, idx);
		if(pt) {
			pt.ReleaseSelf();
		}
	}

	/// <summary>
	/// Releasing from the last item down leaves editData.areas empty when done.
	/// </summary>
	public void Clean(MapEditorManager mem) {
		AreaEditData editData = (AreaEditData)mem.EditData;
		if(editData == null) {
			Debug.LogError("Error: invalid MapEditData.");
			return ;
		}

		while(editData.areas.Count > 0) {
			CleanItem(mem, editData, editData.areas.Count-1);
		}
	}

    /// <summary>
    /// Returns the marker under the position with the highest SortingOrder; markers of locked areas
    /// are skipped. If no marker is hit, it returns the first unlocked content under the point.
    /// Returns null when areaIdx is out of range or the edit list is shorter than the map data.
    /// </summary>
    public override MouseDragger FindSeletedPrototype(MapEditorManager mem, Vector3 position)
    {
        AreaEditData editData = (AreaEditData)mem.EditData;
        if (editData == null)
        {
            Debug.LogError("Error: invalid MapEditData.");
            return null;
        }

        if (!(editData.areaIdx >= 0) || !(editData.areaIdx < mem.m_Map.data.areas.Count))
        {
            return null;
        }

        if (mem.m_Map.data.areas.Count > editData.areas.Count)
        {
            Debug.LogError("Error: invalid. EditData count NOT equals MapData.");
            return null;
        }

        List<Prototype> vec = new List<Prototype>();
        for (int i = 0; i < editData.areas.Count; i++)
        {
            if (!editData.areas[i].isLocked)
            {
                AreaEditItem item = editData.areas[i];
                if (item.ptArea.IsContains(position))
                {
                    vec.Add(item.ptArea);
                }
                for (int j = 0; j < item.ptServices.Count; j++)
                {
                    if (item.ptServices[j].IsContains(position))
                    {
                        vec.Add(item.ptServices[j]);
                    }
                }
            }
        }

        if (vec.Count > 0)
        {
            // The comparison sorts in descending order. With orders 5 and 3, 3 - 5 is negative, so
            // 5 comes first and is returned.
            vec.Sort((Prototype a, Prototype b) =>
            {
                return b.SortingOrder - a.SortingOrder;
            });
            return vec[0];
        }
        List<PrototypeContent> contents = mem.m_EditorMap.GetSelectedContentList(position);
        for (int i = 0; i < contents.Count; i++)
        {
            if (!IsContentLocked(mem, contents[i]))
            {
                return contents[i];
            }
        }
        return null;
    }

	/// <summary>
	/// Returns the area marker of the unlocked area whose cooked content is the given object, or
	/// null if no area matches.
	/// </summary>
	public Prototype FindPrototypeAreaByContent(MapEditorManager mem, GameObject content) {
		AreaEditData editData = (AreaEditData)mem.EditData;
		if(editData == null) {
			Debug.LogError("Error: invalid MapEditData.");
			return null;
		}

		if(!(editData.areaIdx >= 0 && editData.areaIdx < mem.m_Map.data.areas.Count)) {
			return null;
		}
        for (int i = 0; i < mem.m_Map.data.areas.Count; i++)
        {
            if (!editData.areas[i].isLocked)
            {
                AreaData areaData = mem.m_Map.data.areas[i];
                AreaBase areaBase = mem.m_Map.GetMapArea(areaData.id);
                if (areaBase != null && areaBase.CookContent != null && areaBase.CookContent.gameObject == content)
                {
                    return editData.areas[i].ptArea;
                }
            }
        }
		return null;
	}

	/// <summary>
	/// Content that is null, has no area, or has no matching map area counts as locked, so callers
	/// leave it alone.
	/// </summary>
	private bool IsContentLocked(MapEditorManager mem, PrototypeContent content) {
		AreaEditData editData = (AreaEditData)mem.EditData;
		if(content != null && content.content != null && content.content.Area != null) {
			int contentId = content.content.Area.AreaId;
			int idx = mem.m_Map.data.areas.FindIndex(data => {
				return data.id == contentId;
			});
			if(idx >= 0 && !editData.areas[idx].isLocked) {
				return false;
			}
		}
		return true;
	}
}
