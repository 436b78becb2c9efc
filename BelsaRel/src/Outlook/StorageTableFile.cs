using Aspose.Email.Exceptions;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using BelsaRel.Tools;
using System;
using System.Collections.ObjectModel;

namespace BelsaRel.Outlook
{
    // "Storage Table" is used for PST, OST, etc.  Compare these with "Simple Table" for other messaging systems.
    // Abstract object is used to avoid duplicate code between PST and OST

    public abstract class StorageTableFile : MultiItemFile
    {
        private StorageTableFolder _messageStoreRootFolder;

        protected StorageTableFile(string filePath) : base(filePath)
        {
        }

        public PersonalStorage AsposeFile { get; protected set; }
        public StorageTableFolder MessageStoreRootFolder
        {
            get
            {
                if (_messageStoreRootFolder == null)
                {
                    // Looked up once and cached.
                    _messageStoreRootFolder = GetFolderByNodeId(290u); // Specific name is "Message Store Root"
                }

                return _messageStoreRootFolder;
            }
        }

        public abstract StorageTableFolder VisibleRootFolder { get; }


        public override ReadOnlyCollection<IFolder> GetFolders(FolderTreeOptions folderTreeOptions)
        {
            try
            {
                if (AsposeFile != null)
                {
                    var rootFolder = GetRootFolder(folderTreeOptions);
                    if (rootFolder != null)
                    {
                        // Marks the starting folder so the tree walk knows where the listing
                        // begins.
                        rootFolder.IsTreeRoot = true;
                        return rootFolder.GetTree(folderTreeOptions);
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                throw new Exception("Unable to retrieve folders", e);
            }
        }

        public override void Dispose()
        {
            AsposeFile?.Dispose();
            AsposeFile = null;
        }

        public abstract StorageTableFolder GetFolderByNodeId(uint nodeId);

        protected override void OpenAsReadOnly()
        {
            Tools.File.ThrowIfDoesNotExist(Path);
            try
            {
                var errorHandler = new TraversalExceptionsCallback((exception, id) => LoadAndTraversalExceptionHandler(exception));
                AsposeFile = new PersonalStorage(errorHandler);
                IsCorrupt = !AsposeFile.Load(Path);
                IsOpen = true;
            }
            catch (Exception e)
            {
                AsposeFile = null;
                IsOpen    = false;
                IsCorrupt = false;

                throw new Exception("Unable to open file at: " + Path, e);
            }
        }

        protected FolderInfo GetAsposeFolderByNodeId(uint nodeId)
        {
            // https://learn.microsoft.com/en-us/openspecs/exchange_server_protocols/ms-oxcfold/f8549e18-a065-4fd6-8b04-544852a186f3

            var rootRecord = AsposeFile.Store.Properties[MapiPropertyTag.PR_RECORD_KEY];

            // Throws if the store has no record key property, since the property is read without a
            // null check.
            var rootRecordData = rootRecord.Data;
            var asposeEntryId  = NodeIdToAsposeEntryId(nodeId, rootRecordData);

            return AsposeFile.GetFolderById(asposeEntryId);
        }

        private StorageTableFolder GetRootFolder(FolderTreeOptions folderTreeOptions)
        {
            // Hidden folders hang under the message store root, so a visible-only listing starts
            // lower, at the visible root.
            if (folderTreeOptions.HiddenFoldersIncluded == false)
            {
                return VisibleRootFolder;
            }

            return MessageStoreRootFolder;
        }

        /// <summary>
        /// Builds a 24-byte entry id: 4 leading bytes left zero, the record key at offset 4, and
        /// the node id at offset 20.
        /// </summary>
        private static byte[] NodeIdToAsposeEntryId(uint nodeId, byte[] recordKey)
        {
            // I have no idea what the first 4 bytes are, but they appear to be an ordinal.  The next 16 bytes similarly
            // appear to be a GUID.  The next 4 bytes used to be a count, but nowadays are a count divided by 2.  Then we
            // append the node id.
            // https://learn.microsoft.com/en-us/openspecs/exchange_server_protocols/ms-oxcfold/995e388e-e4ca-4f78-a3d5-55189a7ff03e
            // https://learn.microsoft.com/en-us/openspecs/exchange_server_protocols/ms-oxpfldr/5d2eaa0c-68ae-4bf2-b1a0-65d8c9cac258
            // The only additional nuance is that the PR_RECORD_KEY, and the recordKey array, based on it, is in big-endian
            // form, and we therefore do not convert nodeId to big-endian before adding it to the array.

            var asposeEntryId = new byte[4 + 16 + 4];
            // Assumes the record key is 16 bytes; a longer key overruns into or past the node id
            // slot and throws.
            Array.Copy(recordKey, 0, asposeEntryId, 4, recordKey.Length); // Skip leading 4 bytes
            // BitConverter uses the machine byte order, little-endian on .NET Framework, so node
            // id 290 is written as 22 01 00 00.
            Array.Copy(BitConverter.GetBytes(nodeId), 0, asposeEntryId, 20, 4); // Append 4 bytes for node id

            return asposeEntryId;
        }
    }
}
