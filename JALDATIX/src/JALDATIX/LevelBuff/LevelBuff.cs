/*
 * Holds level buff effects: each buff pairs a type with a ratio and turns a source attribute value
 * into a buffed value. Generators expose a list of such buffs after an Init call, and each
 * subclass decides what the Init argument is. The base buff scales the source value, while the
 * time buff adds to it instead.
 */
using System.Collections.Generic;

namespace JALDATIX.LevelBuff
{
    public class LevelBuff
    {
        protected float _ratio; //buff系数
        protected LevelBuffType _type; //buff类型

        public float Ratio
        {
            get { return _ratio; }
        }

        public LevelBuffType Type
        {
            get { return _type; }
        }

        public LevelBuff(LevelBuffType type, float ratio)
        {
            _type = type;
            _ratio = ratio;
        }

        /// <summary>
        /// 获取加权后的属性值
        /// </summary>
        /// <param name="srcVal"></param>
        /// <returns></returns>
        public virtual float GetBuffedValue(int srcVal)
        {
            // Multiplies the source by the ratio: ratio 1.5 on source 10 gives 15, and ratio 0
            // gives 0 for any source.
            return _ratio * srcVal;
        }
    }

    /// <summary>
    /// 关卡时间buff
    /// </summary>
    public class MoreTimeLevelBuff : LevelBuff
    {
        public MoreTimeLevelBuff(LevelBuffType type, float ratio) : base(type, ratio)
        {
        }

        /// <summary>
        /// 加时间buff属性变化，支持 加成时间为负
        /// </summary>
        /// <param name="srcVal"></param>
        /// <returns></returns>
        public override float GetBuffedValue(int srcVal)
        {
            // Adds instead of multiplying: ratio 5 on source 60 gives 65, and ratio -5 gives 55.
            return _ratio + srcVal;
        }
    }

    /// <summary>
    /// Subclasses must fill _buffs in Init; until then Buffs returns null.
    /// </summary>
    public abstract class LevelBuffGenerator
    {
        //buff效果列表
        protected List<LevelBuff> _buffs;

        //初始化
        public abstract void Init(object obj);

        /// <summary>
        /// 是否可与其他生产器共存
        /// </summary>
        public virtual bool IsUnique { get; set; }

        /// <summary>
        /// buff效果
        /// </summary>
        public virtual List<LevelBuff> Buffs
        {
            get
            {
                return _buffs;
            }
        }
    }
}
