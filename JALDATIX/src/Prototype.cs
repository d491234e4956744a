/*
 * Base for draggable editor markers built on a SpriteRenderer. Dropping a marker snaps it to the
 * centre of the tile under the drop point and passes that tile to OnTieChanged, which subclasses
 * override to write it into map data. Selecting a marker tints it green and raises its order, and
 * deselecting restores the order last saved through SortingOrder. An optional label follows the
 * marker's visibility and text and is destroyed with it.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class Prototype : MouseDragger
{
    public PrototypeText m_Text;

    bool _selected;
    int _initOrder;
    SpriteRenderer _sr;

    public bool Selected
    {
        get
        {
            return _selected;
        }
        set
        {
            _selected = value;
            var c = Color.white;
            if (_selected)
            {
                c = Color.green;
            }

            if (sr)
            {
                sr.color = c;
                if (_selected)
                {
                    // The raise is relative to the current order, so order 5 becomes 15. On
                    // deselection only a saved order above 0 is restored.
                    _sr.sortingOrder = sr.sortingOrder + 10;
                }
                else
                {
                    if (_initOrder > 0)
                    {
                        _sr.sortingOrder = _initOrder;
                    }
                }
            }
        }
    }

    public int SortingOrder
    {
        get
        {
            if (sr != null)
            {
                return sr.sortingOrder;
            }
            else if(OrderObj != null)
            {
                return OrderObj.sortingOrder;
            }
            else
            {
                return 0;
            }
        }
        // With fewer than two children OrderObj is this same sprite, so it ends one higher. For
        // example, setting 4 leaves order 5 and a saved order of 5.
        set
        {
            if(sr != null)
            {
                sr.sortingOrder = value;
                _initOrder = value;
            }

            if(OrderObj != null)
            {
                OrderObj.sortingOrder = value + 1;
                _initOrder = value + 1;
            }
        }
    }

    protected SpriteRenderer sr
    {
        get
        {
            _sr = GetComponent< SpriteRenderer >();
            return _sr;
        }
    }

    private SpriteRenderer orderObj;
    /// <summary>
    /// Starts from this object's sprite and switches to the second child's sprite when there are at
    /// least two children. Once switched, its transform differs, so it is kept.
    /// </summary>
    protected SpriteRenderer OrderObj
    {
        get
        {
            if(orderObj == null)
            {
                orderObj = transform.GetComponent< SpriteRenderer >();
            }

            if(orderObj != null && orderObj.transform == transform && transform.childCount > 1)
            {
                orderObj = orderObj.transform.GetChild(1).GetComponent<SpriteRenderer>();
            }

            return orderObj;
        }
    }
 
    protected override void Start()
    {
        base.Start();
        if (sr != null)
        {
            // Writing the scene's own order back records it in _initOrder for later restores.
            SortingOrder = sr.sortingOrder;
        }
    }

    void Update()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (m_Text)
        {
            GameObject.DestroyObject(m_Text.gameObject);
            m_Text = null;
        }
    }

    public void Refresh(Vector3 pos, string text)
    {
        transform.position = pos;
        if (m_Text)
        {
            m_Text.ProtoText.text = text;
        }
    }

    public void SetVisible(bool visible)
    {
        transform.gameObject.SetActive(visible);
        if (m_Text != null)
        {
            m_Text.ProtoText.gameObject.SetActive(visible);
        }
    }

    public override void OnDragEnded(Vector3 world)
    {
        base.OnDragEnded(world);

        // The tile is converted back to its centre position, so the marker always lands on the
        // grid.
        var tile = LevelManager.Instance.GetTileByPosition(world);
        world = LevelManager.Instance.GetPostionByTile(tile);
        transform.position = world;

        OnTieChanged(tile);
    }

    public virtual void OnTieChanged(Tile2 tile)
    {
    }

    BoxCollider2D _collider;
    /// <summary>
    /// The point takes the marker's own z, so only x and y decide the result. A BoxCollider2D is
    /// required.
    /// </summary>
    public bool IsContains(Vector3 pos)
    {
        if(!_collider)
        {
            _collider = GetComponent<BoxCollider2D>();
        }

        pos.z = transform.position.z;
        return _collider.bounds.Contains(pos);
    }
}
