/*
 * OST folder wrapper whose subfolders are created as OstFolder, each child inheriting its parent's
 * File.
 */
using Aspose.Email.Storage.Pst;

namespace BelsaRel.Outlook
{
    public class OstFolder : StorageTableFolder
    {
        public OstFolder(FolderInfo asposeFolder) : base(asposeFolder, null, null)
        {
        }

        public OstFolder(FolderInfo asposeFolder, OstFile file) : base(asposeFolder, file, null)
        {
        }

        public OstFolder(FolderInfo asposeFolder, OstFolder parent) : base(asposeFolder, parent?.File, parent)
        {
        }

        protected override IFolder CreateSubfolder(FolderInfo asposeFolder)
            => new OstFolder(asposeFolder, this);
    }
}
