/*
 * PST folder wrapper that, unlike the OST one, also supports adding subfolders and messages. Both
 * edits first require the owning PstFile to be editable and rewrap any Aspose failure.
 */
using System;
using Aspose.Email.Storage.Pst;

namespace BelsaRel.Outlook
{
    public class PstFolder : StorageTableFolder, IEditableFolder
    {
        public PstFolder(FolderInfo asposeFolder) : base(asposeFolder, null, null)
        {
        }

        public PstFolder(FolderInfo asposeFolder, PstFile file) : base(asposeFolder, file, null)
        {
        }

        public PstFolder(FolderInfo asposeFolder, PstFolder parent) : base(asposeFolder, parent?.File, parent)
        {
        }

        protected override IFolder CreateSubfolder(FolderInfo asposeFolder)
            => new PstFolder(asposeFolder, this);

        public IEditableFolder AddSubFolder(string folderName)
        {
            (File as PstFile).ThrowIfNotEditable();
            try
            {
                var newAsposeFolder = AsposeFolder.AddSubFolder(folderName);
                // The new Aspose folder is wrapped as a child of this folder, so it inherits this
                // folder's File.
                return CreateSubfolder(newAsposeFolder) as PstFolder;
            }
            catch (Exception e)
            {
                throw new Exception("Unable to add subfolder", e);
            }
        }

        public void AddItem(Item item)
        {
            (File as PstFile).ThrowIfNotEditable();
            // Rejects both a null item and an item without an underlying message before anything
            // is written.
            if (item == null || item.AsposeItem == null)
            {
                throw new ArgumentNullException("item", "There is no item to add");
            }

            try
            {
                AsposeFolder.AddMessage(item.AsposeItem);
                // The item is repointed at this folder and file only after AddMessage succeeds, so
                // a failed add leaves it unchanged.
                item.Folder = this;
                item.File = File;
                ResetItemInfoEnumerator();
            }
            catch (Exception e)
            {
                throw new Exception("Unable to add item", e);
            }
        }
    }
}
