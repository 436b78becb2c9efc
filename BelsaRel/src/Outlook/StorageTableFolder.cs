/*
 * Backs a Folder with an Aspose.Email PST FolderInfo, reading ID, name, type and item count
 * straight from it and listing its subfolders and messages through it. Subclasses supply the typed
 * CreateSubfolder, and the object overload routes there only for PST FolderInfo values.
 */
namespace BelsaRel.Outlook
{
    public abstract class StorageTableFolder : Folder
    {
        protected abstract IFolder CreateSubfolder(Aspose.Email.Storage.Pst.FolderInfo asposeFolder);

        /// <summary>
        /// The base constructor runs first, and a null Aspose folder then throws
        /// ArgumentNullException.
        /// </summary>
        protected StorageTableFolder(Aspose.Email.Storage.Pst.FolderInfo? asposeFolder, File? file, StorageTableFolder? parent) : base(file, parent)
        {
            AsposeFolder = asposeFolder ?? throw new System.ArgumentNullException("asposeFolder", "The Aspose folder is null");
        }

        public Aspose.Email.Storage.Pst.FolderInfo AsposeFolder { get; protected set; }
        public override string ID { get { return AsposeFolder?.EntryIdString; } }
        public override string? Name { get { return AsposeFolder?.DisplayName; } }
        public override string? Type { get { return AsposeFolder?.ContainerClass; } }
        /// <summary>
        /// -1 marks a missing Aspose folder, distinct from an empty folder's 0.
        /// </summary>
        public override int ItemCount { get { return (AsposeFolder is null) ? -1 : AsposeFolder.ContentCount; } }

        public override IFolder CreateSubfolder(object asposeFolder)
        {
            if (asposeFolder is Aspose.Email.Storage.Pst.FolderInfo pstFolderInfo)
            {
                return CreateSubfolder(pstFolderInfo);
            }
            else
            {
                throw new System.ArgumentException("Not a PST/OST folder");
            }
        }

        protected override System.Collections.Generic.IEnumerable<object> GetAsposeSubfolders()
        {
            return AsposeFolder.GetSubFolders();
        }

        protected override System.Collections.Generic.IEnumerable<object> EnumerateAsposeItemInfo()
        {
            return AsposeFolder?.EnumerateMessages();
        }

        /// <summary>
        /// Only PST message info yields an Item, built from that info and this folder; any other
        /// value, null included, gives null.
        /// </summary>
        protected override Item FetchItem(object? itemInfo)
        {
            if (itemInfo is Aspose.Email.Storage.Pst.MessageInfo messageInfo)
            {
                return new Item(messageInfo, this);
            }
            else
            {
                return null;
            }
        }
    }
}
