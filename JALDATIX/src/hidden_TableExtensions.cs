/*
 * Adds extension methods for table rows and ranges: null-safe flag checks on TableLevel, inclusive
 * range tests and random picks on IntRegion, a percentage roll for customer sounds, and a
 * shared-slot test between two avatars. TablePromotionSub round-trips a promotion through
 * JsonUtility and SimpleJSON.
 */
using SimpleJSON;
using UnityEngine;

#region 扩展

public static class TableExtension
{
    // 获取当前关卡是否是超难关
    public static bool IsHard(this TableLevel _this)
    {
        return _this != null && _this.flagHard == 1;
    }

    // 是否是kitchen的钥匙关；（reward1 为钥匙类型）
    public static bool HasOpenerKey(this TableLevel _this)
    {
        return _this != null && _this.reward1 == 1;
    }

    /// <summary>
    /// 判断IntRegion的范围中是否包含该值
    /// </summary>
    /// <returns></returns>
    public static bool Contains(this IntRegion _this, int v)
    {
        // Both ends are inclusive; if min is greater than max, no value passes.
        return v >= _this.min && v <= _this.max;
    }

    public static int Value(this IntRegion _this, bool inclusiveMax)
    {
        if (_this.min == _this.max)
            return _this.min;

        // Random.Range with ints excludes its upper bound, so for min 2 and max 5, inclusive draws
        // 2 to 5 and exclusive draws 2 to 4.
        int max = inclusiveMax ? _this.max + 1 : _this.max;
        return UnityEngine.Random.Range(_this.min, max);
    }

    public static bool CanPlaySound(this TableCustomerAvatar _this, int index)
    {
        if (_this.soundProbility == null || _this.soundProbility.Length == 0)
            return false;

        // The index is clamped, so with three entries index 7 uses the last one and -1 uses the
        // first. Range(0,100) draws 0 to 99, so a value of 30 passes about 30% of the time and 100
        // always passes.
        index = Mathf.Max(0, Mathf.Min(index, _this.soundProbility.Length - 1));
        return UnityEngine.Random.Range(0, 100) < _this.soundProbility[index];
    }

    /// <summary>
    /// 表相同部位，有sprite报错
    /// </summary>
    /// <returns></returns>
    public static bool ContainSameSlots(this TableAvatar _this, TableAvatar that)
    {
        if (_this.slotSprites == null || that.slotSprites == null)
        {
            return false;
        }

        for (int i = 0; i < _this.slotSprites.Count; i++)
        {
            var thisSlot = _this.slotSprites[i].slot;
            var index = that.slotSprites.FindIndex(item => item.slot == thisSlot);
            if (index >= 0)
            {
                return true;
            }
        }
        return false;
    }
}

#endregion

#region 扩展TablePromotion

public class TablePromotionSub : TablePromotion
{

    public JSONNode ToJson()
    {
        // JsonUtility writes only the fields it serializes, and SimpleJSON then parses that text
        // into a node; Parse below reverses both steps.
        return JSON.Parse(JsonUtility.ToJson(this));
    }

    public static TablePromotionSub Parse(JSONNode N)
    {

        return JsonUtility.FromJson<TablePromotionSub>(N.ToString());

    }


}

#endregion
