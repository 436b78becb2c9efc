/*
 * Names the sections and keys of the settings, project, session and progress data as lowercase
 * compile-time string constants. Regions follow the App.ini, Gui.ini, Project.ini, UI.ini and
 * Session.ini titles, then target paths, logging, PDF output, source and target options, scripts,
 * per-format section names, OAuth, progress counters and info. A section-like name usually sits
 * just before the keys on its topic, such as Progress followed by one key per ProgressData field.
 * The class holds no state and no methods, only text.
 */
namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// Being const, each value is copied into its callers when they compile, so code in another
    /// assembly keeps the old text until it is rebuilt. Every value is lowercase, so a lookup made
    /// with different casing only matches if the comparison ignores case. Several names here repeat
    /// enum type names from Enums.cs. Inside LC a simple name such as MaxSearchSize means the
    /// constant, and the enum needs qualifying.
    /// </summary>
    public static class LC
    {
        #region Generic
        /// <summary>
        /// The value carries no leading dot, so joining App, a dot and INI gives app.ini, the form
        /// used in the region titles.
        /// </summary>
        public const string INI = "ini";
        #endregion

        #region App.ini
        public const string App = "app";
        /// <summary>
        /// CheckSoftwareUpdates and CheckAppUpdate, and later ReopenLastProjectOnStartup and
        /// OpenLastProject, are separate strings. Renaming or retyping one leaves the other
        /// unchanged, and text stored under one is not found through the other.
        /// </summary>
        public const string CheckSoftwareUpdates = "checksoftwareupdates";
        public const string CheckAppUpdate = "checkappupdate";
        public const string ReopenLastProjectOnStartup = "reopenlastprojectonstartup";
        public const string LicenseValidityWarning = "licensevaliditywarning";
        public const string VersionLatest = "versionlatest";
        public const string ProjectsFolderPath = "projectsfolderpath";
        public const string DisplayDate = "displaydate";
        public const string LogSilentExceptions = "logsilentexceptions";
        public const string CacheFolder = "cachefolder";
        public const string TempFolder = "tempfolder";
        public const string Use64BitMode = "use64bitmode";
        public const string EmailHashValue = "emailhashvalue";
        public const string AbortOnBadError = "abortonbaderror";
        public const string UseFolderMapping = "usefoldermapping";
        public const string UseStrictAccountOrigin = "usestrictaccountorigin";
        public const string CreateBackupOnFailure = "createbackuponfailure";
        /// <summary>
        /// Bates here and UseBatesNumbering, BatesCounter and BatesNumber in the Project.ini region
        /// are four different texts. StartNumber follows Bates, and NumberOfDigits, Prefix and
        /// Suffix follow BatesNumber.
        /// </summary>
        public const string Bates = "bates";
        public const string BatesNumberingScope = "batesnumberingscope";
        public const string StartNumber = "startnumber";
        public const string Editor = "editor";
        public const string FontName = "fontname";
        public const string FontSize = "fontsize";
        public const string FormatWrap = "formatwrap";
        public const string Filter = "filter";
        public const string Tokenization = "tokenization";
        public const string SmartCaseDetection = "smartcasedetection";
        public const string IncludeEmptyFolders = "includeemptyfolders";
        public const string IncludeHiddenFolders = "includehiddenfolders";
        /// <summary>
        /// MapiProcessOnlyEmails and ProcessOnlyEmails differ only by the mapi prefix. They must
        /// stay distinct texts, or the two would address the same setting.
        /// </summary>
        public const string MapiProcessOnlyEmails = "mapiprocessonlyemails";
        public const string ProcessOnlyEmails = "processonlyemails";
        public const string DateFrom = "datefrom";
        public const string DateTo = "dateto";
        public const string Duplicates = "duplicates";
        /// <summary>
        /// These two share their names with the MaxSearchSize and MinImageSize enums. The enum
        /// members (_64K, _1M and so on) are a separate matter from this key text.
        /// </summary>
        public const string MaxSearchSize = "maxsearchsize";
        public const string MinImageSize = "minimagesize";
        public const string Options = "options";
        public const string MaxConcurrentSessions = "maxconcurrentsessions";
        public const string ProjectNameTemplate = "projectnametemplate";
        /// <summary>
        /// ProjectCounterStart, SessionCounterStart, ResetSessionCounter and
        /// AlwaysSessionCounterStartFromOne are four independent keys with no shared prefix, so a
        /// search for one name does not turn up the others.
        /// </summary>
        public const string ProjectCounterStart = "projectcounterstart";
        public const string SessionNameTemplate = "sessionnametemplate";
        public const string AlwaysSessionCounterStartFromOne = "alwayssessioncounterstartfromone";
        public const string ResetSessionCounter = "resetsessioncounter";
        public const string SessionCounterStart = "sessioncounterstart";
        public const string OpenLastProject = "openlastproject";
        public const string PreserveSourcePst = "preservesourcepst";
        public const string MboxExt = "mboxext";
        public const string Compression = "compression";
        public const string DisplayMode = "displaymode";
        public const string PageOrientation = "pageorientation";
        /// <summary>
        /// Unlike its neighbours, the text here, margins, does not match the constant's name. A
        /// search for pagemargins will not find it.
        /// </summary>
        public const string PageMargins = "margins";
        public const string PaperSize = "papersize";
        #endregion
        #region Gui.ini
        /// <summary>
        /// Project and GUI are placed under the Gui.ini title, while ProjectsFolderPath sits under
        /// App.ini. Regions are the only grouping, since the class has no nesting.
        /// </summary>
        public const string Project = "project";
        public const string LastProjectPath = "lastprojectpath";
        public const string GUI = "gui";
        public const string WindowLeft = "windowleft";
        public const string WindowTop = "windowtop";
        public const string WindowWidth = "windowwidth";
        public const string WindowHeight = "windowheight";
        public const string WindowState = "windowstate";
        public const string Zoom = "zoom";
        public const string HasRestarted = "hasrestarted";
        public const string Splitter = "splitter";
        public const string SessionsWidth = "sessionswidth";
        public const string SettingsWidth = "settingswidth";
        public const string RecentProjects = "recentprojects";
        public const string RecentFiles = "recentfiles";
        #endregion
        #region Project.ini
        public const string FileVersion = "fileversion";
        public const string Description = "description";
        public const string Keywords = "keywords";
        public const string Case = "case";
        public const string CaseName = "casename";
        public const string CaseId = "caseid";
        public const string EvidenceId = "evidenceid";
        public const string CaseDate = "casedate";
        public const string CaseLocation = "caselocation";
        public const string CaseDescription = "casedescription";
        public const string LabId = "labid";
        public const string CustodianName = "custodianname";
        public const string CustodianInitials = "custodianinitials";
        public const string CustodianContact = "custodiancontact";
        public const string InvestigatorName = "investigatorname";
        public const string InvestigatorContactDetails = "investigatorcontactdetails";
        /// <summary>
        /// InvestigatorContactDetails and InvestigatorContact are both defined with different
        /// texts, and they are not aliases of each other.
        /// </summary>
        public const string InvestigatorContact = "investigatorcontact";
        public const string Notes = "notes";
        public const string UseBatesNumbering = "usebatesnumbering";
        public const string BatesCounter = "batescounter";
        public const string BatesNumber = "batesnumber";
        public const string NumberOfDigits = "numberofdigits";
        public const string Prefix = "prefix";
        public const string Suffix = "suffix";
        public const string Stemming = "stemming";
        public const string TokenizationFile = "tokenizationfile";
        public const string SearchList = "searchlist";
        public const string SessionList = "sessionlist";
        #endregion
        #region UI.ini
        public const string UI = "ui";
        public const string ShowSessionList = "showsessionlist";
        public const string SelectedSessionIndex = "selectedsessionindex";
        public const string IsSourceSettingsExpandedOnStart = "issourcesettingsexpandedonstart";
        public const string IsTargetSettingsExpandedOnStart = "istargetsettingsexpandedonstart";
        public const string IsFilterSettingsExpandedOnStart = "isfiltersettingsexpandedonstart";
        #endregion
        #region Session.ini
        /// <summary>
        /// ItemSearch, FolderSearch and NativeSearch each have a Criteria partner with its own
        /// text. Script here is separate from FolderScript, ItemScript and NativeScript in the
        /// ProcessAll region.
        /// </summary>
        public const string AppVersion = "appversion";
        public const string BackupFolder = "backupfolder";
        public const string CacheTempRoot = "cachetemproot";
        public const string CloneFileHandleSizeLimit = "clonefilehandlesizelimit";
        public const string DateRange = "daterange";
        public const string LocalTimeZoneName = "localtimezonename";
        public const string LogPipe = "logpipe";
        public const string NoProgress = "noprogress";
        public const string SessionName = "sessionname";
        public const string SessionUID = "sessionuid";
        public const string Buffer = "buffer";
        public const string FolderList = "folderlist";
        public const string FolderSearch = "foldersearch";
        public const string FolderSearchCriteria = "foldersearchcriteria";
        public const string GmailQueryLimit = "gmailquerylimit";
        public const string IncludeSpamTrash = "includespamtrash";
        public const string IncrementalProcessing = "incrementalprocessing";
        public const string ItemSearch = "itemsearch";
        public const string ItemSearchCriteria = "itemsearchcriteria";
        public const string NativeSearch = "nativesearch";
        public const string NativeSearchCriteria = "nativesearchcriteria";
        public const string MapiOpenRemoteStore = "mapiopenremotestore";
        public const string RemoveJournalingEnvelope = "removejournalingenvelope";
        public const string Script = "script";
        public const string SaveIncrementalData = "saveincrementaldata";
        public const string SearchAttachments = "searchattachments";
        public const string SearchFileMetadata = "searchfilemetadata";
        public const string SearchInContainers = "searchincontainers";
        public const string Threading = "threading";
        /// <summary>
        /// FilterFolderList is a different text from Filter in the App.ini region, so the two never
        /// collide.
        /// </summary>
        public const string FilterFolderList = "filterfolderlist";
        #endregion
        #region Modification
        public const string Modify = "modify";
        public const string AddMetadataToHeader = "addmetadatatoheader";
        public const string MapiFixHeaderErrors = "mapifixheadererrors";
        public const string MapiSaveTNEFasWinmail = "mapisavetnefaswinmail";
        public const string MapiUseRFC1521Converter = "mapiuserfc1521converter";
        public const string MapiUseTNEFConverter = "mapiusetnefconverter";
        public const string ShrinkIfBiggerThan = "shrinkifbiggerthan";
        #endregion
        #region TargetPathSetup
        /// <summary>
        /// These keys sit beside the TargetFileNameFormat and TargetFolderPathFormat enums. Both
        /// enums have a Template member, which the two Template keys here pair with by name.
        /// </summary>
        public const string TargetFileNameFormat = "targetfilenameformat";
        public const string TargetFileNameTemplate = "targetfilenametemplate";
        public const string TargetFolderPathFormat = "targetfolderpathformat";
        public const string TargetFolderPathTemplate = "targetfolderpathtemplate";
        #endregion
        #region Logging
        public const string Monitor = "monitor";
        /// <summary>
        /// ErrorLog and ProgressLog hold the lowercase names of the SettingsPageTabs members of the
        /// same name, so a lowercased tab name equals these texts.
        /// </summary>
        public const string ErrorLog = "errorlog";
        public const string PrintToStdOut = "printtostdout";
        public const string ProgressLog = "progresslog";
        #endregion
        #region PDF (All MailFormats)
        /// <summary>
        /// The text pdf also equals MailFormat.PDF in lowercase, although it is kept here rather
        /// than in the format-name region further down.
        /// </summary>
        public const string PDF = "pdf";
        public const string FileStandard = "filestandard";
        public const string PdfAuthor = "pdfauthor";
        public const string PdfTitle = "pdftitle";
        public const string PdfSubject = "pdfsubject";
        public const string PdfKeywords = "pdfkeywords";
        public const string HeaderTextLeft = "headertextleft";
        public const string HeaderTextRight = "headertextright";
        public const string FooterTextLeft = "footertextleft";
        public const string FooterTextRight = "footertextright";
        public const string AllowRemoteContent = "allowremotecontent";
        public const string AllowEmbeddedAttachments = "allowembeddedattachments";
        public const string AllowEmbeddedFonts = "allowembeddedfonts";
        public const string AllowCopying = "allowcopying";
        public const string AllowEditing = "allowediting";
        public const string AllowPrinting = "allowprinting";
        public const string PasswordOwner = "passwordowner";
        public const string PasswordUser = "passworduser";
        #endregion
        #region Source
        public const string Source = "source";
        /// <summary>
        /// The constant is named AltFileExt, but its text is altfileextension, so the two cannot be
        /// derived from each other.
        /// </summary>
        public const string AltFileExt = "altfileextension";
        public const string AuthTokenFile = "authtokenfile";
        /// <summary>
        /// Its text matches MailFormat.MapiPst in lowercase, though it sits in this region rather
        /// than with the other format names.
        /// </summary>
        public const string MapiPst = "mapipst";
        public const string FileStore = "filestore";
        public const string Format = "format";
        public const string ImapConfig = "imapconfig";
        public const string IncludeSubfolders = "includesubfolders";
        public const string MapiProfile = "mapiprofile";
        public const string MapiStore = "mapistore";
        public const string Namespace = "namespace";
        /// <summary>
        /// PstPassword, ZipPassword and Password are three distinct keys. PasswordOwner and
        /// PasswordUser in the PDF region are two more.
        /// </summary>
        public const string PstPassword = "pstpassword";
        public const string ZipPassword = "zippassword";
        public const string Password = "password";
        public const string RootLocation = "rootlocation";
        public const string UserEmailAddress = "useremailaddress";
        #endregion
        #region Target
        public const string Target = "target";
        public const string AppendMail = "appendmail";
        public const string CreateIndex = "createindex";
        public const string FieldsFileName = "fieldsfilename";
        public const string FileName = "filename";
        /// <summary>
        /// The name matches the LimitPstFileSize enum, whose values run from NoLimit to _500G.
        /// </summary>
        public const string LimitPstFileSize = "limitpstfilesize";
        public const string Template = "template";
        #endregion
        #region Mimecast
        /// <summary>
        /// The key mimecast itself is defined in the format-name region, and these two keys add to
        /// it.
        /// </summary>
        public const string CloudAttachmentLocation = "cloudattachmentlocation";
        public const string MimecastDownload = "mimecastdownload";
        #endregion
        #region ProcessAll
        public const string HasDelegateAddress = "hasdelegateaddress";
        public const string HasNamespace = "hasnamespace";
        public const string FolderScript = "folderscript";
        public const string ItemScript = "itemscript";
        public const string NativeScript = "nativescript";
        public const string ProcessAll = "processall";
        public const string ItemSkip = "itemskip";
        public const string SkipDuplicates = "skipduplicates";
        public const string SkipUnpurged = "skipunpurged";
        public const string Skip = "skip";
        public const string Process = "process";
        public const string Python32 = "python32";
        public const string Python64 = "python64";
        #endregion
        #region Project Setting Sections
        /// <summary>
        /// UISource and UITarget are the only hyphenated values. Every other name in this region is
        /// a MailFormat member written in lowercase, for example MailFormat.CsvExcel gives
        /// csvexcel. MailFormat.Aid4Mail, AOL, JSON, Yahoo and HEADER_1 to HEADER_5 have no text
        /// anywhere in LC.
        /// </summary>
        public const string UISource = "ui-source";
        public const string None = "none";
        public const string DBX = "dbx";
        public const string DiskImage = "diskimage";
        public const string EML = "eml";
        public const string EMLX = "emlx";
        public const string Gmail = "gmail";
        public const string IMAP = "imap";
        public const string Maildir = "maildir";
        public const string MAPI = "mapi";
        public const string MapiMsg = "mapimsg";
        public const string Mbox = "mbox";
        public const string Microsoft365 = "microsoft365";
        public const string Msg = "msg";
        public const string OLM = "olm";
        public const string OST = "ost";
        public const string OtherFormat = "otherformat";
        public const string Outlook365 = "outlook365";
        public const string PST = "pst";
        public const string SeaMonkey = "seamonkey";
        public const string Takeout = "takeout";
        public const string Thunderbird = "thunderbird";
        public const string UITarget = "ui-target";
        public const string CSV = "csv";
        public const string CsvExcel = "csvexcel";
        public const string FreeForm = "freeform";
        public const string GoogleVault = "googlevault";
        public const string HTML = "html";
        public const string Mimecast = "mimecast";
        public const string PlainText = "plaintext";
        public const string Proofpoint = "proofpoint";
        public const string TSV = "tsv";
        public const string TsvExcel = "tsvexcel";
        public const string XML = "xml";
        #endregion
        #region Common Settings
        /// <summary>
        /// ClientID, ClientSecret, RedirectUrl and UserAgent follow OAuth and share no prefix with
        /// it.
        /// </summary>
        public const string OAuth = "oauth";
        public const string ClientID = "clientid";
        public const string ClientSecret = "clientsecret";
        public const string RedirectUrl = "redirecturl";
        public const string UserAgent = "useragent";
        #endregion
        #region Progress
        /// <summary>
        /// From TotalItems to SessionStatus, each key is a ProgressData field name lowercased and
        /// in the struct's field order. For example, the field FoldersSkippedIncremental gives
        /// foldersskippedincremental. A field added to ProgressData has no key until one is added
        /// here.
        /// </summary>
        public const string Progress = "progress";
        public const string TotalItems = "totalitems";
        public const string SourceSize = "sourcesize";
        public const string PercentProcessed = "percentprocessed";
        public const string BytesProcessed = "bytesprocessed";
        public const string ItemName = "itemname";
        public const string ItemsPerSecond = "itemspersecond";
        public const string ItemsProcessed = "itemsprocessed";
        public const string ItemsCompleted = "itemscompleted";
        public const string ItemsSkipped = "itemsskipped";
        public const string ItemsFailed = "itemsfailed";
        public const string FolderName = "foldername";
        public const string FolderSize = "foldersize";
        public const string FolderItems = "folderitems";
        public const string FolderProcessed = "folderprocessed";
        public const string FolderPercent = "folderpercent";
        public const string FolderBytesProcessed = "folderbytesprocessed";
        public const string FoldersProcessed = "foldersprocessed";
        public const string FoldersCompleted = "folderscompleted";
        public const string FoldersFailed = "foldersfailed";
        public const string FoldersSkipped = "foldersskipped";
        public const string FoldersSkippedFilter = "foldersskippedfilter";
        public const string FoldersSkippedIncremental = "foldersskippedincremental";
        public const string FoldersSkippedInvalid = "foldersskippedinvalid";
        public const string FoldersSkippedUnprocessed = "foldersskippedunprocessed";
        public const string ItemsSkippedFilter = "itemsskippedfilter";
        public const string ItemsSkippedIncremental = "itemsskippedincremental";
        public const string ItemsSkippedInvalid = "itemsskippedinvalid";
        public const string ItemsSkippedUnprocessed = "itemsskippedunprocessed";
        public const string SkippedUnprocessed = "skippedunprocessed";
        public const string ErrorSource = "errorsource";
        public const string ErrorTarget = "errortarget";
        public const string ErrorOther = "errorother";
        public const string ElapsedTime = "elapsedtime";
        public const string SecondsRemaining = "secondsremaining";
        public const string BytesPerSecond = "bytespersecond";
        public const string MailStoreName = "mailstorename";
        /// <summary>
        /// This shares its name with both the SessionStatus enum and the ProgressData.SessionStatus
        /// field, and its text is the field name lowercased.
        /// </summary>
        public const string SessionStatus = "sessionstatus";
        /// <summary>
        /// This key is the only one in the Progress region with no matching ProgressData field.
        /// </summary>
        public const string TargetMailLocationLink = "targetmaillocationlink";
        #endregion
        #region Info
        /// <summary>
        /// Info and Fields close the class. Fields is distinct from FieldsFileName in the Target
        /// region.
        /// </summary>
        public const string Info = "info";
        public const string Fields = "fields";
        #endregion

    }
}
