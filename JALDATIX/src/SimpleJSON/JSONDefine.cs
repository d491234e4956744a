/*
 * Enumerates the JSON container kinds, node kinds and text output modes. Node kinds start at 1,
 * and Custom is set apart at 255.
 */
namespace SimpleJSON
{
    public enum JSONContainerType
    {
        Array   = 0,
        Object  = 1,
    }

    public enum JSONNodeType
    {
        Array       = 1,
        Object      = 2,
        String      = 3,
        Number      = 4,
        NullValue   = 5,
        Boolean     = 6,
        None        = 7,
        Custom      = 255,
    }

    public enum JSONTextMode
    {
        Compact = 0,
        Indent  = 1,
    }
}
