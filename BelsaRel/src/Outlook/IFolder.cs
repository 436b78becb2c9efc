/*
 * Describes an Outlook folder that is disposable, comparable with other folders and itself a
 * folder container, with identity, naming, item counts and tree flags. Items are read one at a
 * time through GetNextItem, with ResetItemInfoEnumerator to start over. Subfolders come singly or
 * as a whole tree.
 */
namespace BelsaRel.Outlook
{
    public interface IFolder : System.IDisposable, System.IComparable<IFolder>, IFolderContainer
    {
        File File { get; }
        Item CurrentItem { get; }
        int CurrentItemNumber { get; }
        IFolder? Parent { get; }

        string ID { get; }
        string Name { get; }
        bool HasName { get; }
        string Path { get; }
        string? UniqueName { get; set; }
        string UniquePath { get; }

        string Type { get; }
        bool CanContainEmails { get; }
        int ItemCount { get; }
        bool HasItems { get; }
        bool IsEmpty { get; }

        System.Nullable<bool> TreeHasItems { get; }
        bool IsTreeRoot { get; set; }

        /// <summary>
        /// Takes the library folder as object; StorageTableFolder accepts only a PST FolderInfo.
        /// </summary>
        IFolder CreateSubfolder(object asposeFolder);
        System.Collections.ObjectModel.ReadOnlyCollection<IFolder> GetSubfolders();
        System.Collections.ObjectModel.ReadOnlyCollection<IFolder> GetTree(FolderTreeOptions folderTreeOptions);
        Item GetNextItem();
        void ResetItemInfoEnumerator();
    }
}
