/*
 * Runs the map editor scene as a state machine built on LevelManager. Start makes an EditorMap
 * with blank MapData sized from the inspector fields and installs it as the level map. Reload
 * copies the tile and map sizes back from the loaded data. The public Edit and Brush methods only
 * queue a state and its edit data through ChangeState. Update performs the switch on the following
 * frame and then ticks the active state. Gesture callbacks and Refresh are forwarded to whichever
 * state is active. Maps are saved and loaded as UTF-8 JSON files, and a loaded file is resolved to
 * an id through the map table.
 */
using UnityEngine;
using System.IO;
using System.Text;

public class MapEditorManager : LevelManager
{
    public Vector2 m_TileSize = new Vector2(32, 32);
    public Tile2 m_MapSize = new Tile2(36, 24);
    public Vector2 m_DesignResolution = new Vector2(1136, 768);

    public Canvas m_CanvasTile;
    public Transform m_TilePanel;
    public Canvas m_CanvasUI;

    public EditorMap m_EditorMap;

    public SpriteRenderer m_Reference;

    int m_TileSortedOrder;
    public TileState CurrentTileState { get; set; }
    /// <summary>
    /// The setter passes the value on to the EditorMap only when it changes, so writing the same
    /// order again does nothing.
    /// </summary>
    public int TileSortedOrder
    {
        get { return m_TileSortedOrder; }
        set
        {
            if (m_TileSortedOrder != value)
            {
                m_TileSortedOrder = value;
                m_EditorMap.TileSortedOrder = value;
            }
        }
    }

    /// <summary>
    /// Stored in TileColor.ALPHA rather than on this manager. The map is only updated when the
    /// value differs.
    /// </summary>
    public int TileAlpha
    {
        get
        {
            return TileColor.ALPHA;
        }

        set
        {
            if (TileColor.ALPHA != value)
            {
                TileColor.ALPHA = value;
                m_EditorMap.TileAlpha = value;
            }
        }
    }

    int referenceSortedOrder;
    /// <summary>
    /// Unlike the two properties above, this always stores the value. It reaches the reference
    /// sprite only when one is assigned.
    /// </summary>
    public int ReferenceSortedOrder
    {
        get
        {
            return referenceSortedOrder;
        }

        set
        {
            referenceSortedOrder = value;
            if(m_Reference != null)
            {
                m_Reference.sortingOrder = value;
            }
        }
    }

    /// <summary>
    /// Nothing is synced without a map. Otherwise the inspector sizes follow the loaded data,
    /// AreaGenerator is reinitialised with the map's areas, and the idle state is queued with no
    /// edit data.
    /// </summary>
    public override void Reload()
    {
        base.Reload();
        if (!m_Map)
        {
            return;
        }

        m_TileSize.x = m_Map.data.tileWidth;
        m_TileSize.y = m_Map.data.tileHeight;

        m_MapSize.x = m_Map.data.mapWidth;
        m_MapSize.y = m_Map.data.mapHeight;

        AreaGenerator.Instance.Init(m_Map.data.areas);

        ChangeState(MapEditorStateFactory.Instance.IdleState, null);
    }

    /// <summary>
    /// m_StateNext and m_EditDataNext form a single pending request, and Update consumes both
    /// together.
    /// </summary>
    MapEditorState m_State;

    MapEditorState m_StateNext;

    MapEditData m_EditDataNext;

    public static MapEditorManager Instance
    {
        get
        {
            // The cast yields null when the gesture singleton is some other kind of manager.
            return GestureSingleton.instance as MapEditorManager;
        }
    }

    protected override void Start()
    {
        // The map and level ids are cleared to -1 before base.Start runs, and IS_EDITOR is raised
        // after it. OnDestroy lowers both flags again.
        ABTestManager.USE_EDITOR_AB_SUFFIX = true;

        LevelManager.m_MapId = -1;
        LevelManager.m_LevelId = -1;
        base.Start();

        LevelManager.IS_EDITOR = true;

        MainDataManager.Instance.Init(null);

        // The map starts blank at the inspector sizes, which default to 32 by 32 pixel tiles on a
        // 36 by 24 grid.
        var mapData = new MapData((int)m_TileSize.x, (int)m_TileSize.y, m_MapSize.x, m_MapSize.y);
        m_EditorMap = gameObject.AddComponent<EditorMap>();
        m_EditorMap.enabled = true;
        m_EditorMap.data = mapData;
        m_EditorMap.m_CanvasUI = m_CanvasUI;
        m_EditorMap.m_CanvasTile = m_CanvasTile;
        m_EditorMap.m_TilePanel = m_TilePanel;
        // Replacing m_Map makes the rest of LevelManager work on the editor map.
        m_Map = m_EditorMap;
    }

