/*
 * Keeps one session's state: its links to the main window and its settings, the paths of its
 * files, its run status, its folder-tree and list state, and helpers that update the settings
 * page. The constructor creates Progress, ManageFolderTree and SessionSettings, then derives every
 * path from the project folder and the session name. A rename moves the folder and settings file
 * on disk before the paths are recomputed. Changing Status re-notifies all the derived Is flags
 * and asks the main window, on the UI thread, to refresh its session flags. Builds run on
 * ExBackgroundWorker objects that _RestartWorker replaces, and page updates pass through _OnPage,
 * which applies them only while this session is the selected one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MVVM;
using Aid4Mail5.Model;
using Aid4Mail5.Tools;
using Aid4Mail5.View;

namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// The fields, links, paths, state and page helpers of a session. A session lives in its own
    /// folder of the project folder, named after the session, holding its settings ini file, its
    /// progress ini file and the logs the engine writes while running it.
    /// </summary>
    public partial class Session : Base_VM
    {
        #region Fields
        /// <summary>
        /// Set once in the constructor and never replaced. The Name setter, the status refresh, the
        /// licence checks and every page update reach the window, its project and its licence
        /// through this field.
        /// </summary>
        private MainWindow_VM _mainWindow_VM;
        /// <summary>
        /// Created in the constructor with this session passed in. The readiness, visibility and
        /// format checks below all read this object, and the SessionSettings setter can swap it for
        /// another.
        /// </summary>
        private SessionSettings _sessionSettings;

        /// <summary>
        /// Public console models, one for each source or target side. _CloseConsole accepts any of
        /// them while still null, so closing before a console was created does nothing.
        /// </summary>
        public A4MFolderTreeConsoleModel A4MSourceFolderTreeConsoleModel;
        public A4MFolderTreeConsoleModel A4MTargetFolderTreeConsoleModel;
        public A4MMapiProfileConsoleModel A4MSourceMapiProfileConsoleModel;
        public A4MMapiProfileConsoleModel A4MTargetMapiProfileConsoleModel;
        public A4MMapiStoreConsoleModel A4MSourceMapiStoreConsoleModel;
        public A4MMapiStoreConsoleModel A4MTargetMapiStoreConsoleModel;
        public A4MNamespaceConsoleModel A4MSourceNamespaceConsoleModel;
        public A4MNamespaceConsoleModel A4MTargetNamespaceConsoleModel;

        /// <summary>
        /// Each worker field holds the latest worker of its kind. _RestartWorker replaces it on
        /// every run, so only the newest worker can be reached from here.
        /// </summary>
        private ExBackgroundWorker _BackgroundWorker_BuildSourceFolderTree;
        private ExBackgroundWorker _BackgroundWorker_BuildTargetFolderTree;
        private ExBackgroundWorker _BackgroundWorker_BuildSourceNamespaceList;
        private ExBackgroundWorker _BackgroundWorker_BuildTargetNamespaceList;
        private ExBackgroundWorker _BackgroundWorker_BuildSourceMapiProfileList;
        private ExBackgroundWorker _BackgroundWorker_BuildSourceMapiStoreList;
        private ExBackgroundWorker _BackgroundWorker_BuildTargetMapiProfileList;
        private ExBackgroundWorker _BackgroundWorker_BuildTargetMapiStoreList;
        /// <summary>
        /// The save worker is the one worker StopProcess leaves out, so a pending save of the
        /// settings file goes on when builds are stopped.
        /// </summary>
        private ExBackgroundWorker _BackgroundWorker_SaveSessionIniFile;

        /// <summary>
        /// IsSourceFolderTreeLoading, IsSourceMapiProfileListLoading and
        /// IsSourceMapiStoreListLoading read these counters as loading whenever they are above
        /// zero. This part of the class never changes them.
        /// </summary>
        private int _backgroundWorker_BuildSourceFolderTree_Counter;
        private int _backgroundWorker_BuildTargetFolderTree_Counter;
        private int _backgroundWorker_BuildSourceNamespaceList_Counter;
        private int _backgroundWorker_BuildTargetNamespaceList_Counter;
        private int _backgroundWorker_BuildSourceMapiProfileList_Counter;
        private int _backgroundWorker_BuildSourceMapiStoreList_Counter;
        private int _backgroundWorker_BuildTargetMapiList_Counter;

        /// <summary>
        /// One lock object per build kind, public and readonly. Because the objects never change,
        /// every piece of code taking a given lock takes the same one.
        /// </summary>
        public readonly object LockBuildSourceFolderTree = new object();
        public readonly object LockBuildTargetFolderTree = new object();
        public readonly object LockBuildSourceNamespaceList = new object();
        public readonly object LockBuildTargetNamespaceList = new object();
        public readonly object LockBuildSourceMapiProfileList = new object();
        public readonly object LockBuildSourceMapiStoreList = new object();
        public readonly object LockBuildTargetMapiList = new object();

        /// <summary>
        /// Element 0 of each list is the tree's root. CounterFolderTreeItems and
        /// UpdateSelectedFoldersLabel read only that element, and they treat an empty list as no
        /// tree.
        /// </summary>
        private List<FolderTree_VM> _sourceFolderTreeView = new List<FolderTree_VM>();
        private List<FolderTree_VM> _targetFolderTreeView = new List<FolderTree_VM>();
        private Cursor _sourceFolderTreeViewCursor = Cursors.Arrow;
        private Cursor _targetFolderTreeViewCursor = Cursors.Arrow;
        /// <summary>
        /// UpdateSelectedFoldersLabel shows this public counter only while HideEmptyFolders is on
        /// and the count is above zero.
        /// </summary>
        public int CounterHiddenEmptyFolderTreeItems;
        private bool _hasSpecialRoot;
        private string _selectedFoldersLabel = "";
        /// <summary>
        /// Initial label text. Nothing in this part switches it to the opposite wording.
        /// </summary>
        private string _showHideEmptyFoldersLabel = "Hide empty folders";

        /// <summary>
        /// The name lists start empty rather than null, so code reading them needs no null check
        /// before the first load.
        /// </summary>
        private List<string> _sourceNamespaces = new List<string>();
        private List<string> _targetNamespaces = new List<string>();
        private List<string> _sourceMapiProfiles = new List<string>();
        private List<string> _targetMapiProfiles = new List<string>();
        private List<string> _sourceMapiStores = new List<string>();
        private List<string> _targetMapiStores = new List<string>();
        private Cursor _sourceNamespacesCursor = Cursors.Arrow;
        private Cursor _targetNamespacesCursor = Cursors.Arrow;
        private Cursor _sourceMapiProfilesCursor = Cursors.Arrow;
        private Cursor _sourceMapiStoresCursor = Cursors.Arrow;
        /// <summary>
        /// No initializer, so both brushes are null until something sets them.
        /// </summary>
        private Brush _sourceNamespacesMessageForeground;
        private Brush _targetNamespacesMessageForeground;
        private string _sourceNamespacesMessage = "";
        private string _targetNamespacesMessage = "";
        private Visibility _sourceNamespacesMessageVisibility = Visibility.Collapsed;
        private Visibility _targetNamespacesMessageVisibility = Visibility.Collapsed;
        private int _sourceNamespacesMessageZIndex;
        private int _targetNamespacesMessageZIndex;

        /// <summary>
        /// _DispatcherTimer_ShowMessageLoadingFolderTree_Start creates this timer lazily on the UI
        /// thread and reuses it for every later load.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _dispatcherTimer_ShowMessageLoadingFolderTree;

        private string _name;
        private int _displayIndex;
        /// <summary>
        /// NotReady is one of the default states, so CheckIfReadyToStart can update a new session's
        /// status straight away.
        /// </summary>
        private SessionStatus _status = SessionStatus.NotReady;
        /// <summary>
        /// The constructor sets this to the name, and every rename sets it again.
        /// </summary>
        private string _validatedName;
        private string _targetFolderTreeMessage = "";
        private bool _enableReloadSourceFolderTreeLink;
        private bool _enableOpenTargetLocation;
        private bool _showOpenTargetLocation;
        private bool _showSourceFolderOrFilePopup;
        private bool _showTargetFolderOrFilePopup;
        private bool _showHyperlinkProgressLogFilePath;
        private bool _showHyperlinkErrorLogFilePath;
        private string _dateErrorDescription = "";
        private string _dateFromErrorDescription = "";
        private string _dateToErrorDescription = "";
        private string _nativeDateErrorDescription = "";
        private string _nativeDateFromErrorDescription = "";
        private string _nativeDateToErrorDescription = "";
        private string _targetMailLocationErrorDescription = "";
        private Visibility _targetMailLocationErrorVisibility = Visibility.Collapsed;
        private string _targetCloudAttachmentLocationErrorDescription = "";
        private Visibility _targetCloudAttachmentLocationErrorVisibility = Visibility.Collapsed;
        /// <summary>
        /// Empty until UpdateSessionPaths fills both, which the constructor does.
        /// </summary>
        private string _sourceImapLogFilePath = "";
        private string _targetImapLogFilePath = "";
        #endregion

        /// <summary>
        /// A new session has default settings; an existing one reads them afterwards with
        /// SessionSettings.ReadSessionIniFile.
        /// </summary>
        public Session(MainWindow_VM mainWindow_VM, string name, int displayIndex)
        {
            _mainWindow_VM = mainWindow_VM;
            _name = name;
            _validatedName = name;
            _displayIndex = displayIndex;
            // UID starts empty; this part of the class only stores it.
            UID = "";
            Progress = new Progress(mainWindow_VM);
            ManageFolderTree = new ManageFolderTree();
            _sessionSettings = new SessionSettings(this);
            // Runs last and calls name.Replace, so a null name throws here. It also reads
            // ProjectSettings_VM.Get().ProjectFolderPath; while that is empty, every path is just
            // the bare folder name, relative to the working directory.
            UpdateSessionPaths(name);
        }

        #region Links
        // A rename moves the session folder and its paths along, and the name becomes the validated one;
        // Project.ini lists the new folder when saved.
        public string Name { get { return _name; } set { if (_name != value) { RenameSessionFolder(value); UpdateSessionPaths(value); _mainWindow_VM.Project.IsModified = true; _name = value; ValidatedName = value; NotifyPropertyChanged("Name"); } } }
        /// <summary>
        /// Only notifies. Unlike Name, it moves no files and marks nothing modified.
        /// </summary>
        public string ValidatedName { get { return _validatedName; } set { if (_validatedName != value) { _validatedName = value; NotifyPropertyChanged("ValidatedName"); } } }
        public string UID { get; set; }
        public int DisplayIndex { get { return _displayIndex; } set { if (_displayIndex != value) { _displayIndex = value; NotifyPropertyChanged("DisplayIndex"); } } }
        public MainWindow_VM MainWindow_VM { get { return _mainWindow_VM; } }
        /// <summary>
        /// Replacing the settings object does not recompute the paths or the status. Later checks
        /// simply read the new object.
        /// </summary>
        public SessionSettings SessionSettings { get { return _sessionSettings; } set { if (_sessionSettings != value) { _sessionSettings = value; NotifyPropertyChanged("SessionSettings"); } } }
        public Progress Progress { get; private set; }
        public ManageFolderTree ManageFolderTree { get; private set; }
        #endregion

        #region Paths
        /// <summary>
        /// These five path properties have private setters that raise no notification. Only
        /// UpdateSessionPaths assigns them, and it notifies the two Display properties by hand
        /// instead.
        /// </summary>
        public string SessionFolderPath { get; private set; }
        public string SettingsFilePath { get; private set; }
        public string ProgressFilePath { get; private set; }
        public string ProgressLogFilePath { get; private set; }
        public string ErrorLogFilePath { get; private set; }
        /// <summary>
        /// Read-only aliases, so a path change reaches bound views only through the explicit
        /// notifications at the end of UpdateSessionPaths.
        /// </summary>
        public string DisplayProgressLogFilePath { get { return ProgressLogFilePath; } }
        public string DisplayErrorLogFilePath { get { return ErrorLogFilePath; } }
        /// <summary>
        /// Unlike the paths above, these two raise a notification on every real change through
        /// their own setters.
        /// </summary>
        public string SourceImapLogFilePath { get { return _sourceImapLogFilePath; } private set { if (_sourceImapLogFilePath != value) { _sourceImapLogFilePath = value; NotifyPropertyChanged("SourceImapLogFilePath"); } } }
        public string TargetImapLogFilePath { get { return _targetImapLogFilePath; } private set { if (_targetImapLogFilePath != value) { _targetImapLogFilePath = value; NotifyPropertyChanged("TargetImapLogFilePath"); } } }

        /// <summary>
        /// Every file of the session sits in the session folder, named after the session; "*" (from
        /// a duplicated name) cannot be in a file name and is written as App.SpecialDuplicateChar.
        /// </summary>
        public void UpdateSessionPaths(string name)
        {
            // Example: the name "Mail*" gives a folder named "Mail" followed by
            // App.SpecialDuplicateChar. Inside it sit a settings file with that name plus
            // App.SettingsIniExt, and the fixed Progress.ini, Progress.log and Error.log.
            string folderName = name.Replace("*", App.SpecialDuplicateChar);
            // A null project folder is treated as empty, and Path.Combine with an empty first part
            // returns the folder name alone.
            SessionFolderPath = Path.Combine(ProjectSettings_VM.Get().ProjectFolderPath ?? "", folderName);
            SettingsFilePath = Path.Combine(SessionFolderPath, folderName + App.SettingsIniExt);
            ProgressFilePath = Path.Combine(SessionFolderPath, "Progress.ini");
            ProgressLogFilePath = Path.Combine(SessionFolderPath, "Progress.log");
            ErrorLogFilePath = Path.Combine(SessionFolderPath, "Error.log");
            // Both IMAP log paths are built from SessionFolderPath, so these calls must come after
            // it is assigned above.
            UpdateSourceImapLogFilePath();
            UpdateTargetImapLogFilePath();
            // The Display properties only forward the path properties, whose setters raise
            // nothing, so they are notified here.
            NotifyPropertyChanged(nameof(DisplayProgressLogFilePath));
            NotifyPropertyChanged(nameof(DisplayErrorLogFilePath));
        }

        /// <summary>
        /// Moves the session folder to the folder of the new name, and its settings file to the
        /// new name inside it. Nothing is moved over an existing folder or file.
        /// </summary>
        public void RenameSessionFolder(string newName)
        {
            // The old folder comes from the current SettingsFilePath, so this must run before
            // UpdateSessionPaths recomputes it; the Name setter calls them in that order. Example:
            // with the settings file at P\A\A plus App.SettingsIniExt and the new name B, folder
            // P\A moves to P\B, and the file inside then becomes B plus the same extension.
            string newFolderName = newName.Replace("*", App.SpecialDuplicateChar);
            string oldFolderPath = Path.GetDirectoryName(SettingsFilePath);
            // The new folder is a sibling of the old one, in the same parent folder.
            string newFolderPath = Path.Combine(Path.GetDirectoryName(oldFolderPath), newFolderName);
            // If the target folder already exists, or the old folder is missing, nothing is moved
            // and no error is raised.
            if (oldFolderPath != newFolderPath && Directory.Exists(oldFolderPath) && !Directory.Exists(newFolderPath))
                Directory.Move(oldFolderPath, newFolderPath);
            // The old settings file is looked for inside the new folder path, which is where it
            // sits once the move above has happened. If that move was skipped, only a file already
            // at that path is renamed.
            string oldSettingsFilePath = Path.Combine(newFolderPath, Path.GetFileName(SettingsFilePath));
            string newSettingsFilePath = Path.Combine(newFolderPath, newFolderName + App.SettingsIniExt);
            // Same guard as for the folder: a missing source or an existing target leaves the file
            // alone. Exceptions from Directory.Move or File.Move are not caught here, so they
            // leave the Name setter before _name changes.
            if (oldSettingsFilePath != newSettingsFilePath && File.Exists(oldSettingsFilePath) && !File.Exists(newSettingsFilePath))
                File.Move(oldSettingsFilePath, newSettingsFilePath);
        }

        public void UpdateSourceImapLogFilePath()
        {
            SourceImapLogFilePath = Path.Combine(SessionFolderPath, "SourceImap.log");
        }

        public void UpdateTargetImapLogFilePath()
        {
            TargetImapLogFilePath = Path.Combine(SessionFolderPath, "TargetImap.log");
        }
        #endregion

        #region Status
        public SessionStatus Status
        {
            get { return _status; }
            set
            {
                // Only a real change notifies, so setting the current status again does nothing.
                if (_status != value)
                {
                    _status = value;
                    NotifyPropertyChanged(nameof(Status));
                    // Every Is flag below is computed from _status and has no setter, so each one
                    // must be re-notified here whenever the status changes.
                    foreach (string name in new[] { nameof(IsRunning), nameof(IsPaused), nameof(IsStopping), nameof(IsWaiting), nameof(IsUnsaved), nameof(IsNotReady), nameof(IsDefaultState) })
                        NotifyPropertyChanged(name);
                    // Status can be set from a worker thread, so the main-window refresh is sent
                    // to the UI thread. When called from a worker, the refresh is queued and runs
                    // after this setter returns.
                    _OnUIThread(() => _mainWindow_VM.UpdateMainSessionFlags());
                }
            }
        }

        /// <summary>
        /// Initializing, Processing, Paused and Stopping all count as running. Waiting, Ready and
        /// the other default states do not.
        /// </summary>
        public bool IsRunning { get { return _status == SessionStatus.Initializing || _status == SessionStatus.Processing || _status == SessionStatus.Paused || _status == SessionStatus.Stopping; } }
        public bool IsPaused { get { return _status == SessionStatus.Paused; } }
        public bool IsStopping { get { return _status == SessionStatus.Stopping; } }
        public bool IsWaiting { get { return _status == SessionStatus.Waiting; } }
        public bool IsUnsaved { get { return _status == SessionStatus.Unsaved; } }
        /// <summary>
        /// Error counts as not ready here, and IsDefaultState counts it as a default state too.
        /// </summary>
        public bool IsNotReady { get { return _status == SessionStatus.NotReady || _status == SessionStatus.Error; } }
        /// <summary>A session that has not been run since it was created or reset.</summary>
        public bool IsDefaultState { get { return _IsDefaultStatus(_status); } }

        /// <summary>
        /// NotReady, Error, Ready and Unsaved are the default states. Waiting and the running
        /// states are not, so CheckIfReadyToStart leaves those statuses alone.
        /// </summary>
        private static bool _IsDefaultStatus(SessionStatus status)
        {
            return status == SessionStatus.NotReady || status == SessionStatus.Error || status == SessionStatus.Ready || status == SessionStatus.Unsaved;
        }

        /// <summary>
        /// Tells whether the session can start, from its settings, with the given text standing for
        /// a location still being typed (null takes the saved location). A session that has not run
        /// takes Ready or NotReady, Unsaved while its settings are not saved, or Error for a Gmail
        /// source without Google API credentials.
        /// </summary>
        public bool CheckIfReadyToStart(string sourceMailLocation = null, string targetMailLocation = null)
        {
            // Only null falls back to the saved value. An empty or blank text passed in counts as
            // a missing location, not as the saved one.
            sourceMailLocation = sourceMailLocation ?? _sessionSettings.SourceMailLocation;
            targetMailLocation = targetMailLocation ?? _sessionSettings.TargetMailLocation;
            // Computed once and used both for the returned result and for the Error status.
            bool credentials = CheckIfSourceFormatCompatibleWithGoogleApiCredentials();
            // Being ready needs the credentials, both formats chosen, and each location that its
            // format requires. A format that needs no location passes whatever its text is.
            bool ready = credentials
                && _sessionSettings.SourceMailFormat != MailFormat.None
                && _sessionSettings.TargetMailFormat != MailFormat.None
                && (!MailFormatHelper.NeedsLocation(_sessionSettings.SourceMailFormat, true) || !string.IsNullOrWhiteSpace(sourceMailLocation))
                && (!MailFormatHelper.NeedsLocation(_sessionSettings.TargetMailFormat, false) || !string.IsNullOrWhiteSpace(targetMailLocation));
            // Precedence: missing Gmail credentials give Error even with unsaved changes;
            // otherwise unsaved changes give Unsaved even when ready; otherwise the result is
            // Ready or NotReady. Example: a complete but modified session returns true yet shows
            // Unsaved. A running or waiting session keeps its status and only gets the result.
            if (IsDefaultState)
                Status = !credentials ? SessionStatus.Error : _sessionSettings.IsModified ? SessionStatus.Unsaved : ready ? SessionStatus.Ready : SessionStatus.NotReady;
            return ready;
        }

        /// <summary>
        /// Only a Gmail source needs the credentials, and both ClientID and ClientSecret must hold
        /// more than white space. Every other format passes.
        /// </summary>
        public bool CheckIfSourceFormatCompatibleWithGoogleApiCredentials()
        {
            return _sessionSettings.SourceMailFormat != MailFormat.Gmail
                || (!string.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().ClientID) && !string.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().ClientSecret));
        }

        /// <summary>
        /// A source tree can be asked for once a source format is chosen and, for formats that
        /// need one, a location, IMAP file or token file is set.
        /// </summary>
        public bool CheckIfFolderTreeCanBeLoaded()
        {
            // The checks stop at the first requirement the format has: IMAP file, then token file,
            // then location. A format that needs an IMAP file is therefore judged by that file
            // alone. The text "(None)" marks a file that has not been chosen.
            MailFormat format = _sessionSettings.SourceMailFormat;
            if (format == MailFormat.None)
                return false;
            if (MailFormatHelper.NeedsImapFile(format))
                return _sessionSettings.SourceImapFullFileName != "(None)";
            if (MailFormatHelper.NeedsOAuthTokenFile(format))
                return _sessionSettings.SourceOAuthTokenFullFileName != "(None)";
            if (MailFormatHelper.NeedsLocation(format, true))
                return !string.IsNullOrWhiteSpace(_sessionSettings.SourceMailLocation);
            // A format with none of these requirements can always be asked for a tree.
            return true;
        }

        public bool CheckIfSourceMailFormatIsValidAndShowErrors()
        {
            if (_sessionSettings.SourceMailFormat != MailFormat.None)
            {
                // A valid choice also hides any earlier message in the label.
                RemoveSourceMailFormatErrorDescription();
                return true;
            }
            _ShowPageLabel(p => p.lblSourceMailFormatErrorDescription, "Select a source format");
            return false;
        }

        public bool CheckIfSourceMailLocationIsValidAndShowErrors(string sourceMailLocation = null)
        {
            sourceMailLocation = sourceMailLocation ?? _sessionSettings.SourceMailLocation;
            // Same location rule as in CheckIfReadyToStart. Passing the box's text lets the
            // location be checked before it is saved.
            if (!MailFormatHelper.NeedsLocation(_sessionSettings.SourceMailFormat, true) || !string.IsNullOrWhiteSpace(sourceMailLocation))
            {
                RemoveSourceMailLocationErrorDescription();
                return true;
            }
            _ShowPageLabel(p => p.lblSourceMailLocationErrorDescription, "Enter the source location");
            return false;
        }
        #endregion

        #region Folder tree state
        /// <summary>
        /// These setters have no equality check, so they notify on every assignment, even of the
        /// same list. Changes made inside a list raise nothing.
        /// </summary>
        public List<FolderTree_VM> SourceFolderTreeView { get { return _sourceFolderTreeView; } set { _sourceFolderTreeView = value; NotifyPropertyChanged(nameof(SourceFolderTreeView)); } }
        public List<FolderTree_VM> TargetFolderTreeView { get { return _targetFolderTreeView; } set { _targetFolderTreeView = value; NotifyPropertyChanged(nameof(TargetFolderTreeView)); } }
        public bool IsSourceFolderTreeLoaded { get; set; }
        public bool IsTargetFolderTreeLoaded { get; set; }
        /// <summary>
        /// Derived from the worker counter each time it is read, never stored.
        /// </summary>
        public bool IsSourceFolderTreeLoading { get { return _backgroundWorker_BuildSourceFolderTree_Counter > 0; } }
        public bool HasSourceFolderTreeError { get; set; }
        public bool ForceReloadFolderTree { get; set; }
        public bool StopBuildSourceTree { get; set; }
        public bool StopBuildTargetTree { get; set; }
        public bool HideEmptyFolders { get; set; }
        public string DummySubfolder { get; set; } = "";
        public double ScrollViewerVerticalOffset { get; set; }

        /// <summary>
        /// Counts the folders that ManageFolderTree finds from the root. Unlike
        /// UpdateSelectedFoldersLabel, it adds nothing for the root itself, and it drops the
        /// checked count.
        /// </summary>
        public int CounterFolderTreeItems
        {
            get
            {
                int folders = 0, checkedFolders = 0;
                if (SourceFolderTreeView.Count > 0)
                    ManageFolderTree.CountCheckedFolderTreeItems(SourceFolderTreeView[0], ref folders, ref checkedFolders);
                return folders;
            }
        }

        public string TargetFolderTreeMessage { get { return _targetFolderTreeMessage; } set { if (_targetFolderTreeMessage != value) { _targetFolderTreeMessage = value; NotifyPropertyChanged("TargetFolderTreeMessage"); } } }

        public void ShowSourceFolderTreeMessage(string message, bool isError)
        {
            // The message is written to the page control directly, so it appears only while this
            // session is selected. The target side goes through a bound property instead.
            _OnPage(p =>
            {
                p.tbxSourceFolderTreeMessage.Text = message;
                p.tbxSourceFolderTreeMessage.Foreground = isError ? Brushes.Red : Brushes.Black;
                p.tbxSourceFolderTreeMessage.Visibility = Visibility.Visible;
            });
        }

        public void HideSourceFolderTreeMessage()
        {
            _OnPage(p => p.tbxSourceFolderTreeMessage.Visibility = Visibility.Collapsed);
        }

        public void ShowTargetFolderTreeMessage(string message, bool isError)
        {
            // The target message is a bound property, so it keeps its value while another session
            // is shown.
            TargetFolderTreeMessage = message;
        }

        public void HideTargetFolderTreeMessage()
        {
            TargetFolderTreeMessage = "";
        }

        /// <summary>
        /// The counters and labels the selected-folders label shows: checked folders of all
        /// folders, and how many empty ones are hidden.
        /// </summary>
        public void UpdateSelectedFoldersLabel()
        {
            // An empty tree clears and hides the label rather than showing "0 of 0".
            if (SourceFolderTreeView.Count == 0)
            {
                SelectedFoldersLabel = "";
                ShowSelectedFoldersLabel(false);
                return;
            }
            int folders = 0, checkedFolders = 0;
            // The root is counted here by hand before its descendants are counted. It counts as
            // checked only when IsChecked is exactly true.
            if (SourceFolderTreeView[0].IsChecked == true)
                checkedFolders++;
            folders++;
            ManageFolderTree.CountCheckedFolderTreeItems(SourceFolderTreeView[0], ref folders, ref checkedFolders);
            // Example with an English culture: 3 of 1234 folders checked and 5 hidden empty ones
            // give "3 of 1,234 folders selected (5 empty hidden)". The part in brackets is left
            // out when HideEmptyFolders is off or nothing is hidden.
            SelectedFoldersLabel = string.Format("{0:#,##0} of {1:#,##0} folders selected", checkedFolders, folders)
                + (HideEmptyFolders && CounterHiddenEmptyFolderTreeItems > 0 ? string.Format(" ({0:#,##0} empty hidden)", CounterHiddenEmptyFolderTreeItems) : "");
            ShowSelectedFoldersLabel(true);
        }

        private void _DispatcherTimer_ShowMessageLoadingFolderTree_Start()
        {
            _OnUIThread(() =>
            {
                // The timer and its handler are created once, so repeated starts never add a
                // second Tick handler.
                if (_dispatcherTimer_ShowMessageLoadingFolderTree == null)
                {
                    // Half a second, so loads that finish sooner show no loading message.
                    _dispatcherTimer_ShowMessageLoadingFolderTree = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
                    _dispatcherTimer_ShowMessageLoadingFolderTree.Tick += (s, e) =>
                    {
                        // Stopped on its first tick, so each Start shows the message at most once.
                        _dispatcherTimer_ShowMessageLoadingFolderTree.Stop();
                        // Loading is checked when the timer fires, so a load that ended during the
                        // wait shows nothing. Thunderbird sources get their own text, and a
                        // missing localized string shows as empty.
                        if (IsSourceFolderTreeLoading)
                            ShowSourceFolderTreeMessage(_sessionSettings.SourceMailFormat != MailFormat.Thunderbird
                                ? App.Localized["strLoadingFolderTree"] ?? "" : App.Localized["strLoadingFolderTree_2"] ?? "", false);
                    };
                }
                _dispatcherTimer_ShowMessageLoadingFolderTree.Start();
            });
        }

        private void _DispatcherTimer_ShowMessageLoadingFolderTree_Stop()
        {
            // The null check is needed because the timer exists only after a first start.
            _OnUIThread(() => _dispatcherTimer_ShowMessageLoadingFolderTree?.Stop());
        }
        #endregion

        #region Background workers
        public void Run_BackgroundWorker_BuildSourceFolderTree()
        {
            // The build receives the DoWork sender, which is the worker actually running, rather
            // than the field, which a later run may already have replaced.
            _BackgroundWorker_BuildSourceFolderTree = _RestartWorker(_BackgroundWorker_BuildSourceFolderTree, (s, e) =>
            {
                ExBackgroundWorker bw = s as ExBackgroundWorker;
                _BuildSourceFolderTree(ref bw);
            });
        }

        public void Run_BackgroundWorker_BuildTargetFolderTree()
        {
            // The wait cursor is set on the calling thread before the worker starts.
            TargetFolderTreeViewCursor = Cursors.Wait;
            _BackgroundWorker_BuildTargetFolderTree = _RestartWorker(_BackgroundWorker_BuildTargetFolderTree, (s, e) =>
            {
                ExBackgroundWorker bw = s as ExBackgroundWorker;
                _BuildTargetFolderTree(ref bw);
            });
        }

        public void Run_BackgroundWorker_SaveSessionIniFile()
        {
            // Saves without forcing and without resetting the folder filter list. The bool result
            // is dropped inside the worker.
            _BackgroundWorker_SaveSessionIniFile = _RestartWorker(_BackgroundWorker_SaveSessionIniFile, (s, e) => SaveSessionIniFile(false, false));
        }

        /// <summary>
        /// A busy worker cannot start again: it is told to stop and a new one takes its place.
        /// </summary>
        private ExBackgroundWorker _RestartWorker(ExBackgroundWorker worker, DoWorkEventHandler doWork)
        {
            // The old worker is only flagged, not waited for, so for a while the old and new
            // workers can run side by side. A worker that has already finished is replaced without
            // being flagged.
            if (worker != null && worker.IsBusy)
                worker.StopProcess = true;
            worker = new ExBackgroundWorker();
            worker.DoWork += doWork;
            // Starts at once, so every call launches a new run even when nothing has changed.
            worker.RunWorkerAsync();
            return worker;
        }

        /// <summary>
        /// Stops the session's background builds; each one discards what it was building.
        /// </summary>
        public void StopProcess()
        {
            // Eight workers are flagged here. The save worker is not among them, and workers never
            // started are skipped because they are null.
            foreach (ExBackgroundWorker worker in new[] { _BackgroundWorker_BuildSourceFolderTree, _BackgroundWorker_BuildTargetFolderTree,
                _BackgroundWorker_BuildSourceNamespaceList, _BackgroundWorker_BuildTargetNamespaceList, _BackgroundWorker_BuildSourceMapiProfileList,
                _BackgroundWorker_BuildSourceMapiStoreList, _BackgroundWorker_BuildTargetMapiProfileList, _BackgroundWorker_BuildTargetMapiStoreList })
            {
                if (worker != null)
                    worker.StopProcess = true;
            }
        }

        public bool SaveSessionIniFile(bool force, bool resetFilterFolderList)
        {
            // Both flags go straight through to SessionSettings, which does the saving and gives
            // the result.
            return _sessionSettings.SaveSessionIniFile(force, resetFilterFolderList);
        }

        public void CloseSourceFolderTreeConsole(ClosingMode closingMode)
        {
            // The console is closed before the worker is flagged, and either step is skipped when
            // its object is null.
            _CloseConsole(A4MSourceFolderTreeConsoleModel, closingMode);
            if (_BackgroundWorker_BuildSourceFolderTree != null)
                _BackgroundWorker_BuildSourceFolderTree.StopProcess = true;
        }

        public void CloseTargetFolderTreeConsole(ClosingMode closingMode)
        {
            _CloseConsole(A4MTargetFolderTreeConsoleModel, closingMode);
            if (_BackgroundWorker_BuildTargetFolderTree != null)
                _BackgroundWorker_BuildTargetFolderTree.StopProcess = true;
        }

        public void CloseSourceMapiProfileConsole(ClosingMode closingMode)
        {
            _CloseConsole(A4MSourceMapiProfileConsoleModel, closingMode);
            if (_BackgroundWorker_BuildSourceMapiProfileList != null)
                _BackgroundWorker_BuildSourceMapiProfileList.StopProcess = true;
        }

        public void CloseSourceMapiStoreConsole(ClosingMode closingMode)
        {
            _CloseConsole(A4MSourceMapiStoreConsoleModel, closingMode);
            if (_BackgroundWorker_BuildSourceMapiStoreList != null)
                _BackgroundWorker_BuildSourceMapiStoreList.StopProcess = true;
        }

        /// <summary>
        /// Kill ends the console at once. Every other mode quits it, passing true only for
        /// BackgroundQuit.
        /// </summary>
        private static void _CloseConsole(A4MConsoleModel console, ClosingMode closingMode)
        {
            if (console == null)
                return;
            if (closingMode == ClosingMode.Kill)
                console.Kill();
            else
                console.Quit(closingMode == ClosingMode.BackgroundQuit);
        }

        public bool IsSourceMapiProfilesLoaded { get; set; }
        /// <summary>
        /// Starts true, while the other loaded flags here start false.
        /// </summary>
        public bool IsSourceMapiProfilesFirstLoading { get; set; } = true;
        /// <summary>
        /// Derived from the counters on each read, like IsSourceFolderTreeLoading.
        /// </summary>
        public bool IsSourceMapiProfileListLoading { get { return _backgroundWorker_BuildSourceMapiProfileList_Counter > 0; } }
        public bool IsSourceMapiStoresLoaded { get; set; }
        public bool IsSourceMapiStoreListLoading { get { return _backgroundWorker_BuildSourceMapiStoreList_Counter > 0; } }
        public bool IsSourceNamespacesLoaded { get; set; }
        public bool IsTargetNamespacesLoaded { get; set; }
        #endregion

        #region Page state
        /// <summary>
        /// These page flags are bound properties, so unlike the _OnPage helpers they keep their
        /// value while another session is shown.
        /// </summary>
        public bool EnableReloadSourceFolderTreeLink { get { return _enableReloadSourceFolderTreeLink; } set { if (_enableReloadSourceFolderTreeLink != value) { _enableReloadSourceFolderTreeLink = value; NotifyPropertyChanged("EnableReloadSourceFolderTreeLink"); } } }
        public bool EnableOpenTargetLocation { get { return _enableOpenTargetLocation; } set { if (_enableOpenTargetLocation != value) { _enableOpenTargetLocation = value; NotifyPropertyChanged("EnableOpenTargetLocation"); } } }
        public bool ShowOpenTargetLocation { get { return _showOpenTargetLocation; } set { if (_showOpenTargetLocation != value) { _showOpenTargetLocation = value; NotifyPropertyChanged("ShowOpenTargetLocation"); } } }
        public bool ShowSourceFolderOrFilePopup { get { return _showSourceFolderOrFilePopup; } set { if (_showSourceFolderOrFilePopup != value) { _showSourceFolderOrFilePopup = value; NotifyPropertyChanged("ShowSourceFolderOrFilePopup"); } } }
        public bool ShowTargetFolderOrFilePopup { get { return _showTargetFolderOrFilePopup; } set { if (_showTargetFolderOrFilePopup != value) { _showTargetFolderOrFilePopup = value; NotifyPropertyChanged("ShowTargetFolderOrFilePopup"); } } }
        public bool ShowHyperlinkProgressLogFilePath { get { return _showHyperlinkProgressLogFilePath; } set { if (_showHyperlinkProgressLogFilePath != value) { _showHyperlinkProgressLogFilePath = value; NotifyPropertyChanged("ShowHyperlinkProgressLogFilePath"); } } }
        public bool ShowHyperlinkErrorLogFilePath { get { return _showHyperlinkErrorLogFilePath; } set { if (_showHyperlinkErrorLogFilePath != value) { _showHyperlinkErrorLogFilePath = value; NotifyPropertyChanged("ShowHyperlinkErrorLogFilePath"); } } }

        public string DateErrorDescription { get { return _dateErrorDescription; } set { if (_dateErrorDescription != value) { _dateErrorDescription = value; NotifyPropertyChanged("DateErrorDescription"); } } }
        public string DateFromErrorDescription { get { return _dateFromErrorDescription; } set { if (_dateFromErrorDescription != value) { _dateFromErrorDescription = value; NotifyPropertyChanged("DateFromErrorDescription"); } } }
        public string DateToErrorDescription { get { return _dateToErrorDescription; } set { if (_dateToErrorDescription != value) { _dateToErrorDescription = value; NotifyPropertyChanged("DateToErrorDescription"); } } }
        public string NativeDateErrorDescription { get { return _nativeDateErrorDescription; } set { if (_nativeDateErrorDescription != value) { _nativeDateErrorDescription = value; NotifyPropertyChanged("NativeDateErrorDescription"); } } }
        public string NativeDateFromErrorDescription { get { return _nativeDateFromErrorDescription; } set { if (_nativeDateFromErrorDescription != value) { _nativeDateFromErrorDescription = value; NotifyPropertyChanged("NativeDateFromErrorDescription"); } } }
        public string NativeDateToErrorDescription { get { return _nativeDateToErrorDescription; } set { if (_nativeDateToErrorDescription != value) { _nativeDateToErrorDescription = value; NotifyPropertyChanged("NativeDateToErrorDescription"); } } }
        public string TargetMailLocationErrorDescription { get { return _targetMailLocationErrorDescription; } set { if (_targetMailLocationErrorDescription != value) { _targetMailLocationErrorDescription = value; NotifyPropertyChanged("TargetMailLocationErrorDescription"); } } }
        public Visibility TargetMailLocationErrorVisibility { get { return _targetMailLocationErrorVisibility; } set { if (_targetMailLocationErrorVisibility != value) { _targetMailLocationErrorVisibility = value; NotifyPropertyChanged("TargetMailLocationErrorVisibility"); } } }
        public string TargetCloudAttachmentLocationErrorDescription { get { return _targetCloudAttachmentLocationErrorDescription; } set { if (_targetCloudAttachmentLocationErrorDescription != value) { _targetCloudAttachmentLocationErrorDescription = value; NotifyPropertyChanged("TargetCloudAttachmentLocationErrorDescription"); } } }
        public Visibility TargetCloudAttachmentLocationErrorVisibility { get { return _targetCloudAttachmentLocationErrorVisibility; } set { if (_targetCloudAttachmentLocationErrorVisibility != value) { _targetCloudAttachmentLocationErrorVisibility = value; NotifyPropertyChanged("TargetCloudAttachmentLocationErrorVisibility"); } } }

        /// <summary>
        /// Every page label below goes through _ShowPageLabel. A null message hides the label, and
        /// the change applies only while this session is selected.
        /// </summary>
        public void ShowSessionNameErrorDescription(string message) { _ShowPageLabel(p => p.lblSessionNameErrorDescription, message); }
        public void RemoveSessionNameErrorDescription() { _ShowPageLabel(p => p.lblSessionNameErrorDescription, null); }
        public void RemoveSourceMailFormatErrorDescription() { _ShowPageLabel(p => p.lblSourceMailFormatErrorDescription, null); }
        public void RemoveSourceMailLocationErrorDescription() { _ShowPageLabel(p => p.lblSourceMailLocationErrorDescription, null); }
        public void RemoveSourceImapFileErrorDescription() { _ShowPageLabel(p => p.lblSourceIMAPFileErrorDescription, null); }
        public void RemoveSourceOAuthTokenFileErrorDescription() { _ShowPageLabel(p => p.lblSourceOAuthTokenFileErrorDescription, null); }
        public void RemoveTargetMailFormatErrorDescription() { _ShowPageLabel(p => p.lblTargetMailFormatErrorDescription, null); }
        public void RemoveTargetImapFileErrorDescription() { _ShowPageLabel(p => p.lblTargetImapFileErrorDescription, null); }
        public void RemoveTargetOAuthTokenFileErrorDescription() { _ShowPageLabel(p => p.lblTargetOAuthTokenFileErrorDescription, null); }
        public void RemoveTargetPstFileErrorDescription() { _ShowPageLabel(p => p.lblTargetPstFileErrorDescription, null); }
        public void RemoveTargetFolderPathTemplateErrorDescription() { _ShowPageLabel(p => p.lblTargetFolderPathTemplateErrorDescription, null); }
        public void RemoveTargetFileNameTemplateErrorDescription() { _ShowPageLabel(p => p.lblTargetFileNameTemplateErrorDescription, null); }
        public void RemoveTargetFieldsFileNameErrorDescription() { _ShowPageLabel(p => p.lblTargetFieldsFileNameErrorDescription, null); }

        /// <summary>
        /// The target location error is held in bound properties rather than in a page label, so it
        /// is cleared even when the page shows another session.
        /// </summary>
        public void RemoveTargetMailLocationErrorDescription()
        {
            TargetMailLocationErrorDescription = "";
            TargetMailLocationErrorVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The export link needs a loaded tree that is not being rebuilt and has a root.
        /// </summary>
        public void Update_ExportSourceFolderTreeLink() { _OnPage(p => p.hlkExportFolderTree.IsEnabled = IsSourceFolderTreeLoaded && !IsSourceFolderTreeLoading && SourceFolderTreeView.Count > 0); }
        /// <summary>
        /// The link is disabled while a load runs; otherwise it depends on whether
        /// CheckIfFolderTreeCanBeLoaded says a tree can be asked for.
        /// </summary>
        public void Update_ReloadSourceFolderTreeLink() { EnableReloadSourceFolderTreeLink = !IsSourceFolderTreeLoading && CheckIfFolderTreeCanBeLoaded(); }
        public void Update_ShowHideEmptyFoldersLink(bool enable) { _OnPage(p => p.hlkShowHideEmptyFolders.IsEnabled = enable && SourceFolderTreeView.Count > 0); }
        public void Update_ReloadSourceMapiProfileLink() { _OnPage(p => p.hlkReloadSourceMapiProfile.IsEnabled = !IsSourceMapiProfileListLoading); }
        public void Update_ReloadSourceMapiStoreLink() { _OnPage(p => p.hlkSourceMapiStore.IsEnabled = !IsSourceMapiStoreListLoading); }
        /// <summary>
        /// The text "(None)" means no IMAP file is chosen, which keeps the edit link disabled.
        /// </summary>
        public void Update_EditSourceImapTokenFileLink() { _OnPage(p => p.hlkEditSourceIMAPTokenFile.IsEnabled = _sessionSettings.SourceImapFullFileName != "(None)"); }
        public void Update_EditTargetImapTokenFileLink() { _OnPage(p => p.hlkEditTargetIMAPTokenFile.IsEnabled = _sessionSettings.TargetImapFullFileName != "(None)"); }

        /// <summary>
        /// The PST password link is enabled once a PST source has a location. While the location box
        /// is being edited (savedLocation false) its text is not in the settings yet, so the box is read.
        /// </summary>
        public void Update_PasswordSourcePstFileLink(bool savedLocation = true)
        {
            _OnPage(p => p.hlkPasswordSourcePstFile.IsEnabled = MailFormatHelper.IsPstFormat(_sessionSettings.SourceMailFormat)
                && !String.IsNullOrWhiteSpace(savedLocation ? _sessionSettings.SourceMailLocation : p.tbxSourceMailLocation.Text));
        }

        /// <summary>
        /// Unlike the source link, the target link needs only a PST format, not a location.
        /// </summary>
        public void Update_PasswordTargetPstFileLink() { _OnPage(p => p.hlkPasswordTargetPstFile.IsEnabled = MailFormatHelper.IsPstFormat(_sessionSettings.TargetMailFormat)); }

        /// <summary>
        /// Enabled for every format SelectTargetLocationButton_Click serves: the local locations and
        /// the logical ones picked in the target folder tree.
        /// </summary>
        public void Update_SelectTargetMailLocationLink()
        {
            _OnPage(p => p.hlkSelectTargetMailLocation.IsEnabled = MailFormatHelper.AcceptsLocalTargetLocation(_sessionSettings.TargetMailFormat)
                || MailFormatHelper.HasLogicalLocation(_sessionSettings.TargetMailFormat));
        }

        public void Update_ShowTargetFolderPathFormat() { _sessionSettings.Update_ShowTargetFolderPathFormat(); }

        /// <summary>
        /// While the query assistant is open, its own buttons replace the clear and validate links.
        /// </summary>
        public void Update_EnableFolderSearchLinks(bool assistantIsOpen)
        {
            _OnPage(p => { p.hlkFolderSearchClear.IsEnabled = !assistantIsOpen; p.hlkFolderSearchValidate.IsEnabled = !assistantIsOpen; });
        }

        public void Update_EnableItemSearchLinks(bool assistantIsOpen)
        {
            _OnPage(p => { p.hlkItemSearchClear.IsEnabled = !assistantIsOpen; p.hlkItemSearchValidate.IsEnabled = !assistantIsOpen; });
        }

        /// <summary>
        /// The log links are shown once the engine has written the log files.
        /// </summary>
        public void Update_StatusLinks(bool progressLog, bool errorLog)
        {
            // Only the logs asked for are checked. A false argument leaves that link's visibility
            // as it was.
            if (progressLog)
                ShowHyperlinkProgressLogFilePath = File.Exists(ProgressLogFilePath);
            if (errorLog)
                ShowHyperlinkErrorLogFilePath = File.Exists(ErrorLogFilePath);
        }

        public void UpdateVisibleSections()
        {
            // Each flag is set before Update_Popups and Update_ShowTargetFolderPathFormat run at
            // the end, so those two see the new values.
            _sessionSettings.ShowMapiOpenRemoteStore = _sessionSettings.SourceMailFormat == MailFormat.MAPI;
            _sessionSettings.ShowIncludeHiddenFolders = _mainWindow_VM.A4MLicense.CanShowIncludeHiddenFoldersOption
                && MailFormatHelper.AcceptsIncludeHiddenFoldersOption(_sessionSettings.SourceMailFormat);
            // native depends on the format alone. The licence gates the filter section but not the
            // search query, which needs only native plus its own format check.
            bool native = MailFormatHelper.AcceptsNativeFilterSection(_sessionSettings.SourceMailFormat, _sessionSettings.SourceHasOutlookOption);
            _sessionSettings.ShowNativeFilterSection = native && _mainWindow_VM.A4MLicense.CanShowNativeFilterSection;
            _sessionSettings.ShowNativeSearchQuery = native && MailFormatHelper.AcceptsNativeSearchQuery(_sessionSettings.SourceMailFormat, _sessionSettings.SourceHasOutlookOption);
            _sessionSettings.ShowFolderSearchQuery = _mainWindow_VM.A4MLicense.CanShowFolderSearchQuery;
            // No licence flag names the item search, so its section is always shown.
            _sessionSettings.CanShowItemSearchSection = true;
            _sessionSettings.Update_Popups();
            _sessionSettings.Update_ShowTargetFolderPathFormat();
        }

        /// <summary>
        /// The file-name formats the licence offers, less "match source" where the source has no
        /// file names to keep.
        /// </summary>
        public void UpdateTargetFileNameFormatDictionary()
        {
            // A new dictionary is built on each call and replaces the old one whole, so formats
            // the licence no longer offers disappear.
            Dictionary<TargetFileNameFormat, string> formats = new Dictionary<TargetFileNameFormat, string>();
            foreach (TargetFileNameFormat format in Enum.GetValues(typeof(TargetFileNameFormat)))
            {
                if (format == TargetFileNameFormat.MatchSource && !MailFormatHelper.AcceptsMatchSource(_sessionSettings.SourceMailFormat))
                    continue;
                // The key is the path with every dot removed; for MD5 it becomes
                // "ResultsectionsModifysettingsTargetFileNameFormatvaluesMD5available". Only the
                // exact text "true" makes the format available, and a missing key or any other
                // value leaves it out.
                string key = ("Result.sections.Modify.settings.TargetFileNameFormat.values." + format + ".available").Replace(".", "");
                if (_mainWindow_VM.A4MLicense.ConfigDictionary.TryGetValue(key, out string available) && available == "true")
                    formats.Add(format, format.ToString());
            }
            _sessionSettings.TargetFileNameFormatDictionary = formats;
        }

        public void UpdateTargetFileNameFormat()
        {
            Dictionary<TargetFileNameFormat, string> formats = _sessionSettings.TargetFileNameFormatDictionary;
            // The current format stays when it is offered. Otherwise MD5 is chosen if it is
            // offered, and failing that the dictionary's first key. Example: if the offered
            // formats include MD5 but not the current one, MD5 is chosen. An empty dictionary
            // leaves the format unchanged.
            if (formats.Count > 0 && !formats.ContainsKey(_sessionSettings.TargetFileNameFormat))
                _sessionSettings.TargetFileNameFormat = formats.ContainsKey(TargetFileNameFormat.MD5) ? TargetFileNameFormat.MD5 : new List<TargetFileNameFormat>(formats.Keys)[0];
        }

        public void UpdateTargetFolderPathFormat()
        {
            Dictionary<TargetFolderPathFormat, string> formats = _mainWindow_VM.A4MLicense.TargetFolderPathFormatDictionary;
            // Same rule, with MirrorSource as the preferred fallback. A null or empty licence
            // dictionary leaves the format unchanged.
            if (formats != null && formats.Count > 0 && !formats.ContainsKey(_sessionSettings.TargetFolderPathFormat))
                _sessionSettings.TargetFolderPathFormat = formats.ContainsKey(TargetFolderPathFormat.MirrorSource) ? TargetFolderPathFormat.MirrorSource : new List<TargetFolderPathFormat>(formats.Keys)[0];
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Runs an update of the settings page on the UI thread, only while this session is the
        /// one the page shows.
        /// </summary>
        private void _OnPage(Action<SessionSettingsPage> action)
        {
            _OnUIThread(() =>
            {
                // The check runs on the UI thread at the moment the action runs. An update queued
                // from a worker is therefore dropped if the selected session or the page changed
                // in the meantime.
                if (_mainWindow_VM.SessionSettingsPage != null && _mainWindow_VM.SelectedSession == this)
                    action(_mainWindow_VM.SessionSettingsPage);
            });
        }

        /// <summary>
        /// Runs at once on the UI thread; from a worker, which may hold a build lock, it is queued
        /// rather than waited for.
        /// </summary>
        private static void _OnUIThread(Action action)
        {
            // Any exception thrown by the dispatcher call, or by the action when it runs
            // synchronously, is caught and dropped. A queued action runs later, outside this try.
            try
            {
                // Without an application or a dispatcher, the action is skipped without notice.
                System.Windows.Threading.Dispatcher dispatcher = Application.Current?.Dispatcher;
                if (dispatcher == null)
                    return;
                // On the UI thread the action runs synchronously. From any other thread,
                // BeginInvoke queues it and returns without waiting.
                if (dispatcher.CheckAccess())
                    action();
                else
                    dispatcher.BeginInvoke(action);
            }
            catch (Exception) { }
        }

        /// <summary>Shows the text in the page's error label, or hides the label for null.</summary>
        private void _ShowPageLabel(Func<SessionSettingsPage, Label> label, string message)
        {
            _OnPage(p =>
            {
                // A null message becomes empty content and a collapsed label, so showing and
                // removing a message share this one helper.
                label(p).Content = message ?? "";
                label(p).Visibility = message == null ? Visibility.Collapsed : Visibility.Visible;
            });
        }
        #endregion
    }
}
