/*
 * Builds and queries a tile-grid level map, together with a few small serializable and networking
 * helper types. Map takes a MapData description and turns its areas into AreaBase objects and its
 * dinner spots into DineArea objects. It loads cooker prefabs and the background asynchronously
 * and hands the same data to the A* pathfinder. It then answers lookups for cookers, dining spots,
 * tile and world positions, and sprite draw order. MapData keeps tile states both as a jagged
 * TileData array and as a flat serializable list, and Save, Create, Load and Resize keep the two
 * in step.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using NewAStar;
using SimpleJSON;

public class Map : MonoBehaviour
{
    /// <summary>
    /// Sort-order step per tile row, used by GetOrderByTile; a gap of 10 between rows leaves room
    /// for finer ordering within a row.
    /// </summary>
    public static int TILE_ORDERS = 10;
    public int mapId = 1;
    public Transform Background { get; set; }
    public Transform m_BgPanel;
    public Transform m_CookPanel;
    public Camera m_GameCamera;

    /// <summary>
    /// Half a tile, so Center lands between the first and last tile centres: with mapWidth 20 and
    /// tileWidth 1, x = (10 - 0.5) * 1 = 9.5, midway between tile 0 at 0 and tile 19 at 19.
    /// </summary>
    protected Vector2 offset = new Vector2(0.5f, 0.5f);
    /// <summary>
    /// Looked up through TableManager by mapId on every access rather than cached.
    /// </summary>
    protected TableMap Table
    {
        get { return TableManager.GetMapByID(this.mapId); }
    }

    public Canvas m_CanvasUI;
    public MapData data;
    protected List<AreaBase> mapAreaList = new List<AreaBase>();
    protected List<DineArea> mapDineList = new List<DineArea>();
    protected List<SpriteRenderer> m_StaticPics = new List<SpriteRenderer>();
    /// <summary>
    /// Shuffled visiting order for mapDineList, filled by RandomDineAreaIterator; while it is null,
    /// GetEmptyDinaArea scans in list order.
    /// </summary>
    protected List<int> dineAreaIndexs;

    /// <summary>
    /// ReloadMapContents resets both counters to 0 and raises cookerLoadCount once per requested
    /// prefab; each load callback raises cookerLoadedCount.
    /// </summary>
    private int cookerLoadCount = 0;
    private int cookerLoadedCount = 0;
    protected bool isInited;

    /// <summary>
    /// Also true before any reload, since 0 &gt;= 0.
    /// </summary>
    public bool IsAllCookerLoaded
    {
        get
        {
           return cookerLoadedCount >= cookerLoadCount;
        }

    }
    public List<AreaBase> MapAreaList 
    { 
        get
        {
            return mapAreaList;
        }
    }

    /// <summary>
    /// Init guards itself with isInited, so an earlier explicit call makes this one a no-op.
    /// </summary>
    protected virtual void Start()
    {
        Init();
    }

    protected virtual void Update()
    {

    }

    /// <summary>
    /// Only x and y change and z is kept; data and m_GameCamera must both be set, which Init
    /// arranges for the camera.
    /// </summary>
    public void FixCameraPosition()
    {
        Vector3 cameraPos = this.m_GameCamera.transform.position;
        cameraPos.x = ((float)this.data.mapWidth * 0.5f - this.offset.x) * (float)this.data.tileWidth;
        cameraPos.y = ((float)this.data.mapHeight * 0.5f - this.offset.y) * (float)this.data.tileHeight;
        this.m_GameCamera.transform.position = cameraPos;
    }

    public Vector2 Center
    {
        get
        {
            Vector2 cameraPos = Vector2.zero;
            cameraPos.x = ((float)this.data.mapWidth * 0.5f - this.offset.x) * (float)this.data.tileWidth;
            cameraPos.y = ((float)this.data.mapHeight * 0.5f - this.offset.y) * (float)this.data.tileHeight;
            return cameraPos;
        }
    }

    /// <summary>
    /// Creates any missing container under this transform; a missing Canvas is only logged and
    /// initialisation carries on.
    /// </summary>
    protected void InitPanel()
    {
        if(this.m_BgPanel == null)
        {
            this.m_BgPanel = new GameObject("Background").transform;
            this.m_BgPanel.SetParent(this.transform);
            this.m_BgPanel.Reset();
        }
        if(this.m_CookPanel == null)
        {
            this.m_CookPanel = new GameObject("CookPanel").transform;
            this.m_CookPanel.SetParent(this.transform);
            this.m_CookPanel.Reset();
        }
        if(this.m_CanvasUI == null)
        {
            this.m_CanvasUI = this.gameObject.GetComponentInChildren<Canvas>();
            if(this.m_CanvasUI == null)
            {
                Debug.LogError("Error: Level scene map Canvas NOT found.");
            }
        }
    }

    /// <summary>
    /// isInited is set before any work, so a second call returns at once. Camera.main is used only
    /// when no camera was assigned, and only in that case is ScreenAdaptiveCamera.Adapt run. data
    /// must be assigned before this runs, because FixCameraPosition reads it.
    /// </summary>
    public virtual void Init()
    {
        if (this.isInited){
            return;
        }
        this.isInited = true;
        if (!this.m_GameCamera)
        {
            this.m_GameCamera = Camera.main;
            if (this.m_GameCamera)
            {
                var mainCamera = this.m_GameCamera.GetComponent<ScreenAdaptiveCamera>();
                if (mainCamera)
                {
                    mainCamera.Adapt();      
                }
            }
        }
        this.InitPanel();
        this.FixCameraPosition();
    }

    /// <summary>
    /// Areas whose content matches the id but yields no unlocked content are skipped, and the
    /// search goes on to later areas; the result is null when none match.
    /// </summary>
    public Content FindCooker(int cookerId)
    {
        Content content = null;
        for(int i = 0; i < mapAreaList.Count; i++)
        {
            if(mapAreaList[i] != null && mapAreaList[i].CookContent != null && mapAreaList[i].CookContent.id == cookerId && !mapAreaList[i].CookContent.IsLocked)
            {
                content = mapAreaList[i].CookContent.GetUnlockedContent();
                if (content != null)
                {
                    break;
                }
            }
        }
        return content;
    }

    /// <summary>
    /// Returns the area's own CookContent, not an unlocked sub-content, and ignores IsLocked;
    /// because SortAreas orders the list by tile y, the lowest-row match wins.
    /// </summary>
    public Content FindGarbage()
    {
        for(int i = 0; i < mapAreaList.Count; i ++)
        {
            if(mapAreaList[i] != null && mapAreaList[i].CookContent != null)
            {
                var methods = mapAreaList[i].CookContent.MethodsList;
                for(int j = 0; j < methods.Count; j ++)
                {
                    var method = methods[j];
                    if(method != null && method.type == MethodsType.Garbage)
                    {
                        return mapAreaList[i].CookContent;
                    }
                }
            }
        }
        return null;
    }

    public Content FindWarmer()
    {
        for(int i = 0; i < mapAreaList.Count; i ++)
        {
            if(mapAreaList[i] != null && mapAreaList[i].CookContent != null)
            {
                var methods = mapAreaList[i].CookContent.MethodsList;
                for(int j = 0; j < methods.Count; j ++)
                {
                    var method = methods[j];
                    if (method != null && method.type == MethodsType.Warmer)
                    {
                        return mapAreaList[i].CookContent;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Adds every unlocked content of every unlocked cooker that has the method; the result is an
    /// empty list, not null, when nothing matches.
    /// </summary>
    public List<Content> FindCookerByMethod(int methodId)
    {
        List<Content> resultCookers = new List<Content>();
        for (int i = 0; i < mapAreaList.Count; i++)
        {
            if (mapAreaList[i] != null && mapAreaList[i].CookContent != null && !mapAreaList[i].CookContent.IsLocked && mapAreaList[i].CookContent.HaveMethods(methodId))
            {
                resultCookers.AddRange(mapAreaList[i].CookContent.GetAllUnlockedContents());
            }
        }
        return resultCookers;
    }

    /// <summary>
    /// Checks the methods of each unlocked sub-content; the break adds a content only once even
    /// when several of its methods can burn.
    /// </summary>
    public List<Content> FindSuperCookers()
    {
        List<Content> result = new List<Content>();
        for(int i = 0; i < mapAreaList.Count; i ++)
        {
            if(mapAreaList[i] != null && mapAreaList[i].CookContent != null)
            {
                List<Content> contents = mapAreaList[i].CookContent.GetAllUnlockedContents();
                for(int j = 0; j < contents.Count; j ++)
                {
                    var methods = contents[j].MethodsList;
                    for(int k = 0; k < methods.Count; k ++)
                    {
                        var method = methods[k];
                        if(method != null && method.CanBurn)
                        {
                            result.Add(contents[j]);
                            break;
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Rebuilds all runtime map state from data: it destroys the old contents, then recreates the
    /// areas and dining spots, restarts the cooker and background loads, and re-initialises
    /// pathfinding. The cooker loads finish through callbacks, so IsAllCookerLoaded tells when
    /// every requested prefab has reported back.
    /// </summary>
    public virtual void ReloadMapContents()
    {
        for(int i = 0; i < mapAreaList.Count; i ++)
        {
            var content = mapAreaList[i].CookContent;
            if (content != null)
            {
                content.Destory();
            }
        }
        mapAreaList.Clear();
        mapDineList.Clear();

        cookerLoadedCount = 0;
        cookerLoadCount = 0;

        var areas = this.data.areas;
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        // Fetched once, before the loop, and shared by every content's Init call in the callbacks
        // below.
        var mapData = storage.mapProxy.GetStorageMap(LevelManager.m_MapId, true);
        for (int i = 0; i < areas.Count; ++i)
        {
            // Declared inside the loop, so each load callback captures its own area rather than
            // the last one.
            var area = new AreaBase(areas[i]);
            mapAreaList.Add(area);

            if (areas[i].cid >= 0)
            {
                TableCooker cooker = LevelManager.Instance.CurrentWorlMap.tableManager.GetCookerByID(areas[i].cid);
                if (cooker != null)
                {
                    // Counted before the load starts, so a callback that runs synchronously cannot
                    // leave loaded ahead of requested.
                    cookerLoadCount ++;
                    ResourceManager.LoadMapContent(cooker.prefab, (content) =>
                    {
                            // Counted even when content is null, so a failed load still lets
                            // IsAllCookerLoaded become true.
                            cookerLoadedCount++;
                            if (content != null)
                        {
                            content.transform.SetParent(m_CookPanel);
                            // An existing content is logged and then replaced by the new one.
                            if (area.CookContent)
                            {
                                Debug.LogErrorFormat("Error: area:{0} already has content:{1}", area.AreaId ,area.data.cid);
                            }
                            area.CookContent = content;
                            // Tile position plus the area's offset o; a tile outside the map
                            // yields Vector3.zero, so only o remains.
                            Vector3 pos = this.GetPostionByTile(area.data.p);
                            pos.x += area.data.o.x;
                            pos.y += area.data.o.y;
                            content.transform.position = pos;
                            content.Area = area;
                            content.gameObject.SetActive(true);
                            content.Init(mapData, false);
                        }
                    });               
                }
            }
        }
        // Runs before the async loads finish; reordering the list does not affect the callbacks,
        // which hold the area objects themselves.
        this.SortAreas();
        var dineAreas = this.data.dinners;
        for (int i = 0; i < dineAreas.Count; ++i)
        {
            // The index i matches the spot's position in mapDineList, which is what
            // GetEmptyDinaArea's index argument addresses.
            var dineArea = new DineArea(dineAreas[i], i);
            mapDineList.Add(dineArea);
        }

        // The old background is removed before the new one loads, so there is no background until
        // its callback runs.
        if(this.Background != null)
        {
            Destroy(this.Background.gameObject);
            this.Background = null;
        }
        if (!string.IsNullOrEmpty(this.data.bg))
        {
            ResourceManager.LoadMapBackground(this.Table.assetsPah, this.data.bg, (bg) => {
                if (bg != null)
                {
                    this.Background = bg;
                    bg.SetParent(this.m_BgPanel, false);
                    // Center and bgPos are both Vector2 values, so z becomes 0; the world position
                    // is set after the bg is parented to m_BgPanel.
                    Vector3 targetPos = this.Center + this.data.bgPos;
                    bg.position = targetPos;
                }
            });
        }
        
        // Runs synchronously with the same MapData, without waiting for any cooker loads.
        Singleton<SpatialAStar>.Instance.InitMap(this.data);
    }

    /// <summary>
    /// Each existing content resets itself from the stored map state; areas with no content are
    /// skipped.
    /// </summary>
    public void ResetAllContent()
    {
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        var storemap = storage.mapProxy.GetStorageMap(LevelManager.m_MapId, true);
        for (int i = 0; i < this.mapAreaList.Count; i++)
        {
            var content = this.mapAreaList[i].CookContent;
            if (content != null)
            {
                content.ResetAllState(storemap);
            }
        }
    }


    /// <summary>
    /// Sorts ascending by tile y. Equal rows compare as 0, and List.Sort is not stable, so their
    /// relative order may change. Areas that are null or have no data sort after valid ones.
    /// </summary>
    public void SortAreas()
    {
        if(this.mapAreaList == null)
        {
            return;
        }
        mapAreaList.Sort( delegate(AreaBase a, AreaBase b)
        {
            if( a != null && a.data != null  && b != null && b.data != null  )
            {
                if(a.data.p.y != b.data.p.y)
                {
                    return a.data.p.y > b.data.p.y ? 1 : -1;
                }
                return 0;
            }
            return (a == null || a.data == null) ? 1 : -1;
        });
    }

    public List<AreaBase> GetMapAreas()
    {
        return mapAreaList;
    }

    /// <summary>
    /// Returns the first area with that id, or null.
    /// </summary>
    public AreaBase GetMapArea(int areaId)
    {
        return mapAreaList.Find((area) =>
        {
            return area.AreaId == areaId;
        });
    }

    public List<SpriteRenderer> GetStaticPics()
    {
        return m_StaticPics;
    }

    public List<DineArea> GetMapDineAreas()
    {
        return mapDineList;
    }

    public InOutData GetInOutData()
    {
        // Random.Range with int arguments excludes the upper bound, so every index 0..Count-1 is
        // possible; inouts must hold at least one entry.
        return this.data.inouts[UnityEngine.Random.Range(0, this.data.inouts.Count)];
    }

    public void RandomDineAreaIterator()
    {
        // Passes 0 and Count - 1 as bounds; later calls to GetEmptyDinaArea visit spots in the
        // returned order.
        this.dineAreaIndexs = Utils.GetRandomList(0, this.mapDineList.Count - 1);
    }

    /// <summary>
    /// The requested index is tried first; otherwise spots are scanned in shuffled order. Example:
    /// four spots, dineAreaIndexs [2,0,3,1], and index 3 occupied, so the scan checks 2, 0, 3, 1
    /// and returns the first empty one. Positions beyond the shuffled list's length fall back to i
    /// itself. The result is null when no spot is empty.
    /// </summary>
    public DineArea GetEmptyDinaArea(int index)
    {
        if(index >= 0 && index < mapDineList.Count)
        {
            var area = mapDineList[index];
            if(area != null && area.GetState() == DineArea.State.Empty)
            {
                return area;
            }
        }

        for(int i = 0; i < mapDineList.Count; i ++)
        {
            int realIndex = i;
            if (this.dineAreaIndexs != null && dineAreaIndexs.Count > i)
            {
                realIndex = dineAreaIndexs[i];
            }

            var area = mapDineList[realIndex];
            if (area != null && area.GetState() == DineArea.State.Empty)
            {
                return area;
            }
        }

        return null;
    }

    public Vector3 GetPostionByTile(int x, int y)
    {
        if(x >= 0 && x < this.data.mapWidth && y >= 0 && y < this.data.mapHeight)
        {
            // Tile (3,2) with 64-unit tiles gives (192,128,0); tile positions are tile centres.
            return new Vector3(x * this.data.tileWidth, y * this.data.tileHeight, 0);
        }
        // Same value as tile (0,0), so callers cannot tell an out-of-range tile from the origin.
        return Vector3.zero;
    }

    public Vector3 GetPostionByTile(Tile2 tile)
    {
        return GetPostionByTile(tile.x, tile.y);
    }

    /// <summary>
    /// Rounds to the nearest tile, then clamps into the grid. With tileWidth 2, x 5.2 gives 2.6 and
    /// then 3, and x -1 clamps to 0. Mathf.Round sends .5 to the even integer, so 2.5 gives 2.
    /// </summary>
    public Tile2 GetTileByPosition(Vector3 worldPos)
    {
        int x = (int)Mathf.Round(worldPos.x / this.data.tileWidth);
        int y = (int)Mathf.Round(worldPos.y / this.data.tileHeight);

        x = Mathf.Max(0, Mathf.Min(x, this.data.mapWidth - 1));
        y = Mathf.Max(0, Mathf.Min(y, this.data.mapHeight - 1));

        return new Tile2(x,y);
    }

    public int GetOrderByPosition(Vector3 worldPos)
    {
        Tile2 tile = this.GetTileByPosition(worldPos);

        return this.GetOrderByTile(tile);
    }

    public int GetOrderByTile(Tile2 tile)
    {
        // Lower rows draw on top: with mapHeight 12, row 3 gets (12 - 3) * 10 = 90 and row 11 gets
        // 10.
        return (this.data.mapHeight - tile.y) * Map.TILE_ORDERS;
    }

    public float GetScreenEdgeLeft()
    {
        // Viewport (0,1) is the top-left corner; the depth is taken from Camera.main's z, while
        // m_GameCamera does the conversion.
        return this.m_GameCamera.ViewportToWorldPoint(new Vector3(0f, 1f, Mathf.Abs(-UnityEngine.Camera.main.transform.position.z))).x;
    }

    public float GetScreenEdgeRight()
    {
        return this.m_GameCamera.ViewportToWorldPoint(new Vector3(1f, 1f, Mathf.Abs(-UnityEngine.Camera.main.transform.position.z))).x;
    }

    public float GetMaxScreenEdgeLeft()
    {
        // Fixed scroll bounds in tiles: with mapWidth 20 and tileWidth 1, the left limit is -2.5
        // and the right limit is 21.5, around tile centres 0..19.
        return -2.5f * this.data.tileWidth;
    }

    public float GetMaxScreenEdgeRight()
    {
        return (this.data.mapWidth + 1.5f) * this.data.tileWidth;
    }
}

/// <summary>
/// Serialized with JsonUtility. The private tiles array is not serialized, so states is the stored
/// form, indexed column-major as x * mapHeight + y: with mapHeight 5, tile (2,3) is entry 13.
/// </summary>
[Serializable]
public class MapData
{

    public int tileWidth;
    public int tileHeight;
    public int mapWidth;
    public int mapHeight;
    private TileData[][] tiles;

    public List<TileState> states = new List<TileState>();
    public List<AreaData> areas = new List<AreaData>();
    public List<InOutData> inouts = new List<InOutData>();
    public List<DinnerData> dinners = new List<DinnerData>();
    public Tile2 prepare = Tile2.zero;
    public string bg = "";
    public Vector2 bgPos = Vector2.zero;

    /// <summary>
    /// Every tile starts Blocked, in both tiles and states.
    /// </summary>
    public MapData(int tileWidth, int tileHeight, int mapWidth, int mapHeight)
    {
        this.tileWidth = tileWidth;
        this.tileHeight = tileHeight;
        this.mapWidth = mapWidth;
        this.mapHeight = mapHeight;

        InitMap();
    }

    private void InitMap()
    {
        tiles = new TileData[mapWidth][];
        states.Clear();

        for (int i = 0; i < mapWidth; i++)
        {
            tiles[i] = new TileData[mapHeight];

            for (int j = 0; j < mapHeight; j++)
            {
                TileData data = new TileData(i, j, tileWidth, tileHeight, TileState.Blocked);
                tiles[i][j] = data;
                states.Add(TileState.Blocked);
            }
        }
    }

    /// <summary>
    /// Copies each tile's current state into states first, so edits made on TileData objects reach
    /// the JSON; states must hold mapWidth * mapHeight entries.
    /// </summary>
    public string Save(bool isPretty)
    {
        for (int i = 0; i < this.mapWidth; i++)
        {
            for (int j = 0; j < this.mapHeight; j ++)
            {
                this.states[i * this.mapHeight + j] = this.tiles[i][j].state;
            }
        }
        return JsonUtility.ToJson(this, isPretty);
    }

    /// <summary>
    /// JsonUtility only fills states, so tiles is rebuilt from it before use.
    /// </summary>
    public static MapData Create(string json)
    {
        MapData data = JsonUtility.FromJson<MapData>(json);
        data.InitTileData();
        return data;
    }

    public void Load(string json)
    {
        // Overwrites the fields in place, then rebuilds tiles the same way Create does.
        JsonUtility.FromJsonOverwrite(json, this);
        this.InitTileData();
    }

    /// <summary>
    /// Tiles inside both the old and new bounds are kept, and new cells are Blocked. Example: 3x3
    /// to 4x2 keeps rows 0..1 of columns 0..2 and adds column 3. states is rebuilt in the same
    /// column-major order.
    /// </summary>
    public void Resize(Tile2 size)
    {
        this.mapWidth = size.x;
        this.mapHeight = size.y;
        states.Clear();

        TileData[][] datas = this.tiles;
        this.tiles = new TileData[this.mapWidth][];

        for (int i = 0; i < this.mapWidth; i++)
        {
            tiles[i] = new TileData[this.mapHeight];

            for (int j = 0; j < this.mapHeight; j++)
            {
                if(i < datas.Length && j < datas[i].Length)
                {
                    this.tiles[i][j] = datas[i][j];
                    states.Add(datas[i][j].state);
                }
                else
                { 
                    TileData data = new TileData(i, j, this.tileWidth, this.tileHeight, TileState.Blocked);
                    this.tiles[i][j] = data;
                    states.Add(TileState.Blocked);
                }
            }
        }
    }

    /// <summary>
    /// Needs states to hold at least mapWidth * mapHeight entries in column-major order.
    /// </summary>
    private void InitTileData()
    {
        this.tiles = new TileData[this.mapWidth][];

        for (int i = 0; i < mapWidth; i++)
        {
            this.tiles[i] = new TileData[mapHeight];
            for (int j = 0; j < mapHeight; j++)
            {
                TileData data = new TileData(i, j, this.tileWidth, this.tileHeight, states[i * this.mapHeight + j]);
                this.tiles[i][j] = data;
            }
        }
    }

    public TileData GetTile(int x, int y)
    {
        if (x >= 0 && x < this.mapWidth && y >= 0 && y < this.mapHeight)
        {
            return this.tiles[x][y];
        }
        return null;
    }

    /// <summary>
    /// Keeps tiles and states in step; an out-of-range cell or null data is ignored without notice.
    /// </summary>
    public void SetTile(int x, int y, TileData data)
    {
        if (x >= 0 && x < this.mapWidth && y >= 0 && y < this.mapHeight && data != null)
        {
            this.tiles[x][y] = data;
            this.states[x * this.mapHeight + y] = data.state;
        }
    }

    public TileData[][] GetTileData()
    {
        return this.tiles;
    }

    public bool AddArea(AreaData area)
    {
        // Ids must be unique: a duplicate is rejected with false and the list stays unchanged.
        if(areas.FindIndex((ad) => { return ad.id == area.id; }) >= 0)
        {
            return false;
        }
        
        this.areas.Add(area);

        return true;
    }
}


/// <summary>
/// Two corners in either order; getMin, getMax and contains normalise them. Example: (5,1,2,4)
/// spans x 2..5 and y 1..4, and contains includes the edges, so (2,4) is inside.
/// </summary>
[Serializable]
public class MapRegion
{
    public int x;
    public int y;
    public int x1;
    public int y1;

    public MapRegion()
    {
        this.x = 0;
        this.y = 0;
        this.x1 = 0;
        this.y1 = 0;
    }

    public MapRegion(int _x, int _y, int _x1, int _y1)
    {
        this.x = _x;
        this.y = _y;
        this.x1 = _x1;
        this.y1 = _y1;
    }

    public Tile2 getMax()
    {
        return new Tile2(Mathf.Max(x, x1), Mathf.Max(y, y1));
    }
    public Tile2 getMin()
    {
        return new Tile2(Mathf.Min(x, x1), Mathf.Min(y, y1));

    }

    public bool contains(int _x, int _y)
    {
        int minX = Mathf.Min(x, x1);
        int maxX = Mathf.Max(x,  x1);
        int minY = Mathf.Min(y, y1);
        int maxY = Mathf.Max(y, y1);

        return minX <= _x && _x <= maxX && minY <= _y && _y <= maxY;
    }
}


/// <summary>
/// Runs queued work on the main thread. Any thread may Enqueue under the lock, and Update drains
/// the shared static queue each frame. Every item starts a coroutine on this instance.
/// </summary>
public class ThreadDispatcherUtils : MonoBehaviour
{
    private static readonly Queue<Action> _executionQueue = new Queue<Action>();
    public void Update()
    {
        // The lock is held while items run; a C# lock is re-entrant, so an item that enqueues more
        // work is drained in the same frame.
        lock (_executionQueue)
        {
            while (_executionQueue.Count > 0)
            {
                _executionQueue.Dequeue().Invoke();
            }
        }
    }

    public void Enqueue(IEnumerator action)
    {
        lock (_executionQueue)
        {
            _executionQueue.Enqueue(() => {
                StartCoroutine(action);
            });
        }
    }

    public void Enqueue(Action action)
    {
        // The wrapper runs the action at the coroutine's first step, inside StartCoroutine, then
        // yields a frame before ending.
        Enqueue(ActionWrapper(action));
    }

    IEnumerator ActionWrapper(Action a)
    {
        a();
        yield return null;
    }


    private static ThreadDispatcherUtils _instance = null;

    public static bool Exists()
    {
        return _instance != null;
    }

    public static ThreadDispatcherUtils Instance()
    {
        if (!Exists())
        {
            throw new Exception("UnityMainThreadDispatcher could not find the UnityMainThreadDispatcher object. Please ensure you have added the MainThreadExecutor Prefab to your scene.");
        }
        return _instance;
    }

    /// <summary>
    /// The first instance is kept across scene loads; any later instance destroys its own
    /// GameObject, so Instance() always returns the first.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
            return;
        }
        Destroy(this.gameObject);
    }

}

/// <summary>
/// Remote activity settings with a JSON round trip. ToJson writes all ten fields. _Parse reads only
/// keys that are present, so missing keys leave fields at their current values, which after Parse
/// are the defaults. A null node gives an all-default object.
/// </summary>
[Serializable]
public class ActivityRemoteCfg
{
    public int activityType;
    public int openLimit;
    public string begin;
    public string end;
    public string displayEnd;
    public int popType;
    public int entranceId;
    public string args;
    public int minVer;
    public int redPointPhase;

    public JSONNode ToJson()
    {
        JSONNode jsonParams = new JSONObject();
        jsonParams["activityType"] = activityType;
        jsonParams["openLimit"] = openLimit;
        jsonParams["begin"] = begin;
        jsonParams["end"] = end;
        jsonParams["displayEnd"] = displayEnd;
        jsonParams["popType"] = popType;
        jsonParams["entranceId"] = entranceId;
        jsonParams["args"] = args;
        jsonParams["minVer"] = minVer;
        jsonParams["redPointPhase"] = redPointPhase;

        return jsonParams;
    }

    protected virtual void _Parse(JSONNode N)
    {
        if (N == null)
        {
            return;
        }

        if (N["activityType"] != null)
        {
            activityType = N["activityType"].AsInt;
        }

        if (N["openLimit"] != null)
        {
            openLimit = N["openLimit"].AsInt;
        }

        if (N["begin"] != null)
        {
            begin = N["begin"].Value;
        }

        if (N["end"] != null)
        {
            end = N["end"].Value;
        }

        if (N["displayEnd"] != null)
        {
            displayEnd = N["displayEnd"].Value;
        }

        if (N["popType"] != null)
        {
            popType = N["popType"].AsInt;
        }

        if (N["entranceId"] != null)
        {
            entranceId = N["entranceId"].AsInt;
        }

        if (N["args"] != null)
        {
            args = N["args"].Value;
        }

        if (N["minVer"] != null)
        {
            minVer = N["minVer"].AsInt;
        }

        if (N["redPointPhase"] != null)
        {
            redPointPhase = N["redPointPhase"].AsInt;
        }
    }

    public static ActivityRemoteCfg Parse(JSONNode N)
    {
        ActivityRemoteCfg thiz = new ActivityRemoteCfg();
        thiz._Parse(N);
        return thiz;
    }
}


/// <summary>
/// POST request to /profile/bind; ToJson sends an empty object and Parse reads nothing from the
/// node.
/// </summary>
public class C2SBind : C2SBaseProtocol
{
    private readonly string protocol = "/profile/bind";
    private readonly string protocolName = "Bind";

    public override string Protocol
    {
        get
        {
            return protocol;
        }
    }

    public override string ProtocolName
    {
        get
        {
            return protocolName;
        }
    }

    public override HttpType GetHttpType()
    {
        return HttpType.POST;
    }

    public JSONNode ToJson()
    {
        JSONNode jsonParams = new JSONObject();

        return jsonParams;
    }

    protected virtual void _Parse(JSONNode N)
    {
        if (N == null)
        {
            return;
        }
    }

    public static C2SBind Parse(JSONNode N)
    {
        C2SBind thiz = new C2SBind();
        thiz._Parse(N);
        return thiz;
    }
}

/// <summary>
/// POST request to /gift/claim that carries a list of gift ids.
/// </summary>
public class C2SClaimGifts : C2SBaseProtocol
{
    private readonly string protocol = "/gift/claim";
    private readonly string protocolName = "ClaimGifts";

    public override string Protocol
    {
        get
        {
            return protocol;
        }
    }

    public override string ProtocolName
    {
        get
        {
            return protocolName;
        }
    }

    public override HttpType GetHttpType()
    {
        return HttpType.POST;
    }

    public List<string> giftIds = new List<string>();

    public JSONNode ToJson()
    {
        JSONNode jsonParams = new JSONObject();
        jsonParams["giftIds"] = new JSONArray();
        for (int i = 0; i < giftIds.Count; i++)
        {
            // Index -1 appends to a SimpleJSON array, keeping the list order.
            jsonParams["giftIds"][-1] = giftIds[i];
        }

        return jsonParams;
    }

    protected virtual void _Parse(JSONNode N)
    {
        if (N == null)
        {
            return;
        }

        // The list is replaced only when the key exists. If the value is not an array, AsArray
        // gives null and the list stays empty. Null elements are skipped.
        if (N["giftIds"] != null)
        {
            giftIds = new List<string>();
            JSONArray arrayGiftIds = N["giftIds"].AsArray;
            if (arrayGiftIds != null)
            {
                for (int i = 0; i < arrayGiftIds.Count; i++)
                {
                    if (arrayGiftIds[i] == null)
                        continue;

                    giftIds.Add(arrayGiftIds[i].Value);
                }
            }
        }
    }

    public static C2SClaimGifts Parse(JSONNode N)
    {
        C2SClaimGifts thiz = new C2SClaimGifts();
        thiz._Parse(N);
        return thiz;
    }
}
