/*
 * Duplicate-handling modes with explicit stored values 0, 1 and 2.
 */
namespace Aid4Mail5.ViewModel
{
    public enum Duplicates
    {
        Ignore = 0,
        FlagInFolder = 1,
        FlagAll = 2
    }
}
