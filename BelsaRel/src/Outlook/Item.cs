/*
 * Wraps an Aspose MapiMessage that is parsed from EML bytes, given for an MSG file, or extracted
 * from a storage-table or OLM folder, and links it to its File and Folder. The setters keep those
 * links consistent: a folder must belong to the item's file, an item without a file takes on its
 * folder's file, and a file change drops a folder from another file. The item can be exported to
 * an EML stream or saved as MSG, and Dispose releases the wrapped message.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage.Olm;
using BelsaRel.Tools;

namespace BelsaRel.Outlook
{
    public class Item : IDisposable
    {
        private File _file;
        private IFolder _folder;
        /// <summary>
        /// Constructor used for items pulled from an MBOX file
        /// </summary>
        public Item(byte[] content)
            : this(CreateAsposeItem(content))
        { }
        /// <summary>
        /// The metadata is applied through MapiProperties only after the EML bytes have been
        /// parsed.
        /// </summary>
        public Item(byte[] content, List<string> metadata)
            : this(content)
        {
            if (metadata != null) MapiProperties.SetProperties(metadata);
        }
        public Item(MapiMessage asposeItem, MsgFile file)
            : this(asposeItem) { File = file; }
        /// <summary>
        /// The ID comes from the message's entry ID string.
        /// </summary>
        public Item(MessageInfo itemInfo, StorageTableFolder folder)
            : this(FetchAsposeItem(itemInfo, folder), folder) { ID = itemInfo.EntryIdString; }
        /// <summary>
        /// The chained constructor has already set Folder, and therefore File, so CreateHashForId
        /// can use the file name.
        /// </summary>
        public Item(OlmMessageInfo itemInfo, OlmFolder folder)
            : this(FetchAsposeItem(itemInfo, folder), folder) { ID = CreateHashForId(); }
        private Item(MapiMessage asposeItem, IFolder folder) 
            : this(asposeItem) { Folder = folder; }
        /// <summary>
        /// Every constructor ends up here. A null from extraction, e.g. when a folder's file is of
        /// the wrong type, fails with ArgumentNullException.
        /// </summary>
        private Item(MapiMessage asposeItem)
        {
            if (asposeItem == null)
                throw new ArgumentNullException("asposeItem", "There is no Aspose item to wrap");
            AsposeItem = asposeItem;
            MapiProperties = new MapiProperties(this);
            // Placeholder that the storage-table and OLM constructors overwrite.
            ID = "XXX"; // default value
        }
        public MapiMessage AsposeItem { get; private set; }
        public File File
        {
            get { return _file; }
            set
            {
                if (value != _file)
                {
                    _file = value;
                    // The field is written directly so that the Folder setter's checks are
                    // bypassed when dropping a folder from another file.
                    if (HasFolder && value != Folder.File) _folder = null;
                }
            }
        }
        public IFolder Folder
        {
            get { return _folder; }
            set
            {
                if (value != _folder)
                {
                    // Items of single-item files cannot hold a folder. The check uses the current
                    // File, so setting File before Folder matters.
                    if (File != null && !(File is MultiItemFile))
                        throw new InvalidOperationException("This item belongs to a " + File.Format.ToString() + " file so cannot contain folders");
                    bool folderIsFromDifferentFile = value != null && value.File != File;
                    // An item that already has a file cannot move to another file's folder. An
                    // item without a file takes on the folder's file just below.
                    if (HasFile && folderIsFromDifferentFile) throw new ArgumentException("The specified folder does not belong to the same file as this item");
                    _folder = value;
                    if (folderIsFromDifferentFile) File = value.File;
                }
            }
        }
        public bool HasFile { get { return File != null; } }
        public bool HasFolder { get { return Folder != null; } }
        public string ID { get; private set; }
        public string Type { get { return AsposeItem?.MessageClass; } }
        public string SmtpHeader { get { return AsposeItem?.TransportMessageHeaders; } }
        public MapiProperties MapiProperties { get; private set; }
        public MemoryStream ExportAsEml()
        {
            try
            {
                var eml = new MemoryStream();
                AsposeItem?.Save(eml, SaveOptions.DefaultEml);
                return eml;
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to export item to EML stream", ex);
            }
        }
        public void SaveAsMsg(string filePath) {
            try
            {
                AsposeItem?.Save(filePath);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to save item as MSG", ex);
            }
        }
        public void Dispose()
        {
            AsposeItem?.Dispose(); // dispose Aspose object, which contains unmanaged resources
            AsposeItem = null;
        }
        private static MapiMessage CreateAsposeItem(byte[] itemContent)
        {
            // If content is null, the MemoryStream constructor throws outside the try block, so
            // that error is not wrapped.
            using (var asposeItemStream = new MemoryStream(itemContent))
            {
                try
                {
                    return MapiMessage.Load(asposeItemStream, new EmlLoadOptions());
                }
                catch (Exception ex)
                {
                    throw new Exception("Unable to create item", ex);
                }
            }
        }
        private static MapiMessage FetchAsposeItem(MessageInfo itemInfo, StorageTableFolder folder)
        {
            try
            {
                // Gives null when the folder's file is not a StorageTableFile, which the private
                // constructor then rejects.
                return ((folder.File as StorageTableFile)?.AsposeFile)?.ExtractMessage(itemInfo);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to fetch item from file", ex);
            }
        }
        private static MapiMessage FetchAsposeItem(OlmMessageInfo itemInfo, OlmFolder folder)
        {
            try
            {
                return ((folder.File as OlmFile)?.AsposeFile)?.ExtractMapiMessage(itemInfo);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to fetch item from file", ex);
            }
        }
        private string CreateHashForId()
        {
            // Lowercased so that the file name's case does not change the hash. A null File makes
            // this null, which concatenates as empty.
            string fileName = File?.Name.ToLower();
            string internetMessageId = MapiProperties.GetInternetMessageId().Item2;
            string identityText;
            // Without an Internet message ID, the subject plus display-to text stands in as the
            // identity.
            if (string.IsNullOrEmpty(internetMessageId))
            {
                string subject = MapiProperties.GetSubject().Item2;
                string displayTo = MapiProperties.GetDisplayTo().Item2;
                identityText = fileName + subject + displayTo;
            }
            else identityText = fileName + internetMessageId;
            var creationTime = MapiProperties.GetCreationTime().Item2;
            var clientSubmitTime = MapiProperties.GetClientSubmitTime().Item2;
            string creationTimeText = Conversion.ToInternationalDateFormat(creationTime);
            string clientSubmitTimeText = Conversion.ToInternationalDateFormat(clientSubmitTime);
            // MD5 over identity plus both timestamps, so identical inputs always give the same ID,
            // e.g. file name + message ID + two dates.
            string text = identityText + creationTimeText + clientSubmitTimeText;
            return Encryption.CreateMd5Hash(text);
        }
    }
}
