/*
 * OST variant of StorageTableFile. The constructor opens the file read-only, and folders looked up
 * by node id are wrapped as OstFolder.
 */
using Aspose.Email.Storage.Pst;

namespace BelsaRel.Outlook
{
    public class OstFile : StorageTableFile
    {
        private StorageTableFolder _visibleRootFolder;

        public OstFile(string filePath) : base(filePath)
        {
            Format = FileFormat.Ost;
            OpenAsReadOnly();
        }

        public static string Extension
            => ".ost";

        public override StorageTableFolder VisibleRootFolder
        {
            get
            {
                if (_visibleRootFolder == null)
                {
                    // Resolved on first read and cached, so later reads reuse the same folder
                    // object.
                    _visibleRootFolder = GetFolderByNodeId(8514); // Specific name is "IPF.Note" - OST stores these differently
                }

                return _visibleRootFolder;
            }
        }


        public override StorageTableFolder GetFolderByNodeId(uint nodeId)
            => new OstFolder(GetAsposeFolderByNodeId(nodeId), this);
    }
}
