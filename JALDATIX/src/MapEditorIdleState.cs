/*
 * Uses every base handler as is; its hit-test finds nothing.
 */
using UnityEngine;

public class MapEditorIdleState : MapEditorState {
}
