/*
 * Holds the per-session choices for a mail conversion and offers helpers around them. The two Save
 * methods store a path in the slot for the session's current source or target format and also pass
 * it to the application-wide settings object. The two Get methods read a slot back for whatever
 * format is passed in. GetDateRangeScript asks the query console model to turn the session's date
 * filter choices into a script string. Reset puts the options back to starting values, taking a
 * few defaults from the application-wide settings. Duplicate builds a new SessionSettings for
 * another session from this object's values.
 */
using Aid4Mail5.Model;
using System.Windows;
using System.Collections;
using Aid4Mail5.View;
using System.Windows.Threading;
using System.Collections.Generic;
using System.IO;
using System.Timers;

namespace Aid4Mail5.ViewModel
{
    public partial class SessionSettings : MVVM.Base_VM
    {
        /// <summary>
        /// A non-generic stack that Reset replaces with a new, empty instance. Duplicate gives the
        /// copy this same instance rather than a new stack. Pushes or pops made through either
        /// settings object are therefore visible through both, until one of them calls Reset.
        /// </summary>
        public Stack FilterFolderList;

        /// <summary>
        /// Stores location in the slot for the current SourceMailFormat, not for a format passed
        /// in, so SourceMailFormat must already hold the format the path belongs to. Some formats
        /// share a slot: MapiPst and PST both write LastSourceMailLocation_PST, and MapiMsg and Msg
        /// both write LastSourceMailLocation_Msg. Saving under one format of a pair replaces what
        /// was saved under the other.
        /// </summary>
        public void SaveLastSourceMailLocationFromFormat(string location)
        {
            // The switch has no default, so formats without a case here, such as None or IMAP,
            // leave every per-session slot unchanged.
            switch (SourceMailFormat)
            {
                case MailFormat.EML:
                    LastSourceMailLocation_EML = location;
                    break;

                case MailFormat.DBX:
                    LastSourceMailLocation_DBX = location;
                    break;

                case MailFormat.EMLX:
                    LastSourceMailLocation_EMLX = location;
                    break;

                case MailFormat.Mbox:
                    LastSourceMailLocation_Mbox = location;
                    break;

                case MailFormat.MapiPst:
                case MailFormat.PST:
                    LastSourceMailLocation_PST = location;
                    break;

                case MailFormat.MapiMsg:
                case MailFormat.Msg:
                    LastSourceMailLocation_Msg = location;
                    break;

                case MailFormat.Maildir:
                    LastSourceMailLocation_Maildir = location;
                    break;

                case MailFormat.Mimecast:
                    LastSourceMailLocation_Mimecast = location;
                    break;

                case MailFormat.OLM:
                    LastSourceMailLocation_OLM = location;
                    break;

                case MailFormat.OST:
                    LastSourceMailLocation_OST = location;
                    break;

                case MailFormat.OtherFormat:
                    LastSourceMailLocation_OtherFormat = location;
                    break;

                case MailFormat.Proofpoint:
                    LastSourceMailLocation_Proofpoint = location;
                    break;

                case MailFormat.SeaMonkey:
                    LastSourceMailLocation_SeaMonkey = location;
                    break;

                case MailFormat.Thunderbird:
                    LastSourceMailLocation_Thunderbird = location;
                    break;

                case MailFormat.GoogleVault:
                    LastSourceMailLocation_GoogleVault = location;
                    break;

                case MailFormat.Takeout:
                    LastSourceMailLocation_Takeout = location;
                    break;

                case MailFormat.DiskImage:
                    LastSourceMailLocation_DiskImage = location;
                    break;
            }

            // This call runs after the switch for any format, including ones the switch skipped.
            // The application-wide settings therefore receive the format and location even when no
            // per-session slot was updated.
            Aid4MailSettings_VM.Get().SaveLastSourceMailLocationFromFormat(SourceMailFormat, location);
        }


