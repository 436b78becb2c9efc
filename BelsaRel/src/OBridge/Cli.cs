/*
 * Implements the OBridge text command interface on top of the Api. Options and commands are split
 * into File, Folder and Item groups, each handler calls the matching Api method, and each result
 * is reported as an OK, No, Yes or Ready response. Multi-line results use a Ready response
 * carrying a count or byte length, then the lines or stream, then OK. Folder and item queries take
 * no argument and act on whatever the Api last selected. Adding an item spans the add, optional
 * addmetadata and save commands, which share NewItemContent and NewItemMetadata.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelsaRel.Outlook;
using BelsaRel.Tools;
using BridgeApp = BelsaRel.BridgeApp;
using PathHelper = System.IO.Path;

namespace BelsaRel.OBridge
{
    public class Cli : BelsaRel.BridgeApp.Cli
    {
        #region Constructors
        /// <summary>
        /// Installs the concrete Api. Every handler below casts the base-class Api property back to
        /// this type, so assigning any other Api type would make those casts throw.
        /// </summary>
        public Cli()
        {
            Api = new Api();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Raw bytes of an item being added, set by item add and cleared by item save. Null means
        /// no add is pending, which ThrowIfNoItemContent rejects.
        /// </summary>
        private byte[] NewItemContent { get; set; }
        /// <summary>
        /// Metadata lines for the pending item. It stays null unless addmetadata runs after add,
        /// and is passed to AddItem as it stands.
        /// </summary>
        private List<string> NewItemMetadata { get; set; }
        #endregion

        #region Methods

        // Command line environment related methods (reading, responding, writing etc.)

        protected override void CreateCommandLine()
        {
            // Supplies the OBridge parser, which allows at most one parameter and needs quotes if
            // that parameter has spaces.
            CommandLine = new CommandLine();
        }

        protected override void App_Exit()
        {
            base.App_Exit();
        }

        // Api related methods

        protected override void SetOption(string optionName, string optionValue)
        {
            // Option names match case-insensitively, so error messages show the lowercased name.
            optionName = optionName.ToLower();
            // Set to false only for an unknown name, so the catch filter lets that "not a valid
            // option" error through instead of rewrapping it as a bad value.
            bool isValidOption = true;
            Api api = (Api)Api;
            try
            {
                switch (optionName)
                {
                    case "filemode":
                        api.FileMode = ConvertToFileMode(optionValue);
                        break;

                    case "includehiddenfolders":
                        // Each folder-tree flag builds a new FolderTreeOptions that copies the
                        // other two flags from the current one. Setting includehiddenfolders
                        // therefore leaves the empty-folder and all-items settings as they were.
                        api.FolderTreeOptions = new FolderTreeOptions
                                                (
                                                    Conversion.ToBool(optionValue),
                                                    api.FolderTreeOptions.EmptyFoldersIncluded,
                                                    api.FolderTreeOptions.AllFolderTypesIncluded
                                                )
                                                ;
                        break;

                    case "includeemptyfolders":
                        api.FolderTreeOptions = new FolderTreeOptions
                                                (
                                                    api.FolderTreeOptions.HiddenFoldersIncluded,
                                                    Conversion.ToBool(optionValue),
                                                    api.FolderTreeOptions.AllFolderTypesIncluded
                                                )
                                                ;
                        break;

                    case "includeallitems":
                        api.FolderTreeOptions = new FolderTreeOptions
                                                (
                                                    api.FolderTreeOptions.HiddenFoldersIncluded,
                                                    api.FolderTreeOptions.EmptyFoldersIncluded,
                                                    Conversion.ToBool(optionValue)
                                                )
                                                ;
                        break;

                    case "password":
                        break;

                    default:
                        isValidOption = false;
                        throw new ArgumentException($"\"{optionName}\" is not a valid option");
                }
            }
            catch (Exception e) when (isValidOption && !(e is InvalidOperationException))
            {
                // Conversion failures, including the ArgumentException from ConvertToFileMode,
                // become a "not a valid value" error with the original as the inner exception. An
                // InvalidOperationException escapes unwrapped.
                throw new ArgumentException($"\"{optionValue}\" is not a valid value for {optionName}", e);
            }
        }

        protected override void ExecuteFileCommand()
        {
            // Command names are case-insensitive, and an unknown one throws ArgumentException
            // quoting the name as typed.
            switch (CommandLine.Command.ToLower())
            {
                case "open":
                    File_Open();
                    break;
                case "close":
                    File_Close();
                    break;
                case "listall":
                    File_ListAll();
                    break;
                default:
                    throw new ArgumentException($"{CommandLine.Command} is not a valid File command");
            }
        }

        protected override void ExecuteFolderCommand()
        {
            // uid, type and itemcount take no folder argument. They report on the folder the Api
            // currently holds, as set by select or selectnext.
            switch (CommandLine.Command.ToLower())
            {
                case "list":
                    Folder_List();
                    break;
                case "visiblerootuid":
                    Folder_VisibleRootUid();
                    break;
                case "exists":
                    Folder_Exists();
                    break;
                case "select":
                    Folder_Select();
                    break;
                case "selectnext":
                    Folder_SelectNext();
                    break;
                case "uid":
                    Folder_Uid();
                    break;
                case "type":
                    Folder_Type();
                    break;
                case "itemcount":
                    Folder_ItemCount();
                    break;
                case "add":
                    Folder_Add();
                    break;
                default:
                    throw new ArgumentException($"{CommandLine.Command} is not a valid Folder command");
            }
        }

        protected override void ExecuteItemCommand()
        {
            // Item queries work on the item made current by selectnext. Adding runs add, then
            // optionally addmetadata, then save.
            switch (CommandLine.Command.ToLower())
            {
                case "selectnext":
                    Item_SelectNext();
                    break;
                case "uid":
                    Item_Uid();
                    break;
                case "type":
                    Item_Type();
                    break;
                case "metadata":
                    Item_Metadata();
                    break;
                case "smtpheader":
                    Item_SmtpHeader();
                    break;
                case "mime":
                    Item_Mime();
                    break;
                case "add":
                    Item_Add();
                    break;
                case "addmetadata":
                    Item_AddMetadata();
                    break;
                case "save":
                    Item_Save();
                    break;
                default:
                    throw new ArgumentException($"{CommandLine.Command} is not a valid Item command");
            }
        }

        #region File related

        private void File_Open()
        {
            // Exactly one parameter, the file path, which must be quoted if it contains spaces.
            ValidateParameterCount(1);
            string filePath = CommandLine.FirstParameter;

            ((Api)Api).OpenFile(filePath);

            Respond(BridgeApp.Response.OK);
        }

        private void File_Close()
        {
            ValidateParameterCount(0);
            ((Api)Api).CloseFile();

            Respond(BridgeApp.Response.OK);
        }

        private void File_ListAll()
        {
            // The Api moves to the next folder before anything can throw, so the loop always ends.
            string nextFolder = null;

            // nextFolder starts null, so if the very first SelectNextFolder call throws, the loop
            // ends after printing the error. Later failures keep the previous non-null path, so
            // the walk goes on.
            do
            {
                try
                {
                    nextFolder = ((Api)Api).SelectNextFolder();
                    if (nextFolder != null)
                    {
                        WriteLine($"\n{nextFolder}");
                        // Compares the count the Api reports with one obtained by stepping through
                        // every item, and flags any difference. CountItemsInFolder calls
                        // SelectNextItem until it returns null for this folder.
                        var folderItemCount = ((Api)Api).GetFolderItemCount();
                        WriteLine($"Folder item count: {folderItemCount}");
                        var calculatedCount = CountItemsInFolder();
                        WriteLine($"Calculated item count: {calculatedCount}");
                        if (folderItemCount != calculatedCount)
                        {
                            WriteLine($"*** MISMATCH ***");
                        }
                    }
                }
                catch (Exception exception)
                {
                    WriteLine($"\nERROR retrieving folder ({exception.Message})");
                }
            } while (nextFolder != null);

            WriteLine();
            Respond(BridgeApp.Response.OK);
        }

        #endregion File related

        #region Folder related

        private void Folder_List()
        {
            // No parameter gives plain paths. "full", in any case, gives tab-separated details;
            // anything else throws.
            ValidateParameterCount(0, 1);
            if (CommandLine.ParameterCount == 0)
            {
                ListFolderPaths();
            }
            else
            {
                var parameter = CommandLine.FirstParameter.ToLower();
                if (parameter == "full")
                {
                    ListFolderDetails();
                }
                else
                {
                    throw new ArgumentException($"{CommandLine.FirstParameter} is not a valid parameter");
                }
            }
        }

        private void ListFolderPaths()
        {
            var folderPaths = ((Api)Api).GetAllFolderPaths();

            // A null or empty result answers No with no Ready block, so clients must check the
            // first response before reading lines.
            if (folderPaths == null || folderPaths.Count == 0)
            {
                Respond(BridgeApp.Response.No);
                return;
            }

            // Ready carries the line count, so the client knows how many lines come before the
            // closing OK.
            Respond(BridgeApp.Response.Ready, folderPaths.Count);
            foreach (string path in folderPaths)
            {
                WriteLine(TabulatePath(path));
            }
            Respond(BridgeApp.Response.OK);
        }

        private void ListFolderDetails()
        {
            var data = ((Api)Api).GetAllFolderDetails();

            if (data == null || data.Count == 0)
            {
                Respond(BridgeApp.Response.No);
                return;
            }

            Respond(BridgeApp.Response.Ready, data.Count);
            foreach ((string folderPath, string folderId, string folderType, int itemCount) in data)
            {
                var tabulatedPath = TabulatePath(folderPath);
                // Each line is the tabulated path followed by id, type and item count, all
                // tab-separated. For example, Inbox\Work with 12 items becomes Inbox, Work, id,
                // type and 12 as separate tab fields.
                string detail = tabulatedPath + "\t" + folderId + "\t" + folderType + "\t" + itemCount.ToString();
                WriteLine(detail);
            }
            Respond(BridgeApp.Response.OK);
        }

        private void Folder_VisibleRootUid()
        {
            ValidateParameterCount(0);
            var uid = ((Api)Api).GetVisibleRootFolderId();

            // Null and empty ids both answer No.
            if (string.IsNullOrEmpty(uid))
            {
                Respond(BridgeApp.Response.No);
            }
            else
            {
                Respond(BridgeApp.Response.OK, uid);
            }
        }

        private void Folder_Exists()
        {
            ValidateParameterCount(1);
            var path = CommandLine.FirstParameter;

            bool exists = ((Api)Api).FolderExists(path);
            // Answers Yes or No rather than OK, so clients test the response itself.
            Respond(exists ? BridgeApp.Response.Yes : BridgeApp.Response.No);
        }

        private void Folder_Select()
        {
            ValidateParameterCount(1);
            var path = CommandLine.FirstParameter;

            ((Api)Api).SelectFolder(path);
            Respond(BridgeApp.Response.OK);
        }

        private void Folder_SelectNext()
        {
            ValidateParameterCount(0);
            // Null means every folder has been visited. The path is sent with its backslashes
            // turned into tabs.
            string folderPath = ((Api)Api).SelectNextFolder();
            if (folderPath == null)
            {
                Respond(BridgeApp.Response.No);
            }
            else
            {
                folderPath = TabulatePath(folderPath);
                Respond(BridgeApp.Response.OK, folderPath);
            }
        }

        private void Folder_Uid()
        {
            ValidateParameterCount(0);
            var uid = ((Api)Api).GetFolderId();

            if (string.IsNullOrEmpty(uid))
            {
                Respond(BridgeApp.Response.No);
            }
            else
            {
                Respond(BridgeApp.Response.OK, uid);
            }
        }

        private void Folder_Type()
        {
            ValidateParameterCount(0);
            var folderType = ((Api)Api).GetFolderType();

            if (string.IsNullOrEmpty(folderType))
            {
                Respond(BridgeApp.Response.No);
            }
            else
            {
                Respond(BridgeApp.Response.OK, folderType);
            }
        }

        private void Folder_ItemCount()
        {
            ValidateParameterCount(0);
            // Unlike the id and type queries, this has no No case; it always answers OK with the
            // number, even zero.
            var itemCount = ((Api)Api).GetFolderItemCount();

            Respond(BridgeApp.Response.OK, itemCount);
        }

        private void Folder_Add()
        {
            ValidateParameterCount(1);
            var folderPath = CommandLine.FirstParameter;

            // A false result from AddFolder answers No instead of throwing.
            bool success = ((Api)Api).AddFolder(folderPath);
            Respond(success ? BridgeApp.Response.OK : BridgeApp.Response.No);

        }
        #endregion Folder related

        #region Item related

        private void Item_SelectNext()
        {
            ValidateParameterCount(0);
            // Null means the current folder has no more items. The id is sent as the Api returns
            // it.
            string itemId = ((Api)Api).SelectNextItem();
            if (itemId == null)
            {
                Respond(BridgeApp.Response.No);
            }
            else
            {
                Respond(BridgeApp.Response.OK, itemId);
            }
        }

        private void Item_Uid()
        {
            ValidateParameterCount(0);
            // Null or empty answers No.
            var uid = ((Api)Api).GetItemId();

            if (string.IsNullOrEmpty(uid))
            {
                Respond(BridgeApp.Response.No);
            }
            else
            {
                Respond(BridgeApp.Response.OK, uid);
            }
        }

        private void Item_Type()
        {
            ValidateParameterCount(0);
            var itemType = ((Api)Api).GetItemType();

            if (string.IsNullOrEmpty(itemType))
            {
                Respond(BridgeApp.Response.No);
            }
            else
            {
                Respond(BridgeApp.Response.OK, itemType);
            }
        }

        private void Item_Metadata()
        {
            ValidateParameterCount(0);
            List<(string propertyName, object value)> properties = ((Api)Api).GetItemMetadata();

            if (properties == null || properties.Count == 0)
            {
                Respond(BridgeApp.Response.No);
                return;
            }

            // Ready carries the property count, followed by one line per property, then OK.
            Respond(BridgeApp.Response.Ready, properties.Count);

            foreach ((string propertyName, object value) in properties)
            {
                // Each property goes out as name=value, with dates in the format chosen by Format.
                // A null value prints as "name=".
                WriteLine($"{propertyName}={Format(value)}");
            }
            Respond(BridgeApp.Response.OK);
        }

        private void Item_SmtpHeader()
        {
            ValidateParameterCount(0);

            string smtpHeader = ((Api)Api).GetItemSmtpHeader();
            if (string.IsNullOrEmpty(smtpHeader))
            {
                Respond(BridgeApp.Response.No);
                return;
            }

            // Converted to a stream so that Ready reports the header's byte length, not its
            // character count, before the bytes follow.
            using (MemoryStream stream = BelsaRel.Tools.Conversion.ToMemoryStream(smtpHeader))
            {
                Respond(BridgeApp.Response.Ready, stream.Length);
                WriteStream(stream);
                Respond(BridgeApp.Response.OK);
            }
        }

        private void Item_Mime()
        {
            ValidateParameterCount(0);

            // The using block disposes the EML stream once written. A null stream is allowed by
            // using and answers No.
            using (MemoryStream ms = ((Api)Api).GetItemAsEml())
            {
                if (ms == null)
                {
                    Respond(BridgeApp.Response.No);
                    return;
                }

                // Ready carries the EML byte length so the client can read exactly that many
                // bytes.
                Respond(BridgeApp.Response.Ready, ms.Length);
                WriteStream(ms);
                Respond(BridgeApp.Response.OK);
            }
        }

        private void Item_Add()
        {
            ValidateParameterCount(1);
            // The byte count is parsed by Conversion.ToPositiveInteger. The Ready that follows
            // carries no number because the client is the sender here.
            int byteCount = Conversion.ToPositiveInteger(CommandLine.FirstParameter);

            Respond(BridgeApp.Response.Ready);

            // Reads exactly byteCount bytes as the raw item, replacing any earlier unsaved add.
            NewItemContent = ReadBytes(byteCount);
            // Clears metadata from any earlier add so it cannot be saved with this new content.
            NewItemMetadata = null;

            Respond(BridgeApp.Response.OK);
        }

        private void Item_AddMetadata()
        {
            // Checked before the parameter count, so addmetadata without a prior add fails with
            // "There is no new item" whatever its arguments.
            ThrowIfNoItemContent();
            ValidateParameterCount(1);
            int lineCount = Conversion.ToPositiveInteger(CommandLine.FirstParameter);

            Respond(BridgeApp.Response.Ready);

            // Replaces any metadata lines sent earlier for the same item.
            NewItemMetadata = ReadLines(lineCount);

            Respond(BridgeApp.Response.OK);
        }

        private void Item_Save()
        {
            ThrowIfNoItemContent();
            ValidateParameterCount(0);

            ((Api)Api).AddItem(NewItemContent, NewItemMetadata);
            // Reached only after AddItem returns. If AddItem throws, the pending item stays and
            // save can be repeated.
            NewItemContent = null;
            NewItemMetadata = null;

            Respond(BridgeApp.Response.OK);
        }

        #endregion Item related

        private int CountItemsInFolder()
        {
            string itemId = ""; // not null, so an error on the first item does not end the count
            int itemCount = 0;
            // Example: with three items where the second throws, SelectNextItem gives an id, an
            // exception, an id, then null, so the count is 3. This relies on the Api moving past
            // the failing item.
            do
            {
                try
                {
                    itemId = ((Api)Api).SelectNextItem();
                    if (itemId != null)
                    {
                        itemCount++;
                    }
                }
                catch (Exception exception)
                {
                    itemCount++; // Without this line the counts will match in cases where an item exception is encountered
                    WriteLine(exception.Message);
                }
            } while (itemId != null);
            return itemCount;
        }

        private FileMode ConvertToFileMode(string value)
        {
            try
            {
                // Parsing ignores case, so "open" and "Open" give the same value. Any parse
                // failure becomes an ArgumentException with the original inside.
                return (FileMode)Enum.Parse(typeof(FileMode), value, true);
            }
            catch (Exception exception)
            {
                throw new ArgumentException("Unable to convert value to a FileMode equivalent", exception);
            }
        }

        private void SetLicenseFromFile()
        {
            try
            {
                string licenseFilePath = PathHelper.GetFullPath(@"..\..\..\BelsaRel.Outlook\Aspose.Email.NET.lic");
                ((Api)Api).SetLicenseFromFile(licenseFilePath);
            }
            catch
            {
            }
        }

        private string Format(object value)
        {
            string formattedValue = "";
            // DateTime values use the international date format from Conversion. A null value
            // yields null, which string interpolation prints as empty.
            if (value is DateTime)
            {
                formattedValue = Conversion.ToInternationalDateFormat((DateTime)value);
            }
            else
            {
                formattedValue = value?.ToString();
            }
            return formattedValue;
        }

        private string TabulatePath(string path)
        {
            // Turns folder separators into tabs, so Inbox\Work becomes Inbox, a tab, then Work. A
            // null path stays null.
            return path?.Replace(@"\", "\t");
        }

        private void ThrowIfNoItemContent()
        {
            // Guards addmetadata and save, which both need the bytes stored by item add.
            if (NewItemContent == null)
            {
                throw new InvalidOperationException($"There is no new item");
            }
        }
        #endregion Methods
    }
}
