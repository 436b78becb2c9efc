/*
 * Holds the main window's view model: Get hands out a lazily created shared instance, which
 * carries the license, the project, the selected session, the pages it builds and a large set of
 * flags for showing and enabling menus and buttons. The constructor sets nothing, so
 * Init_MainWindow_VM must be called with the window first. It reads the app ini, queries the
 * license through the query console, builds pages and the project, reopens or creates a project,
 * and shapes the UI to the license. After the first display, a one-shot loader timer can start an
 * update-check timer, which waits while the update dialog has the window at half opacity. On
 * close, a background worker clears the console's temporary resources and then closes the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Aid4Mail5.Interfaces;
using Aid4Mail5.Model;
using Aid4Mail5.Tools;
using Aid4Mail5.View;
using MVVM;

namespace Aid4Mail5.ViewModel
{
    public partial class MainWindow_VM : Base_VM, INavigatorObserver
    {
        public bool _is64BitOS;
        public bool IsAppSettingsModified;
        public bool _isDuplicatingProcessRunning = false;

        /// <summary>
        /// Starts as the enum default in Init_MainWindow_VM, before any license is applied.
        /// </summary>
        private A4MEdition _currentA4MEdition;

        private LogCollection _progressLogLines;
        private LogCollection _errorLogLines;

        public int MaxConcurrentSessions;

        /// <summary>
        /// Set to -1 in Init_MainWindow_VM, the value held before any session has been selected.
        /// </summary>
        private int _selectedSessionIndex;

        private bool _sessionListIsOpen;

        private string _showHideSessionListMenu;

        private bool _showPageCloseButton;

        public bool SavSessionListIsOpen;
        private string _mainWindowTitle;

        private string _topRightTitle;
        private bool   _showRankSessionSection;
        private bool   _showF1Message;
        private string _rankSession;

        private double _zoom;

        private bool   _showProcessingProgressBar;
        private string _processingProgressMessage;
        private int    _processingProgress;
        private int    _processingProgressPanelZIndex;
        private double _processingProgressPanelOpacity;
        private int    _processingProgressPanelBorderThickness;

        /// <summary>
        /// Both positions are reset to 0 by Init_MainWindow_VM.
        /// </summary>
        public int _progressBarPosition;
        public int _splitterPosition;

        /// <summary>
        /// Both lists are created empty in Init_MainWindow_VM, so they are non-null once it has
        /// run.
        /// </summary>
        private List<Session> _sessionsRunning;
        private List<Session> _sessionsWaiting;

        private bool _hasQueryPauseAll;

        private bool _hasSessionReady;
        private bool _hasSessionRunnable;
        private bool _hasSessionActive;
        private bool _hasSessionWaiting;
        private bool _hasSessionRunning;
        private bool _hasConsoleRunning;
        private bool _hasConsoleStrictRunning;
        private bool _hasSessionStopping;
        private bool _hasSessionPaused;
        private bool _hasAllSessionsPaused;

        private string _btn_ShowSessionList_Caption;

        private string _openCloseSearchBoxFolderAssistantText;

        private string _openCloseSearchBoxItemAssistantText;

        private bool _showTopMenuLink;
        private bool _showMainPageLogo;
        private bool _showHorizontalStatView;

        private bool _showStartMenu;
        private bool _showEditMenu;
        private bool _showHomeMenu;
        private bool _showStandardMenu;

        private bool _showCreateLicenseSignatureMenuItem;

        private bool _showSkipButton;
        private bool _showStatusSessionColumn;

        private bool _showTestEnterpriseTrial;
        private bool _checkTestEnterpriseTrial;
        private bool _showTestEnterprise;
        private bool _checkTestEnterprise;

        private bool _showTestInvestigatorTrial;
        private bool _checkTestInvestigatorTrial;
        private bool _showTestInvestigator;
        private bool _checkTestInvestigator;
        private bool _showTestInvestigatorLight;
        private bool _checkTestInvestigatorLight;

        private bool _showTestConverterTrial;
        private bool _checkTestConverterTrial;
        private bool _showTestConverter;
        private bool _checkTestConverter;
        private bool _showTestConverterLight;
        private bool _checkTestConverterLight;

        private bool _showProxySettings;
        private bool _showMSOutlookInfo;
        private bool _showFixRegistryForMapi;



        private bool _showAddButton;
        private bool _enableAddButton;

        private bool _showDuplicateButton;
        private bool _enableDuplicateButton;

        private bool _showDeleteButton;
        private bool _enableDeleteButton;

        private bool _showResetButton;
        private bool _enableResetButton;

        private bool _showRunSeparator;
        private bool _showRunAllSeparator;

        private bool _showRunAllButton;
        private bool _enableRunAllButton;

        private bool _showResumeAllButton;
        private bool _showPauseAllButton;

        private bool _showStopAllButton;
        private bool _enableStopAllButton;

        private bool _enableSessionsButton;
        private bool _enableProjectButton;
        private bool _enableOptionsButton;
        private bool _enableNewProjectMenu;
        private bool _enableOpenProjectMenu;
        private bool _showSaveProjectMenu;
        private bool _enableSaveProjectMenu;
        private bool _enableCloseProjectMenu;

        private bool            _enableRecentProjectsMenu;
        public MenuItem_RecentProjects MenuItem_RecentProjects { get; set; }

        public string LastProjectPath { get; set; }
        public bool   HasLastProjectPath { get; set; }

        private bool _hasProjectOpened;
        public  bool HasProjectOpened
        {
            get { return _hasProjectOpened; }
            set
            {
                if (_hasProjectOpened != value)
                {
                    _hasProjectOpened = value;
                    NotifyPropertyChanged("HasProjectOpened");
                }
            }
        }

        private bool _enableSessionSettingsMenu;
        private bool _enableProjectSettingsMenu;
        private bool _enableAid4MailSettingsMenu;
        private bool _enableProxySettingsMenu;



        private bool _showAddMenu;
        private bool _enableAddMenu;

        private bool _showDuplicateMenu;
        private bool _enableDuplicateMenu;

        private bool _showDeleteMenu;
        private bool _enableDeleteMenu;

        private bool _showResetMenu;
        private bool _enableResetMenu;

        private bool _showRunAllMenu;
        private bool _enableRunAllMenu;

        private bool _showResumeAllMenu;
        private bool _showPauseAllMenu;

        private bool _showStopAllMenu;
        private bool _enableStopAllMenu;

        private bool _showSelectSessionMenu;

        private bool _showSessionMoveMenu;



        private bool _isZoomOutEnabled;
        private bool _isZoomInEnabled;
        
        private bool _isBackwardNavEnabled;
        private bool _isForwardNavEnabled;
        private bool _areSessionListNavButtonsEnabled;
        private bool _isNavToPreviousSessionEnabled;
        private bool _isNavToNextSessionEnabled;
        private string _sessionName;
        private int _cleaningUpPanelZIndex;
        private bool _cleaningUpEnable;

        public MainWindow MainWindow { get; private set; }
        public MainPage  MainPage { get; private set; }

        public  IntroPage _introPage;
        public ActivationLicense_IntroPage _activationLicense_IntroPage;
        /// <summary>
        /// Starts true, so the view model begins on the intro side until this is cleared.
        /// </summary>
        public bool _isInIntroPage = true;
        public ActivationLicensePage _activationLicensePage;
        public ProxySettings_IntroPage _proxySettings_IntroPage;
        public ProxySettingsPage _proxySettingsHttpPage;
        public ProxySettingsImapPage _proxySettingsImapPage;

        private bool _isActivationLicense_IntroPageSelected;
        private bool _isActivationLicensePage_Selected;
        private bool _isProxySettingsPageSelected;
        private bool _isProxySettingsHttpPage_Selected;
        private bool _isProxySettingsImapPage_Selected;
        private bool _isAid4MailSettingsPageSelected;
        private bool _isProjectSettingsPageSelected;
        private bool _isSessionSettingsPageSelected;
        private bool _isSessionProgressPageSelected;
        private bool _isSessionProgressLogPageSelected;
        private bool _isSessionErrorLogPageSelected;
        private bool _isHomePageSelected;
        private bool _isNewsPageSelected;

        private bool _isFirstA4MEditorOpening = true;

        /// <summary>
        /// Reset to false again in Init_MainWindow_VM.
        /// </summary>
        bool _selectSessionSettingsPage = false;

        public A4MLicense A4MLicense { get; private set; }

        public   Project                Project { get; private set; }
        public   A4MFileManager         A4MFileManager { get; private set; }
        public Session SelectedSession { get; private set; }

        /// <summary>
        /// Replaced by fresh empty lists each time Init_MainWindow_VM runs.
        /// </summary>
        private System.Collections.Generic.List<string> _progressLogFile_Lines;
        private System.Collections.Generic.List<string> _errorLogFile_Lines;

        /// <summary>
        /// Readonly, so lock statements on these objects use the same monitor for the whole life of
        /// the view model.
        /// </summary>
        public readonly object LockSaveAppIniFile = new object();
        public readonly object LockSelectedSessionIndex = new object();

        public IntroQuickLicenseSelectionPage IntroQuickLicenseSelectionPage { get; private set; }
        public IntroLicenseSelectionPage      IntroLicenseSelectionPage      { get; private set; }
        public Aid4MailSettingsPage           Aid4MailSettingsPage           { get; private set; }
        public ProjectSettingsPage            ProjectSettingsPage            { get; private set; }
        public SessionSettingsPage            SessionSettingsPage            { get; private set; }
        public SessionProgressPage            SessionProgressPage            { get; private set; }
        public SessionProgressLogPage         SessionProgressLogPage         { get; private set; }
        public SessionErrorLogPage            SessionErrorLogPage            { get; private set; }
        public HomePage                       HomePage { get; private set; }
        public NewsPage                       NewsPage { get; private set; }

        private string      _startPageTitle;
        private string      _startPageText;
        private string      _buttonContinueTrialLabel;
        private string      _homePageReadMoreTitle;
        private string      _homePageReadMoreContent;
        private GetAppNewsArgs _getAppNewsArgs;

        private string _initialDirectory_SelectImportKeyFile;

        public SettingsPageTabs LastSettingsPageTabs { get; set; }
        /// <summary>
        /// Maps enum values to the display text used for them; PdfFileStandardDictionary and
        /// LimitPstFileSizeDictionary are filled in Init_MainWindow_VM.
        /// </summary>
        public Dictionary<MailFormat, string> SourceMailFormatDictionary { get; private set; }
        public Dictionary<MailFormat, string> TargetMailFormatDictionary { get; private set; }
        public Dictionary<PdfFileStandard, string> PdfFileStandardDictionary { get; private set; }

        public Dictionary<LimitPstFileSize, string> LimitPstFileSizeDictionary { get; private set; }

        /// <summary>
        /// Six entries from "100%" to "150%" in steps of ten.
        /// </summary>
        public System.Collections.Generic.List<string> ZoomList { get; private set; }

        /// <summary>
        /// The loader timer is created in Init_MainWindow_VM. The update timer stays null until the
        /// first loader tick creates it. The three ex timers are created but not started here.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer _dispatcherTimer_LoaderUIProperties;
        public System.Windows.Threading.DispatcherTimer _dispatcherTimer_CheckAppUpdate;
        public DispatcherTimer       _exDispatcherTimer_BuildSourceFolderTree;
        public DispatcherTimer       _exDispatcherTimer_BuildTargetFolderTree;
        public DispatcherTimer       _exDispatcherTimer_SaveSessionIniFile;
        /// <summary>
        /// Created on the first call to Run_BackgroundWorker_CleaningUp and never replaced, so
        /// later calls only query that same worker.
        /// </summary>
        private BackgroundWorker     _BackgroundWorker_CleaningUp;

        public Gui Gui { get; set; }

        public bool IsMsgSourceOutlookOptionAvailable { get; set; }
        public bool IsPstSourceOutlookOptionAvailable { get; set; }
        public bool IsMsgTargetOutlookOptionAvailable { get; set; }
        public bool IsPstTargetOutlookOptionAvailable { get; set; }

        public bool Into_SelectedSessionIndex { get; set; }

        public bool IsFirstDisplayUI { get; set; }

        /// <summary>
        /// Lazily creates the instance on first call and returns the same one afterwards. The
        /// public constructor can still build others.
        /// </summary>
        public static MainWindow_VM Get()
        {
            if (_MainWindow_VM == null)
            {
                _MainWindow_VM = new MainWindow_VM();
            }

            return _MainWindow_VM;
        }


        /// <summary>
        /// Leaves every field at its default; the real setup is in Init_MainWindow_VM.
        /// </summary>
        public MainWindow_VM()
        {
        }

        /// <summary>
        /// The order matters. MainWindow is assigned first because the recent-projects menu reads
        /// MainWindow.mnuRecentProjects. Project exists before ProjectSettings_VM gets it and
        /// before the log collections are taken from it. MainPage is built only after a project has
        /// been opened or created. The UI is fitted to the license last.
        /// </summary>
        public void Init_MainWindow_VM(MainWindow mainWindow)
        {
            MainWindow = mainWindow;

            string executablePath = App.AppConfigFolderPath;
            char a = Path.DirectorySeparatorChar;

            // True when the key file sits in the app config folder, for example <config
            // folder>\<A4MKey>.
            this.KeyFoundOnStartup = File.Exists(executablePath + a + App.A4MKey);

            this.FreshInstall = this.KeyFoundOnStartup;


            string p = App.CurrentProjectsFolderPath;
            char p_last_char = Path.DirectorySeparatorChar;
            
            // Checks for a folder named after the default project inside the current projects
            // folder.
            this.DefaultProjectFoundOnStartup = Directory.Exists(p + p_last_char + App.A4MDefaultProjectName);


            this.Is64BitOS = System.Environment.Is64BitOperatingSystem;



            // Starts the progress panel hidden, at 0%, fully transparent and borderless. Opacity
            // and border get their final values near the end of this method.
            this.IsLoadingProject = false;
            this.ProcessingProgressMessage = "Loading…";
            this.ShowProcessingProgressBar = false;
            this.ProcessingProgress = 0;
            this.ProcessingProgressPanelOpacity = 0;
            this.ProcessingProgressPanelBorderThickness = 0;
            this._progressBarPosition = 0;
            this._splitterPosition = 0;

            this._sessionsRunning = new System.Collections.Generic.List<Session>();
            this._sessionsWaiting = new System.Collections.Generic.List<Session>();

            _selectSessionSettingsPage = false;

            this._progressLogFile_Lines = new System.Collections.Generic.List<string>();
            this._errorLogFile_Lines = new System.Collections.Generic.List<string>();

            this._selectedSessionIndex = -1;

            // Sets MaxConcurrentQueryConsoles to 1000.
            this.MaxConcurrentQueryConsoles = 1000;

            this.A4MFileManager = A4MFileManager.Get();
            this.ShowMsgInvalidLastProject = false;
            this.ShowMsgLastProjectNotFound = false;
            this.ShowMsgActivationSuccessful = false;
            this.ShowMsgTestEdition = false;
            this.ShowMsgNewProjectCreated = false;

            this.PdfFileStandardDictionary = new Dictionary<PdfFileStandard, string>
               {
                   { PdfFileStandard.Full,  "Full (recommended)" },
                   { PdfFileStandard.PDF_A, "Archivable PDF/A" },
                   { PdfFileStandard.PDF_X, "Press-ready PDF/X" }
               };

            this.LimitPstFileSizeDictionary = new Dictionary<LimitPstFileSize, string>
            {
                { LimitPstFileSize.NoLimit,           "No limit" },
                { LimitPstFileSize.BasedOnRegistry,   "Based on registry" },
                { LimitPstFileSize._250M,             "250 MB" },
                { LimitPstFileSize._500M,             "500 MB" },
                { LimitPstFileSize._1G,               "1 GB" },
                { LimitPstFileSize._2G,               "2 GB" },
                { LimitPstFileSize._5G,               "5 GB" },
                { LimitPstFileSize._10G,              "10 GB" },
                { LimitPstFileSize._20G,              "20 GB" },
                { LimitPstFileSize._50G,              "50 GB" },
                { LimitPstFileSize._100G,             "100 GB" },
                { LimitPstFileSize._250G,             "250 GB" },
                { LimitPstFileSize._500G,             "500 GB" },
            };

            this.ZoomList = new System.Collections.Generic.List<string>(new string[] { "100%", "110%", "120%", "130%", "140%", "150%" });
            this.Gui = Gui.Get();

            Aid4MailSettings_VM.Get().ProjectsFolderPath = App.ProjectsFolderPath;
            this.HasLastProjectPath = false;
            this.LastProjectPath = "";

            // Default zoom of 1, set before _ReadAppIniFile runs.
            this.Zoom = 1;

            // LastProjectPath and HasLastProjectPath are reset just above, so the values tested
            // below are those left after this read and the calls that follow it.
            _ReadAppIniFile();

            if (!App.IsGuiSectionExistsIntoA4MIniFile)
            {
                Gui.Get().ReadGuiIniFile();
            }

            OAuth.Get().ReadAuthGoogleIniFile();

            if (this.LastProjectPath != "")
            {
                try
                {
                    // For a LastProjectPath of C:\Projects\Mail\proj, GetParent gives
                    // C:\Projects\Mail, which becomes the current projects folder. A root path
                    // makes GetParent return null, and a malformed path makes it throw. Either way
                    // the exception is caught and the folder stays unchanged.
                    App.CurrentProjectsFolderPath = System.IO.Directory.GetParent(LastProjectPath).FullName;
                }
                catch (Exception ex)
                {

                }
            }

            _initialDirectory_SelectImportKeyFile = App.DocumentsFolderPath;

            this.A4MLicense = new A4MLicense(this);

            _currentA4MEdition = default(A4MEdition);

            this.ShowStartMenu = true;
            this.ShowMainPageLogo = true;



            A4MQueryConsoleModel a4MQueryConsoleModel;
            bool runQueryConsoleSuccess;

            LicenseArgs licenseArgs = null;

            // The license comes from the query console (not forced to 64-bit). When the
            // run fails, licenseArgs stays null and that null is passed on to
            // _PrepareUIAccordingToLicense at the end.
            a4MQueryConsoleModel = A4MQueryConsoleModel.Get(false);
            runQueryConsoleSuccess = a4MQueryConsoleModel.Run();

            if (runQueryConsoleSuccess)
            {
                licenseArgs = a4MQueryConsoleModel.GetLicense();
                // The license is loaded only when all three checks pass. If the run succeeds but
                // the license has an error or is INVALID, these loads are skipped, yet the
                // non-null licenseArgs is still handed to _PrepareUIAccordingToLicense at the end.
                if (licenseArgs != null && licenseArgs.ErrorCode == 0 && licenseArgs.Result != LicenseResult.INVALID)
                {
                    this.A4MLicense.LoadLicenseInfo(licenseArgs);
                    this.A4MLicense.LoadConfigDictionary(a4MQueryConsoleModel.GetConfigInfo(this.A4MLicense.EditionContractedName));
                    _LoadAllDictionaries();
                }
            }

            // When the app is already closed, everything after this point is skipped: no pages,
            // timers, project or MainPage are created.
            if (App.IsClosed)
            {
                return;
            }

            this._showRankSessionSection = false;
            this._rankSession = "";
            this._topRightTitle   = "";
            this._mainWindowTitle = "";
            this._openCloseSearchBoxFolderAssistantText = "Open assistant";
            this._openCloseSearchBoxItemAssistantText   = "Open assistant";



            this._showTopMenuLink = true;
            this._showEditMenu = false;
            this._showStandardMenu = false;
            this._showSkipButton = false;
            this._showStatusSessionColumn = true;

            // The ?? turns a null localized lookup into empty text.
            this.IntroLicenseSelectionPageReadMoreTitle   = App.Localized["lblDefaultIntroLicenseSelectionPageReadMoreTitle"]   ?? "";
            this.IntroLicenseSelectionPageReadMoreContent = App.Localized["txtDefaultIntroLicenseSelectionPageReadMoreContent"] ?? "";

            // Class handlers apply to every ListBoxItem in the application, not just those in this
            // window, and they are registered on each call to this method.
            EventManager.RegisterClassHandler(typeof(ListBoxItem), ListBoxItem.MouseLeftButtonDownEvent, new RoutedEventHandler(OnMouseLeftButtonDown));
            // This handler is attached to the MouseLeftButtonUp event, so it runs when the button
            // is released.
            EventManager.RegisterClassHandler(typeof(ListBoxItem), ListBoxItem.MouseLeftButtonUpEvent, new RoutedEventHandler(OnMouseLeftButtonUp));
            EventManager.RegisterClassHandler(typeof(ListBoxItem), ListBoxItem.KeyUpEvent, new RoutedEventHandler(OnKeyUpEvent));

            this.MenuItem_RecentProjects = new MenuItem_RecentProjects(MainWindow.mnuRecentProjects, App.A4MIniPath);
            // Clicks on recent-project entries are routed to RecentProjects_MenuItemClick.
            this.MenuItem_RecentProjects.MenuItemClick += this.RecentProjects_MenuItemClick;

            // The three timers share ContextIdle priority and a 200 ms interval. No Tick handler
            // is attached and none is started here.
            this._exDispatcherTimer_BuildSourceFolderTree = new DispatcherTimer(DispatcherPriority.ContextIdle, System.Windows.Threading.Dispatcher.CurrentDispatcher)
            {
                Interval = new TimeSpan(days: 0, hours: 0, minutes: 0, seconds: 0, milliseconds: 200),
            };

            this._exDispatcherTimer_BuildTargetFolderTree = new DispatcherTimer(DispatcherPriority.ContextIdle, System.Windows.Threading.Dispatcher.CurrentDispatcher)
            {
                Interval = new TimeSpan(days: 0, hours: 0, minutes: 0, seconds: 0, milliseconds: 200),
            };

            this._exDispatcherTimer_SaveSessionIniFile = new DispatcherTimer(DispatcherPriority.ContextIdle, System.Windows.Threading.Dispatcher.CurrentDispatcher)
            {
                Interval = new TimeSpan(days: 0, hours: 0, minutes: 0, seconds: 0, milliseconds: 200),
            };


            // The project must exist before SetProject and before the pages and log collections
            // below refer to it.
            this.Project = new Project(viewModel: this);

            ProjectSettings_VM.Get().SetProject(this.Project);

            _CreateAppPages();
            _CreateProjectPages();
            _CreateSessionPages();

            // The log collections are taken from the project, so the log pages show that project's
            // lines.
            this.ProgressLogLines = this.Project.ProgressLogLines();
            this.ErrorLogLines = this.Project.ErrorLogLines();

            _ReadSplitterState();

            // Settings from the config info are applied after the pages exist and before a project
            // is opened.
            this.A4MLicense.LoadSettingsFromConfigInfo();

            // Reopen last project or create a first project is there isn't one.
            if (Aid4MailSettings_VM.Get().ReopenLastProjectOnStartup && this.HasLastProjectPath)
            {
                OpenProject(this.LastProjectPath, true, false);
            }
            else if (!this.KeyFoundOnStartup) 
            {
                CreateProject(true, true);
            }

            MainPage = new MainPage(this);

            // Opens or closes the session list according to the current SessionListIsOpen value,
            // with saveState false.
            ShowSessionList(open: SessionListIsOpen, saveState: false);
            // Both panels start at z-index -1. Run_BackgroundWorker_CleaningUp raises the
            // cleaning-up panel to 1 only while cleaning up.
            this.ProcessingProgressPanelZIndex = -1;
            this.CleaningUpPanelZIndex = -1;
            this.CleaningUpEnable = false;
            this.Palette = new Palette();
            this.ProcessA4MAuthenticator = null;
            this.IsFirstDisplayUI = true;

            // The 10 ms loader timer is only created here.
            // DispatcherTimer_LoaderUIProperties_Start attaches its handler and starts it.
            this._dispatcherTimer_LoaderUIProperties = new System.Windows.Threading.DispatcherTimer(DispatcherPriority.ContextIdle, System.Windows.Threading.Dispatcher.CurrentDispatcher)
            {
                Interval = new TimeSpan(days: 0, hours: 0, minutes: 0, seconds: 0, milliseconds: 10),
            };
            this._dispatcherTimer_CheckAppUpdate = null;

            // These overwrite the 0 values set at the start of the method, once the rest of the
            // setup has run.
            this.ProcessingProgressPanelOpacity = 0.5;
            this.ProcessingProgressPanelBorderThickness = 1;

            _PrepareUIAccordingToLicense(licenseArgs, onlyTabs: false, initMainWindow: true);
        }

        private void _CreateAppPages()
        {
            this.IntroQuickLicenseSelectionPage = new IntroQuickLicenseSelectionPage(this);
            this.IntroLicenseSelectionPage      = new IntroLicenseSelectionPage     (this);
            _introPage = new IntroPage(this);
            _activationLicense_IntroPage = new ActivationLicense_IntroPage(this);
            _activationLicensePage       = new ActivationLicensePage(this);
            Aid4MailSettingsPage  = new Aid4MailSettingsPage  (this, Aid4MailSettings_VM.Get());

            // The HTTP proxy view model is passed to both the intro proxy page and the HTTP
            // settings page, so the two pages work on the same instance. The IMAP page gets its
            // own.
            var proxy_VM_Http = new Proxy_VM(ProxyType.HTTP);
            var proxy_VM_Imap = new Proxy_VM(ProxyType.IMAP);
            _proxySettings_IntroPage = new ProxySettings_IntroPage(this, proxy_VM_Http);
            _proxySettingsHttpPage = new ProxySettingsPage(this, proxy_VM_Http);
            _proxySettingsImapPage = new ProxySettingsImapPage(this, proxy_VM_Imap);

            HomePage_VM homePage_VM = new HomePage_VM(this);
            HomePage = new HomePage(viewModel: homePage_VM);

            NewsPage_VM newsPage_VM = new NewsPage_VM(this);
            NewsPage = new NewsPage(newsPage_VM);
        }

        private void _CreateProjectPages()
        {
            ProjectSettingsPage   = new ProjectSettingsPage(this);
        }

        private void _CreateSessionPages()
        {
            SessionSettingsPage   = new SessionSettingsPage  (this);
            SessionProgressPage   = new SessionProgressPage  (this);
            SessionProgressLogPage = new SessionProgressLogPage(this);
            SessionErrorLogPage   = new SessionErrorLogPage  (this);
        }



        /// <summary>
        /// Each Start adds one Tick handler, and the tick removes it again through the Stop method.
        /// The timer therefore fires once per Start, and the handler count returns to zero after
        /// each tick.
        /// </summary>
        public void DispatcherTimer_LoaderUIProperties_Start()
        {
            this._dispatcherTimer_LoaderUIProperties.Tick += this._DispatcherTimer_LoaderUIProperties_Tick;
            this._dispatcherTimer_LoaderUIProperties.Start();
        }

        private void _DispatcherTimer_LoaderUIProperties_Stop()
        {
            this._dispatcherTimer_LoaderUIProperties.Stop();
            this._dispatcherTimer_LoaderUIProperties.Tick -= this._DispatcherTimer_LoaderUIProperties_Tick;
        }

        private void _DispatcherTimer_LoaderUIProperties_Tick(object sender, EventArgs e)
        {
            // Stopping first makes this a one-shot tick.
            _DispatcherTimer_LoaderUIProperties_Stop();

            // Runs on every tick, not only the first one.
            this.SessionSettingsPage.svSessionSettingsPage.ScrollToTop();

            // Only the first tick after startup can create and start the update-check timer, and
            // only when the CheckAppUpdate setting is on.
            if (this.IsFirstDisplayUI)
            {
                this.IsFirstDisplayUI = false;

                if (Aid4MailSettings_VM.Get().CheckAppUpdate)
                {
                    this._dispatcherTimer_CheckAppUpdate = new System.Windows.Threading.DispatcherTimer(DispatcherPriority.ContextIdle, System.Windows.Threading.Dispatcher.CurrentDispatcher)
                    {
                        Interval = new TimeSpan(days: 0, hours: 0, minutes: 0, seconds: 0, milliseconds: 10),
                    };
                    
                    _DispatcherTimer_CheckAppUpdate_Start();
                }
            }
        }

        private void _DispatcherTimer_CheckAppUpdate_Start()
        {
            this._dispatcherTimer_CheckAppUpdate.Tick += this._DispatcherTimer_CheckAppUpdate_Tick;
            this._dispatcherTimer_CheckAppUpdate.Start();
        }

        private void _DispatcherTimer_CheckAppUpdate_Stop()
        {
            this._dispatcherTimer_CheckAppUpdate.Stop();
            this._dispatcherTimer_CheckAppUpdate.Tick -= this._DispatcherTimer_CheckAppUpdate_Tick;
        }

        /// <summary>
        /// The 0.5 test matches the opacity CheckAppUpdate gives the window while its dialog is
        /// open. In that state the timer is re-armed and retries 10 ms later instead of running a
        /// second check. Any other opacity lets the check run once.
        /// </summary>
        private void _DispatcherTimer_CheckAppUpdate_Tick(object sender, EventArgs e)
        {
            _DispatcherTimer_CheckAppUpdate_Stop();

            if (this.MainWindow.Opacity == 0.5)
            {
                _DispatcherTimer_CheckAppUpdate_Start();
                return;
            }

            this.CheckAppUpdate();
        }

        /// <summary>
        /// On closing, once the sessions are stopped: the cleaning-up overlay is shown while the
        /// engine clears its temporary resources in the background, and the main window is closed
        /// again when that completes. True while the cleaning up runs, so the close waits for it.
        /// </summary>
        public bool Run_BackgroundWorker_CleaningUp()
        {
            // The first call dims in the cleaning-up panel and starts the worker. IsBusy is true
            // right after RunWorkerAsync, so that call returns true. A call after completion finds
            // the existing worker and returns false without cleaning up again.
            if (_BackgroundWorker_CleaningUp == null)
            {
                this.CleaningUpPanelZIndex = 1;
                this.CleaningUpEnable = true;
                _BackgroundWorker_CleaningUp = new BackgroundWorker();
                _BackgroundWorker_CleaningUp.DoWork += _BackgroundWorker_CleaningUp_DoWork;
                _BackgroundWorker_CleaningUp.RunWorkerCompleted += _BackgroundWorker_CleaningUp_RunWorkerCompleted;
                _BackgroundWorker_CleaningUp.RunWorkerAsync();
            }
            return _BackgroundWorker_CleaningUp.IsBusy;
        }
        private void _BackgroundWorker_CleaningUp_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread. The ?. skips the clean-up when Get returns null.
            A4MQueryConsoleModel.Get(false)?.ClearTempResources();
        }
        private void _BackgroundWorker_CleaningUp_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // When the worker was started on the UI thread, BackgroundWorker raises
            // RunWorkerCompleted on that thread, so Close runs there.
            this.MainWindow.Close();
        }



        /// <summary>
        /// UseShellExecute lets the shell open the URL with its default handler instead of treating
        /// it as an executable.
        /// </summary>
        public void OpenURL(string url)
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo
            {
                CreateNoWindow = true,
                FileName = url,
                WindowStyle = ProcessWindowStyle.Normal,
                UseShellExecute = true,
            };

            try
            {
                Process.Start(processStartInfo);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Only this one error code produces a warning. Any other Win32Exception is caught
                // and nothing is shown.
                if (ex.ErrorCode == -2147467259)
                {
                    this.MainWindow.ShowMessage(ex.Message, App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1, false);
                }
            }
            catch (Exception ex)
            {
                // Other exceptions show their message without an icon.
                this.MainWindow.ShowMessage(ex.Message, App.Aid4Mail, MessageBoxDlgButtons.OK, null, MessageBoxDefaultButton.Button1, false);
            }
        }



        /// <summary>
        /// Does nothing unless both the settings page and a selected session exist. Opening turns
        /// off folder search criteria validation. Closing accepts the current entry, then closes
        /// and resets the box. The folder search links are updated with the new open state in both
        /// cases.
        /// </summary>
        public void OpenSearchBoxFolderAssistant(bool open, bool focus = true)
        {
            if (this.SessionSettingsPage != null && this.SelectedSession != null)
            {
                if (open)
                {
                    this.SessionSettingsPage.SearchBoxFolder.Open();

                    this.OpenCloseSearchBoxFolderAssistantText         = "Close assistant";
                    this.SelectedSession.SessionSettings.TurnOffFolderSearchCriteriaValidation();
                }
                else
                {
                    // The entry is accepted before Close and Reset, so what was typed is taken
                    // before the box is cleared.
                    AcceptSearchBoxFolderAssistantEntry();

                    this.SessionSettingsPage.SearchBoxFolder.Close(focus);
                    this.OpenCloseSearchBoxFolderAssistantText         = "Open assistant";
                    this.SessionSettingsPage.SearchBoxFolder.Reset();
                }

                this.SelectedSession.Update_EnableFolderSearchLinks(open);
            }
        }

        public void AcceptSearchBoxFolderAssistantEntry()
        {
            if (this.SessionSettingsPage != null && this.SelectedSession != null)
            {
                this.SessionSettingsPage.SearchBoxFolder.AcceptEntry();
            }
        }

        /// <summary>
        /// Mirrors OpenSearchBoxFolderAssistant for the item search box: opening turns off item
        /// criteria validation, and closing accepts, closes and resets in that order.
        /// </summary>
        public void OpenSearchBoxItemAssistant(bool open, bool focus = true)
        {
            if (this.SessionSettingsPage != null && this.SelectedSession != null)
            {
                if (open)
                {
                    this.SessionSettingsPage.SearchBoxItem.Open();

                    this.OpenCloseSearchBoxItemAssistantText   = "Close assistant";
                    this.SelectedSession.SessionSettings.TurnOffItemSearchCriteriaValidation();
                }
                else
                {
                    AcceptSearchBoxItemAssistantEntry();

                    this.SessionSettingsPage.SearchBoxItem.Close(focus);
                    this.OpenCloseSearchBoxItemAssistantText   = "Open assistant";
                    this.SessionSettingsPage.SearchBoxItem.Reset();
                }

                this.SelectedSession.Update_EnableItemSearchLinks(open);
            }
        }

        public void AcceptSearchBoxItemAssistantEntry()
        {
            if (this.SessionSettingsPage != null && this.SelectedSession != null)
            {
                this.SessionSettingsPage.SearchBoxItem.AcceptEntry();
            }
        }

        /// <summary>
        /// Runs the update console and shows a dialog only if it is not busy and returns a result.
        /// Quit is called at the end on every path, including a failed Run.
        /// </summary>
        public void CheckAppUpdate(bool fromMenu = false)
        {
            A4MCheckAppUpdateConsoleModel a4MCheckAppUpdateConsoleModel = A4MCheckAppUpdateConsoleModel.Get();
            bool runQueryConsoleSuccess = a4MCheckAppUpdateConsoleModel.Run();

            if (runQueryConsoleSuccess)
            {
                if (!a4MCheckAppUpdateConsoleModel.IsBusy)
                {
                    CheckAppUpdateArgs checkAppUpdateArgs = a4MCheckAppUpdateConsoleModel.CheckAppUpdate();
                    if (checkAppUpdateArgs != null)
                    {
                        if (checkAppUpdateArgs.Result != null)
                        {
                            // "update" and "upgrade" are offered on any check, but "slipstream"
                            // only when the check comes from the menu.
                            if (checkAppUpdateArgs.Result.DownloadType == "update" ||
                                checkAppUpdateArgs.Result.DownloadType == "upgrade" ||
                                (checkAppUpdateArgs.Result.DownloadType == "slipstream" && fromMenu))
                            {
                                // Suppose the stored VersionLatest equals the server's. An
                                // automatic check then shows nothing, while a menu check still
                                // shows the dialog. A null stored version always lets the dialog
                                // through.
                                if ((Aid4MailSettings_VM.Get().VersionLatest == null          || Aid4MailSettings_VM.Get().VersionLatest    < checkAppUpdateArgs.Result.VersionLatest) ||
                                     fromMenu)
                                {
                                    string msgText = "The following update is available:";
                                    string downloadLink  = App.Aid4MailWebsite + "/" + checkAppUpdateArgs.Result.DownloadLink;
                                    string whatsNewLink  = App.Aid4MailWebsite + "/" + checkAppUpdateArgs.Result.WhatsNewLink;

                                    var checkUpdatesDlg_VM = new CheckUpdatesDlg_VM(Zoom, MessageBoxDlgButtons.OK, !fromMenu)
                                    {
                                        Caption                  = (App.Localized["mnuCheckAppUpdate"]   ?? "").Replace("_", "").Replace("…", ""),
                                        Icon                     = System.Drawing.SystemIcons.Information,
                                        Text                     = msgText,
                                        UpdateVersion            = "Aid4Mail v" + checkAppUpdateArgs.Result.VersionLatestName,
                                        DownloadLink             = downloadLink,
                                        WhatsNewLink             = whatsNewLink,
                                        CheckboxContent          = "Don't display this dialog again",
                                        Checked                  = false
                                    };
                                    
                                    CheckUpdatesDlg checkUpdatesDlg = new CheckUpdatesDlg(this.MainWindow, checkUpdatesDlg_VM);
                                    // Dimming to 0.5 during the modal dialog is what makes the
                                    // update timer's tick wait. Opacity returns to 1 afterwards.
                                    this.MainWindow.Opacity = 0.5;
                                    checkUpdatesDlg.ShowDialog();
                                    // Ticking the box stores the offered version and saves the
                                    // ini. Later automatic checks then skip any version not newer
                                    // than it.
                                    if (checkUpdatesDlg_VM.Checked)
                                    {
                                        Aid4MailSettings_VM.Get().VersionLatest       = checkAppUpdateArgs.Result.VersionLatest;
                                        SaveAppIniFile();
                                    }
                                    this.MainWindow.Opacity = 1;
                                }
                            }
                            else if ((checkAppUpdateArgs.Result.DownloadType == "same" || checkAppUpdateArgs.Result.DownloadType == "unknown") && fromMenu)
                            {
                                this.MainWindow.ShowMessage("Your software is up to date.", (App.Localized["mnuCheckAppUpdate"] ?? "").Replace("_", "").Replace("…", ""), MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Information, MessageBoxDefaultButton.Button1, false);
                            }
                        }
                        else if (fromMenu)
                        {
                            if (checkAppUpdateArgs.ErrorCode != (int)ErrorCode.Ok)
                            {
                                if (String.IsNullOrEmpty(checkAppUpdateArgs.ErrorMsg))
                                {
                                    this.MainWindow.ShowMessage(App.Localized["msgNoDescriptionError"] ?? "", (App.Localized["mnuCheckAppUpdate"] ?? "").Replace("_", "").Replace("…", ""), MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1, false);
                                }
                                else
                                {
                                    this.MainWindow.ShowMessage(App.Localized["msgServerConnexionError_1"] + checkAppUpdateArgs.ErrorMsg, (App.Localized["mnuCheckAppUpdate"]   ?? "").Replace("_", "").Replace("…", ""), MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1, false);
                                }
                            }
                        }
                    }
                }
            }
            
            A4MCheckAppUpdateConsoleModel.Get().Quit();
        }

        /// <summary>
        /// Loads the news page through LoadNewsPage.
        /// </summary>
        public void CheckLatestNews()
        {
            LoadNewsPage();
        }
    }
}
