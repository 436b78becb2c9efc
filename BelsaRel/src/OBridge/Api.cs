using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelsaRel.Outlook;

namespace BelsaRel.OBridge
{
    /// <summary>
    /// Holds the open file, its folder list (built again after a change of options or content), the
    /// folder cursor and the current folder and item. Folder paths are unique paths with
    /// backslashes; tabs are accepted in their place.
    /// </summary>
    public class Api : BridgeApp.Api
    {
        private FolderTreeOptions _folderTreeOptions;
        private List<IFolder> _folders;
        private int _folderIndex = -1;
        private IFolder _folder;
        private Item _item;
        private bool _msgItemSelected;

        public FileMode FileMode { get; set; }
        public FolderTreeOptions FolderTreeOptions
        {
            get { return _folderTreeOptions; }
            set
            {
                _folderTreeOptions = value;
                ClearFolders();
            }
        }
        private Outlook.File File { get; set; }
        private List<IFolder> Folders
        {
            get
            {
                if (_folders == null)
                {
                    var folders = (File as MultiItemFile)?.GetFolders(FolderTreeOptions);
                    _folders = (folders == null) ? new List<IFolder>() : new List<IFolder>(folders);
                    // A list built again after a change puts the cursor back on the current folder.
                    _folderIndex = (_folder == null) ? -1 : _folders.FindIndex(folder => folder.UniquePath == _folder.UniquePath);
                }
                return _folders;
            }
        }

        #region Licence

