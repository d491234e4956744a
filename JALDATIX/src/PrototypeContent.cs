using UnityEngine;

/// <summary>
/// Draggable content of a work area; dropping it stores its position as a whole-pixel offset from
/// the area's tile.
/// </summary>
public class PrototypeContent : MouseDragger
{
    static readonly string selectedIcon = "Assets/MapEditor/Res/Textures/red.png";

    public Content content;
    
    /// <summary>
    /// Shows the selection frame and puts it one order above the highest other sprite.
    /// </summary>
    public bool Selected
    {
        set
        {
            if (SelectedSr != null)
            {
                SelectedSr.gameObject.SetActive(value);

                int maxOrder = 0;
                var srs = GetComponentsInChildren<SpriteRenderer>();
                for (int i = 0; i < srs.Length; i++)
                {
                    if (srs[i] == SelectedSr)
                    {
                        continue;
                    }

                    if (srs[i].sortingOrder > maxOrder)
                    {
                        maxOrder = srs[i].sortingOrder;
                    }

                    // Inside the loop, so it is updated on every sprite; with no other sprites it
                    // stays unchanged.
                    SelectedSr.sortingOrder = maxOrder + 1;
                }
            }
        }
    }

    SpriteRenderer selectedSr;
    /// <summary>
    /// Reuses a child named "selected" or creates one, sized 8 units larger than the collider on
    /// each axis.
    /// </summary>
    SpriteRenderer SelectedSr
    {
        get
        {
            if (selectedSr == null)
            {
                var collider = GetComponentInChildren<Collider2D>();

                var name = "selected";
                var selectedObj = transform.Find(name);
                if (selectedObj)
                {
                    selectedSr = selectedObj.GetComponent<SpriteRenderer>();
                }
                if (!selectedSr)
                {
                    selectedSr = new GameObject("selected").AddComponent<SpriteRenderer>();
#if UNITY_EDITOR
                    selectedSr.sprite = UnityEditor.AssetDatabase.LoadAssetAtPath<Sprite>(selectedIcon);
#endif
                }

                selectedSr.drawMode = SpriteDrawMode.Sliced;
                selectedSr.transform.SetParent(transform, false);

                if (collider != null)
                {
                    selectedSr.size = new Vector2(collider.bounds.size.x + 8, collider.bounds.size.y + 8);
                }
            }
            return selectedSr;
        }
    }

    protected override void Start()
    {
        base.Start();
        content = GetComponent<Content>();
    }

    public override void OnDragEnded(Vector3 world)
    {
        base.OnDragEnded(world);

        if (content != null)
        {
            var mapAreas = LevelManager.Instance.GetMap().GetMapAreas();
            AreaBase findOne = mapAreas.Find(areaBase => areaBase.CookContent == content);
            if (findOne != null)
            {
                var areaData = LevelManager.Instance.GetMap().data.areas.Find(data => data.id == findOne.AreaId);
                if (areaData != null)
                {
                    var position = transform.position;
                    var posCenter = LevelManager.Instance.GetMap().GetPostionByTile(areaData.p);

                    // Flooring keeps the offset whole: a content 40.7 right of the tile centre
                    // stores o.x 40 and is moved back to exactly 40.
                    areaData.o.x = Mathf.Floor(position.x - posCenter.x);
                    areaData.o.y = Mathf.Floor(position.y - posCenter.y);

                    position.x = posCenter.x + areaData.o.x;
                    position.y = posCenter.y + areaData.o.y;

                    transform.position = position;
                }
            }
        }
    }

    /// <summary>
    /// Like a drop, but the object goes exactly to newPos while only the floored offset is stored.
    /// </summary>
    public void ResetPosition(Vector3 newPos)
    {
        if (content != null)
        {
            var mapAreas = LevelManager.Instance.GetMap().GetMapAreas();
            AreaBase findOne = mapAreas.Find(areaBase => areaBase.CookContent == content);
            if (findOne != null)
            {
                var areaData = LevelManager.Instance.GetMap().data.areas.Find(data => data.id == findOne.AreaId);
                if (areaData != null)
                {
                    var posCenter = LevelManager.Instance.GetMap().GetPostionByTile(areaData.p);
                    transform.position = newPos;

                    areaData.o.x = Mathf.Floor(newPos.x - posCenter.x);
                    areaData.o.y = Mathf.Floor(newPos.y - posCenter.y);
                }
            }
        }
    }
}
