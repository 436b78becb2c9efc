/*
 * Abstract folder over an Aspose mail store whose concrete subclasses supply the ID, name, type,
 * item count, raw subfolders and raw item info. It builds display and unique paths by walking up
 * through parents, and it collects a filtered, flattened folder tree according to
 * FolderTreeOptions. Items are read one at a time through an enumerator created on first use.
 * Traversal is stateful: CurrentItemNumber, a buffered FutureItem and the owning MultiItemFile's
 * TraversalExceptions queue together decide whether a call returns an item, returns null at the
 * end, or throws for a corrupt item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelsaRel.Outlook
{
    public abstract class Folder : IFolder, IFolderContainer, IComparable<IFolder>, IDisposable
    {
        /// <summary>
        /// GetPath joins name segments with this character, e.g. "Top\Inbox".
        /// </summary>
        public const char PathSeparator = '\\';
        private string _path;
        private string _uniqueName;
        private string _uniquePath;
        /// <summary>
        /// Nullable so that the classification is worked out once and then cached.
        /// </summary>
        private bool? _canContainEmails;
        public File File{ get; private set; }
        public Item CurrentItem { get; private set; }
        public int CurrentItemNumber { get; private set; }
        public IFolder Parent { get; protected set; }
        public bool HasName { get { return !String.IsNullOrEmpty(Name); } }
        public string Path
        {
            get
            {
                if (_path == null) _path = GetPath(false);
                return _path;
            }
        }
        public string UniqueName
        {
            get
            {
                // Defaults to Name until a different unique name is assigned.
                if (_uniqueName == null) _uniqueName = Name;
                return _uniqueName;
            }
            set
            {
                // UniquePath is cached after its first read, so a later rename would not reach it;
                // the setter therefore refuses once that read has happened.
                if (UniquePathAccessed) throw new InvalidOperationException("A folder's UniqueName must be set before it's UniquePath has been accessed.");
                _uniqueName = value;
            }
        }
        public string UniquePath
        {
            get
            {
                if (_uniquePath == null) _uniquePath = GetPath(true);
                // This flag is set on every read, including cached ones, which locks UniqueName
                // from then on.
                UniquePathAccessed = true;
                return _uniquePath;
            }
        }
        public bool CanContainEmails
        {
            get
            {
                if (!_canContainEmails.HasValue)
                {
                    // A folder with no type is treated as able to hold email.
                    if (String.IsNullOrEmpty(Type))
                    {
                        _canContainEmails = true;
                    }
                    else
                    {
                        // The comparison ignores case, so "IPF.Note" and "ipf.imap" match and
                        // "IPF.Appointment" gives false.
                        string typeAsLowercase = Type.ToLower();
                        _canContainEmails = (typeAsLowercase == "ipf.note" || typeAsLowercase == "ipf.imap");
                    }
                }
                return _canContainEmails.Value;
            }
        }
        public bool HasItems { get { return ItemCount > 0; } }
        public bool IsEmpty {get { return !HasItems; } }
        /// <summary>
        /// Stays null until GetTree runs. IsValidTreeNode reads .Value, so GetTree has to be called
        /// first.
        /// </summary>
        public bool? TreeHasItems { get; protected set; }
        public bool IsTreeRoot { get; set; }
        private bool UniquePathAccessed { get; set; }
        private IEnumerator<object> ItemInfoEnumerator { get; set; }
        private Item FutureItem { get; set; }
        /// <summary>
        /// True once the number of items returned equals ItemCount, e.g. after the third item of a
        /// 3-item folder.
        /// </summary>
        private bool CurrentItemIsLast { get { return CurrentItemNumber == ItemCount; } }
        public abstract string ID { get; }
        public abstract string Name { get; }
        public abstract string Type { get; }
        public abstract int ItemCount { get; }
        protected Folder(File file, IFolder parent)
        {
            // The parent must share the very same File reference, not just an equal path.
            if (parent != null && file != parent.File) throw new ArgumentException("The parent folder does not belong to the same file as this folder");
            File = file;
            Parent = parent;
        }
        public abstract IFolder CreateSubfolder(object asposeFolder);
        public ReadOnlyCollection<IFolder> GetSubfolders()
        {
            try
            {
                return new SiblingFolders(GetAsposeSubfolders(), this).Collect();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to retrieve subfolders", ex);
            }
        }
        public ReadOnlyCollection<IFolder> GetTree(FolderTreeOptions folderTreeOptions)
        {
            try
            {
                var tree = new List<IFolder>();
                // Starts from this folder's own items and is OR-ed with each subfolder's result
                // inside GetSubfolderTrees.
                TreeHasItems = HasItems;
                // Folders that cannot hold email are not descended into unless all types are
                // included, so whole non-mail branches are pruned.
                if (folderTreeOptions.AllFolderTypesIncluded || CanContainEmails)
                {
                    var subfolders = GetSubfolderTrees(folderTreeOptions);
                    if (subfolders != null) tree.AddRange(subfolders);
                }
                // This folder is judged only after its subtree, because TreeHasItems depends on
                // it, and is then placed ahead of its descendants.
                if (IsValidTreeNode(folderTreeOptions)) tree.Insert(0, this);
                return tree.AsReadOnly();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to retrieve folder tree", ex);
            }
        }
        public Item GetNextItem()
        {
            try
            {
                // At the end of the folder this returns null without advancing CurrentItemNumber.
                if (IsEmpty || CurrentItemIsLast) return null;
                SetCurrentItemToNext();
                return CurrentItem;
            }
            catch (Exception ex)
            {
                // The number reported is the one already advanced by the corrupt-item path, i.e.
                // the item that failed.
                throw new Exception("Unable to retrieve item #" + (CurrentItemNumber).ToString() + " from folder: " + UniquePath, ex);
            }
        }
        public void ResetItemInfoEnumerator()
        {
            // The next GetNextItem then creates a fresh enumerator and starts again from item 1.
            ItemInfoEnumerator?.Dispose();
            ItemInfoEnumerator = null;
            CurrentItemNumber = 0;
        }
        public void Dispose()
        {
            ItemInfoEnumerator?.Dispose();
            ItemInfoEnumerator = null;
        }
        protected bool IsValidTreeNode(FolderTreeOptions folderTreeOptions)
        {
            bool folderHasName = HasName;
            // A tree root is kept only when it holds items itself.
            bool notEmptyRootPlaceholder = !IsTreeRoot || HasItems;
            // Throws if TreeHasItems is still null, which is why GetTree sets it before calling
            // this.
            bool emptyFoldersIncludedOrTreeHasItems = (folderTreeOptions.EmptyFoldersIncluded || TreeHasItems.Value);
            bool allFolderTypesIncludedOrGoodFolderType = folderTreeOptions.AllFolderTypesIncluded || CanContainEmails;
            return folderHasName && notEmptyRootPlaceholder && emptyFoldersIncludedOrTreeHasItems && allFolderTypesIncludedOrGoodFolderType;
        }
        protected abstract IEnumerable<object> GetAsposeSubfolders();
        private ReadOnlyCollection<IFolder> GetSubfolderTrees(FolderTreeOptions folderTreeOptions)
        {
            var subfolders = GetSubfolders();
            // A null collection is passed up as null, which GetTree simply skips.
            if (subfolders == null) return null;
            var subfolderTree = new List<IFolder>();
            foreach (var subfolder in subfolders)
            {
                // A subfolder whose tree throws is left out, and the remaining siblings are still
                // processed.
                try
                {
                    if (subfolder != null)
                    {
                        var folders = subfolder.GetTree(folderTreeOptions);
                        if (folders != null)
                        {
                            subfolderTree.AddRange(folders);
                        }
                        // Valid because the subfolder's own GetTree has just set its TreeHasItems.
                        TreeHasItems = (TreeHasItems.Value || subfolder.TreeHasItems.Value);
                    }
                }
                catch
                {
                }
            }
            return subfolderTree.AsReadOnly();
        }
        private string GetPath(bool usingUniqueProperties)
        {
            // The root gets a fixed marker, while its direct children drop it (see below), so
            // their path is "Inbox" rather than "[ROOT]\Inbox".
            if (IsTreeRoot) return "[ROOT]";
            string name = usingUniqueProperties ? UniqueName : Name;
            string parentPath = usingUniqueProperties ? Parent?.UniquePath : Parent?.Path;
            if (Parent == null || Parent.IsTreeRoot) return name;
            // A parent with an empty path, such as a nameless folder, adds no prefix.
            if (String.IsNullOrEmpty(parentPath)) return name;
            return parentPath + PathSeparator + name;
        }
        private void SetCurrentItemToNext()
        {
            // Pending traversal exceptions take priority over a buffered item. The cast assumes
            // the folder's File is a MultiItemFile.
            if ((File as MultiItemFile).TraversalExceptions.Count > 0) SetCurrentItemToNextCorruptItem();
            else if (FutureItem != null) SetCurrentItemToFutureItem();
            else FetchNextItem();
        }
        private void SetCurrentItemToNextCorruptItem() // error handling
        {
            CurrentItem = null;
            CurrentItemNumber++;
            // Each queued exception is dequeued, so it is reported once and uses up exactly one
            // item number.
            throw new Exception((File as MultiItemFile).TraversalExceptions.Dequeue().Message);
        }
        private void SetCurrentItemToFutureItem()
        {
            CurrentItem = FutureItem;
            CurrentItemNumber++;
            FutureItem = null;
        }
        private void FetchNextItem()
        {
            Item currentItem = null; // null by default; (not null if fetch worked)
            var traversalExceptions = ((File as MultiItemFile).TraversalExceptions);
            // Created on first use. If EnumerateAsposeItemInfo returns null, the enumerator stays
            // null and no item is produced.
            if (ItemInfoEnumerator == null) ItemInfoEnumerator = EnumerateAsposeItemInfo()?.GetEnumerator();
            // Cleared before MoveNext, so the count checked afterwards reflects only this fetch.
            traversalExceptions.Clear();
            if (ItemInfoEnumerator != null)
            {
                // Applies only to OLM folders that report items and have not returned one yet; a
                // failed first MoveNext there is tried once more.
                bool retryOnX64Folders = (this is OlmFolder) && HasItems && CurrentItemNumber == 0; // bug fix
                bool moveNextWorked = ItemInfoEnumerator.MoveNext();
                if (!moveNextWorked && retryOnX64Folders) moveNextWorked = ItemInfoEnumerator.MoveNext(); // bug fix
                if (moveNextWorked) currentItem = FetchItem(ItemInfoEnumerator.Current);
            }
            // The fetched item is held back in FutureItem and the corrupt item is reported first
            // by throwing. E.g. with two exceptions and item X, call 1 throws (#n+1), call 2
            // throws (#n+2) and call 3 returns X (#n+3).
            if (traversalExceptions.Count > 0) // error handling
            {
                FutureItem = currentItem;
                SetCurrentItemToNextCorruptItem();
            }
            else
            {
                FutureItem = null;
                CurrentItem = currentItem;
                // The count advances only when an item was fetched, because a null item means the
                // end.
                CurrentItemNumber += (CurrentItem != null ? 1 : 0);
            }
        }
        protected abstract IEnumerable<object> EnumerateAsposeItemInfo();
        protected abstract Item FetchItem(object itemInfo);
        /// <summary>
        /// Compares UniquePath strings with culture-sensitive String.CompareTo. Reading UniquePath
        /// here also locks UniqueName on both folders.
        /// </summary>
        int IComparable<IFolder>.CompareTo(IFolder other)
        {
            return this.UniquePath.CompareTo(other.UniquePath);
        }
    }
    /// <summary>
    /// Passed unchanged down through each recursive GetTree call and read by IsValidTreeNode.
    /// </summary>
    public struct FolderTreeOptions
    {
        public readonly bool HiddenFoldersIncluded;
        public readonly bool EmptyFoldersIncluded;
        public readonly bool AllFolderTypesIncluded;
        public FolderTreeOptions(bool hiddenFoldersIncluded, bool emptyFoldersIncluded, bool allFolderTypesIncluded)
        {
            HiddenFoldersIncluded = hiddenFoldersIncluded;
            EmptyFoldersIncluded = emptyFoldersIncluded;
            AllFolderTypesIncluded = allFolderTypesIncluded;
        }
    }
}
