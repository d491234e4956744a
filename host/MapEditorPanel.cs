// The map editor scene's panel, standing for the editor window that scene holds (it is not among the
// game's scripts): it hands MapEditorManager the edit data of the part a person picks.
using UnityEngine;

public class MapEditorPanel : MonoBehaviour
{
    /// <summary>
    /// Edits the area at the typed index of the map's area list.
    /// </summary>
    public void OnEditArea(string index)
    {
        AreaEditData editData = new AreaEditData();
        editData.areaIdx = int.Parse(index);
        MapEditorManager.Instance.EditArea(editData);
    }

    public void OnEditPrepare()
    {
        MapEditorManager.Instance.EditPrepareArea(new PrepareEditData());
    }
}
