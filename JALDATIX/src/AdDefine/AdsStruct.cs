using System;
namespace AdDefine
{
    public class AdsStruct
    {
        /// <summary>
        /// Interval and DeletaTime work together to space ads out; IgnoreInterval skips that
        /// spacing.
        /// </summary>
        public bool IsCanShow;//是否能够展示
        public int LimitPerDay;//每天限制次数
        public int Interval;//间隔时间单位 =次
        public int Bonus;//道具奖励
        public int LevelLimit;//等级限制
        public bool IsReady;//是否已经防止广告
        public bool IsShow;//是否已经显示
        public int DeletaTime;//计算间隔时间
        public int IgnoreInterval;//忽略间隔时间
        /// <summary>
        /// Invoked with an int when a rewarded ad pays out.
        /// </summary>
        public Action<int> rewardCallback;
    }
}