        /// <summary>
        /// Reads back the slot that SaveLastSourceMailLocationFromFormat writes. It takes the
        /// format as an argument instead of using SourceMailFormat, so a caller can look up a
        /// format other than the current one. MapiPst and PST return the same value, and so do
        /// MapiMsg and Msg.
        /// </summary>
        public string GetLastSourceMailLocationFromFormat(MailFormat mailFormat)
        {
            switch (mailFormat)
            {
                case MailFormat.DBX:
                    return LastSourceMailLocation_DBX;

                case MailFormat.DiskImage:
                    return LastSourceMailLocation_DiskImage;

                case MailFormat.EML:
                    return LastSourceMailLocation_EML;

                case MailFormat.EMLX:
                    return LastSourceMailLocation_EMLX;

                case MailFormat.GoogleVault:
                    return LastSourceMailLocation_GoogleVault;

                case MailFormat.Maildir:
                    return LastSourceMailLocation_Maildir;

                case MailFormat.Mbox:
                    return LastSourceMailLocation_Mbox;

                case MailFormat.Mimecast:
                    return LastSourceMailLocation_Mimecast;

                case MailFormat.MapiMsg:
                case MailFormat.Msg:
                    return LastSourceMailLocation_Msg;

                case MailFormat.OLM:
                    return LastSourceMailLocation_OLM;

                case MailFormat.OST:
                    return LastSourceMailLocation_OST;

                case MailFormat.OtherFormat:
                    return LastSourceMailLocation_OtherFormat;

                case MailFormat.Proofpoint:
                    return LastSourceMailLocation_Proofpoint;

                case MailFormat.MapiPst:
                case MailFormat.PST:
                    return LastSourceMailLocation_PST;

                case MailFormat.SeaMonkey:
                    return LastSourceMailLocation_SeaMonkey;

                case MailFormat.Takeout:
                    return LastSourceMailLocation_Takeout;

                case MailFormat.Thunderbird:
                    return LastSourceMailLocation_Thunderbird;

                // Formats with no source slot, None among them, get an empty string here rather
                // than a slot value.
                default:
                    return "";
            }
        }

        /// <summary>
        /// Target counterpart of SaveLastTargetMailLocationFromFormat's source twin: the slot is
        /// chosen from the current TargetMailFormat, so that must be set first. The target cases
        /// differ from the source cases. They include MAPI, IMAP, CSV, HTML, PlainText, PDF, TSV,
        /// FreeForm and XML, and have no slot for source-only formats such as DBX or OLM, which
        /// pass through the switch without a per-session write.
        /// </summary>
        public void SaveLastTargetMailLocationFromFormat(string location)
        {
            switch (TargetMailFormat)
            {
                case MailFormat.EML:
                    LastTargetMailLocation_EML = location;
                    break;

                case MailFormat.MAPI:
                    LastTargetMailLocation_MAPI = location;
                    break;

                case MailFormat.IMAP:
                    LastTargetMailLocation_IMAP = location;
                    break;

                case MailFormat.Mbox:
                    LastTargetMailLocation_Mbox = location;
                    break;

                case MailFormat.CSV:
                    LastTargetMailLocation_CSV = location;
                    break;

                case MailFormat.HTML:
                    LastTargetMailLocation_HTML = location;
                    break;

                case MailFormat.MapiPst:
                case MailFormat.PST:
                    LastTargetMailLocation_PST = location;
                    break;

                case MailFormat.MapiMsg:
                case MailFormat.Msg:
                    LastTargetMailLocation_Msg = location;
                    break;

                case MailFormat.SeaMonkey:
                    LastTargetMailLocation_SeaMonkey = location;
                    break;

                case MailFormat.Thunderbird:
                    LastTargetMailLocation_Thunderbird = location;
                    break;

                case MailFormat.PlainText:
                    LastTargetMailLocation_PlainText = location;
                    break;

                case MailFormat.PDF:
                    LastTargetMailLocation_PDF = location;
                    break;

                case MailFormat.TSV:
                    LastTargetMailLocation_TSV = location;
                    break;

                case MailFormat.FreeForm:
                    LastTargetMailLocation_FreeForm = location;
                    break;

                case MailFormat.XML:
                    LastTargetMailLocation_XML = location;
                    break;
            }

            // This forwarding runs whether or not a case above matched, so the application-wide
            // record is also updated for target formats that have no per-session slot.
            Aid4MailSettings_VM.Get().SaveLastTargetMailLocationFromFormat(TargetMailFormat, location);
        }


