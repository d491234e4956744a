/*
 * Editor view of a Map that builds a grid of MapEditorTile objects with text labels from `data`,
 * then reloads area cooker content, dining areas and the background, and answers hit tests for
 * content, static pictures and tiles. Start subscribes to screen-resize events and OnDestroy
 * unsubscribes. ReloadMapContents tears down the previous tiles and cook content before
 * rebuilding, and finishes by re-initialising the A* singleton with the same data. Labels sit on
 * UI canvases, so coroutines later convert each tile's world position to a canvas point and move
 * the label there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EditorMap : Map, IEventHandler<ScreenResizeEvent>
{
    /// <summary>
    /// Must begin with "Assets/", because LoadPrototype cuts that prefix off to form the
    /// Resources.Load path.
    /// </summary>
    public string m_PrototypePath = "Assets/MapEditor/Res/Prototype/";
    /// <summary>
    /// Cloned once per tile for its label, so it must carry a Text component.
    /// </summary>
    public GameObject m_PrototypeTileText;

    public Sprite m_TileSprite;
    public Transform m_TilePanel;
    public Canvas m_CanvasTile;
    /// <summary>
    /// Indexed [x][y], sized mapWidth by mapHeight; null until the first build and rebuilt by each
    /// ReloadMapContents.
    /// </summary>
    private MapEditorTile[][] metList;

    private readonly int MAX_PROTOTYPE_ORDER = 999;

    #region Unity API

    protected override void Start()
    {
        base.Start();

        EventManager.Instance.Subscribe<ScreenResizeEvent>(this);

        // No resize event has fired yet, so the camera size is applied once here; the message
        // argument is not read, so null is accepted.
        OnNotify(null);
    }

    void OnDestroy()
    {
        // Pairs with the Subscribe in Start, so the event manager stops notifying this object once
        // it is destroyed.
        EventManager.Instance.Unsubscribe<ScreenResizeEvent>(this);
    }

    #endregion

    #region Map API

    public override void Init()
    {
        // Guarded by isInited, so a call after initialisation does not rebuild the tiles.
        if (!isInited)
        {
            base.Init();

            ReloadMapContents();
        }
    }

    public void OnNotify(ScreenResizeEvent msg)
    {
        Camera cam = Camera.main;

        if (cam != null)
        {
            // Half the screen height gives one world unit per screen pixel; a 1080-pixel-high
            // screen gives size 540, showing 1080 units vertically.
            cam.orthographicSize = Screen.height * 0.5f;
        }
    }

    /// <summary>
    /// Waits one frame, then projects each tile's world position through m_GameCamera onto
    /// m_CanvasTile and moves its label there. A tile whose point misses the rectangle keeps its
    /// old label position.
    /// </summary>
    IEnumerator DelayFixTextPosition()
    {
        yield return null;

        // Loops over data's width and height, so metList must have been built from the same data
        // dimensions.
        for (int i = 0; i < data.mapWidth; ++i)
        {
            for (int j = 0; j < data.mapHeight; ++j)
            {
                var se = m_GameCamera.WorldToScreenPoint(metList[i][j].transform.position);
                Vector3 vPos = Vector3.zero;
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_CanvasTile.transform as RectTransform, se, m_GameCamera, out vPos))
                {
                    metList[i][j].FixTextPosition(vPos);
                }
            }
        }
    }

    /// <summary>
    /// Write-only: sets the same sorting order on every tile. metList must already be built, or the
    /// loop hits a null array.
    /// </summary>
    public int TileSortedOrder
    {
        set
        {
            for (int i = 0; i < metList.Length; ++i)
            {
                for (int j = 0; j < metList[i].Length; ++j)
                {
                    metList[i][j].SetSortedOrder(value);
                }
            }
        }
    }

    /// <summary>
    /// Alpha is on a 0–255 scale; each tile divides by 255, so 77 gives about 0.30.
    /// </summary>
    public int TileAlpha
    {
        set
        {
            for (int i = 0; i < metList.Length; ++i)
            {
                for (int j = 0; j < metList[i].Length; ++j)
                {
                    metList[i][j].SetColorAlpha(value);
                }
            }
        }
    }

    #endregion

    #region Help Functions

    /// <summary>
    /// A copy of the marker prefab under the cook panel; null when the prefab is missing.
    /// </summary>
    public Transform LoadPrototype(string protoName)
    {
        // For example, "Stove.prefab" becomes "Assets/MapEditor/Res/Prototype/Stove.prefab", loses
        // its extension, then loses "Assets/", giving "MapEditor/Res/Prototype/Stove" for
        // Resources.Load.
        GameObject prefab = Resources.Load<GameObject>(System.IO.Path.ChangeExtension(m_PrototypePath + protoName, null).Substring("Assets/".Length));
        return prefab != null ? Instantiate(prefab, m_CookPanel).transform : null;
    }

    /// <summary>
    /// A copy of the label prefab on the map's UI canvas; null when the prefab is missing.
    /// </summary>
    public PrototypeText LoadPrototypeText(string protoName)
    {
        Transform text = LoadPrototype(protoName);
        if (text == null)
        {
            return null;
        }
        // The clone is first created under the cook panel by LoadPrototype and then moved to the
        // UI canvas. worldPositionStays is false, so the prefab's local values apply relative to
        // the canvas. The result is null if the object has no PrototypeText.
        text.SetParent(m_CanvasUI.transform, false);
        return text.GetComponent<PrototypeText>();
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Creates one GameObject per tile, named tile_x_y, under m_TilePanel. It adds a MapEditorTile,
    /// clones a label onto m_CanvasTile, and schedules the label's positioning. Only after that
    /// does it initialise the tile from its TileData.
    /// </summary>
    private void InitEditorMap()
    {
        this.metList = new MapEditorTile[data.mapWidth][];
        for (int i = 0; i < data.mapWidth; ++i)
        {
            metList[i] = new MapEditorTile[data.mapHeight];

            for (int j = 0; j < data.mapHeight; ++j)
            {
                TileData td = data.GetTile(i, j);
                GameObject go = new GameObject(string.Format("tile_{0}_{1}", i, j));
                go.transform.SetParent(m_TilePanel);

                MapEditorTile com = go.AddComponent<MapEditorTile>();

                metList[i][j] = com;

                Text text = UnityEngine.Object.Instantiate(m_PrototypeTileText).GetComponent<Text>();
                text.transform.SetParent(m_CanvasTile.transform);
                text.transform.Reset();

                // Started before com.Init, but the coroutine waits 0.5 s, so Init has set the
                // tile's position by the time it is projected.
                StartCoroutine(DelayFollow(go.transform, text.transform));

                com.Init(td, m_TileSprite, text);
                // Uses the editor manager's current order, so rebuilt tiles match what the editor
                // already shows.
                com.SetSortedOrder(MapEditorManager.Instance.TileSortedOrder);
            }
        }
    }

    #endregion

    /// <summary>
    /// Rebuilds in a fixed order: destroy the old tiles, build the new grid, destroy the old cook
    /// content, clear both lists, create areas and start their cooker loads, sort, add dine areas,
    /// replace the background, then re-initialise pathfinding.
    /// </summary>
    public override void ReloadMapContents()
    {
        if (metList != null)
        {
            for (int i = 0; i < metList.Length; ++i)
            {
                for (int j = 0; j < metList[i].Length; ++j)
                {
                    // Unity's null check skips tiles whose objects are already destroyed.
                    if (metList[i][j])
                    {
                        // Destroying the tile runs MapEditorTile.OnDestroy, which also destroys
                        // its label on the other canvas.
                        GameObject.DestroyObject(metList[i][j].gameObject);
                    }
                    metList[i][j] = null;
                }
            }
        }

        metList = null;

        InitEditorMap();

        for (int i = 0; i < mapAreaList.Count; ++i)
        {
            // The old content is destroyed before the list is cleared, because the list is this
            // method's only path to it.
            Content cookContent = mapAreaList[i].CookContent;
            if (cookContent != null)
            {
                GameObject.DestroyObject(cookContent.gameObject);
            }
        }

        mapAreaList.Clear();
        mapDineList.Clear();

        //load areas
        List<AreaData> areas = data.areas;
        for (int i = 0; i < areas.Count; ++i)
        {
            AreaBase area = new AreaBase(areas[i]);
            mapAreaList.Add(area);

            // 加载厨具
            if (areas[i].cid >= 0)
            {
                TableCooker cooker = LevelManager.Instance.CurrentWorlMap.tableManager.GetCookerByID(areas[i].cid);
                if (cooker != null)
                {
                    // The lambda captures this iteration's `area`, so each loaded content attaches
                    // to its own area even if the callback runs after the loop.
                    ResourceManager.LoadMapContent(cooker.prefab, (content) =>
                    {
                        if (content != null)
                        {
                            content.transform.SetParent(m_CookPanel);

                            // Only logs; execution continues and the new content replaces the
                            // area's reference.
                            if (area.CookContent)
                            {
                                Debug.LogErrorFormat("Error: area:{0} already has content:", area.AreaId, area.data.cid);
                            }

                            // The area's tile position plus its offset `o`; an offset of (10, -5)
                            // puts the content 10 units right of and 5 units below the tile
                            // position.
                            Vector3 pos = GetPostionByTile(area.data.p);
                            pos.x += area.data.o.x;
                            pos.y += area.data.o.y;
                            content.transform.position = pos;
                            content.Area = area;
                            area.CookContent = content;
                            content.gameObject.SetActive(true);
                            content.Init(null, false);
                        }
                    });
                }
            }
        }

        //Sort Areas
        SortAreas();

        //load dineranea
        List<DinnerData> dataDines = data.dinners;
        for (int i = 0; i < dataDines.Count; ++i)
        {
            // Each dine area also receives its index within data.dinners.
            DineArea dineArea = new DineArea(dataDines[i], i);
            mapDineList.Add(dineArea);
        }

        //load bg
        if (this.Background != null)
        {
            GameObject.Destroy(Background.gameObject);
            Background = null;
        }

        if (!string.IsNullOrEmpty(data.bg))
        {
            ResourceManager.LoadMapBackground(Table.assetsPah, data.bg, (bg) =>
            {
                if (bg != null)
                {
                    this.Background = bg;
                    bg.SetParent(m_BgPanel, false);
                    // Placed at the map's Center plus data.bgPos; the world position is set after
                    // reparenting, so the parent's transform does not shift it.
                    Vector2 pos = Center + data.bgPos;
                    bg.position = (Vector3)pos;
                }
            });
        }

        // Runs last so pathfinding uses the same data as the rebuilt map.
        Singleton<NewAStar.SpatialAStar>.Instance.InitMap(data);
    }

    // 延迟将文本框定位到节点
    // 确保refit完UI再去刷新文本位置
    IEnumerator DelayFollow(Transform target, Transform follower)
    {
        yield return new WaitForSeconds(0.5f);

        var se = m_GameCamera.WorldToScreenPoint(target.position);
        Vector3 vPos = Vector3.zero;
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_CanvasUI.transform as RectTransform, se, m_GameCamera, out vPos))
        {
            follower.position = vPos;
        }
    }

    //选择预设实例 拖拽用
    public PrototypeContent GetSelectedContent(Vector3 position)
    {
        PrototypeContent res = null;

        for (int i = 0; i < mapAreaList.Count; ++i)
        {
            if (mapAreaList[i].CookContent != null)
            {
                if (mapAreaList[i].CookContent.IsTouched(position))
                {
                    res = mapAreaList[i].CookContent.GetComponent<PrototypeContent>();
                    break;
                }
            }
        }
        return res;
    }

    /// <summary>
    /// Collects every touched content instead of only the first; the list is empty when nothing is
    /// hit and can contain nulls for content without PrototypeContent.
    /// </summary>
    public List<PrototypeContent> GetSelectedContentList(Vector3 position)
    {
        List<PrototypeContent> res = new List<PrototypeContent>();

        for (int i = 0; i < mapAreaList.Count; ++i)
        {
            if (mapAreaList[i].CookContent != null)
            {
                if (mapAreaList[i].CookContent.IsTouched(position))
                {
                    PrototypeContent content = mapAreaList[i].CookContent.GetComponent<PrototypeContent>();
                    res.Add(content);
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Reads the mouse directly rather than taking a position. Returns the first static picture
    /// whose Collider2D contains the cursor's world point; entries with no collider are skipped,
    /// and the result is null when nothing matches.
    /// </summary>
    public Transform GetSelectedStaticArea()
    {
        Transform res = null;

        Vector3 vCursor = m_GameCamera.ScreenToWorldPoint(Input.mousePosition);

        for (int i = 0; i < m_StaticPics.Count; ++i)
        {
            if (m_StaticPics[i] != null)
            {
                Collider2D ap = m_StaticPics[i].GetComponent<Collider2D>();
                if (ap != null && ap.OverlapPoint(vCursor))
                {
                    res = ap.transform;
                    break;
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Converts screen to world to tile coordinates; the bounds check keeps clicks outside the grid
    /// from indexing past metList and makes them return null.
    /// </summary>
    public MapEditorTile GetSelectedTile(Vector2 screenPosition)
    {
        Vector3 position = m_GameCamera.ScreenToWorldPoint(screenPosition);
        Tile2 tile = GetTileByPosition(position);

        if (tile.x >= 0 && tile.x < data.mapWidth && tile.y >= 0 && tile.y < data.mapHeight)
        {
            return this.metList[tile.x][tile.y];
        }

        return null;

    }

    /// <summary>
    /// Same bounds check as GetSelectedTile, for a tile coordinate that is already known.
    /// </summary>
    public MapEditorTile GetTile(Tile2 tile)
    {
        if (tile.x >= 0 && tile.x < data.mapWidth && tile.y >= 0 && tile.y < data.mapHeight)
        {
            return this.metList[tile.x][tile.y];
        }
        return null;
    }
}
