/*
 * Keeps application-wide settings in one shared view-model. The private constructor fills in
 * defaults and the option tables, and Get gives every caller the same instance, creating it on the
 * first call. Most settings are backing-field properties whose setters write the field and call
 * NotifyPropertyChanged only when the value really changes, so a bound view hears of each change
 * once. Two enum properties, TokenizationMode and CaseDetection, also set a matching bool.
 * Per-format last-used source and target locations are plain auto-properties, read and written
 * through four lookup methods keyed by MailFormat; these methods fold the Mapi variants into the
 * Msg and PST slots.
 */
using MVVM;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// The constructor is private, so instances come only through Get. The values the constructor
    /// assigns are the starting state of the one shared object.
    /// </summary>
    public class Aid4MailSettings_VM : Base_VM
    {

        /// <summary>
        /// Last-used source locations, one per source format. These are auto-properties, so
        /// assigning them calls no NotifyPropertyChanged. SaveLastSourceMailLocationFromFormat
        /// writes them and GetLastSourceMailLocationFromFormat reads them back. The constructor
        /// sets each one to an empty string except LastSourceMailLocation_DiskImage, which stays
        /// null until a DiskImage location is saved.
        /// </summary>
        public string LastSourceMailLocation_DBX { get; set; }
        public string LastSourceMailLocation_DiskImage { get; set; }
        public string LastSourceMailLocation_EML { get; set; }
        public string LastSourceMailLocation_EMLX { get; set; }
        public string LastSourceMailLocation_GoogleVault { get; set; }
        public string LastSourceMailLocation_Maildir { get; set; }
        public string LastSourceMailLocation_Mbox { get; set; }
        public string LastSourceMailLocation_Mimecast { get; set; }
        public string LastSourceMailLocation_Msg { get; set; }
        public string LastSourceMailLocation_OLM { get; set; }
        public string LastSourceMailLocation_OST { get; set; }
        public string LastSourceMailLocation_OtherFormat { get; set; }
        public string LastSourceMailLocation_Proofpoint { get; set; }
        public string LastSourceMailLocation_PST { get; set; }
        public string LastSourceMailLocation_SeaMonkey { get; set; }
        public string LastSourceMailLocation_Takeout { get; set; }
        public string LastSourceMailLocation_Thunderbird { get; set; }
        /// <summary>
        /// Last-used target locations, written and read the same way through the target pair of
        /// methods. LastTargetMailLocation_DBX is not assigned in the constructor and starts as
        /// null. LastTargetMailLocation_MAPI has no case in either target method, so it only
        /// changes when assigned directly.
        /// </summary>
        public string LastTargetMailLocation_CSV { get; set; }
        public string LastTargetMailLocation_DBX { get; set; }
        public string LastTargetMailLocation_EML { get; set; }
        public string LastTargetMailLocation_FreeForm { get; set; }
        public string LastTargetMailLocation_HTML { get; set; }
        public string LastTargetMailLocation_IMAP { get; set; }
        public string LastTargetMailLocation_MAPI { get; set; }
        public string LastTargetMailLocation_Mbox { get; set; }
        public string LastTargetMailLocation_Msg { get; set; }
        public string LastTargetMailLocation_PDF { get; set; }
        public string LastTargetMailLocation_PlainText { get; set; }
        public string LastTargetMailLocation_PST { get; set; }
        public string LastTargetMailLocation_SeaMonkey { get; set; }
        public string LastTargetMailLocation_TSV { get; set; }
        public string LastTargetMailLocation_Thunderbird { get; set; }
        public string LastTargetMailLocation_XML { get; set; }
        /// <summary>
        /// Not assigned in the constructor and not touched by the lookup methods, so it holds null
        /// until something sets it.
        /// </summary>
        public string LastTargetCloudAttachmentLocation { get; set; }
        /// <summary>
        /// Each table pairs every option of its enum with a label. The setters are private and the
        /// constructor builds each table once, so the key set is fixed for the life of the
        /// instance. The labels are English literals, unlike the project and session name
        /// templates, which come from App.Localized.
        /// </summary>
        public Dictionary<MaxSearchSize, string> MaxSearchSizeDictionary { get; private set; }
        public Dictionary<MinImageSize, string> MinImageSizeDictionary { get; private set; }
        public Dictionary<TokenizationMode, string> TokenizationDictionary { get; private set; }
        public Dictionary<CaseDetection, string> CaseDetectionDictionary { get; private set; }
        public Dictionary<Duplicates, string> DuplicatesDictionary { get; private set; }
        public Dictionary<EmailHashValue, string> EmailHashValueDictionary { get; private set; }
        public Dictionary<PageOrientation, string> PageOrientationDictionary { get; private set; }
        public Dictionary<PaperSize, string> PaperSizeDictionary { get; private set; }
        public Dictionary<PageMargins, string> PageMarginsDictionary { get; private set; }
        public Dictionary<DisplayMode, string> DisplayModeDictionary { get; private set; }
        public Dictionary<Compression, string> CompressionDictionary { get; private set; }
        public Dictionary<FontName, string> FontNameDictionary { get; private set; }
        public Dictionary<FontSize, string> FontSizeDictionary { get; private set; }
        /// <summary>
        /// Keys 1 through 16, each paired with its own number as text; the loop at the end of the
        /// constructor fills it.
        /// </summary>
        public Dictionary<int, string> ConcurrentSessionOptions { get; private set; }

        /// <summary>
        /// The constructor sets this from MainWindow_VM.Get, so the first call to Get here also
        /// calls MainWindow_VM.Get.
        /// </summary>
        readonly MainWindow_VM _mainWindow_VM;
        /// <summary>
        /// The single shared instance; it is null until the first call to Get.
        /// </summary>
        private static Aid4MailSettings_VM _Aid4MailSettings_VM;
        /// <summary>
        /// Creates the instance on the first call and returns the same object on every later call.
        /// Every caller therefore reads and changes one set of settings.
        /// </summary>
        public static Aid4MailSettings_VM Get()
        {
            if (_Aid4MailSettings_VM == null)
            {
                _Aid4MailSettings_VM = new Aid4MailSettings_VM();
            }
            return _Aid4MailSettings_VM;
        }

        /// <summary>
        /// Defaults go through the public setters, not the fields. Any default that differs from
        /// the field's own default value therefore passes the change check and calls
        /// NotifyPropertyChanged; one equal to it does nothing.
        /// </summary>
        private Aid4MailSettings_VM()
        {
            // This runs before any setting is assigned.
            _mainWindow_VM = MainWindow_VM.Get();
            // Set default values.
            //
            MaxConcurrentSessions = 4;
            // MaxConcurrentSessions is given 4 just above. The field starts at 0, so 4 passes both
            // the positive check and the change check.
            SentIsPreferredDate = true;
            // Both folder paths start as empty strings rather than null. The fields begin as null,
            // so these assignments count as changes and notify.
            CacheFolder = "";
            TempFolder = "";
            // The field already defaults to false, so the setter sees no change and assigning
            // false here does nothing. The same holds for the other false defaults below.
            AbortOnBadError = false;
            CanUseFolderMapping = false;
            UseFolderMapping = false;
            CreateBackupOnFailure = true;
            Use64BitMode = false;
            // The mbox extension default comes from App.DefaultMboxExt rather than a literal.
            MboxExt = App.DefaultMboxExt;
            // Tokenization is set directly here. That leaves TokenizationMode at its enum default,
            // because only the TokenizationMode setter ties the two together.
            Tokenization = false;
            // SmartCaseDetection is likewise set on its own. CaseDetection keeps its enum default
            // until it is assigned.
            SmartCaseDetection = false;
            IncludeEmptyFolders = true;
            // FlagInFolder is the entry DuplicatesDictionary labels "In same folder only".
            Duplicates = Duplicates.FlagInFolder;
            ShowFilterDuplicates = false;
            // NoLimit appears as "No limit" in MaxSearchSizeDictionary, and its filter is shown by
            // default.
            MaxSearchSize = MaxSearchSize.NoLimit;
            ShowFilterMaxSearchSize = true;
            // The _32K default appears as "32 KB" in MinImageSizeDictionary.
            MinImageSize = MinImageSize._32K;
            // Page defaults: Portrait, Letter paper, Normal margins. Compression and DisplayMode
            // follow with Normal and Default.
            PageOrientation = PageOrientation.Portrait;
            PaperSize = PaperSize.Letter;
            PageMargins = PageMargins.Normal;
            Compression = Compression.Normal;
            DisplayMode = DisplayMode.Default;
            // Verdana is the default font name. FontSize is never assigned in the constructor, so
            // it keeps its enum default.
            FontName = FontName.Verdana;
            ShowFilterMinImageSize = true;
            // The default hash basis is labeled "Message-ID header field" in
            // EmailHashValueDictionary.
            EmailHashValue = EmailHashValue.MessageId;
            // If the localized lookup yields null, the template falls back to an empty string, so
            // the property never starts as null. The session template below does the same.
            ProjectNameTemplate = App.Localized["strDefaultProjectName"] ?? "";
            // Project and session counters both start at 1, and the session counter reset is on by
            // default.
            ProjectCounterStart = 1;
            SessionNameTemplate = App.Localized["strDefaultSessionName"] ?? "";
            ResetSessionCounter = true;
            SessionCounterStart = 1;
            // Of the three Bates scope flags, only the session one starts true. Each flag has its
            // own independent setter, so setting one does not clear the other two in this class.
            IsGlobalBatesNumberingScope = false;
            IsProjectBatesNumberingScope = false;
            IsSessionBatesNumberingScope = true;
            // The update check and the license validity warning start on. Reopening the last
            // project and logging silent exceptions start off.
            CheckAppUpdate = true;
            ReopenLastProjectOnStartup = false;
            LogSilentExceptions = false;
            LicenseValidityWarning = true;
            // The Python section starts hidden. The Python DLL folder paths and the Google API
            // fields are not assigned, so they start as null.
            ShowPythonSection = false;

            // Default last locations.
            //
            LastSourceMailLocation_DBX = "";
            // Until a save happens, GetLastSourceMailLocationFromFormat returns the empty string
            // for these formats, the same value it returns for formats with no slot at all.
            LastSourceMailLocation_EML = "";
            LastSourceMailLocation_EMLX = "";
            LastSourceMailLocation_GoogleVault = "";
            LastSourceMailLocation_Maildir = "";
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
            //
            LastTargetMailLocation_CSV = "";
            // Every target slot set here starts as the empty string. LastTargetMailLocation_DBX is
            // absent from this list, so a read for a DBX target returns null until one is saved.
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

            // Fill-in the dictionaries.
            TokenizationDictionary = new Dictionary<TokenizationMode, string>
            {
                { TokenizationMode.Off, "Off" },
                { TokenizationMode.On, "On" }
            };

            // The CaseDetection setter maps Auto to SmartCaseDetection true and Ignore to false.
            CaseDetectionDictionary = new Dictionary<CaseDetection, string>
            {
                { CaseDetection.Auto, "Auto" },
                { CaseDetection.Ignore, "Ignore" }
            };

            // Two duplicate-flagging scopes: FlagAll spans all folders and FlagInFolder stays
            // within one folder.
            DuplicatesDictionary = new Dictionary<Duplicates, string>
            {
                { Duplicates.FlagAll, "Across all folders" },
                { Duplicates.FlagInFolder, "In same folder only" }
            };

            // Six search caps, from 64 KB up to no limit.
            MaxSearchSizeDictionary = new Dictionary<MaxSearchSize, string>
            {
                { MaxSearchSize._64K, "64 KB" },
                { MaxSearchSize._1M, "1 MB" },
                { MaxSearchSize._10M, "10 MB" },
                { MaxSearchSize._32M, "32 MB" },
                { MaxSearchSize._64M, "64 MB" },
                { MaxSearchSize.NoLimit, "No limit" }
            };

            // Eight minimum image sizes, from 0 KB to 256 KB.
            MinImageSizeDictionary = new Dictionary<MinImageSize, string>
            {
                { MinImageSize._0K, "0 KB" },
                { MinImageSize._2K, "2 KB" },
                { MinImageSize._4K, "4 KB" },
                { MinImageSize._8K, "8 KB" },
                { MinImageSize._32K, "32 KB" },
                { MinImageSize._64K, "64 KB" },
                { MinImageSize._128K, "128 KB" },
                { MinImageSize._256K, "256 KB" }
            };

            // Two choices for the value that is hashed: the Message-ID header field or the
            // original SMTP header.
            EmailHashValueDictionary = new Dictionary<EmailHashValue, string>
            {
                { EmailHashValue.MessageId, "Message-ID header field" },
                { EmailHashValue.RawHeader, "Original SMTP header" }
            };

            // Portrait and Landscape, the only two orientation entries.
            PageOrientationDictionary = new Dictionary<PageOrientation, string>
            {
                { PageOrientation.Portrait, "Portrait" },
                { PageOrientation.Landscape, "Landscape" }
            };

            // Four paper sizes. Letter is the default the constructor set above.
            PaperSizeDictionary = new Dictionary<PaperSize, string>
            {
                { PaperSize.A4, "A4" },
                { PaperSize.Folio, "Folio" },
                { PaperSize.Legal, "Legal" },
                { PaperSize.Letter, "Letter" }
            };

            // Five margin presets, including None. Normal is the default.
            PageMarginsDictionary = new Dictionary<PageMargins, string>
            {
                { PageMargins.None, "None" },
                { PageMargins.Normal, "Normal" },
                { PageMargins.Narrow, "Narrow" },
                { PageMargins.Moderate, "Moderate" },
                { PageMargins.Wide, "Wide" }
            };

            // Three compression levels. The entries are written None, Maximum, Normal, not in
            // order of strength.
            CompressionDictionary = new Dictionary<Compression, string>
            {
                { Compression.None, "None" },
                { Compression.Maximum, "Maximum" },
                { Compression.Normal, "Normal" }
            };

            // Four display modes. Default is the one the constructor chose.
            DisplayModeDictionary = new Dictionary<DisplayMode, string>
            {
                { DisplayMode.Default, "Default" },
                { DisplayMode.Outlines, "Outlines" },
                { DisplayMode.Thumbnails, "Thumbnails" },
                { DisplayMode.FullScreen, "Full screen" }
            };

            // Eight font names. The multi-word ones get spaced labels, so CourierNew shows as
            // "Courier New".
            FontNameDictionary = new Dictionary<FontName, string>
            {
                { FontName.Arial, "Arial" },
                { FontName.Calibri, "Calibri" },
                { FontName.CourierNew, "Courier New" },
                { FontName.Georgia, "Georgia" },
                { FontName.Tahoma, "Tahoma" },
                { FontName.TimesNewRoman, "Times New Roman" },
                { FontName.Trebuchet, "Trebuchet" },
                { FontName.Verdana, "Verdana" }
            };

            // Fifteen sizes, 6 through 20. Each is labeled with its own number, so _12 shows as
            // "12".
            FontSizeDictionary = new Dictionary<FontSize, string>
            {
                { FontSize._6, "6" },
                { FontSize._7, "7" },
                { FontSize._8, "8" },
                { FontSize._9, "9" },
                { FontSize._10, "10" },
                { FontSize._11, "11" },
                { FontSize._12, "12" },
                { FontSize._13, "13" },
                { FontSize._14, "14" },
                { FontSize._15, "15" },
                { FontSize._16, "16" },
                { FontSize._17, "17" },
                { FontSize._18, "18" },
                { FontSize._19, "19" },
                { FontSize._20, "20" }
            };

            // Each key is the count it shows, "1" to "16".
            ConcurrentSessionOptions = new Dictionary<int, string>();
            // The loop adds one entry per pass. For example, when i is 3 it adds key 3 with label
            // "3". MaxConcurrentSessions accepts any positive value, so a value above 16 set
            // through it has no entry in this table.
            for (int i = 1; i <= 16; ++i)
            {
                ConcurrentSessionOptions.Add(i, i.ToString());
            }
        }

        /// <summary>
        /// Calls ProjectSettings_VM.Get on every read and keeps no reference of its own.
        /// </summary>
        public ProjectSettings_VM ProjectSettings_VM
        {
            get { return ProjectSettings_VM.Get(); }
        }

        /// <summary>
        /// A plain auto-property: it calls no NotifyPropertyChanged, and nothing in this class
        /// links it to MaxConcurrentSessions.
        /// </summary>
        public int SavMaxConcurrentSessions { get; set; }

        int _maxConcurrentSessions;

        /// <summary>
        /// Only positive values are accepted. Assigning 0 or -2 is ignored without an error and
        /// keeps the old value. The value &gt; 0 test runs before the change test, so a rejected
        /// value never reaches the notification.
        /// </summary>
        public int MaxConcurrentSessions
        {
            get { return _maxConcurrentSessions; }
            set
            {
                if (value > 0 && _maxConcurrentSessions != value)
                {
                    _maxConcurrentSessions = value;
                    NotifyPropertyChanged("MaxConcurrentSessions");
                }
            }
        }

        bool _abortOnBadError;

        /// <summary>
        /// The pattern shared by most properties below: write the field and call
        /// NotifyPropertyChanged only when the new value differs. Assigning the current value again
        /// does nothing.
        /// </summary>
        public bool AbortOnBadError
        {
            get { return _abortOnBadError; }
            set
            {
                if (_abortOnBadError != value)
                {
                    _abortOnBadError = value;
                    // The name passed is a string literal, so it must be kept equal to the
                    // property name by hand when a property is renamed.
                    NotifyPropertyChanged("AbortOnBadError");
                }
            }
        }

        bool _canUseFolderMapping;

        /// <summary>
        /// CanUseFolderMapping and UseFolderMapping are separate flags with independent setters;
        /// both start false.
        /// </summary>
        public bool CanUseFolderMapping
        {
            get { return _canUseFolderMapping; }
            set
            {
                if (_canUseFolderMapping != value)
                {
                    _canUseFolderMapping = value;
                    NotifyPropertyChanged("CanUseFolderMapping");
                }
            }
        }

        bool _useFolderMapping;

        public bool UseFolderMapping
        {
            get { return _useFolderMapping; }
            set
            {
                if (_useFolderMapping != value)
                {
                    _useFolderMapping = value;
                    NotifyPropertyChanged("UseFolderMapping");
                }
            }
        }

        bool _canCreateBackupOnFailure;

        /// <summary>
        /// Not assigned in the constructor, so it starts false while CreateBackupOnFailure starts
        /// true. Neither setter changes the other.
        /// </summary>
        public bool CanCreateBackupOnFailure
        {
            get { return _canCreateBackupOnFailure; }
            set
            {
                if (_canCreateBackupOnFailure != value)
                {
                    _canCreateBackupOnFailure = value;
                    NotifyPropertyChanged("CanCreateBackupOnFailure");
                }
            }
        }

        bool _createBackupOnFailure;

        public bool CreateBackupOnFailure
        {
            get { return _createBackupOnFailure; }
            set
            {
                if (_createBackupOnFailure != value)
                {
                    _createBackupOnFailure = value;
                    NotifyPropertyChanged("CreateBackupOnFailure");
                }
            }
        }

        string _mboxExt;

        /// <summary>
        /// For strings, != compares by value in ordinal order. Assigning an equal string built
        /// elsewhere therefore counts as no change and calls no NotifyPropertyChanged.
        /// </summary>
        public string MboxExt
        {
            get { return _mboxExt; }
            set
            {
                if (_mboxExt != value)
                {
                    _mboxExt = value;
                    NotifyPropertyChanged("MboxExt");
                }
            }
        }

        string _projectsFolderPath;

        /// <summary>
        /// Not assigned in the constructor, so it reads null until set.
        /// </summary>
        public string ProjectsFolderPath
        {
            get { return _projectsFolderPath; }
            set
            {
                if (_projectsFolderPath != value)
                {
                    _projectsFolderPath = value;
                    NotifyPropertyChanged("ProjectsFolderPath");
                }
            }
        }

        string _defaultProjectFolderErrorDescription;
        /// <summary>
        /// A plain text holder with the same change-only notification. It is not assigned in the
        /// constructor.
        /// </summary>
        public string DefaultProjectFolderErrorDescription
        {
            get { return _defaultProjectFolderErrorDescription; }
            set
            {
                if (_defaultProjectFolderErrorDescription != value)
                {
                    _defaultProjectFolderErrorDescription = value;
                    NotifyPropertyChanged("DefaultProjectFolderErrorDescription");
                }
            }
        }

        bool _sentIsPreferredDate;

        /// <summary>
        /// Starts true in the constructor.
        /// </summary>
        public bool SentIsPreferredDate
        {
            get { return _sentIsPreferredDate; }
            set
            {
                if (_sentIsPreferredDate != value)
                {
                    _sentIsPreferredDate = value;
                    NotifyPropertyChanged("SentIsPreferredDate");
                }
            }
        }

        string _cacheFolder;

        /// <summary>
        /// Starts as the empty string, not null, because the constructor assigns it.
        /// </summary>
        public string CacheFolder
        {
            get { return _cacheFolder; }
            set
            {
                if (_cacheFolder != value)
                {
                    _cacheFolder = value;
                    NotifyPropertyChanged("CacheFolder");
                }
            }
        }

        string _tempFolder;

        public string TempFolder
        {
            get { return _tempFolder; }
            set
            {
                if (_tempFolder != value)
                {
                    _tempFolder = value;
                    NotifyPropertyChanged("TempFolder");
                }
            }
        }

        bool _showPythonSection;

        /// <summary>
        /// Starts false in the constructor. The two Python DLL paths that follow are independent of
        /// this flag.
        /// </summary>
        public bool ShowPythonSection
        {
            get { return _showPythonSection; }
            set
            {
                if (_showPythonSection != value)
                {
                    _showPythonSection = value;
                    NotifyPropertyChanged("ShowPythonSection");
                }
            }
        }

        string _python32DllFolderPath;

        /// <summary>
        /// The 32-bit and 64-bit DLL folder paths are separate values, and neither is assigned in
        /// the constructor.
        /// </summary>
        public string Python32DllFolderPath
        {
            get { return _python32DllFolderPath; }
            set
            {
                if (_python32DllFolderPath != value)
                {
                    _python32DllFolderPath = value;
                    NotifyPropertyChanged("Python32DllFolderPath");
                }
            }
        }

        string _python64DllFolderPath;

        public string Python64DllFolderPath
        {
            get { return _python64DllFolderPath; }
            set
            {
                if (_python64DllFolderPath != value)
                {
                    _python64DllFolderPath = value;
                    NotifyPropertyChanged("Python64DllFolderPath");
                }
            }
        }

        bool _showGoogleApiCredentialsSection;

        /// <summary>
        /// Not assigned in the constructor, so it starts false. The four Google API text values
        /// after it start as null.
        /// </summary>
        public bool ShowGoogleApiCredentialsSection
        {
            get { return _showGoogleApiCredentialsSection; }
            set
            {
                if (_showGoogleApiCredentialsSection != value)
                {
                    _showGoogleApiCredentialsSection = value;
                    NotifyPropertyChanged("ShowGoogleApiCredentialsSection");
                }
            }
        }

        string _clientID;

        /// <summary>
        /// ClientID, ClientSecret, RedirectUrl and UserAgent are plain strings with change-only
        /// notification. The setters do no validation, so any text, including null, is stored.
        /// </summary>
        public string ClientID
        {
            get { return _clientID; }
            set
            {
                if (_clientID != value)
                {
                    _clientID = value;
                    NotifyPropertyChanged("ClientID");
                }
            }
        }

        string _clientSecret;

        public string ClientSecret
        {
            get { return _clientSecret; }
            set
            {
                if (_clientSecret != value)
                {
                    _clientSecret = value;
                    NotifyPropertyChanged("ClientSecret");
                }
            }
        }

        string _redirectUrl;

        public string RedirectUrl
        {
            get { return _redirectUrl; }
            set
            {
                if (_redirectUrl != value)
                {
                    _redirectUrl = value;
                    NotifyPropertyChanged("RedirectUrl");
                }
            }
        }

        string _userAgent;

        public string UserAgent
        {
            get { return _userAgent; }
            set
            {
                if (_userAgent != value)
                {
                    _userAgent = value;
                    NotifyPropertyChanged("UserAgent");
                }
            }
        }

        bool _use64BitMode;

        /// <summary>
        /// Starts false in the constructor.
        /// </summary>
        public bool Use64BitMode
        {
            get { return _use64BitMode; }
            set
            {
                if (_use64BitMode != value)
                {
                    _use64BitMode = value;
                    NotifyPropertyChanged("Use64BitMode");
                }
            }
        }

        bool _tokenization;

        /// <summary>
        /// This bool is set either directly or as a side effect of the TokenizationMode setter.
        /// Setting it directly does not update TokenizationMode.
        /// </summary>
        public bool Tokenization
        {
            get { return _tokenization; }
            set
            {
                if (_tokenization != value)
                {
                    _tokenization = value;
                    NotifyPropertyChanged("Tokenization");
                }
            }
        }

        TokenizationMode _tokenizationMode;

        /// <summary>
        /// The field is written before Tokenization is derived, so Tokenization's
        /// NotifyPropertyChanged call comes first and this property's call second. For example,
        /// going from Off to On sets Tokenization to true and notifies, then "TokenizationMode"
        /// notifies. If the mode is unchanged nothing runs, even if Tokenization had been set
        /// differently by hand.
        /// </summary>
        public TokenizationMode TokenizationMode
        {
            get { return _tokenizationMode; }
            set
            {
                if (_tokenizationMode != value)
                {
                    _tokenizationMode = value;
                    // On gives true; any other mode gives false.
                    Tokenization = _tokenizationMode == TokenizationMode.On;
                    NotifyPropertyChanged("TokenizationMode");
                }
            }
        }

        bool _preserveSourcePst;

        public bool PreserveSourcePst
        {
            get { return _preserveSourcePst; }
            set
            {
                if (_preserveSourcePst != value)
                {
                    _preserveSourcePst = value;
                    NotifyPropertyChanged("PreserveSourcePst");
                }
            }
        }

        bool _showPreserveSourcePst;

        /// <summary>
        /// The Show flags are separate from the values they sit beside; setting one does not change
        /// the other. This one and ShowProcessOnlyEmails start false.
        /// </summary>
        public bool ShowPreserveSourcePst
        {
            get { return _showPreserveSourcePst; }
            set
            {
                if (_showPreserveSourcePst != value)
                {
                    _showPreserveSourcePst = value;
                    NotifyPropertyChanged("ShowPreserveSourcePst");
                }
            }
        }


        bool _logSilentExceptions;

        /// <summary>
        /// Starts false in the constructor.
        /// </summary>
        public bool LogSilentExceptions
        {
            get { return _logSilentExceptions; }
            set
            {
                if (_logSilentExceptions != value)
                {
                    _logSilentExceptions = value;
                    NotifyPropertyChanged("LogSilentExceptions");
                }
            }
        }

        bool _processOnlyEmails;

        /// <summary>
        /// Not assigned in the constructor, so it starts false.
        /// </summary>
        public bool ProcessOnlyEmails
        {
            get { return _processOnlyEmails; }
            set
            {
                if (_processOnlyEmails != value)
                {
                    _processOnlyEmails = value;
                    NotifyPropertyChanged("ProcessOnlyEmails");
                }
            }
        }

        bool _showProcessOnlyEmails;

        public bool ShowProcessOnlyEmails
        {
            get { return _showProcessOnlyEmails; }
            set
            {
                if (_showProcessOnlyEmails != value)
                {
                    _showProcessOnlyEmails = value;
                    NotifyPropertyChanged("ShowProcessOnlyEmails");
                }
            }
        }

        bool _includeEmptyFolders;

        /// <summary>
        /// Starts true in the constructor.
        /// </summary>
        public bool IncludeEmptyFolders
        {
            get { return _includeEmptyFolders; }
            set
            {
                if (_includeEmptyFolders != value)
                {
                    _includeEmptyFolders = value;
                    NotifyPropertyChanged("IncludeEmptyFolders");
                }
            }
        }

        bool _showUseStrictAccountOrigin;

        /// <summary>
        /// ShowUseStrictAccountOrigin, SaveIncrementalData and UseStrictAccountOrigin are not
        /// assigned in the constructor and start false.
        /// </summary>
        public bool ShowUseStrictAccountOrigin
        {
            get { return _showUseStrictAccountOrigin; }
            set
            {
                if (_showUseStrictAccountOrigin != value)
                {
                    _showUseStrictAccountOrigin = value;
                    NotifyPropertyChanged("ShowUseStrictAccountOrigin");
                }
            }
        }

        bool _saveIncrementalData;

        public bool SaveIncrementalData
        {
            get { return _saveIncrementalData; }
            set
            {
                if (_saveIncrementalData != value)
                {
                    _saveIncrementalData = value;
                    NotifyPropertyChanged("SaveIncrementalData");
                }
            }
        }

        bool _useStrictAccountOrigin;

        public bool UseStrictAccountOrigin
        {
            get { return _useStrictAccountOrigin; }
            set
            {
                if (_useStrictAccountOrigin != value)
                {
                    _useStrictAccountOrigin = value;
                    NotifyPropertyChanged("UseStrictAccountOrigin");
                }
            }
        }

        bool _showSmartCaseDetection;

        /// <summary>
        /// Not assigned in the constructor, so it starts false. It is independent of
        /// SmartCaseDetection.
        /// </summary>
        public bool ShowSmartCaseDetection
        {
            get { return _showSmartCaseDetection; }
            set
            {
                if (_showSmartCaseDetection != value)
                {
                    _showSmartCaseDetection = value;
                    NotifyPropertyChanged("ShowSmartCaseDetection");
                }
            }
        }

        bool _smartCaseDetection;

        /// <summary>
        /// Set directly, or by the CaseDetection setter. Setting it directly does not update
        /// CaseDetection.
        /// </summary>
        public bool SmartCaseDetection
        {
            get { return _smartCaseDetection; }
            set
            {
                if (_smartCaseDetection != value)
                {
                    _smartCaseDetection = value;
                    NotifyPropertyChanged("SmartCaseDetection");
                }
            }
        }

        CaseDetection _caseDetection;

        /// <summary>
        /// Works like TokenizationMode: the field is written, SmartCaseDetection is derived and
        /// notifies first, then "CaseDetection" notifies. Assigning the current value does nothing.
        /// </summary>
        public CaseDetection CaseDetection
        {
            get { return _caseDetection; }
            set
            {
                if (_caseDetection != value)
                {
                    _caseDetection = value;
                    // Auto gives true; Ignore, or any other value, gives false.
                    SmartCaseDetection = _caseDetection == CaseDetection.Auto;
                    NotifyPropertyChanged("CaseDetection");
                }
            }
        }

        Duplicates _duplicates;

        /// <summary>
        /// Enum setters compare values with !=, so assigning the current option does nothing.
        /// </summary>
        public Duplicates Duplicates
        {
            get { return _duplicates; }
            set
            {
                if (_duplicates != value)
                {
                    _duplicates = value;
                    NotifyPropertyChanged("Duplicates");
                }
            }
        }

        bool _showFilterDuplicates;

        /// <summary>
        /// This filter starts hidden. The max search size and min image size filters start shown.
        /// </summary>
        public bool ShowFilterDuplicates
        {
            get { return _showFilterDuplicates; }
            set
            {
                if (_showFilterDuplicates != value)
                {
                    _showFilterDuplicates = value;
                    NotifyPropertyChanged("ShowFilterDuplicates");
                }
            }
        }

        MaxSearchSize _maxSearchSize;

        public MaxSearchSize MaxSearchSize
        {
            get { return _maxSearchSize; }
            set
            {
                if (_maxSearchSize != value)
                {
                    _maxSearchSize = value;
                    NotifyPropertyChanged("MaxSearchSize");
                }
            }
        }

        bool _showFilterMaxSearchSize;

        public bool ShowFilterMaxSearchSize
        {
            get { return _showFilterMaxSearchSize; }
            set
            {
                if (_showFilterMaxSearchSize != value)
                {
                    _showFilterMaxSearchSize = value;
                    NotifyPropertyChanged("ShowFilterMaxSearchSize");
                }
            }
        }

        MinImageSize _minImageSize;

        public MinImageSize MinImageSize
        {
            get { return _minImageSize; }
            set
            {
                if (_minImageSize != value)
                {
                    _minImageSize = value;
                    NotifyPropertyChanged("MinImageSize");
                }
            }
        }

        bool _showFilterMinImageSize;

        public bool ShowFilterMinImageSize
        {
            get { return _showFilterMinImageSize; }
            set
            {
                if (_showFilterMinImageSize != value)
                {
                    _showFilterMinImageSize = value;
                    NotifyPropertyChanged("ShowFilterMinImageSize");
                }
            }
        }

        PageOrientation _pageOrientation;

        public PageOrientation PageOrientation
        {
            get { return _pageOrientation; }
            set
            {
                if (_pageOrientation != value)
                {
                    _pageOrientation = value;
                    NotifyPropertyChanged("PageOrientation");
                }
            }
        }

        PaperSize _paperSize;

        public PaperSize PaperSize
        {
            get { return _paperSize; }
            set
            {
                if (_paperSize != value)
                {
                    _paperSize = value;
                    NotifyPropertyChanged("PaperSize");
                }
            }
        }

        PageMargins _pageMargins;

        public PageMargins PageMargins
        {
            get { return _pageMargins; }
            set
            {
                if (_pageMargins != value)
                {
                    _pageMargins = value;
                    NotifyPropertyChanged("PageMargins");
                }
            }
        }

        Compression _compression;

        public Compression Compression
        {
            get { return _compression; }
            set
            {
                if (_compression != value)
                {
                    _compression = value;
                    NotifyPropertyChanged("Compression");
                }
            }
        }

        DisplayMode _displayMode;

        public DisplayMode DisplayMode
        {
            get { return _displayMode; }
            set
            {
                if (_displayMode != value)
                {
                    _displayMode = value;
                    NotifyPropertyChanged("DisplayMode");
                }
            }
        }

        bool _allowEmbeddedAttachments;

        /// <summary>
        /// AllowEmbeddedAttachments and AllowEmbeddedFonts are not assigned in the constructor and
        /// start false.
        /// </summary>
        public bool AllowEmbeddedAttachments
        {
            get { return _allowEmbeddedAttachments; }
            set
            {
                if (_allowEmbeddedAttachments != value)
                {
                    _allowEmbeddedAttachments = value;
                    NotifyPropertyChanged("AllowEmbeddedAttachments");
                }
            }
        }

        bool _allowEmbeddedFonts;

        public bool AllowEmbeddedFonts
        {
            get { return _allowEmbeddedFonts; }
            set
            {
                if (_allowEmbeddedFonts != value)
                {
                    _allowEmbeddedFonts = value;
                    NotifyPropertyChanged("AllowEmbeddedFonts");
                }
            }
        }

        FontName _fontName;

        public FontName FontName
        {
            get { return _fontName; }
            set
            {
                if (_fontName != value)
                {
                    _fontName = value;
                    NotifyPropertyChanged("FontName");
                }
            }
        }

        FontSize _fontSize;

        /// <summary>
        /// The only enum setting not assigned in the constructor. It keeps the enum's default value
        /// until set.
        /// </summary>
        public FontSize FontSize
        {
            get { return _fontSize; }
            set
            {
                if (_fontSize != value)
                {
                    _fontSize = value;
                    NotifyPropertyChanged("FontSize");
                }
            }
        }

        EmailHashValue _emailHashValue;

        public EmailHashValue EmailHashValue
        {
            get { return _emailHashValue; }
            set
            {
                if (_emailHashValue != value)
                {
                    _emailHashValue = value;
                    NotifyPropertyChanged("EmailHashValue");
                }
            }
        }

        string _projectNameTemplate;

        /// <summary>
        /// Starts as the localized default name, or "" if the lookup gives null.
        /// </summary>
        public string ProjectNameTemplate
        {
            get { return _projectNameTemplate; }
            set
            {
                if (_projectNameTemplate != value)
                {
                    _projectNameTemplate = value;
                    NotifyPropertyChanged("ProjectNameTemplate");
                }
            }
        }

        int _projectCounterStart;

        /// <summary>
        /// No range check here, unlike MaxConcurrentSessions. A value of 0 or less is stored as
        /// given.
        /// </summary>
        public int ProjectCounterStart
        {
            get { return _projectCounterStart; }
            set
            {
                if (_projectCounterStart != value)
                {
                    _projectCounterStart = value;
                    NotifyPropertyChanged("ProjectCounterStart");
                }
            }
        }

        string _sessionNameTemplate;

        public string SessionNameTemplate
        {
            get { return _sessionNameTemplate; }
            set
            {
                if (_sessionNameTemplate != value)
                {
                    _sessionNameTemplate = value;
                    NotifyPropertyChanged("SessionNameTemplate");
                }
            }
        }

        bool _resetSessionCounter;

        /// <summary>
        /// Starts true in the constructor.
        /// </summary>
        public bool ResetSessionCounter
        {
            get { return _resetSessionCounter; }
            set
            {
                if (_resetSessionCounter != value)
                {
                    _resetSessionCounter = value;
                    NotifyPropertyChanged("ResetSessionCounter");
                }
            }
        }

        bool _checkAppUpdate;

        public bool CheckAppUpdate
        {
            get { return _checkAppUpdate; }
            set
            {
                if (_checkAppUpdate != value)
                {
                    _checkAppUpdate = value;
                    NotifyPropertyChanged("CheckAppUpdate");
                }
            }
        }

        bool _reopenLastProjectOnStartup;

        public bool ReopenLastProjectOnStartup
        {
            get { return _reopenLastProjectOnStartup; }
            set
            {
                if (_reopenLastProjectOnStartup != value)
                {
                    _reopenLastProjectOnStartup = value;
                    NotifyPropertyChanged("ReopenLastProjectOnStartup");
                }
            }
        }

        int? _versionLatest;

        /// <summary>
        /// The != comparison on int? counts null as a value. Null to null is no change. Null to 5,
        /// or 5 to null, is a change and notifies.
        /// </summary>
        public int? VersionLatest
        {
            get { return _versionLatest; }
            set
            {
                if (_versionLatest != value)
                {
                    _versionLatest = value;
                    NotifyPropertyChanged("VersionLatest");
                }
            }
        }


        bool _licenseValidityWarning;

        /// <summary>
        /// Starts true in the constructor.
        /// </summary>
        public bool LicenseValidityWarning
        {
            get { return _licenseValidityWarning; }
            set
            {
                if (_licenseValidityWarning != value)
                {
                    _licenseValidityWarning = value;
                    NotifyPropertyChanged("LicenseValidityWarning");
                }
            }
        }

        bool _isGlobalBatesNumberingScope;

        /// <summary>
        /// The global scope flag starts false. Its setter does not touch the project or session
        /// flags.
        /// </summary>
        public bool IsGlobalBatesNumberingScope
        {
            get { return _isGlobalBatesNumberingScope; }
            set
            {
                if (_isGlobalBatesNumberingScope != value)
                {
                    _isGlobalBatesNumberingScope = value;
                    NotifyPropertyChanged("IsGlobalBatesNumberingScope");
                }
            }
        }

        bool _isProjectBatesNumberingScope;

        public bool IsProjectBatesNumberingScope
        {
            get { return _isProjectBatesNumberingScope; }
            set
            {
                if (_isProjectBatesNumberingScope != value)
                {
                    _isProjectBatesNumberingScope = value;
                    NotifyPropertyChanged("IsProjectBatesNumberingScope");
                }
            }
        }

        bool _isSessionBatesNumberingScope;

        /// <summary>
        /// The only Bates scope flag that starts true. Turning it off does not turn on either of
        /// the other two.
        /// </summary>
        public bool IsSessionBatesNumberingScope
        {
            get { return _isSessionBatesNumberingScope; }
            set
            {
                if (_isSessionBatesNumberingScope != value)
                {
                    _isSessionBatesNumberingScope = value;
                    NotifyPropertyChanged("IsSessionBatesNumberingScope");
                }
            }
        }

        int _sessionCounterStart;

        /// <summary>
        /// No range check, so any int is stored. It starts at 1.
        /// </summary>
        public int SessionCounterStart
        {
            get { return _sessionCounterStart; }
            set
            {
                if (_sessionCounterStart != value)
                {
                    _sessionCounterStart = value;
                    NotifyPropertyChanged("SessionCounterStart");
                }
            }
        }




        /// <summary>
        /// Save a client's last selected mail location.
        /// </summary>
        public void SaveLastSourceMailLocationFromFormat(MailFormat sourceMailFormat, string location)
        {
            // An empty string is ignored and the stored location is kept. Null does not equal ""
            // and is stored.
            if (location == "")
            {
                return;
            }

            // Formats are tested in order and the first match wins. MapiMsg shares the Msg slot
            // and MapiPst shares the PST slot, so saving under MapiPst changes what a later PST
            // lookup returns. A format with no branch, such as CSV, stores nothing.
            if (sourceMailFormat == MailFormat.DBX)
            {
                LastSourceMailLocation_DBX = location;
            }
            else if (sourceMailFormat == MailFormat.DiskImage)
            {
                LastSourceMailLocation_DiskImage = location;
            }
            else if (sourceMailFormat == MailFormat.EML)
            {
                LastSourceMailLocation_EML = location;
            }
            else if (sourceMailFormat == MailFormat.EMLX)
            {
                LastSourceMailLocation_EMLX = location;
            }
            else if (sourceMailFormat == MailFormat.GoogleVault)
            {
                LastSourceMailLocation_GoogleVault = location;
            }
            else if (sourceMailFormat == MailFormat.Maildir)
            {
                LastSourceMailLocation_Maildir = location;
            }
            else if (sourceMailFormat == MailFormat.Mbox)
            {
                LastSourceMailLocation_Mbox = location;
            }
            else if (sourceMailFormat == MailFormat.Mimecast)
            {
                LastSourceMailLocation_Mimecast = location;
            }
            else if (sourceMailFormat == MailFormat.MapiMsg || sourceMailFormat == MailFormat.Msg)
            {
                LastSourceMailLocation_Msg = location;
            }
            else if (sourceMailFormat == MailFormat.OLM)
            {
                LastSourceMailLocation_OLM = location;
            }
            else if (sourceMailFormat == MailFormat.OST)
            {
                LastSourceMailLocation_OST = location;
            }
            else if (sourceMailFormat == MailFormat.OtherFormat)
            {
                LastSourceMailLocation_OtherFormat = location;
            }
            else if (sourceMailFormat == MailFormat.Proofpoint)
            {
                LastSourceMailLocation_Proofpoint = location;
            }
            else if (sourceMailFormat == MailFormat.MapiPst || sourceMailFormat == MailFormat.PST)
            {
                LastSourceMailLocation_PST = location;
            }
            else if (sourceMailFormat == MailFormat.SeaMonkey)
            {
                LastSourceMailLocation_SeaMonkey = location;
            }
            else if (sourceMailFormat == MailFormat.Takeout)
            {
                LastSourceMailLocation_Takeout = location;
            }
            else if (sourceMailFormat == MailFormat.Thunderbird)
            {
                LastSourceMailLocation_Thunderbird = location;
            }
        }

        /// <summary>
        /// The client's last selected mail location.
        /// </summary>
        public string GetLastSourceMailLocationFromFormat(MailFormat sourceMailFormat)
        {
            // Mirrors the save chain: the same formats and the same shared Msg and PST slots. A
            // location saved under a format is therefore returned under that format or its
            // partner.
            if (sourceMailFormat == MailFormat.DBX)
            {
                return LastSourceMailLocation_DBX;
            }

            // Returns null until a DiskImage location has been saved, because the constructor
            // leaves that slot unset.
            if (sourceMailFormat == MailFormat.DiskImage)
            {
                return LastSourceMailLocation_DiskImage;
            }

            if (sourceMailFormat == MailFormat.EML)
            {
                return LastSourceMailLocation_EML;
            }

            if (sourceMailFormat == MailFormat.EMLX)
            {
                return LastSourceMailLocation_EMLX;
            }

            if (sourceMailFormat == MailFormat.GoogleVault)
            {
                return LastSourceMailLocation_GoogleVault;
            }

            if (sourceMailFormat == MailFormat.Maildir)
            {
                return LastSourceMailLocation_Maildir;
            }

            if (sourceMailFormat == MailFormat.Mbox)
            {
                return LastSourceMailLocation_Mbox;
            }

            if (sourceMailFormat == MailFormat.Mimecast)
            {
                return LastSourceMailLocation_Mimecast;
            }

            if (sourceMailFormat == MailFormat.MapiMsg || sourceMailFormat == MailFormat.Msg)
            {
                return LastSourceMailLocation_Msg;
            }

            if (sourceMailFormat == MailFormat.OLM)
            {
                return LastSourceMailLocation_OLM;
            }

            if (sourceMailFormat == MailFormat.OST)
            {
                return LastSourceMailLocation_OST;
            }

            if (sourceMailFormat == MailFormat.OtherFormat)
            {
                return LastSourceMailLocation_OtherFormat;
            }

            if (sourceMailFormat == MailFormat.Proofpoint)
            {
                return LastSourceMailLocation_Proofpoint;
            }

            if (sourceMailFormat == MailFormat.MapiPst || sourceMailFormat == MailFormat.PST)
            {
                return LastSourceMailLocation_PST;
            }

            if (sourceMailFormat == MailFormat.SeaMonkey)
            {
                return LastSourceMailLocation_SeaMonkey;
            }

            if (sourceMailFormat == MailFormat.Takeout)
            {
                return LastSourceMailLocation_Takeout;
            }

            if (sourceMailFormat == MailFormat.Thunderbird)
            {
                return LastSourceMailLocation_Thunderbird;
            }

            // Reached by any format with no source slot, such as CSV or PDF.
            return "";
        }

        /// <summary>
        /// Save a client's last selected mail location.
        /// </summary>
        public void SaveLastTargetMailLocationFromFormat(MailFormat targetMailFormat, string location)
        {
            // Same guard as the source method: "" is ignored and null is stored.
            if (location == "")
            {
                return;
            }

            // The same mapping for targets, done with a switch. Stacked case labels share a slot.
            // A format with no case, such as OST or Takeout, leaves the switch and nothing is
            // stored.
            switch (targetMailFormat)
            {
                case MailFormat.CSV:
                    LastTargetMailLocation_CSV = location; 
                    break;

                case MailFormat.DBX:
                    LastTargetMailLocation_DBX = location; 
                    break;

                case MailFormat.EML:
                    LastTargetMailLocation_EML = location;
                    break;

                case MailFormat.FreeForm:
                    LastTargetMailLocation_FreeForm = location; 
                    break;

                case MailFormat.HTML:
                    LastTargetMailLocation_HTML = location;
                    break;

                case MailFormat.IMAP:
                    LastTargetMailLocation_IMAP = location;
                    break;

                // MapiMsg and Msg fall to the same assignment, so each overwrites the other's last
                // location.
                case MailFormat.MapiMsg:
                case MailFormat.Msg:
                    LastTargetMailLocation_Msg = location;
                    break;

                case MailFormat.Mbox:
                    LastTargetMailLocation_Mbox = location;
                    break;

                // MapiPst and PST share one slot in the same way.
                case MailFormat.MapiPst:
                case MailFormat.PST:
                    LastTargetMailLocation_PST = location;
                    break;

                case MailFormat.PDF:
                    LastTargetMailLocation_PDF = location;
                    break;

                case MailFormat.PlainText:
                    LastTargetMailLocation_PlainText = location; 
                    break;

                case MailFormat.SeaMonkey:
                    LastTargetMailLocation_SeaMonkey = location;
                    break;
                
                case MailFormat.TSV:
                    LastTargetMailLocation_TSV = location; 
                    break;

                case MailFormat.Thunderbird:
                    LastTargetMailLocation_Thunderbird = location;
                    break;

                case MailFormat.XML:
                    LastTargetMailLocation_XML = location; 
                    break;

            }
        }

        /// <summary>
        /// The client's last selected mail location.
        /// </summary>
        public string GetLastTargetMailLocationFromFormat(MailFormat mailFormat)
        {
            // Mirrors the save switch case for case, so any location saved as a target can be read
            // back under the same format.
            switch (mailFormat)
            {
                case MailFormat.CSV:
                    return LastTargetMailLocation_CSV;

                // Returns null until a DBX target has been saved, because the constructor leaves
                // that slot unset.
                case MailFormat.DBX:
                    return LastTargetMailLocation_DBX;
            
                case MailFormat.EML:
                    return LastTargetMailLocation_EML;

                case MailFormat.FreeForm:
                    return LastTargetMailLocation_FreeForm; 
            
                case MailFormat.HTML:
                    return LastTargetMailLocation_HTML;

                case MailFormat.IMAP:
                    return LastTargetMailLocation_IMAP;

                case MailFormat.MapiMsg:
                case MailFormat.Msg:
                    return LastTargetMailLocation_Msg;
                
                case MailFormat.Mbox:
                    return LastTargetMailLocation_Mbox;
                
                case MailFormat.MapiPst:
                case MailFormat.PST:
                    return LastTargetMailLocation_PST;

                case MailFormat.PDF:
                    return LastTargetMailLocation_PDF;

                case MailFormat.PlainText:
                    return LastTargetMailLocation_PlainText;

                case MailFormat.SeaMonkey:
                    return LastTargetMailLocation_SeaMonkey;

                case MailFormat.TSV:
                    return LastTargetMailLocation_TSV;

                case MailFormat.Thunderbird:
                    return LastTargetMailLocation_Thunderbird;

                case MailFormat.XML:
                    return LastTargetMailLocation_XML;
            }

            // Reached by formats with no target case, such as OST, Takeout or DiskImage.
            return "";
         }

        bool _acceptsConcurrentSessions;

        /// <summary>
        /// The backing field's name differs from the property's, and the string passed must match
        /// the property name, "AcceptConcurrentSessions". Not assigned in the constructor, so it
        /// starts false.
        /// </summary>
        public bool AcceptConcurrentSessions
        {
            get { return _acceptsConcurrentSessions; }
            set
            {
                if (_acceptsConcurrentSessions != value)
                {
                    _acceptsConcurrentSessions = value;
                    NotifyPropertyChanged("AcceptConcurrentSessions");
                }
            }
        }

        bool _canUseTokenization;

        /// <summary>
        /// CanUseTokenization, CanUseBatesNumbering and CanUsePdfFormat are not assigned in the
        /// constructor and start false.
        /// </summary>
        public bool CanUseTokenization
        {
            get { return _canUseTokenization; }
            set
            {
                if (_canUseTokenization != value)
                {
                    _canUseTokenization = value;
                    NotifyPropertyChanged("CanUseTokenization");
                }
            }
        }

        bool _canUseBatesNumbering;

        /// <summary>
        /// Independent of the three Bates scope flags; setting it changes none of them.
        /// </summary>
        public bool CanUseBatesNumbering
        {
            get { return _canUseBatesNumbering; }
            set
            {
                if (_canUseBatesNumbering != value)
                {
                    _canUseBatesNumbering = value;
                    NotifyPropertyChanged("CanUseBatesNumbering");
                }
            }
        }

        bool _canUsePdfFormat;

        /// <summary>
        /// Independent of the PDF layout settings above; those keep their values whatever this flag
        /// is.
        /// </summary>
        public bool CanUsePdfFormat
        {
            get { return _canUsePdfFormat; }
            set
            {
                if (_canUsePdfFormat != value)
                {
                    _canUsePdfFormat = value;
                    NotifyPropertyChanged("CanUsePdfFormat");
                }
            }
        }
    }
}
