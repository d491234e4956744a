/*
 * Overrides only Update with an empty body; everything else uses the base handlers.
 */
using UnityEngine;

public class MapEditorPlayState : MapEditorState {
	public override void Update(MapEditorManager mem) {
	}
}
