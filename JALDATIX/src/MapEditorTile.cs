/*
 * Draws one map tile as a tiled, tinted sprite with a UI Text label showing its coordinates and
 * numeric state, and keeps the colour and label in step when the state changes. TileColor turns a
 * state into that tint: red for Blocked, otherwise white with green and blue lowered per state
 * step, at a shared alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapEditorTile : MonoBehaviour
{
    private TileData td;
    private SpriteRenderer sr;

    private Text tileText;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// The label is not a child of this object, so it has to be destroyed explicitly here.
    /// </summary>
    void OnDestroy()
    {
        if (tileText)
        {
            GameObject.DestroyObject(tileText.gameObject);
            tileText = null;
        }
    }

    public void Init(TileData td, Sprite tile, Text tileText)
    {
        this.td = td;
        this.tileText = tileText;

        sr = gameObject.AddComponent<SpriteRenderer>();
        sr.sprite = tile;
        sr.drawMode = SpriteDrawMode.Tiled;
        // The sprite is two units smaller than the tile, leaving a visible gap; a 32×32 tile draws
        // 30×30.
        sr.size = new Vector2(td.width-2, td.height-2);
        sr.color = TileColor.GetColor(td.state);

        // Tile (3, 2) with 32-unit tiles sits at local (96, 64).
        transform.localPosition = new Vector3((td.tile.x) * td.width, (td.tile.y) * td.height, 0);
        tileText.text = string.Format("({0},{1})\n{2}", td.tile.x, td.tile.y, (int)td.state);
    }

    public void SetSortedOrder(int order)
    {
        if (this.sr != null)
        {
            this.sr.sortingOrder = order;
        }
    }

    public void OnStateChanged(TileState state)
    {
        // Returns early when the state is unchanged, so the label and colour are only rewritten on
        // a real change.
        if (state == this.td.state)
            return;

        this.td.state = state;
        this.tileText.text = string.Format("({0},{1})\n{2}", td.tile.x, td.tile.y, (int)state);
        sr.color = TileColor.GetColor(state);
    }

    public void SetColor(Color cc)
    {
        this.sr.color = cc;
    }

    public void SetColor(Color cc, int alpha)
    {
        // 0–255 to 0–1: alpha 77 gives about 0.302.
        cc.a = (float)alpha / (float)255.0f;
        this.sr.color = cc;
    }

    public void SetColorAlpha(int alpha)
    {
        var cc = this.sr.color;
        cc.a = (float)alpha / (float)255.0f;
        this.sr.color = cc;
    }

    public void ResetColor()
    {
        sr.color = TileColor.GetColor(td.state);
    }

    public Tile2 GetTile()
    {
        return this.td.tile;
    }

    public void FixTextPosition(Vector3 vPos)
    {
        tileText.transform.position = vPos;
    }
}

public class TileColor
{
    /// <summary>
    /// 77 / 255 is about 0.30 opacity.
    /// </summary>
    public static int ALPHA = 77;// 30%

    public static Color GetColor(TileState state)
    {
        Color color = Color.white;
        if (state == TileState.Blocked)
            color = Color.red;
        else
        {
            // State 2 gives an offset of 60/255 ≈ 0.235, leaving green and blue at about 0.765.
            float offset = ((int)state * 30) / 255f;
            color.g -= offset;
            color.b -= offset;
        }

        color.a = ALPHA / 255f;
        return color;
    }
}