        /// <summary>
        /// Reads the target slot for the given format. The cases mirror
        /// SaveLastTargetMailLocationFromFormat, so any format that method stores can be read back
        /// here, with MapiPst/PST and MapiMsg/Msg again sharing slots.
        /// </summary>
        public string GetLastTargetMailLocationFromFormat(MailFormat mailFormat)
        {
            switch (mailFormat)
            {
                case MailFormat.EML:
                    return LastTargetMailLocation_EML;

                case MailFormat.MAPI:
                    return LastTargetMailLocation_MAPI;

                case MailFormat.IMAP:
                    return LastTargetMailLocation_IMAP;

                case MailFormat.Mbox:
                    return LastTargetMailLocation_Mbox;

                case MailFormat.CSV:
                    return LastTargetMailLocation_CSV;

                case MailFormat.HTML:
                    return LastTargetMailLocation_HTML;

                case MailFormat.MapiPst:
                case MailFormat.PST:
                    return LastTargetMailLocation_PST;

                case MailFormat.MapiMsg:
                case MailFormat.Msg:
                    return LastTargetMailLocation_Msg;

                case MailFormat.SeaMonkey:
                    return LastTargetMailLocation_SeaMonkey;

                case MailFormat.Thunderbird:
                    return LastTargetMailLocation_Thunderbird;

                case MailFormat.PlainText:
                    return LastTargetMailLocation_PlainText;

                case MailFormat.PDF:
                    return LastTargetMailLocation_PDF;

                case MailFormat.TSV:
                    return LastTargetMailLocation_TSV;

                case MailFormat.FreeForm:
                    return LastTargetMailLocation_FreeForm;

                case MailFormat.XML:
                    return LastTargetMailLocation_XML;


                // None and source-only formats such as DBX have no target slot and get an empty
                // string.
                default:
                    return "";
            }
        }
        