    protected override void OnDestroy()
    {
        LevelManager.IS_EDITOR = false;
        ABTestManager.USE_EDITOR_AB_SUFFIX = false;
        base.OnDestroy();
    }

    protected override void Update()
    {
        base.Update();
        // Requests made during input callbacks take effect here, at the start of the next Update.
        // OnExit runs before EditData is swapped, so the leaving state still sees its own data.
        if (m_StateNext != null)
        {
            if (m_State != null)
            {
                m_State.OnExit(this);
            }

            m_State = m_StateNext;
            m_StateNext = null;
            EditData = m_EditDataNext;
            m_EditDataNext = null;
            m_State.OnEnter(this);
        }

        if (m_State != null)
        {
            m_State.Update(this);
        }
    }

    /// <summary>
    /// Only the file name, without its directory, is matched against the table's mapData column. An
    /// unknown name logs an error and returns -1.
    /// </summary>
    int GetMapId(string path)
    {
        string fileName = Path.GetFileName(path);
        TableMap map = TableManager.GetMap(table => table.mapData == fileName);
        if (map != null)
        {
            return map.id;
        }
        else
        {
            string errStr = string.Format("{0} NOT found in Map table. Unknown map id.", fileName);
            Debug.LogErrorFormat("Error: {0}", errStr);
            return -1;
        }
    }

    /// <summary>
    /// Only records the request, and a second request before Update replaces the first. Asking for
    /// the state that is already active is ignored together with its edit data, so new data is not
    /// applied while staying in the same state.
    /// </summary>
    void ChangeState(MapEditorState ns, MapEditData editData)
    {
        if (ns != m_State)
        {
            m_StateNext = ns;
            m_EditDataNext = editData;
        }
    }

    public MapEditorTile GetSelectedTile(Vector2 screenPosition)
    {
        return m_EditorMap.GetSelectedTile(screenPosition);
    }

    public override void OnTap(TapGesture g)
    {
        if (m_State != null)
        {
            m_State.OnTap(this, g);
        }
    }

    public override void OnDrag(DragGesture g)
    {
        if (m_State != null)
        {
            m_State.OnDrag(this, g);
        }
    }

    public override void OnFingerDown(FingerDownEvent e)
    {
        if (m_State != null)
        {
            m_State.OnFingerDown(this, e);
        }
    }

    public override void OnFingerUp(FingerUpEvent e)
    {
        if (m_State != null)
        {
            m_State.OnFingerUp(this, e);
        }
    }

    public override void OnFingerMove(FingerMotionEvent e)
    {
        if (m_State != null)
        {
            m_State.OnFingerMove(this, e);
        }
    }

    public void SaveMap(string path)
    {
        // Overwrites any file already at the path.
        string json = m_Map.data.Save(true);
        File.WriteAllText(path, json, Encoding.UTF8);

        Debug.Log("save: success. path = " + path);
    }

    public void LoadMap(string path)
    {
        // The id is resolved before the file is read, so a file that is not in the map table is
        // never loaded. On success both the map id and the static LevelManager id are set before
        // Load parses the JSON.
        int mapId = GetMapId(path);
        if (mapId == -1)
        {
            return;
        }
        m_Map.mapId = mapId;
        LevelManager.m_MapId = mapId;
        string json = File.ReadAllText(path, Encoding.UTF8);
        Load(json);
    }

    /// <summary>
    /// The data is resized first. Reload then reads the new sizes back from it and returns the
    /// editor to idle.
    /// </summary>
    public void OnMapSizeChanged(Tile2 size)
    {
        m_MapSize.x = size.x;
        m_MapSize.y = size.y;
        m_Map.data.Resize(size);
        Reload();
    }
    #region basemap
    /// <summary>
    /// The brush is stored right away, so it is in place when the tile state is entered on the next
    /// Update.
    /// </summary>
    public void BrushTiles(TileState ts)
    {
        CurrentTileState = ts;

        ChangeState(MapEditorStateFactory.Instance.TileState, null);
    }

    public void SetTileActive(bool isActive)
    {
        if (m_TilePanel)
        {
            m_TilePanel.gameObject.SetActive(isActive);
        }

        if (m_CanvasTile)
        {
            m_CanvasTile.gameObject.SetActive(isActive);
        }
    }

