using System;
using BelsaRel.Tools;
using AsposeMapiMessage = Aspose.Email.Mapi.MapiMessage;

namespace BelsaRel.Outlook
{
    /// <summary>
    /// An MSG file holds exactly one item. An editable instance starts empty on a path that must
    /// not exist yet. It becomes open and read-only once its item is added and saved.
    /// </summary>
    public class MsgFile : File, IEditableFile
    {
        public MsgFile(string filePath) : this(filePath, false) { }

        /// <summary>
        /// Editable means creating a new file, so the path must not exist. Otherwise the file must
        /// already exist and load.
        /// </summary>
        public MsgFile(string filePath, bool isEditable) : base(filePath)
        {
            Format = FileFormat.Msg;

            if (isEditable)
            {
                CreateNew();
            }
            else
            {
                OpenAsReadOnly();
            }
        }

        /// <summary>
        /// Gets the file extension for an MSG file
        /// </summary>
        /// <value>The MSG file extension</value>
        public static string Extension
        {
            get { return ".msg"; }
        }

        /// <summary>
        /// Gets the item contained within this file
        /// </summary>
        /// <value>The item in this file</value>
        public Item Item { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance has an item.
        /// </summary>
        /// <value><c>true</c> if this instance has item; otherwise, <c>false</c>.</value>
        public bool HasItem
        {
            get { return Item != null; }
        }

        /// <summary>
        /// Adds an item to this file as the first and only item.
        /// </summary>
        /// <param name="item">The item to add.</param>
        public void AddItem(Item item)
        {
            try
            {
                Item = item;
                // The item belongs to the file directly, never to a folder.
                Item.File = this;
                Item.Folder = null;

                // After its single item is added, the file stops being editable.
                IsOpen = true;
                IsEditable = false;
            }
            catch (Exception ex)
            {
                // Restores the state CreateNew leaves, so the instance stays empty and editable.
                Item = null;

                IsOpen = false;
                IsEditable = true;

                throw new Exception("Unable to add item", ex);
            }

            Save();
        }

        /// <summary>
        /// Tries to open the file for read-only access. If an exception is thrown the open was
        /// unsuccessful.
        /// </summary>
        protected override void OpenAsReadOnly()
        {
            BelsaRel.Tools.File.ThrowIfDoesNotExist(Path);

            try
            {
                AsposeMapiMessage msg = AsposeMapiMessage.Load(Path); 
                Item = new Item(msg, this);
            
                IsOpen = true;
                IsEditable = false;
            }
            catch (Exception ex)
            {
                // A failed open leaves the same state as a new, empty, editable file.
                Item = null;

                IsOpen = false;
                IsEditable = true;

                throw new Exception("Unable to open file at: " + Path, ex);
            }
        }

        /// <summary>
        /// Creates a new MSG file.
        /// </summary>
        private void CreateNew()
        {
            // Nothing is written here. The file is first written when AddItem saves.
            BelsaRel.Tools.File.ThrowIfExists(Path);

            IsOpen = false;
            IsEditable = true;
        }

        /// <summary>
        /// Saves this file after error checking.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">If file has no item</exception>
        private void Save()
        {
            if (!HasItem)
            {
                throw new InvalidOperationException("MSG file has no item so cannot be saved");
            }

            try
            {
                Directory.CreateIfMissing(System.IO.Path.GetDirectoryName(Path));
                Item.SaveAsMsg(Path);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to save MSG file", ex);
            }
        }
    }
}