        /// <summary>
        /// Builds a date-filter script from either the native filter fields (isNative true) or the
        /// ordinary item filter fields. It returns true only when a script was produced.
        /// dateRangeScript is set to an empty string before anything else, so on every false return
        /// the caller sees an empty string rather than a leftover value. When neither the
        /// specific-date flag nor the range flag is set, no script is requested.
        /// </summary>
        public bool GetDateRangeScript(bool isNative, out string dateRangeScript)
        {
            bool result = false;
            dateRangeScript = "";

            // Each selection below picks the native or the ordinary variant of the same setting,
            // so both filter panels share this one code path.
            bool specificDate = isNative ? this.IsChecked_NativeSpecificDate : this.IsChecked_SpecificDate;
            bool dateRange = isNative ? this.IsChecked_NativeDateRange : this.IsChecked_DateRange;

            string date = isNative ? NativeDate : Date;           
            string dateFrom = isNative ? NativeDateFrom : DateFrom;            
            string dateTo = isNative ? NativeDateTo : DateTo;

            // && binds tighter than ||, so this reads as (specific date with a non-blank date) OR
            // (date range with at least one non-blank bound). A date range with only one bound
            // still qualifies; the missing bound is passed on as blank or null.
            if (specificDate && !string.IsNullOrWhiteSpace(date) || dateRange && (!string.IsNullOrWhiteSpace(dateFrom) || !string.IsNullOrWhiteSpace(dateTo)))
            {
                // The script is built for the source format. For an IMAP source, the sub-format
                // returned for SourceImapFullFileName replaces IMAP before the format is turned
                // into the string the console receives.
                MailFormat mailFormat = SourceMailFormat;
                if (mailFormat == MailFormat.IMAP)
                    mailFormat = MailFormatHelper.GetImapMailSubFormat(SourceImapFullFileName);

                // If Run returns false, the method returns false without calling
                // GetDateRangeScript, and dateRangeScript stays empty.
                A4MQueryConsoleModel queryConsole = A4MQueryConsoleModel.Get(false);
                if (queryConsole.Run())
                {
                    // A specific date is sent as a one-day range with both bounds equal: date "D"
                    // becomes dateFrom "D" and dateTo "D". This replacement happens after the
                    // range values were read. If both the specific-date flag and the range flag
                    // are set, the specific date therefore takes the place of the range bounds.
                    if (specificDate)
                    {
                        dateFrom = date;
                        dateTo = date;
                    }

                    // The console takes the format as a string produced by MailFormatHelper, not
                    // as the enum value.
                    string mailFormatStr = MailFormatHelper.FormatDateRangeScript(mailFormat);
                    GetDateRangeScriptArgs getDateRangeScriptArgs = queryConsole.GetDateRangeScript(mailFormatStr, dateFrom, dateTo);
                    // Only the Ok code counts as success. Any other code makes the method return
                    // false with an empty script, and the error code itself is not passed back to
                    // the caller.
                    if (getDateRangeScriptArgs.ErrorCode == (int)ErrorCode.Ok)
                    {
                        dateRangeScript = getDateRangeScriptArgs.Result;
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the session to starting values. Formats become None, locations and passwords
        /// become empty strings, and file-name fields get the "(None)" marker. Labels come from
        /// App.Localized, and a few options are copied from the application-wide settings. The
        /// option groups start on their process-everything choices.
        /// </summary>
        public void Reset()
        {
            #region Source
            SourceMailFormat = MailFormat.None;
            // Whether the Outlook option is offered follows App.IsOutlookInstalled, the same value
            // used for the target side below.
            SourceHasOutlookOption = App.IsOutlookInstalled;
            // The ?? "" fallback keeps the label non-null if the localized lookup returns null.
            // The namespace and MAPI profile and store defaults below use the same pattern.
            SourceMailShortFormat = App.Localized["strNone"] ?? "";
            SourceMailLocation = "";
            SourceZipPassword = "";
            SourcePstPassword = "";
            
            // The IMAP, OAuth token, modifier script, script, fields and search list file names
            // hold the literal "(None)" text after Reset, not a blank. Duplicate copies whatever
            // text is present.
            SourceImapFullFileName = "(None)";

            SourceOAuthTokenFullFileName = "(None)"; 

            SourceMimecastDownload = false;

            SourceHasNamespace = false;
            // Namespace use is switched off, but the namespace text is still filled with the
            // localized default, so turning the option on later starts from that value.
            SourceNamespace = App.Localized["strDefaultNamespace"] ?? "";
            
            // Source delegate address
            SourceHasDelegateAddress = false;
            SourceDelegateAddress = "";
            #endregion

            #region Target
            TargetMailFormat = MailFormat.None;
            TargetHasOutlookOption = App.IsOutlookInstalled;
            TargetHasExcelOption = true;
            TargetMailShortFormat = App.Localized["strNone"] ?? "";
            TargetMailLocation = "";
            TargetCloudAttachmentLocation = "";
            TargetPstFile = "";

            TargetImapFullFileName = "(None)";

            TargetOAuthTokenFullFileName = "(None)"; 

            TargetHasNamespace = false;
            TargetNamespace = App.Localized["strDefaultNamespace"] ?? "";

            // Target delegate address
            TargetHasDelegateAddress = false;
            TargetDelegateAddress = "";

            ExportAllToASingleFile = false;

            ShowAllowEmbeddedAttachments = false;
            // Taken from the application-wide settings rather than a fixed value, so a reset
            // session starts from the current global value. SaveIncrementalData and
            // SmartCaseDetection below follow the same rule.
            AllowEmbeddedAttachments = Aid4MailSettings_VM.Get().AllowEmbeddedAttachments;
            #endregion

            CreateIndex = true;
            AppendMail = false;

            AddMetadataToHeader = true;

            ShowMapiOpenRemoteStore = false;
            // The remote-store option starts switched on even though it is hidden; only its
            // visibility flag starts false.
            MapiOpenRemoteStore = true;

            ShowRemoveJournalingEnvelope = false;
            RemoveJournalingEnvelope = false;

            // Default naming: folder paths mirror the source and file names use the MD5 format,
            // with both templates blank.
            TargetFolderPathFormat = TargetFolderPathFormat.MirrorSource;
            TargetFileNameFormat = TargetFileNameFormat.MD5;
            TargetFolderPathTemplate = "";
            FileNameTemplate = "";

            #region Modifier Script
            CanShowModifierScriptSection = false;

            CanShowAddMetadataToHeader = false;
            ModifierScriptFullName = "(None)";
            #endregion

            #region Script Settings
            ScriptFileFullName = "(None)";
            FieldsFileFullName = "(None)";
            #endregion

            // The delayed MAPI profile and store values for source and target start from the
            // localized default profile and store names.
            DelayedSourceMapiProfile = App.Localized["strDefaultMapiProfile"] ?? "";
            DelayedSourceMapiStore = App.Localized["strDefaultMapiStore"] ?? "";
            DelayedTargetMapiProfile = App.Localized["strDefaultMapiProfile"] ?? "";
            DelayedTargetMapiStore = App.Localized["strDefaultMapiStore"] ?? "";

            #region Search
            // A new empty stack replaces the old one. A copy made earlier by Duplicate keeps the
            // old stack and its contents, so from here on the two objects no longer share it.
            FilterFolderList = new Stack();

            FolderList = "Skip";

            FolderSearch = "";
            FolderSearchCriteria = "";
            NativeSearchCriteria = "";

            ItemSearch = "";
            ItemSearchCriteria = "";

            CanShowItemSearchSection = false;

            ShowIncludeHiddenFolders = false;
            IncludeHiddenFolders = false;

            ShowTargetFolderPathFormat = false;

            ShowProcessAllFolders = true;
            ShowSelectInFolderTree = true;
            ShowFolderSearchQuery = false;
            ShowNativeSearchQuery = false;

            // In each option group the process-all choice starts checked and the alternatives
            // start unchecked.
            IsChecked_ProcessAllFolders = true;
            IsChecked_SelectInFolderTree = false;
            IsChecked_FolderSearchQuery = false;

            ShowNativeFilterSection = false;
            IsChecked_ProcessAll = true;
            IsChecked_NativeDateFilter = false;
            IsChecked_NativeSearchQuery = false;

            // With Any date checked and the specific-date and range flags cleared,
            // GetDateRangeScript(true, ...) returns false until another native date option is
            // chosen and filled in.
            IsChecked_NativeAnyDate = true;
            IsChecked_NativeSpecificDate = false;
            IsChecked_NativeDateRange = false;

            NativeDate = "";
            NativeDateFrom = "";
            NativeDateTo = "";

            IsChecked_ProcessAllItems = true;
            IsChecked_ItemSearchQuery = false;

            CanShowPythonScriptSection = false;
            #endregion

            // Copied from the application-wide settings, while IncrementalProcessing itself always
            // starts off after Reset.
            SaveIncrementalData = Aid4MailSettings_VM.Get().SaveIncrementalData;
            IncrementalProcessing = false;

            // Attachment and container searching start on; file metadata search and tokenization
            // start off.
            SearchAttachments = true;            
            SearchInContainers = true;
            SearchFileMetadata = false;
            Tokenization = false;
            SmartCaseDetection = Aid4MailSettings_VM.Get().SmartCaseDetection;
            SearchListFile = "(None)";

            // These ordinary date flags feed GetDateRangeScript(false, ...), which likewise
            // returns false while only Any date is checked.
            IsChecked_AnyDate = true;
            IsChecked_SpecificDate = false;
            IsChecked_DateRange = false;

            Date = "";
            DateFrom = "";
            DateTo = "";

            // Duplicate and unpurged skipping both start switched on.
            SkipDuplicates = true;

            SkipUnpurged = true;

            // A new empty dictionary replaces the old one, so file-name format entries held before
            // the reset are dropped.
            TargetFileNameFormatDictionary = new Dictionary<TargetFileNameFormat, string>();

            // The per-format last-location slots are cleared in this session only. Reset does not
            // call the application-wide settings, so locations already forwarded there by the Save
            // methods remain. Every source and target slot that the Get methods read is set to an
            // empty string, so right after Reset both Get methods return an empty string for any
            // format.
            LastSourceMailLocation_DBX = "";

            LastSourceMailLocation_DiskImage = "";

            LastSourceMailLocation_EML = "";

            LastSourceMailLocation_EMLX = "";

            LastSourceMailLocation_GoogleVault = "";

            LastSourceMailLocation_Maildir = "";

            LastSourceMailLocation_Msg = "";

            LastSourceMailLocation_Mbox = "";

            LastSourceMailLocation_Mimecast = "";

            LastSourceMailLocation_Msg = "";

            LastSourceMailLocation_OLM = "";

            LastSourceMailLocation_OST = "";

            LastSourceMailLocation_OtherFormat = "";

            LastSourceMailLocation_Proofpoint = "";

            LastSourceMailLocation_PST = "";

            LastSourceMailLocation_SeaMonkey = "";

            LastSourceMailLocation_Takeout = "";

            LastSourceMailLocation_Thunderbird = "";

            // Target
            LastTargetMailLocation_CSV = "";

            // The target slots are cleared the same way as the source slots above.
            LastTargetMailLocation_EML = "";

            LastTargetMailLocation_FreeForm = "";

            LastTargetMailLocation_HTML = "";

            LastTargetMailLocation_IMAP = "";

            LastTargetMailLocation_MAPI = "";

            LastTargetMailLocation_Mbox = "";

            LastTargetMailLocation_Msg = "";

            LastTargetMailLocation_PDF = "";

            LastTargetMailLocation_PlainText = "";

            LastTargetMailLocation_PST = "";

            LastTargetMailLocation_SeaMonkey = "";

            LastTargetMailLocation_TSV = "";

            LastTargetMailLocation_Thunderbird = "";

            LastTargetMailLocation_XML = "";
        }
        
        /// <summary>
        /// Builds a new SessionSettings bound to the given session and copies this object's values
        /// into it with an object initializer. The assignments run after the constructor and in the
        /// order written, so the two CanChange flags are copied before any other property is set.
        /// Strings and enums hold independent values in the copy, while FilterFolderList refers to
        /// the same Stack object in both.
        /// </summary>
        public SessionSettings Duplicate(Session session)
        {
            // The copy receives the Show and CanShow visibility flags along with the values they
            // govern, so it presents the same sections as this object. The copied last-location
            // slots let the new session's Get methods return the same paths for the formats listed
            // in the initializer.
            return new SessionSettings(session)
            {
                CanChange_IsModified_Flag = this.CanChange_IsModified_Flag,

                CanChange_IsSourceFolderTreeModified_Flag = this.CanChange_IsSourceFolderTreeModified_Flag,

                // Source
                SourceMailFormat = SourceMailFormat,
                SourceHasOutlookOption = SourceHasOutlookOption,
                SourceMailLocation = SourceMailLocation,
                SourceZipPassword = SourceZipPassword,
                SourcePstPassword = SourcePstPassword,

                SourceImapFullFileName = SourceImapFullFileName,

                SourceOAuthTokenFullFileName = SourceOAuthTokenFullFileName, 

                SourceMimecastDownload = SourceMimecastDownload,
                SourceHasNamespace = SourceHasNamespace,
                SourceNamespace = SourceNamespace,

                SourceHasDelegateAddress = SourceHasDelegateAddress,
                SourceDelegateAddress = SourceDelegateAddress,

                ExportAllToASingleFile = ExportAllToASingleFile,

                ShowAllowEmbeddedAttachments = ShowAllowEmbeddedAttachments,
                AllowEmbeddedAttachments = AllowEmbeddedAttachments,

                // Target
                TargetMailFormat = this.TargetMailFormat,
                TargetHasOutlookOption = TargetHasOutlookOption,
                TargetHasExcelOption = TargetHasExcelOption,
                TargetMailLocation = TargetMailLocation,
                TargetCloudAttachmentLocation = TargetCloudAttachmentLocation,
                TargetPstFile = TargetPstFile,
                TargetPstPassword = TargetPstPassword,

                TargetImapFullFileName = TargetImapFullFileName,

                TargetOAuthTokenFullFileName = TargetOAuthTokenFullFileName, 

                TargetHasNamespace = TargetHasNamespace,
                TargetNamespace = TargetNamespace,

                TargetHasDelegateAddress = TargetHasDelegateAddress,
                TargetDelegateAddress = TargetDelegateAddress,

                CreateIndex = CreateIndex,
                AppendMail = AppendMail,

                CanShowAddMetadataToHeader = this.CanShowAddMetadataToHeader,
                AddMetadataToHeader = _addMetadataToHeader,

                TargetFolderPathFormat = this.TargetFolderPathFormat,
                TargetFileNameFormat = this.TargetFileNameFormat,
                TargetFolderPathTemplate = this.TargetFolderPathTemplate,
                FileNameTemplate = this.FileNameTemplate,

                CanShowModifierScriptSection = CanShowModifierScriptSection,

                ShowIncludeHiddenFolders = ShowIncludeHiddenFolders,
                IncludeHiddenFolders = IncludeHiddenFolders,

                RemoveJournalingEnvelope = RemoveJournalingEnvelope,

                ModifierScriptFullName = ModifierScriptFullName,
                FieldsFileFullName = FieldsFileFullName,

                FilterFolderList = FilterFolderList,

                FolderSearch = FolderSearch,
                FolderList = FolderList,
                FolderSearchCriteria = FolderSearchCriteria,

                NativeSearchCriteria = NativeSearchCriteria,

                ItemSearch = ItemSearch,
                ItemSearchCriteria = ItemSearchCriteria,

                CanShowItemSearchSection = CanShowItemSearchSection,

                ShowMapiOpenRemoteStore = ShowMapiOpenRemoteStore,
                MapiOpenRemoteStore = MapiOpenRemoteStore,

                ShowRemoveJournalingEnvelope = ShowRemoveJournalingEnvelope,

                ShowTargetFolderPathFormat = ShowTargetFolderPathFormat,

                ShowProcessAllFolders = ShowProcessAllFolders,
                ShowSelectInFolderTree = ShowSelectInFolderTree,
                ShowFolderSearchQuery = ShowFolderSearchQuery,
                ShowNativeSearchQuery = ShowNativeSearchQuery,

                IsChecked_ProcessAllFolders = IsChecked_ProcessAllFolders,
                IsChecked_SelectInFolderTree = IsChecked_SelectInFolderTree,
                IsChecked_FolderSearchQuery = IsChecked_FolderSearchQuery,

                ShowNativeFilterSection = ShowNativeFilterSection,
                IsChecked_ProcessAll = IsChecked_ProcessAll,
                IsChecked_NativeDateFilter = IsChecked_NativeDateFilter,
                IsChecked_NativeSearchQuery = IsChecked_NativeSearchQuery,

                IsChecked_NativeAnyDate = IsChecked_NativeAnyDate,
                IsChecked_NativeSpecificDate = IsChecked_NativeSpecificDate,
                IsChecked_NativeDateRange = IsChecked_NativeDateRange,

                NativeDate = NativeDate,
                NativeDateFrom = NativeDateFrom,
                NativeDateTo = NativeDateTo,

                IsChecked_ProcessAllItems = IsChecked_ProcessAllItems,
                IsChecked_BasicSearch = this.IsChecked_BasicSearch,
                IsChecked_ItemSearchQuery = IsChecked_ItemSearchQuery,

                SkipDuplicates = SkipDuplicates,

                SkipUnpurged = SkipUnpurged,

                ScriptFileFullName = this.ScriptFileFullName,

                CanShowPythonScriptSection = CanShowPythonScriptSection,

                SaveIncrementalData = SaveIncrementalData,
                IncrementalProcessing = IncrementalProcessing,

                SearchAttachments = SearchAttachments,
                SearchInContainers = SearchInContainers,
                SearchFileMetadata = SearchFileMetadata,

                Tokenization = Tokenization,
                SmartCaseDetection = SmartCaseDetection,
                SearchListFile = SearchListFile,

                IsChecked_AnyDate = IsChecked_AnyDate,
                IsChecked_SpecificDate = IsChecked_SpecificDate,
                IsChecked_DateRange = IsChecked_DateRange,

                Date = Date,
                DateFrom = DateFrom,
                DateTo = DateTo,

                // Last File Locations
                LastSourceMailLocation_DiskImage = LastSourceMailLocation_DiskImage,
                LastSourceMailLocation_EML = LastSourceMailLocation_EML,
                LastSourceMailLocation_GoogleVault = LastSourceMailLocation_GoogleVault,
                LastSourceMailLocation_Maildir = LastSourceMailLocation_Maildir,
                LastSourceMailLocation_Mbox = LastSourceMailLocation_Mbox,
                LastSourceMailLocation_Mimecast = LastSourceMailLocation_Mimecast,
                LastSourceMailLocation_Msg = LastSourceMailLocation_Msg,
                LastSourceMailLocation_OLM = LastSourceMailLocation_OLM,
                LastSourceMailLocation_OST = LastSourceMailLocation_OST,
                LastSourceMailLocation_OtherFormat = LastSourceMailLocation_OtherFormat,
                LastSourceMailLocation_Proofpoint = LastSourceMailLocation_Proofpoint,
                LastSourceMailLocation_PST = LastSourceMailLocation_PST,
                LastSourceMailLocation_Thunderbird = LastSourceMailLocation_Thunderbird,

                LastTargetMailLocation_CSV = LastTargetMailLocation_CSV,
                LastTargetMailLocation_EML = LastTargetMailLocation_EML,
                LastTargetMailLocation_FreeForm = LastTargetMailLocation_FreeForm,
                LastTargetMailLocation_HTML = LastTargetMailLocation_HTML,
                LastTargetMailLocation_IMAP = LastTargetMailLocation_IMAP,
                LastTargetMailLocation_MAPI = LastTargetMailLocation_MAPI,
                LastTargetMailLocation_Mbox = LastTargetMailLocation_Mbox,
                LastTargetMailLocation_Msg = LastTargetMailLocation_Msg,
                LastTargetMailLocation_PDF = LastTargetMailLocation_PDF,
                LastTargetMailLocation_PlainText = LastTargetMailLocation_PlainText,
                LastTargetMailLocation_PST = LastTargetMailLocation_PST,
                LastTargetMailLocation_TSV = LastTargetMailLocation_TSV,
                LastTargetMailLocation_Thunderbird = LastTargetMailLocation_Thunderbird,
                LastTargetMailLocation_XML = LastTargetMailLocation_XML
            };
        }
    }
}
