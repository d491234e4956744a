/*
 * Gives an object an integer Index that can be read and set.
 */
namespace NewAStar
{
    public interface IIndexedObject
    {
        int Index { get; set; }
    }
}