        /// <summary>
        /// The key goes to the mail library's licence class; IsLicensed tells whether it took it.
        /// </summary>
        public override void SetLicenseKey(string licenseKey)
        {
            using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(licenseKey ?? "")))
            {
                SetLicense(license => license.SetLicense(stream));
            }
        }

        public void SetLicenseFromFile(string licenseFilePath)
        {
            SetLicense(license => license.SetLicense(licenseFilePath));
        }

        private void SetLicense(Action<Aspose.Email.License> setLicense)
        {
            try
            {
                setLicense(new Aspose.Email.License());
                IsLicensed = true;
            }
            catch (Exception)
            {
                IsLicensed = false;
            }
        }

        #endregion

        #region File

        /// <summary>
        /// Read opens any format read-only. Append opens an existing PST for writing or creates it;
        /// Create makes a new PST. Both make a new MSG; neither mode overwrites an existing one, nor
        /// does Create an existing PST. OST and OLM are read-only.
        /// </summary>
        public void OpenFile(string filePath)
        {
            CloseFile();
            string extension = Path.GetExtension(filePath).ToLower();
            bool isEditable = (FileMode != FileMode.Read);
            if (extension == PstFile.Extension)
            {
                if (FileMode == FileMode.Create) Tools.File.ThrowIfExists(filePath);
                File = new PstFile(filePath, isEditable);
            }
            else if (extension == MsgFile.Extension)
            {
                File = new MsgFile(filePath, isEditable);
            }
            else if (extension == OstFile.Extension || extension == OlmFile.Extension)
            {
                if (isEditable) throw new InvalidOperationException(extension + " files can only be opened in Read mode");
                File = (extension == OstFile.Extension) ? new OstFile(filePath) : new OlmFile(filePath);
            }
            else
            {
                throw new ArgumentException("\"" + extension + "\" files are not supported");
            }
        }

        public void CloseFile()
        {
            ClearFolders();
            if (File is MsgFile msgFile) msgFile.Item?.Dispose();
            (File as MultiItemFile)?.Dispose();
            File = null;
            _msgItemSelected = false;
        }

        #endregion

        #region Folders

        public List<string> GetAllFolderPaths()
        {
            return Folders.ConvertAll(folder => folder.UniquePath);
        }

        public List<(string, string, string, int)> GetAllFolderDetails()
        {
            return Folders.ConvertAll(folder => (folder.UniquePath, folder.ID, folder.Type, folder.ItemCount));
        }

        public string GetVisibleRootFolderId()
        {
            return (File as StorageTableFile)?.VisibleRootFolder.ID;
        }

        public bool FolderExists(string folderPath)
        {
            return FindFolderIndex(folderPath) >= 0;
        }

        public void SelectFolder(string folderPath)
        {
            int index = FindFolderIndex(folderPath);
            if (index < 0) throw new ArgumentException("Folder not found: " + folderPath);
            _folderIndex = index;
            SetCurrentFolder(Folders[index]);
        }

        /// <summary>
        /// Moves the cursor on before anything can throw, so a failing folder is passed over.
        /// Returns null, with no folder selected, once the list is used up.
        /// </summary>
        public string SelectNextFolder()
        {
            List<IFolder> folders = Folders;
            _folderIndex = Math.Min(_folderIndex + 1, folders.Count);
            SetCurrentFolder(null);
            if (_folderIndex == folders.Count) return null;
            SetCurrentFolder(folders[_folderIndex]);
            return _folder.UniquePath;
        }

        public string GetFolderId()
        {
            return CurrentFolder.ID;
        }

        public string GetFolderType()
        {
            return CurrentFolder.Type;
        }

        public int GetFolderItemCount()
        {
            return CurrentFolder.ItemCount;
        }

        /// <summary>
        /// Walks the path level by level from the tree's root in an editable PST, adding each
        /// missing level; false when folders cannot be added to the open file. The folder at the
        /// end of the path becomes current, as a new empty folder may be left out of the list.
        /// </summary>
        public bool AddFolder(string folderPath)
        {
            var pstFile = File as PstFile;
            if (pstFile == null || !pstFile.IsEditable) return false;
            var folder = (PstFolder)(FolderTreeOptions.HiddenFoldersIncluded ? pstFile.MessageStoreRootFolder : pstFile.VisibleRootFolder);
            folder.IsTreeRoot = true; // as a folder list marks it, so new paths start below it
            foreach (string folderName in folderPath.Split('\\', '\t'))
            {
                var subfolder = folder.GetSubfolders()?.FirstOrDefault(f => f.UniqueName == folderName) as PstFolder;
                folder = subfolder ?? pstFile.AddFolder(folderName, folder);
            }
            SetCurrentFolder(folder);
            _folders = null;
            return true;
        }

        private IFolder CurrentFolder
        {
            get { return _folder ?? throw new InvalidOperationException("No folder is selected"); }
        }

        private int FindFolderIndex(string folderPath)
        {
            string uniquePath = folderPath.Replace('\t', Folder.PathSeparator);
            return Folders.FindIndex(folder => folder.UniquePath == uniquePath);
        }

        private void SetCurrentFolder(IFolder folder)
        {
            SetCurrentItem(null);
            _folder = folder;
            _folder?.ResetItemInfoEnumerator();
        }

        private void ClearFolders()
        {
            SetCurrentFolder(null);
            _folders?.ForEach(folder => folder.Dispose());
            _folders = null;
            _folderIndex = -1;
        }

        #endregion

        #region Items

        /// <summary>
        /// An MSG file gives its one item once; otherwise the current folder gives its next item.
        /// Returns the item's ID, or null at the end.
        /// </summary>
        public string SelectNextItem()
        {
            SetCurrentItem(null);
            if (File is MsgFile msgFile)
            {
                if (!_msgItemSelected) SetCurrentItem(msgFile.Item);
                _msgItemSelected = true;
            }
            else
            {
                SetCurrentItem(CurrentFolder.GetNextItem());
            }
            return _item?.ID;
        }

        public string GetItemId()
        {
            return CurrentItem.ID;
        }

        public string GetItemType()
        {
            return CurrentItem.Type;
        }

        public string GetItemSmtpHeader()
        {
            return CurrentItem.SmtpHeader;
        }

        /// <summary>
        /// The known MAPI properties the item holds, as (name, value) pairs.
        /// </summary>
        public List<(string, object)> GetItemMetadata()
        {
            MapiProperties properties = CurrentItem.MapiProperties;
            var metadata = new List<(string, object)>();
            AddProperty(metadata, properties.GetInternetMessageId());
            AddProperty(metadata, properties.GetDisplayTo());
            AddProperty(metadata, properties.GetSubject());
            AddProperty(metadata, properties.GetStoreEntryId());
            AddProperty(metadata, properties.GetEntryId());
            AddProperty(metadata, properties.GetCreationTime());
            AddProperty(metadata, properties.GetClientSubmitTime());
            AddProperty(metadata, properties.GetLastModificationTime());
            AddProperty(metadata, properties.GetFlagStatus());
            AddProperty(metadata, properties.GetInternetCodepage());
            AddProperty(metadata, properties.GetMessageClass());
            AddProperty(metadata, properties.GetMessageCodepage());
            AddProperty(metadata, properties.GetMessageFlags());
            AddProperty(metadata, properties.GetMessageStatus());
            AddProperty(metadata, properties.GetReadReceiptRequested());
            AddProperty(metadata, properties.GetIconIndex());
            AddProperty(metadata, properties.GetKeywords());
            return metadata;
        }

        public MemoryStream GetItemAsEml()
        {
            return CurrentItem.ExportAsEml();
        }

        /// <summary>
        /// The item goes to the current folder when it takes items, otherwise to the file itself
        /// (the PST's root folder, or the MSG written to disk). The file must be open for editing,
        /// which an MSG stops being once its item is saved.
        /// </summary>
        public void AddItem(byte[] content, List<string> metadata)
        {
            if (File == null || !File.IsEditable) throw new InvalidOperationException("No file is open for editing");
            var item = new Item(content, metadata);
            if (_folder is IEditableFolder folder) folder.AddItem(item);
            else ((IEditableFile)File).AddItem(item);
            _folders = null; // a folder that was empty may now be listed
        }

        private Item CurrentItem
        {
            get { return _item ?? throw new InvalidOperationException("No item is selected"); }
        }

        private void SetCurrentItem(Item item)
        {
            if (_item != null && _item != item) _item.Dispose();
            _item = item;
        }

        private static void AddProperty<T>(List<(string, object)> metadata, (string name, T value) property)
        {
            if (property.name != null) metadata.Add((property.name, property.value));
        }

        #endregion
    }
}