    public int IndexInOut { get; set; }
    public EnumInOut InOrOut { get; set; }
    public Color InColor { get; set; }
    public Color OutColor { get; set; }
    /// <summary>
    /// Queues the in/out state, then redraws only when the index, direction or colour differs from
    /// the stored ones, or when forceRefresh is set. For example, two identical calls with index 2
    /// and IN redraw only once. Clean runs before the fields change, so it removes the previous
    /// markers. Each direction keeps its own colour.
    /// </summary>
    public void EditCustomerInOut(int idxInOut, EnumInOut inOrOut, Color cc, bool forceRefresh)
    {
        ChangeState(MapEditorStateFactory.Instance.InOutState, null);
        Color initCc = inOrOut == EnumInOut.IN ? InColor : OutColor;
        if ((idxInOut != IndexInOut || inOrOut != InOrOut || cc != initCc) || forceRefresh)
        {
            MapEditorStateFactory.Instance.InOutState.Clean(this);
            
            IndexInOut = idxInOut;
            InOrOut = inOrOut;

            if (inOrOut == EnumInOut.IN)
            {
                InColor = cc;
            }
            else
            {
                OutColor = cc;
            }

            MapEditorStateFactory.Instance.InOutState.Refresh(this);
        }
    }

    public void CleanCustomerInOut()
    {
        MapEditorStateFactory.Instance.InOutState.Clean(this);
    }

    public MapEditData EditData { get; set; }

    public void Refresh()
    {
        if (m_State != null)
        {
            m_State.Refresh(this);
        }
    }

    public void EditBg()
    {
        ChangeState(MapEditorStateFactory.Instance.IdleState, null);
    }
    #endregion

    #region area
    public void EditArea(AreaEditData editData)
    {
        ChangeState(MapEditorStateFactory.Instance.AreaState, editData);
    }

    public void DeleteArea(int areaId)
    {
        // Destroys the area's content object and drops the area from the live area list. The
        // matching entry in data.areas is not touched here, and an unknown id does nothing.
        var mapAreas = m_Map.GetMapAreas();
        AreaBase findOne = mapAreas.Find(areaBase => areaBase.AreaId == areaId);
        if (findOne != null)
        {
            Content selectedContent = findOne.CookContent;
            if (selectedContent != null)
            {
                GameObject.DestroyObject(selectedContent.gameObject);
            }

            mapAreas.Remove(findOne);
        }
    }

    /// <summary>
    /// EditData must be an AreaEditData, otherwise the cast throws. The content goes back to the
    /// centre of its anchor tile and the stored offset is zeroed, but only when the content carries
    /// a PrototypeContent.
    /// </summary>
    public void ResetAreaContent()
    {
        AreaEditData ad = (AreaEditData)EditData;

        AreaData areaData = m_Map.data.areas[ad.areaIdx];

        var mapAreas = m_Map.GetMapAreas();
        AreaBase findOne = null;
        for (int i = 0; i < mapAreas.Count; i++)
        {
            if (areaData.id == mapAreas[i].AreaId)
            {
                findOne = mapAreas[i];
                break;
            }
        }

        if (findOne != null && findOne.CookContent != null)
        {
            Content selectedContent = findOne.CookContent;
            PrototypeContent protContent = selectedContent.GetComponent<PrototypeContent>();
            if (protContent != null)
            {
                Vector3 pos = LevelManager.Instance.GetMap().GetPostionByTile(areaData.p);
                areaData.o = Vector2.zero;
                selectedContent.transform.position = pos;
            }
        }
    }

    public void LoadAreaContent(string path)
    {
    }
#endregion

    #region prepare area
    public void EditPrepareArea(PrepareEditData editData)
    {
        ChangeState(MapEditorStateFactory.Instance.PrepareState, editData);
    }
    #endregion

    #region customer area
    public void EditCustomerArea(CustomerEditData editData)
    {
        ChangeState(MapEditorStateFactory.Instance.CustomerState, editData);
    }
    #endregion

    #region Background
    /// <summary>
    /// Clears both the live background and its saved name and position, so a later save writes no
    /// background.
    /// </summary>
    public void RemoveBackground()
    {
        if (m_Map.Background != null)
        {
            GameObject.Destroy(m_Map.Background.gameObject);
            m_Map.Background = null;
        }

        m_Map.data.bg = "";
        m_Map.data.bgPos = Vector2.zero;
    }

    public void LoadBackground(string path, bool isReference)
    {
    }
    #endregion

    #region Play
    public void EditPlay()
    {
        ChangeState(MapEditorStateFactory.Instance.PlayState, null);
    }
#endregion
}
