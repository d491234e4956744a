/// <summary>
/// Invalid is 0 so an unset direction field defaults to no direction.
/// </summary>
public enum MapDirection
{
    Invalid = 0, // 不存在的方向
    Left    = 1, // 左边
    Right   = 2, // 右边 
    Up      = 3, // 上边
    Down    = 4, // 下边
}
