/*
 * Directory problem kinds; None is 0, the rest take 1 to 5.
 */
namespace Aid4Mail5.ViewModel
{
    public enum DirectoryError
    {
        None = 0,
        DriveInaccessible,
        Inaccessible,
        Invalid,
        Unknown,
        Unwritable
    }
}
