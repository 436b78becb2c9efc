/*
 * Names three ways to open a file: read, append or create.
 */
namespace BelsaRel.OBridge
{
    public enum FileMode
    {
        Read,
        Append,
        Create
    }
}
