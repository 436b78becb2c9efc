using System;
using System.IO;
using BelsaRel.Tools;
using AsposePersonalStorage = Aspose.Email.Storage.Pst.PersonalStorage;
using AsposeFileFormatVersion = Aspose.Email.Storage.Pst.FileFormatVersion;

namespace BelsaRel.Outlook
{
    /// <summary>
    /// Wraps a PST file. An editable instance either opens an existing file read/write or creates a
    /// new one. Folders and items can be added only while it is editable, and only to folders of
    /// this same instance.
    /// </summary>
    public class PstFile : StorageTableFile, IEditableFile
    {
        private StorageTableFolder _visibleRootFolder;

        public PstFile(string filePath) : this(filePath, false) { }

        public PstFile(string filePath, bool isEditable) : base(filePath)
        {
            Format = FileFormat.Pst;

            if (isEditable)
            {
                // An existing file is opened and kept, never overwritten.
                if (System.IO.File.Exists(Path))
                {
                    OpenAsEditable();
                }
                else
                {
                    CreateNew();
                }
            }
            else
            {
                OpenAsReadOnly();
            }
        }

        /// <summary>
        /// Gets the file extension for a PST file
        /// </summary>
        /// <value>The PST file extension</value>
        public static string Extension
        {
            get { return ".pst"; }
        }

        /// <summary>
        /// Gets the very top folder of the PST folder tree. May or may not contain any subfolders.
        /// The returned object is a reference to the VisibleRootFolder, thus the Folder instance
        /// is persistent.
        /// </summary>
        /// <value>The root folder of the folder tree.</value>
        public override StorageTableFolder VisibleRootFolder
        {
            get
            {
                // Built once and cached, so repeated reads return the same folder instance. Needs
                // AsposeFile, which is null after a failed open or create.
                if (_visibleRootFolder == null)
                {
                    _visibleRootFolder = new PstFolder(AsposeFile.RootFolder, this);
                }

                return _visibleRootFolder;
            }
        }

        /// <summary>
        /// Adds a new subfolder to the root folder of the PST folder tree.
        /// </summary>
        /// <param name="folderName">The name of the folder.</param>
        /// <returns>The newly created folder object</returns>
        public PstFolder AddFolder(string folderName)
        {
            // The root built by this class is always a PstFolder. A null from the cast is rejected
            // by ThrowIfInvalid.
            return AddFolder(folderName, VisibleRootFolder as PstFolder);
        }

        /// <summary>
        /// Adds a new subfolder to a specific parent folder.
        /// </summary>
        /// <param name="folderName">The name of the folder.</param>
        /// <param name="parent">The parent folder.</param>
        /// <returns>The newly created folder object</returns>
        public PstFolder AddFolder(string folderName, PstFolder parent)
        {
            // Editability is checked before the folder, so a read-only file fails the same way
            // whatever folder is passed.
            ThrowIfNotEditable();
            ThrowIfInvalid(parent);

            try
            {
                return parent.AddSubFolder(folderName) as PstFolder;
            }
            catch (Exception e)
            {
                throw new Exception("Unable to add folder", e);
            }
        }

        /// <summary>
        /// Adds an item to the root folder in the PST folder tree.
        /// </summary>
        /// <param name="item">The item to add.</param>
        public void AddItem(Item item)
        {
            AddItem(item, VisibleRootFolder as PstFolder);
        }

        /// <summary>
        /// Adds an item to a specific folder in the PSt folder tree.
        /// </summary>
        /// <param name="item">The item to add.</param>
        /// <param name="folder">The folder in which to add the item.</param>
        public void AddItem(Item item, PstFolder folder)
        {
            ThrowIfNotEditable();
            ThrowIfInvalid(folder);

            folder.AddItem(item);
        }

        /// <summary>
        /// Gets the folder with a matching node id.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <returns>The matching folder</returns>
        public override StorageTableFolder GetFolderByNodeId(uint nodeId)
        {
            // Returns a new wrapper on every call, unlike VisibleRootFolder, so two lookups of the
            // same node give different objects.
            return new PstFolder(GetAsposeFolderByNodeId(nodeId), this);
        }

        /// <summary>
        /// Checks to see if a file is editable. If it is not, an InvalidOperationException
        /// will be thrown.
        /// </summary>
        public void ThrowIfNotEditable()
        {
            if (!IsEditable)
            {
                throw new InvalidOperationException("The PST file is not in an editable state");
            }
        }

        /// <summary>
        /// Opens a PST file for read/write access.
        /// </summary>
        private void OpenAsEditable()
        {
            try
            {
                AsposeFile = AsposePersonalStorage.FromFile(Path);
                IsCorrupt = false;
                IsOpen = true;
                IsEditable = true;
            }
            catch (Exception e)
            {
                // A failed open leaves the instance closed and not editable.
                AsposeFile = null;
                IsCorrupt = false;
                IsOpen = false;
                IsEditable = false;

                throw new Exception("Unable to open file at: " + Path, e);
            }
        }

        /// <summary>
        /// Creates a new PST file.
        /// </summary>
        private void CreateNew()
        {
            try
            {
                string directoryPath = System.IO.Path.GetDirectoryName(Path);

                // GetDirectoryName gives an empty or null result for a bare file name or a root
                // path. No directory is created then, and the path is used as given.
                if (!string.IsNullOrEmpty(directoryPath) && !System.IO.Directory.Exists(directoryPath))
                {
                    System.IO.Directory.CreateDirectory(directoryPath);
                }

                // New files always use the Unicode PST format.
                AsposeFile = AsposePersonalStorage.Create(Path, AsposeFileFormatVersion.Unicode);
                IsOpen = true;
                IsEditable = true;
            }
            catch (Exception e)
            {
                AsposeFile = null;
                IsOpen = false;
                IsEditable = false;

                throw new Exception("Unable to create file at: " + Path, e);
            }
        }

        /// <summary>
        /// Checks to see if a folder exists and belongs this file.
        /// </summary>
        /// <param name="folder">The folder.</param>
        private void ThrowIfInvalid(PstFolder folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder", "The specified folder is null");
            }

            // Ownership is by reference. A folder from another PstFile instance is rejected even
            // if both point at the same path.
            if (folder.File != this)
            {
                throw new ArgumentException("The specified folder does not belong to this PST file");
            }
        }
    }
}
