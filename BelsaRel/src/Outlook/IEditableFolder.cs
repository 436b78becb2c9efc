/*
 * Declares adding items to a file, and adding items or subfolders to a folder.
 */
namespace BelsaRel.Outlook
{
    internal interface IEditableFile
    {
        void AddItem(Item item);
    }

    public interface IEditableFolder : IFolder
    {
        void AddItem(Item item);
        IEditableFolder AddSubFolder(string folderName);
    }
}
