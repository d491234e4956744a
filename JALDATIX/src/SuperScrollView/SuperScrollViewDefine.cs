/*
 * Names the item corners, arrangement directions, loading-tip states, message kinds and snap
 * states for the scroll view.
 */
namespace SuperScrollView
{
    public enum ItemCornerEnum
    {
        LeftBottom  = 0,
        LeftTop     = 1,
        RightTop    = 2,
        RightBottom = 3,
    }

    public enum ListItemArrangeType
    {
        TopToBottom = 0,
        BottomToTop = 1,
        LeftToRight = 2,
        RightToLeft = 3,
    }

    /// <summary>
    /// Internal, so it can only be used inside its own assembly.
    /// </summary>
    internal enum LoadingTipStatus
    {
        None        = 0,
        WaitRelease = 1,
        WaitLoad    = 2,
        Loaded      = 3,
    }

    public enum MsgTypeEnum
    {
        Str     = 0,
        Picture = 1,
        /// <summary>
        /// Count is 2, the number of message kinds declared above it.
        /// </summary>
        Count   = 2,
    }

    public enum SnapStatus
    {
        NoTargetSet     = 0,
        TargetHasSet    = 1,
        SnapMoving      = 2,
        SnapMoveFinish  = 3,
    }
}
