/*
 * Picks where a scrolled-to item lands: top, middle or bottom.
 */
namespace LoopScrollViewExtern
{
    public enum ScrollToEnum
    {
        Top     = 0,
        Middle  = 1,
        Down    = 2,
    }
}
