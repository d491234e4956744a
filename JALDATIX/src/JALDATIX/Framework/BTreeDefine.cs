/*
 * Defines the node kinds and tick results for the behaviour tree, plus the states of load and
 * download tasks.
 */
using UnityEngine;

namespace JALDATIX.Framework
{
    public enum BTreeType
    {
        Base        = 0,
        Action      = 1,
        Condition   = 2,
        Decorate    = 3,
        Composite   = 4,
        Parallel    = 5,
        Selector    = 6,
        Sequence    = 7,
        Switch      = 8,
        While       = 9
    };

    public enum BTreeResult
    {
        /// <summary>
        /// RUNNING is 0, so a default BTreeResult reads as RUNNING and not as NONE.
        /// </summary>
        RUNNING     = 0,    // 执行中
        SUCCESS     = 1,    // 执行成功
        FAILURE     = 2,    // 执行失败
        NONE        = 3,   // 无
        BREAK       = 4,     // 中断
    }

    public enum DownLoadTaskState
    {
        Downloading = 0,
        Finish      = 1
    };

    public enum LoadTaskState
    {
        Loading     = 0,    // 下载中
        Finish      = 1     // 已完成
    };
}
