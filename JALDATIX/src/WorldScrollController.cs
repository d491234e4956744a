/*
 * Scrolls the world map horizontally by drag, with parallax backgrounds, fling inertia and elastic
 * edges. Init must run before any drag or Locate call. It measures the canvas width and computes,
 * for the level layer and each background, a hard range that bounds movement and an elastic range,
 * set by m_ElasicityPadding, that layers settle into. The drag handlers move all layers by the
 * pointer delta. On release, the last delta becomes a speed that Update wears down with friction;
 * once the speed is nearly zero, any out-of-range layer eases back to its elastic bound. Every
 * position change ends in OnEdgeChanged.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.EventSystems;
using Spine.Unity;

public class WorldScrollController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public RectTransform m_LevelLayer;
    public RectTransform[] m_Backgrounds;

    public WorldItemController[] m_WorldItems;
    public WorldNextOrBackRoot[] nextOrbackRoots;

    /// <summary>
    /// Insets, in level-layer units, of the elastic bounds from the layer's edges; left moves in
    /// the minimum side and right the maximum side.
    /// </summary>
    public RectOffset m_ElasicityPadding = new RectOffset();
    /// <summary>
    /// Subtracted from the fling speed every frame until the speed reaches zero.
    /// </summary>
    public float m_Friction = 1;
    /// <summary>
    /// Cap on the fling speed at release, in either direction.
    /// </summary>
    public float m_SpeedLimit = 20;

    public float m_Elasticity = 10;
    /// <summary>
    /// Seconds the spring-back lerp factor takes to reach 1.
    /// </summary>
    public float m_ElasticityTime = 0.618f;

    private WorldLayerParam levelLayerParam = new WorldLayerParam();

    /// <summary>
    /// Per-layer limits. ratio scales the level layer's movement for that layer, min and max bound
    /// it while moving, and minElasticity and maxElasticity are where it settles after a fling.
    /// </summary>
    [Serializable]
    public class WorldLayerParam
    {
        public float ratio;
        public float min;
        public float max;
        public float minElasticity;
        public float maxElasticity;
    }

    private bool m_CanDrag = true;
    /// <summary>
    /// 可以拖拽
    /// </summary>
    public bool CanDrag
    {
        get
        {
            return m_CanDrag;
        }
        set
        {
            m_CanDrag = value;
        }
    }

    /// <summary>
    /// Fling speed in world units per frame, taken from the last drag delta.
    /// </summary>
    private float m_Speed;

    /// <summary>
    /// True after release while inertia or spring-back is still running; Update does nothing while
    /// it is false.
    /// </summary>
    private bool scrollingForUpdate;
    private float screenWidth;
    private static readonly int PADDING = 2; // 前后多减少2个单位长度，放置图片无法刚好无缝拼接

    private float lastX;

    private WorldLayerParam[] layerParams;

    /// <summary>
    /// Time of the last frame in which the fling still moved the layers; the spring-back lerp
    /// factor counts from it.
    /// </summary>
    private float m_ElasticityBeginTime;

    public void Init()
    {
        Canvas canvas = GetComponentInParent<Canvas>();
        RectTransform rectTransform = canvas.GetComponent<RectTransform>();
        screenWidth = rectTransform.rect.width;

        // Worked example: a 3000-wide level layer on a 1080-wide canvas gives mapWidth 1920 and a
        // hard range of ±959. With right padding 100, maxElasticity is 960 - 2 - 100 = 858.
        float mapWidth = (m_LevelLayer.sizeDelta.x - screenWidth);
        levelLayerParam.ratio = 1;
        levelLayerParam.max = (mapWidth - PADDING) * 0.5f; // 限定最大值
        levelLayerParam.min = -levelLayerParam.max; // 限定最小值
        levelLayerParam.maxElasticity = mapWidth * 0.5f - PADDING - m_ElasicityPadding.right; // 边缘弹性最大值
        levelLayerParam.minElasticity = -(mapWidth * 0.5f - PADDING - m_ElasicityPadding.left); // 边缘弹性最小值

        if (m_Backgrounds != null && m_Backgrounds.Length > 0)
        {
            layerParams = new WorldLayerParam[m_Backgrounds.Length];
            for (int i = 0; i < m_Backgrounds.Length; i++)
            {
                // A 2040-wide background gives ratio (2040 - 1080) / 1920 = 0.5, so it moves half
                // as far as the level layer and all its limits are halved too.
                layerParams[i] = new WorldLayerParam()
                {
                    ratio = (m_Backgrounds[i].sizeDelta.x - screenWidth) / mapWidth // 计算背景区域相对关卡区域比值
                };
                layerParams[i].max = levelLayerParam.max * layerParams[i].ratio; // 限定背景最大值
                layerParams[i].min = -layerParams[i].max; // 限定背景最小值
                layerParams[i].maxElasticity = levelLayerParam.maxElasticity * layerParams[i].ratio; // 背景边缘弹性最大值
                layerParams[i].minElasticity = levelLayerParam.minElasticity * layerParams[i].ratio; // 背景边缘弹性最小值
            }
        }
        OnEdgeChanged();
    }

    void Update()
    {
        if (scrollingForUpdate)
        {
            if (Mathf.Abs(m_Speed) >= 0.2f)
            {
                // The fling also moves with dragging true, so it is clamped to the hard range.
                // Once the level layer and every background hit that limit, the speed is zeroed at
                // once.
                if (Move(m_Speed, true))
                {
                    m_Speed = 0;
                }
                else
                {
                    // m_Speed最小值限定
                    if (m_Speed > 0)
                    {
                        m_Speed -= m_Friction;
                        if (m_Speed <= 0)
                        {
                            m_Speed = 0;
                        }
                    }
                    else
                    {
                        m_Speed += m_Friction;
                        if (m_Speed >= 0)
                        {
                            m_Speed = 0;
                        }
                    }
                }
                // Reset on every moving frame so the spring-back timer starts when the fling
                // stops.
                m_ElasticityBeginTime = Time.time;
            }

            // 处理边缘弹性
            if (Mathf.Abs(m_Speed) < 0.2f)
            {
                bool between = IsWorldBetweenElasticityMinMax();
                if (between)
                {
                    scrollingForUpdate = false;
                }
                else
                {
                    // t grows from 0 past 1 over m_ElasticityTime. Each frame lerps from the
                    // current position toward the bound, so the approach eases out and lands
                    // exactly on the bound once t reaches 1, since Mathf.Lerp clamps t.
                    float t = (Time.time - m_ElasticityBeginTime) / m_ElasticityTime;
                    FixWorldLimitXLerp(t);
                }
            }
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Each drag handler returns early while dragging is disabled.
        if (!CanDrag)
        {
            return;
        }

        // Stops any running fling or spring-back so Update does not fight the drag.
        scrollingForUpdate = false;

        // The pointer position is converted to world coordinates through the main camera, and only
        // x is used.
        var clickPosition = Camera.main.ScreenToWorldPoint(eventData.position);
        lastX = clickPosition.x;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!CanDrag)
        {
            return;
        }

        var clickPosition = Camera.main.ScreenToWorldPoint(eventData.position);
        float delta = clickPosition.x - lastX;
        lastX = clickPosition.x;

        // 移动地图
        Move(delta, true);

        // Only the latest frame's delta becomes the fling speed. For example, a last delta of 35
        // with m_SpeedLimit 20 flings at 20.
        m_Speed = delta;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!CanDrag)
        {
            return;
        }

        // Hands control to Update, which runs the fling and then the spring-back.
        scrollingForUpdate = true;
        // 限定移动速度
        if (m_Speed > 0)
        {
            m_Speed = Mathf.Min(m_Speed, m_SpeedLimit);
        }
        else if (m_Speed < 0)
        {
            m_Speed = Mathf.Max(m_Speed, -m_SpeedLimit);
        }
    }

    /// <summary>
    /// Translates the level layer by delta and each background by delta times its ratio, then
    /// clamps them all. Returns true only when the level layer and every background met a limit; a
    /// zero delta moves nothing and returns false.
    /// </summary>
    private bool Move(float delta, bool dragging)
    {
        if (Mathf.Abs(delta) <= 0.0f)
        {
            return false;
        }

        m_LevelLayer.Translate(delta, 0, 0);
        for (int i = 0; i < m_Backgrounds.Length; i++)
        {
            m_Backgrounds[i].Translate(delta * layerParams[i].ratio, 0, 0);
        }

        bool result = FixWorldLimitX(dragging);

        OnEdgeChanged();

        return result;
    }

    private bool FixWorldLimitX(bool dragging)
    {
        bool result = false;
        // The dragging flag picks the hard range; otherwise the elastic range bounds each layer.
        if (dragging)
        {
            result = FixLimitX(m_LevelLayer, levelLayerParam.min, levelLayerParam.max);
        }
        else
        {
            result = FixLimitX(m_LevelLayer, levelLayerParam.minElasticity, levelLayerParam.maxElasticity);
        }
        for (int i = 0; i < m_Backgrounds.Length; i++)
        {
            if (dragging)
            {
                result &= FixLimitX(m_Backgrounds[i], layerParams[i].min, layerParams[i].max);
            }
            else
            {
                result &= FixLimitX(m_Backgrounds[i], layerParams[i].minElasticity, layerParams[i].maxElasticity);
            }
        }
        return result;
    }

    private void FixWorldLimitXLerp(float t)
    {
        FixLimitXLerp(m_LevelLayer, levelLayerParam.minElasticity, levelLayerParam.maxElasticity, t);
        for (int i = 0; i < m_Backgrounds.Length; i++)
        {
            FixLimitXLerp(m_Backgrounds[i], layerParams[i].minElasticity, layerParams[i].maxElasticity, t);
        }
    }

    private bool IsWorldBetweenElasticityMinMax()
    {
        bool result = IsBetweenMinMax(m_LevelLayer, levelLayerParam.minElasticity, levelLayerParam.maxElasticity);
        if (!result)
        {
            return false;
        }
        for (int i = 0; i < m_Backgrounds.Length; i++)
        {
            result = IsBetweenMinMax(m_Backgrounds[i], layerParams[i].minElasticity, layerParams[i].maxElasticity);
            if (!result)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 地图定位
    /// </summary>
    /// <param name="offsetX"></param>
    public void Locate(float offsetX)
    {
        // The offset is negated, so offsetX 300 puts the level layer at x = -300, clamped to the
        // elastic range, and each background at -300 times its ratio.
        LocateByLimit(m_LevelLayer, -offsetX, levelLayerParam.minElasticity, levelLayerParam.maxElasticity);

        for (int i = 0; i < m_Backgrounds.Length; i++)
        {
            LocateByLimit(m_Backgrounds[i], -offsetX * layerParams[i].ratio, layerParams[i].minElasticity, layerParams[i].maxElasticity);
        }

        OnEdgeChanged();
    }

    // 根据offset移动到指定位置
    private void LocateByLimit(Transform trans, float offsetX, float min, float max)
    {
        Vector3 pos = trans.localPosition;
        pos.x = Mathf.Max(Mathf.Min(max, offsetX), min);
        trans.localPosition = pos;
    }

    /// <summary>
    /// 地图定位（Tween动画）
    /// </summary>
    /// <param name="offsetX"></param>
    /// <param name="callback"></param>
    public void LocateByTween(float offsetX, Action callback)
    {
        float duration = 0.8f;

        var _x = m_LevelLayer.localPosition.x;
        // Duration scales with the distance to the clamped target. A distance of 50 gives 50 / 200
        // * 0.8 = 0.2 s, anything under 25 gets the 0.1 s floor, and 200 or more keeps 0.8 s.
        float pos = Mathf.Clamp(-offsetX, levelLayerParam.minElasticity, levelLayerParam.maxElasticity);
        float _t = Mathf.Abs(_x - pos);
        if (_t < 200)
        {
            duration = _t / 200 * duration;
            if (duration < 0.1f)
            {
                duration = 0.1f;
            }
        }

        float t = 0;
        // DOTween drives a local t from 0 to 1. Each step lerps from the start x toward the
        // unclamped -offsetX and clamps the result to the elastic range, with backgrounds
        // following by their ratios.
        DOTween.To(() =>
        {
            return t;
        },
            (p) =>
            {
                t = p;
                float posX = Mathf.Lerp(_x, -offsetX, t);
                LocateByLimit(m_LevelLayer, posX, levelLayerParam.minElasticity, levelLayerParam.maxElasticity);

                for (int i = 0; i < m_Backgrounds.Length; i++)
                {
                    LocateByLimit(m_Backgrounds[i], posX * layerParams[i].ratio, layerParams[i].minElasticity, layerParams[i].maxElasticity);
                }
                OnEdgeChanged();
            }, 1, duration)
            .OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
    }

    /// <summary>
    /// Rounds x to a whole unit before clamping and writes it back even when it is in range, so
    /// each move snaps the layer to whole units. Returns whether a bound was applied.
    /// </summary>
    private bool FixLimitX(Transform trans, float min, float max)
    {
        bool result = false;
        Vector3 pos = trans.localPosition;
        float _x = Mathf.Round(pos.x);
        if (_x < min)
        {
            _x = Mathf.Max(_x, min);
            result = true;
        }
        else if (_x > max)
        {
            _x = Mathf.Min(_x, max);
            result = true;
        }
        pos.x = _x;
        trans.localPosition = pos;
        return result;
    }

    private void FixLimitXLerp(Transform trans, float min, float max, float t)
    {
        Vector3 pos = trans.localPosition;
        float _x = Mathf.Round(pos.x);
        if (_x < min)
        {
            _x = Mathf.Lerp(_x, min, t);
        }
        else if (_x > max)
        {
            _x = Mathf.Lerp(_x, max, t);
        }
        pos.x = _x;
        trans.localPosition = pos;
    }

    private bool IsBetweenMinMax(Transform trans, float min, float max)
    {
        Vector3 pos = trans.localPosition;
        // Uses the same rounding as the clamp, so a layer a fraction past a bound, such as 858.3
        // against 858, still counts as inside.
        float _x = Mathf.Round(pos.x);
        if (_x >= min && _x <= max)
        {
            return true;
        }
        return false;
    }

    public void OnEdgeChanged()
    {
        // Converts the screen's half-width span into the level layer's offset. With a 1080-wide
        // canvas and the layer at x = -300, left is -240 and right is 840.
        Vector3 worldPos = m_LevelLayer.localPosition;

        float right = screenWidth * 0.5f;
        float left = -right;

        right -= worldPos.x;
        left -= worldPos.x;

        for (int i = 0; i < m_WorldItems.Length; i++)
        {
            m_WorldItems[i].OnEdgeChanged(left, right);
        }
        for (int i = 0; i < nextOrbackRoots.Length; i++)
        {
            nextOrbackRoots[i].OnEdgeChanged(left, right, 0);
        }
    }
}
