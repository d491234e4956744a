/*
 * Base editor mode whose handlers do nothing by default, apart from drag handling. Finger and drag
 * events convert screen points to world points, ask FindSeletedPrototype for the object under
 * them, and keep it in mem.EditData.dragged. The drag is then driven through OnDragBegan,
 * OnDragging and OnDragEnded, and dragged is cleared on finger up.
 */
using UnityEngine;

public class MapEditorState {
	public virtual void OnEnter(MapEditorManager mem) {}
	public virtual void OnExit(MapEditorManager mem) {}

	public virtual void Update(MapEditorManager mem) {}

	public virtual void OnLongPress(MapEditorManager mem, LongPressGesture g) {}

	public virtual void OnFingerDown(MapEditorManager mem, FingerDownEvent e) {
		if(mem.EditData == null) {
			return ;
		}

        Vector3 pos = mem.m_Map.m_GameCamera.ScreenToWorldPoint(e.Position);
		MouseDragger prototype = FindSeletedPrototype(mem, pos);
		// A miss keeps any previously dragged object, so that object still receives OnDragBegan.
		if(prototype != null) {
			mem.EditData.dragged = prototype;
		}

		if(mem.EditData.dragged != null) {
            mem.EditData.dragged.OnDragBegan(pos);
		}
    }

	public virtual void OnFingerUp(MapEditorManager mem, FingerUpEvent e) {
        Vector3 pos = mem.m_Map.m_GameCamera.ScreenToWorldPoint(e.Position);
		if(mem.EditData != null && mem.EditData.dragged != null) {
            mem.EditData.dragged.OnDragEnded(pos);
			mem.EditData.dragged = null;
		}
	}

	public virtual void OnFingerMove(MapEditorManager mem, FingerMotionEvent e) {}

	public virtual void Refresh(MapEditorManager mem) {}

	public virtual MouseDragger FindSeletedPrototype(MapEditorManager mem, Vector3 position) {
		return null;
	}

	public virtual void OnTap(MapEditorManager mem, TapGesture g) {}

	/// <summary>
	/// The Started phase hit-tests the drag's start point, not its current one, so the grab happens
	/// where the finger first went down. The Ended phase is left to subclasses and to OnFingerUp.
	/// </summary>
	public virtual void OnDrag(MapEditorManager mem, DragGesture g) {
		if(mem.EditData == null) {
			return ;
		}
        Vector3 pos = mem.m_Map.m_GameCamera.ScreenToWorldPoint(g.Position);
        if (g.Phase == ContinuousGesturePhase.Started) {
			Vector3 spos = mem.m_Map.m_GameCamera.ScreenToWorldPoint(g.StartPosition);
			MouseDragger prototype = FindSeletedPrototype(mem, spos);
			if(prototype != null) {
				mem.EditData.dragged = prototype;
			}

			if(mem.EditData.dragged) {
				mem.EditData.dragged.OnDragBegan(spos);
			}

		} else if(g.Phase == ContinuousGesturePhase.Updated) {
			if(mem.EditData.dragged) {
				mem.EditData.dragged.OnDragging(pos);
			}
		}
	}
}
