/*
 * Collects the string keys used for settings, UI state, source and target format names and
 * progress fields as public constants on one static class, so code that uses them spells each key
 * one way. Each value repeats its identifier except PageMargins ("Margins"), UISource
 * ("UI-Source") and UITarget ("UI-Target"). No two constants share a value, so a stored string
 * maps back to at most one constant. Because the members are const, their text is compiled into
 * each caller, so a changed value takes effect only once callers are rebuilt. The region and
 * section comments only order the declarations; nothing in the class ties a key to a section.
 */
using System;
using System.Collections.Generic;

namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// List of configuration constants used to write/read INI properties, generate notifications
    /// </summary>
    public static class CC 
    {
        #region INI

        /// <summary>
        /// The INI region that starts here runs to the UI tags; it only groups declarations and has
        /// no effect on the values.
        /// </summary>
        public const string INI = "INI";

        // App
        public const string App = "App";

        /// <summary>
        /// CheckSoftwareUpdates and CheckAppUpdate are two separate keys; a value stored under one
        /// is never found by a lookup with the other.
        /// </summary>
        public const string CheckSoftwareUpdates = "CheckSoftwareUpdates";

        public const string CheckAppUpdate = "CheckAppUpdate";

        /// <summary>
        /// Not the same text as OpenLastProject further down; the two keys are independent, so use
        /// the one that matches the stored entry.
        /// </summary>
        public const string ReopenLastProjectOnStartup = "ReopenLastProjectOnStartup";

        public const string LicenseValidityWarning = "LicenseValidityWarning";

        public const string VersionLatest = "VersionLatest";

        public const string ProjectsFolderPath = "ProjectsFolderPath";

        public const string DisplayDate = "DisplayDate";

        public const string LogSilentExceptions = "LogSilentExceptions";

        /// <summary>
        /// CacheFolder, TempFolder and the later CacheTempRoot and BackupFolder are four separate
        /// keys, each naming its own folder setting.
        /// </summary>
        public const  string CacheFolder = "CacheFolder";

        public const string TempFolder = "TempFolder";

        public const string Use64BitMode = "Use64BitMode";

        /// <summary>
        /// Shares its name with the EmailHashValue enum in this namespace; inside CC the simple
        /// name resolves to this string, so code placed here must qualify the enum type.
        /// </summary>
        public const string EmailHashValue = "EmailHashValue";

        public const string AbortOnBadError = "AbortOnBadError";

        public const string UseFolderMapping = "UseFolderMapping";

        public const string UseStrictAccountOrigin = "UseStrictAccountOrigin";

        public const string CreateBackupOnFailure = "CreateBackupOnFailure";

        /// <summary>
        /// Bates, BatesNumberingScope, UseBatesNumbering, BatesCounter and BatesNumber are five
        /// distinct strings despite the shared prefix.
        /// </summary>
        public const string Bates = "Bates";

        public const string BatesNumberingScope = "BatesNumberingScope";

        public const string StartNumber= "StartNumber";

        // Editor
        public const string Editor = "Editor";

        /// <summary>
        /// FontName here and FontSize below shadow the enums of the same names inside CC, as
        /// EmailHashValue does.
        /// </summary>
        public const string FontName = "FontName";

        public const string FontSize = "FontSize";

        public const string FormatWrap = "FormatWrap";

        // Filter
        public const string Filter = "Filter";

        /// <summary>
        /// Distinct from TokenizationFile further down; neither matches the other.
        /// </summary>
        public const string Tokenization = "Tokenization";

        public const string SmartCaseDetection = "SmartCaseDetection";

        public const string IncludeEmptyFolders = "IncludeEmptyFolders";

        public const string IncludeHiddenFolders = "IncludeHiddenFolders";

        /// <summary>
        /// MapiProcessOnlyEmails and ProcessOnlyEmails are separate keys, so a value under one is
        /// not reached through the other.
        /// </summary>
        public const string MapiProcessOnlyEmails = "MapiProcessOnlyEmails";

        public const string ProcessOnlyEmails = "ProcessOnlyEmails";

        /// <summary>
        /// DateFrom and DateTo are a pair of separate keys; DateRange further down is a third,
        /// unrelated string.
        /// </summary>
        public const string DateFrom = "DateFrom";

        public const string DateTo = "DateTo";

        /// <summary>
        /// Also shadows the Duplicates enum of this namespace inside CC.
        /// </summary>
        public const string Duplicates = "Duplicates";

        public const string MaxSearchSize = "MaxSearchSize";

        public const string MinImageSize = "MinImageSize";

        public const string Options = "Options";

        // GUI
        public const string MaxConcurrentSessions= "MaxConcurrentSessions";

        /// <summary>
        /// ProjectNameTemplate and ProjectCounterStart mirror SessionNameTemplate and
        /// SessionCounterStart below; each is its own key.
        /// </summary>
        public const string ProjectNameTemplate = "ProjectNameTemplate";

        public const string ProjectCounterStart = "ProjectCounterStart";

        public const string SessionNameTemplate = "SessionNameTemplate";

        /// <summary>
        /// AlwaysSessionCounterStartFromOne, ResetSessionCounter and SessionCounterStart are three
        /// separate keys for the session counter.
        /// </summary>
        public const string AlwaysSessionCounterStartFromOne = "AlwaysSessionCounterStartFromOne";

        public const string ResetSessionCounter = "ResetSessionCounter";

        public const string SessionCounterStart = "SessionCounterStart";

        /// <summary>
        /// Not the same text as ReopenLastProjectOnStartup above; the two keys are independent.
        /// </summary>
        public const string OpenLastProject = "OpenLastProject";

        public const string PreserveSourcePst = "PreserveSourcePst";

        /// <summary>
        /// MboxExt differs from the Mbox format name, so comparing a format string with MboxExt
        /// never matches.
        /// </summary>
        public const string MboxExt = "MboxExt";

        public const string PDF = "PDF";

        /// <summary>
        /// Shadows the Compression enum inside CC, as DisplayMode on the next key does for its
        /// enum.
        /// </summary>
        public const string Compression = "Compression";

        public const string DisplayMode = "DisplayMode";

        public const string PageOrientation = "PageOrientation";

        /// <summary>
        /// The value is "Margins", not "PageMargins"; a lookup through this constant uses
        /// "Margins", so searching stored data for the identifier's text finds nothing.
        /// </summary>
        public const string PageMargins = "Margins";

        public const string PaperSize = "PaperSize";

        /// <summary>
        /// Project, LastProjectPath and RecentProjects are three separate keys.
        /// </summary>
        public const string Project = "Project";

        public const string LastProjectPath = "LastProjectPath";

        // UI
        public const string GUI = "GUI";

        /// <summary>
        /// WindowLeft, WindowTop, WindowWidth and WindowHeight are four separate keys, one for each
        /// edge or dimension of the window rectangle.
        /// </summary>
        public const string WindowLeft = "WindowLeft";

        public const string WindowTop = "WindowTop";

        public const string WindowWidth = "WindowWidth";
         
        public const string WindowHeight = "WindowHeight";

        public const string WindowState = "WindowState";

        public const string Zoom = "Zoom";

        public const string HasRestarted = "HasRestarted";

        /// <summary>
        /// Splitter, SessionsWidth and SettingsWidth are separate keys.
        /// </summary>
        public const string Splitter = "Splitter";
         
        public const string SessionsWidth = "SessionsWidth";

        public const string SettingsWidth = "SettingsWidth";

        /// <summary>
        /// RecentProjects and RecentFiles are distinct strings.
        /// </summary>
        public const string RecentProjects ="RecentProjects";

        public const string RecentFiles = "RecentFiles";

        // Metadata
        public const string FileVersion = "FileVersion";

        public const string Description = "Description";

        /// <summary>
        /// Distinct from PdfKeywords further down.
        /// </summary>
        public const string Keywords = "Keywords";

        // Case & Custodian
        public const string Case = "Case";

        public const string CaseName = "CaseName";

        /// <summary>
        /// CaseId, EvidenceId and LabId are three unrelated strings.
        /// </summary>
        public const string CaseId = "CaseId";

        public const string EvidenceId = "EvidenceId";

        public const string CaseDate = "CaseDate";

        public const string CaseLocation = "CaseLocation";

        public const string CaseDescription = "CaseDescription";

        public const string LabId = "LabId";

        public const string CustodianName = "CustodianName";

        public const string CustodianInitials = "CustodianInitials";

        public const string CustodianContact = "CustodianContact";

        public const string InvestigatorName = "InvestigatorName";

        /// <summary>
        /// InvestigatorContactDetails and InvestigatorContact are two different values; a lookup
        /// must use the one whose text matches the stored entry, as neither finds the other.
        /// </summary>
        public const string InvestigatorContactDetails = "InvestigatorContactDetails";
        public const string InvestigatorContact = "InvestigatorContact";

        public const string Notes = "Notes";

        public const string UseBatesNumbering = "UseBatesNumbering";

        public const string BatesCounter = "BatesCounter";

        public const string BatesNumber = "BatesNumber";

        public const string NumberOfDigits = "NumberOfDigits";

        public const string Prefix = "Prefix";

        public const string Suffix = "Suffix";

        public const string Stemming = "Stemming";

        /// <summary>
        /// Distinct from Tokenization above.
        /// </summary>
        public const string TokenizationFile = "TokenizationFile";

        public const string SearchList = "SearchList";

        public const string SessionList = "SessionList";



        #endregion INI

        /*
         * UI TAGS
         */

        public const string UI = "UI";

        /// <summary>
        /// ShowSessionList and SessionList are separate strings; this one sits in the UI tags, the
        /// other in the INI region.
        /// </summary>
        public const string ShowSessionList = "ShowSessionList";

        public const string SelectedSessionIndex = "SelectedSessionIndex";

        /// <summary>
        /// Three separate expansion keys follow, one each for source, target and filter settings.
        /// </summary>
        public const string IsSourceSettingsExpandedOnStart = "IsSourceSettingsExpandedOnStart";

        public const string IsTargetSettingsExpandedOnStart = "IsTargetSettingsExpandedOnStart";

        public const string IsFilterSettingsExpandedOnStart = "IsFilterSettingsExpandedOnStart";

        /*
         * INI TAGS
         */

        public const string AppVersion = "AppVersion";

        public const string BackupFolder = "BackupFolder";

        public const string CacheTempRoot = "CacheTempRoot";

        public const string CloneFileHandleSizeLimit = "CloneFileHandleSizeLimit";

        public const string DateRange = "DateRange";

        public const string LocalTimeZoneName = "LocalTimeZoneName";

        public const string LogPipe = "LogPipe";

        public const string NoProgress = "NoProgress";

        public const string SessionName = "SessionName";

        public const string SessionUID = "SessionUID";

        /// <summary>
        /// FolderList and FilterFolderList are separate keys.
        /// </summary>
        public const string FolderList = "FolderList";

        /// <summary>
        /// FolderSearch, ItemSearch and NativeSearch each have a companion key with a Criteria
        /// suffix; all six strings are distinct.
        /// </summary>
        public const string FolderSearch = "FolderSearch";

        public const string FolderSearchCriteria = "FolderSearchCriteria";

        public const string GmailQueryLimit = "GmailQueryLimit";

        /// <summary>
        /// IncludeSpamTrash matches no CommonSearchTerm member name; SkipSpamTrash there is a
        /// different string.
        /// </summary>
        public const string IncludeSpamTrash = "IncludeSpamTrash";

        public const string IncrementalProcessing = "IncrementalProcessing";

        public const string ItemSearch = "ItemSearch";

        public const string ItemSearchCriteria = "ItemSearchCriteria";

        public const string NativeSearch = "NativeSearch";

        public const string NativeSearchCriteria = "NativeSearchCriteria";

        public const string MapiOpenRemoteStore = "MapiOpenRemoteStore";

        public const string RemoveJournalingEnvelope = "RemoveJournalingEnvelope";

        /// <summary>
        /// Script differs from FolderScript, ItemScript and NativeScript, which are separate keys.
        /// </summary>
        public const string Script = "Script";

        public const string SaveIncrementalData = "SaveIncrementalData";

        public const string SearchAttachments = "SearchAttachments";

        public const string SearchFileMetadata = "SearchFileMetadata";

        public const string SearchInContainers = "SearchInContainers";

        public const string Threading = "Threading";

        public const string FilterFolderList = "FilterFolderList";

        public const string Modify = "Modify";

        public const string AddMetadataToHeader = "AddMetadataToHeader";

        /// <summary>
        /// The four Mapi-prefixed keys from here on are independent strings.
        /// </summary>
        public const string MapiFixHeaderErrors = "MapiFixHeaderErrors";

        public const string MapiSaveTNEFasWinmail = "MapiSaveTNEFasWinmail";

        public const string MapiUseRFC1521Converter = "MapiUseRFC1521Converter";

        public const string MapiUseTNEFConverter = "MapiUseTNEFConverter";

        public const string ShrinkIfBiggerThan = "ShrinkIfBiggerThan";

        /// <summary>
        /// Format and Template keys come in pairs for file name and folder path; all four are
        /// distinct.
        /// </summary>
        public const string TargetFileNameFormat = "TargetFileNameFormat";

        public const string TargetFileNameTemplate = "TargetFileNameTemplate";

        public const string TargetFolderPathFormat = "TargetFolderPathFormat";

        public const string TargetFolderPathTemplate = "TargetFolderPathTemplate";

        public const string Monitor = "Monitor";

        public const string ErrorLog = "ErrorLog";

        public const string PrintToStdOut = "PrintToStdOut";

        public const string ProgressLog = "ProgressLog";


        /// <summary>
        /// available in GUI
        /// </summary>
        public const string FileStandard = "FileStandard";

        /// <summary>
        /// available in GUI
        /// </summary>
        public const string PdfAuthor = "PdfAuthor";

        /// <summary>
        /// available in GUI
        /// </summary>
        public const string PdfTitle = "PdfTitle";

        /// <summary>
        /// available in GUI
        /// </summary>
        public const string PdfSubject = "PdfSubject";

        /// <summary>
        /// available in GUI
        /// </summary>
        public const string PdfKeywords = "PdfKeywords";

        /// <summary>
        /// available in GUI
        /// </summary>
        public const string HeaderTextLeft = "HeaderTextLeft";

        /// <summary>
        /// available in GUI
        /// </summary>
        public const string HeaderTextRight = "HeaderTextRight";

        /// <summary>
        /// available in GUI
        /// </summary>
        public const string FooterTextLeft = "FooterTextLeft";

        /// <summary>
        /// available in GUI
        /// </summary>
        public const string FooterTextRight = "FooterTextRight";

        // allows pdf cloud attachments to be downloaded in pdf
        public const string AllowRemoteContent = "AllowRemoteContent";

        /// <summary>
        /// AllowEmbeddedAttachments, AllowEmbeddedFonts and AllowRemoteContent are separate keys.
        /// </summary>
        public const string AllowEmbeddedAttachments = "AllowEmbeddedAttachments";

        public const string AllowEmbeddedFonts = "AllowEmbeddedFonts";

        /// <summary>
        /// AllowCopying, AllowEditing and AllowPrinting are three independent keys, and
        /// PasswordOwner and PasswordUser are two more.
        /// </summary>
        public const string AllowCopying = "AllowCopying";
        public const string AllowEditing = "AllowEditing";
        public const string AllowPrinting = "AllowPrinting";
        public const string PasswordOwner = "PasswordOwner";
        public const string PasswordUser = "PasswordUser";
        /// <summary>
        /// Source and Target hold the plain words, while UISource and UITarget hold the hyphenated
        /// "UI-Source" and "UI-Target".
        /// </summary>
        public const string Source = "Source";
        public const string AltFileExt = "AltFileExt";
        public const string AuthTokenFile = "AuthTokenFile";

        /// <summary>
        /// MapiPst, MapiStore and PST are three different strings.
        /// </summary>
        public const string MapiPst = "MapiPst";

        public const string FileStore = "FileStore";

        public const string Format = "Format";

        public const string ImapConfig = "ImapConfig";

        public const string IncludeSubfolders = "IncludeSubfolders";

        public const string MapiProfile = "MapiProfile";

        public const string MapiStore = "MapiStore";

        public const string Namespace = "Namespace";

        /// <summary>
        /// PstPassword, ZipPassword, Password, PasswordOwner and PasswordUser are five distinct
        /// keys.
        /// </summary>
        public const string PstPassword = "PstPassword";

        public const string ZipPassword = "ZipPassword";

        public const string Password = "Password";

        public const string RootLocation = "RootLocation";

        public const string UserEmailAddress = "UserEmailAddress";

        public const string Target = "Target";

        public const string AppendMail = "AppendMail";

        public const string CreateIndex= "CreateIndex";
      
        /// <summary>
        /// FieldsFileName, FileName and Fields are separate strings.
        /// </summary>
        public const string FieldsFileName = "FieldsFileName";

        public const string FileName = "FileName";

        public const string LimitPstFileSize = "LimitPstFileSize";

        public const string Template = "Template";

        public const string CloudAttachmentLocation = "CloudAttachmentLocation";

        public const string MimecastDownload = "MimecastDownload";

        public const string HasDelegateAddress = "HasDelegateAddress";

        public const string HasNamespace = "HasNamespace";

        public const string FolderScript = "FolderScript";

        public const string ItemScript = "ItemScript";

        public const string NativeScript = "NativeScript";

        public const string ProcessAll = "ProcessAll";

        public const string ItemSkip = "ItemSkip";

        /// <summary>
        /// Same text as the CommonSearchTerm.SkipDuplicates member name, so that enum value's
        /// ToString() equals this constant; SkipUnpurged on the next key pairs with
        /// CommonSearchTerm.SkipUnpurged the same way.
        /// </summary>
        public const string SkipDuplicates = "SkipDuplicates";

        public const string SkipUnpurged = "SkipUnpurged";

        /// <summary>
        /// Skip, Process, ProcessAll and ItemSkip are four distinct strings.
        /// </summary>
        public const string Skip = "Skip";

        public const string Process = "Process";

        /// <summary>
        /// Python32 and Python64 are two separate keys.
        /// </summary>
        public const string Python32 = "Python32";

        public const string Python64 = "Python64";

        /*
        * FORMATS
        */
        public const string UISource = "UI-Source";

        /// <summary>
        /// Equals the ToString() of any enum member named None, such as DirectoryError.None, since
        /// Enum.ToString returns the member name.
        /// </summary>
        public const string None = "None";

        public const string DBX = "DBX"; ///<summary>Outlook Express .DBX files</summary>

        public const string DiskImage = "DiskImage";

        public const string EML = "EML";///<summary>MIME .EML files</summary>

        public const string EMLX = "EMLX"; ///<summary>Apple Mail .emlx files</summary>

        public const string Gmail = "Gmail";

        /// <summary>
        /// IMAP and ImapConfig are different strings.
        /// </summary>
        public const string IMAP = "IMAP";///<summary>Remote IMAP server</summary>

        public const string Maildir = "Maildir"; ///<summary>Unix Maildir mailboxes</summary>

        /// <summary>
        /// MAPI, MapiMsg, MapiPst and MapiStore are all distinct texts.
        /// </summary>
        public const string MAPI = "MAPI"; ///<summary>A local MAPI mail store</summary>

        public const string MapiMsg = "MapiMsg"; ///<summary>Outlook .msg items</summary>

        public const string Mbox = "Mbox";///<summary>Unix/BSD/Linux Mbox files (including TB and SM)</summary>

        public const string Microsoft365 = "Microsoft365";

        /// <summary>
        /// Msg and MapiMsg are separate format strings.
        /// </summary>
        public const string Msg = "Msg";///<summary>Rebol Msg format</summary>

        public const string OLM = "OLM"; ///<summary>MAC Outlook .olm files</summary>

        public const string OST = "OST";///<summary>Outlook .ost files</summary>

        public const string OtherFormat = "OtherFormat"; ///<summary> Wrapper around various formats (see definiton in Model/OtherFormat.cs)</summary>

        /// <summary>
        /// Outlook365 and Microsoft365 are distinct values.
        /// </summary>
        public const string Outlook365 = "Outlook365";///<summary>Formerly Office365</summary>

        public const string PST = "PST"; ///<summary>Outlook .pst files</summary>

        /// <summary>
        /// SeaMonkey and Thunderbird are different strings even though both summaries call them the
        /// same format, so a check for one does not match the other.
        /// </summary>
        public const string SeaMonkey = "SeaMonkey";///<summary>Same as Thunderbird</summary>

        public const string Takeout = "Takeout";

        public const string Thunderbird = "Thunderbird";///<summary>Same as Seamonkey</summary>

        /// <summary>
        /// Holds "UI-Target" with a hyphen, unlike the plain Target key.
        /// </summary>
        public const string UITarget = "UI-Target";

        /// <summary>
        /// CSV and CsvExcel, like TSV and TsvExcel, are separate format strings.
        /// </summary>
        public const string CSV = "CSV";///<summary>Comma separated values. To help identify Msg classes and priority    </summary>

        public const string CsvExcel = "CsvExcel"; ///<summary>Excel friendly CSV - uses an id for linked attachments</summary>

        public const string FreeForm = "FreeForm"; ///<summary>Free form XML - user defined tags and fields</summary>

        public const string GoogleVault = "GoogleVault"; ///<summary>GoogleVault XML variant</summary>

        public const string HTML = "HTML";///<summary>Use for local or web publishing</summary>

        /// <summary>
        /// Mimecast differs from MimecastDownload.
        /// </summary>
        public const string Mimecast = "Mimecast";///<summary>Mimecast XML variant</summary>

        public const string PlainText = "PlainText"; ///<summary> Plain text - scrubbed for inspection or goes a great fulltext search</summary>

        public const string Proofpoint = "Proofpoint"; ///<summary> Proofpoint XML variant</summary>

        public const string TSV = "TSV";///<summary>Tab separated values. To help identify Msg classes and priority</summary>

        public const string TsvExcel = "TsvExcel";///<summary>Excel friendly TSV - uses an id for linked attachments. Keywords and description for message classes</summary>

        public const string XML = "XML";///<summary>stand XML</summary>

        /// <summary>
        /// OAuth, ClientID, ClientSecret, RedirectUrl and UserAgent are separate keys.
        /// </summary>
        public const string OAuth = "OAuth";

        public const string ClientID = "ClientID";

        public const string ClientSecret = "ClientSecret";

        public const string RedirectUrl = "RedirectUrl";
        public const string UserAgent = "UserAgent";

        /// <summary>
        /// Progress differs from ProgressLog and PercentProcessed.
        /// </summary>
        public const string Progress = "Progress";

        public const string TotalItems = "TotalItems";

        public const string SourceSize = "SourceSize";

        public const string PercentProcessed = "PercentProcessed";

        public const string BytesProcessed = "BytesProcessed";

        public const string ItemName = "ItemName";

        public const string ItemsPerSecond = "ItemsPerSecond";

        /// <summary>
        /// ItemsProcessed, ItemsCompleted, ItemsSkipped and ItemsFailed are four separate keys.
        /// </summary>
        public const string ItemsProcessed = "ItemsProcessed";

        public const string ItemsCompleted = "ItemsCompleted";

        public const string ItemsSkipped = "ItemsSkipped";

        public const string ItemsFailed = "ItemsFailed";

        public const string FolderName ="FolderName";

        public const string FolderSize= "FolderSize";

        public const string FolderItems = "FolderItems";

        public const string FolderProcessed = "FolderProcessed";

        public const string FolderPercent = "FolderPercent";

        public const string FolderBytesProcessed= "FolderBytesProcessed";

        public const string FoldersProcessed = "FoldersProcessed";

        public const string FoldersCompleted = "FoldersCompleted";

        public const string FoldersFailed = "FoldersFailed";

        /// <summary>
        /// FoldersSkipped has four suffixed variants, Filter, Incremental, Invalid and Unprocessed,
        /// each its own key; the Items keys below follow the same pattern.
        /// </summary>
        public const string FoldersSkipped = "FoldersSkipped";

        public const string FoldersSkippedFilter = "FoldersSkippedFilter";

        public const string FoldersSkippedIncremental = "FoldersSkippedIncremental";

        public const string FoldersSkippedInvalid = "FoldersSkippedInvalid";

        public const string FoldersSkippedUnprocessed = "FoldersSkippedUnprocessed";

        public const string ItemsSkippedFilter = "ItemsSkippedFilter";

        public const string ItemsSkippedIncremental = "ItemsSkippedIncremental";

        public const string ItemsSkippedInvalid = "ItemsSkippedInvalid";

        public const string ItemsSkippedUnprocessed = "ItemsSkippedUnprocessed";

        /// <summary>
        /// Has no Items or Folders prefix, so it matches neither ItemsSkippedUnprocessed nor
        /// FoldersSkippedUnprocessed.
        /// </summary>
        public const string SkippedUnprocessed = "SkippedUnprocessed";

        /// <summary>
        /// ErrorSource, ErrorTarget and ErrorOther are three separate keys.
        /// </summary>
        public const string ErrorSource = "ErrorSource";

        public const string ErrorTarget = "ErrorTarget";

        public const string ErrorOther = "ErrorOther";

        /// <summary>
        /// ElapsedTime, SecondsRemaining and BytesPerSecond are separate keys.
        /// </summary>
        public const string ElapsedTime = "ElapsedTime";

        public const string SecondsRemaining = "SecondsRemaining";

        public const string BytesPerSecond = "BytesPerSecond";

        public const string MailStoreName = "MailStoreName";

        public const string SessionStatus = "SessionStatus";

        public const string TargetMailLocationLink = "TargetMailLocationLink";

        public const string Info = "Info";

        /// <summary>
        /// Fields differs from FieldsFileName.
        /// </summary>
        public const string Fields = "Fields";
    }
}
