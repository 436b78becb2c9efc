/*
 * Fills the selection lists for source and target IMAP namespaces and for source MAPI profiles and
 * stores by querying external console processes from background workers. A parameterless or bool
 * Build/Reload entry point checks the loaded and loading flags, may seed the list with the saved
 * selection, and calls a Run_BackgroundWorker method; that method starts a new ExBackgroundWorker
 * and only flags a busy predecessor with StopProcess. Each worker's DoWork calls the matching
 * Build(ref worker), which runs under a per-list lock and a counter capped by
 * MaxConcurrentQueryConsoles. It starts the console, queries it, builds a list headed by a
 * localized default entry, quits the console and writes the backing field. It then restores the
 * delayed (saved) selection if that value is in the new list and raises change notifications. The
 * Reset methods flag the current worker to stop, clear the loaded flag and store the delayed
 * selection used by the next build.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Aid4Mail5.Model;
using MVVM;
using Aid4Mail5.Tools;

namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// A session view model can load or save
    /// </summary>
    public partial class Session : Base_VM
    {
        /// <summary>
        /// Methods...
        /// </summary>
        #region

        public void Run_BackgroundWorker_BuildSourceNamespaceList()
        {
            // Each call starts a new worker. A previous worker that is still busy is not aborted;
            // it is only flagged through StopProcess, so its DoWork keeps running until it reads
            // the flag.
            if (_BackgroundWorker_BuildSourceNamespaceList == null)
            {
                _BackgroundWorker_BuildSourceNamespaceList = new ExBackgroundWorker();
                _BackgroundWorker_BuildSourceNamespaceList.DoWork += _BackgroundWorker_BuildSourceNamespaceList_DoWork;
                _BackgroundWorker_BuildSourceNamespaceList.RunWorkerAsync();
            }
            else
            {
                // Only the old worker is flagged here; the new worker created next starts with its
                // own flag, so the stop request cannot cancel the replacement.
                if (_BackgroundWorker_BuildSourceNamespaceList.IsBusy)
                    _BackgroundWorker_BuildSourceNamespaceList.StopProcess = true;
                // The field now refers to the newest worker, so ResetSourceNamespaces can only
                // flag this one, not any older worker still running.
                _BackgroundWorker_BuildSourceNamespaceList = new ExBackgroundWorker();
                _BackgroundWorker_BuildSourceNamespaceList.CanProcess = true;
                _BackgroundWorker_BuildSourceNamespaceList.DoWork += _BackgroundWorker_BuildSourceNamespaceList_DoWork;
                _BackgroundWorker_BuildSourceNamespaceList.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Passes the worker that raised DoWork, not the field, so the build checks the StopProcess
        /// flag of its own worker even after the field has been replaced by a newer one.
        /// </summary>
        private void _BackgroundWorker_BuildSourceNamespaceList_DoWork(object sender, DoWorkEventArgs e)
        {
            ExBackgroundWorker bw = sender as ExBackgroundWorker;
            this.BuildSourceNamespaces(ref bw);
        }
        /// <summary>
        /// Runs the namespace console against SourceImapFullFileName and publishes the result to
        /// SourceNamespaces and SessionSettings.SourceNamespace. If the counter is already at or
        /// above MaxConcurrentQueryConsoles, the method does nothing: the list, the loaded flag and
        /// the cursor are left untouched.
        /// </summary>
        public void BuildSourceNamespaces(ref ExBackgroundWorker exBackgroundWorker)
        {
            // Serializes source namespace builds. A second worker started while the first holds
            // the lock waits here, then runs its own full query once the first releases it.
            lock (LockBuildSourceNamespaceList)
            {
                // The counter is raised here and lowered on both exits below. With
                // MaxConcurrentQueryConsoles = 1 and a counter of 0 the build proceeds; with a
                // maximum of 0 no build ever runs.
                if (_backgroundWorker_BuildSourceNamespaceList_Counter < _mainWindow_VM.MaxConcurrentQueryConsoles)
                {
                    _backgroundWorker_BuildSourceNamespaceList_Counter++;

                    // Stays empty if the console fails to start, and that empty list is then
                    // published with IsSourceNamespacesLoaded still set to true.
                    List<string> result = new List<string>();
                    // An existing console model is reused, for example one left behind by a build
                    // that returned through the stop branch below.
                    if (A4MSourceNamespaceConsoleModel == null)
                        A4MSourceNamespaceConsoleModel = new A4MNamespaceConsoleModel();
                    // When Run returns false, the query block is skipped entirely and no default
                    // entry is added.
                    if (A4MSourceNamespaceConsoleModel.Run())
                    {
                        // The cache and temp folders from the global settings are handed to the
                        // console before it is queried.
                        A4MSourceNamespaceConsoleModel.SetCacheTempRoot(Aid4MailSettings_VM.Get().CacheFolder, Aid4MailSettings_VM.Get().TempFolder);

                        GetNamespaceArgs getNamespaceArgs = new GetNamespaceArgs();
                        // Stays 0 unless an ExceptionEx is caught. Other exception types are not
                        // caught here, and they skip the counter decrement and the cleanup below.
                        int exitCode = 0;
                        try
                        {
                            // Set from the worker thread; the setter raises SourceNamespacesCursor
                            // only when the cursor actually changes.
                            SourceNamespacesCursor = Cursors.Wait;
                            getNamespaceArgs = A4MSourceNamespaceConsoleModel.GetNamespace(SessionSettings.SourceImapFullFileName.ToString());
                        }
                        catch (ExceptionEx ex) { exitCode = ex.ExitCode; }
                        // A superseded or reset worker leaves here after decrementing the counter.
                        // It skips the list, selection, cursor, console Quit and the loaded flag,
                        // so the console model remains for the next build to reuse.
                        if (exBackgroundWorker.StopProcess)
                        {
                            _backgroundWorker_BuildSourceNamespaceList_Counter--;
                            return;
                        }
                        // On success, the localized default entry comes first, followed by each
                        // non-empty namespace in console order. Example: namespaces ["", "A", "B"]
                        // give [default, "A", "B"]. Duplicates are not removed.
                        if (exitCode == 0 && getNamespaceArgs != null)
                        {
                            result.Add(App.Localized["strDefaultNamespace"] ?? "");
                            // When Result is null, the list holds only the default entry.
                            if (getNamespaceArgs.Result != null)
                            {
                                for (int i = 0; i < getNamespaceArgs.Result.Namespaces.Count; i++)
                                {
                                    if (getNamespaceArgs.Result.Namespaces[i] != "")
                                        result.Add(getNamespaceArgs.Result.Namespaces[i]);
                                }
                            }

                        }
                        else
                        {
                            // Sometimes GetNamespace throws an exception, while the UI still shows "Default" as the default namespace
                            // To avoid a discordance, we add "Default" to the loaded namespaces
                            result.Add(App.Localized["strDefaultNamespace"] ?? "");
                        }
                    }
                    // Set even when the console failed to start or the query failed, so callers
                    // that check this flag do not rebuild until ResetSourceNamespaces clears it.
                    IsSourceNamespacesLoaded = true;
                    // The console is quit and dropped after each completed build, so the next
                    // build starts a fresh console process.
                    if (A4MSourceNamespaceConsoleModel != null)
                        A4MSourceNamespaceConsoleModel.Quit(true);
                    A4MSourceNamespaceConsoleModel = null;

                    try
                    {
                        // Clears the status message on the UI thread. If Application.Current is
                        // null the block is skipped, and any exception from Invoke is swallowed so
                        // the list is still published.
                        Application.Current?.Dispatcher.Invoke(() =>
                        {
                            // Restores the neutral message colour that ResetSourceNamespaces also
                            // applies.
                            this.SourceNamespacesMessageForeground = (SolidColorBrush)new BrushConverter().ConvertFrom("#333");
                            this.SourceNamespacesMessage = "";
                            this.SourceNamespacesMessageVisibility = Visibility.Collapsed;
                            this.SourceNamespacesMessageZIndex = 0;
                        });
                    }
                    catch (Exception) { }

                    // Assign backing field not property this time because no need to reload combobox
                    _sourceNamespaces = new List<string>();
                    // A stop flagged after the check above still reaches this point, and then an
                    // empty list is published instead of the result.
                    if (!exBackgroundWorker.StopProcess)
                        _sourceNamespaces = result;
                    // Restores the saved selection only if the new list contains it. Example:
                    // delayed "B" with result [default, "A", "B"] selects "B"; delayed "C" falls
                    // back to the localized default.
                    if (result.Contains(SessionSettings.DelayedSourceNamespace))
                        SessionSettings.SourceNamespace = SessionSettings.DelayedSourceNamespace;
                    else
                        SessionSettings.SourceNamespace = App.Localized["strDefaultNamespace"] ?? "";
                    // The list notification is raised because the backing field was written
                    // directly. The selection notification follows it, so bound controls already
                    // have the new items when they re-read the selected value.
                    NotifyPropertyChanged("SourceNamespaces");
                    SessionSettings.Notify_SourceNamespace();

                    SourceNamespacesCursor = Cursors.Arrow;
                    // Decremented last, inside the lock, so the counter is back to its previous
                    // value before the next waiting build checks it.
                    _backgroundWorker_BuildSourceNamespaceList_Counter--;
                }
            }
        }

        /// <summary>
        /// Hides the status message and optionally quits a running console. It flags the latest
        /// worker to stop, empties the list through the property (which raises a notification),
        /// clears the loaded flag, and makes the localized default the selection that the next
        /// build will try to restore. Unlike ResetSourceMapiProfiles, it takes no lock.
        /// </summary>
        public void ResetSourceNamespaces(bool killProcess)
        {
            this.SourceNamespacesMessageForeground = (SolidColorBrush)new BrushConverter().ConvertFrom("#333");
            this.SourceNamespacesMessage = "";
            this.SourceNamespacesMessageVisibility = Visibility.Collapsed;
            this.SourceNamespacesMessageZIndex = 0;

            // With killProcess false the console keeps running; the worker quits it itself when
            // its build completes.
            if (killProcess && A4MSourceNamespaceConsoleModel != null)
            {
                A4MSourceNamespaceConsoleModel.Quit(true);
                A4MSourceNamespaceConsoleModel = null;
            }
            // Only the worker currently held in the field is flagged.
            if (_BackgroundWorker_BuildSourceNamespaceList != null)
                _BackgroundWorker_BuildSourceNamespaceList.StopProcess = true;
            // Set through the property, unlike in the build, so the bound list is told it is empty
            // right away.
            SourceNamespaces = new List<string>();
            IsSourceNamespacesLoaded = false;
            SessionSettings.DelayedSourceNamespace = App.Localized["strDefaultNamespace"] ?? "";
        }
        /// <summary>
        /// Properties
        /// <summary>
        public Cursor SourceNamespacesCursor
        {
            get
            {
                return _sourceNamespacesCursor;
            }
            set
            {
                if (_sourceNamespacesCursor != value)
                {
                    _sourceNamespacesCursor = value;
                    NotifyPropertyChanged("SourceNamespacesCursor");
                }
            }
        }
        /// <summary>
        /// Brushes created by BrushConverter are new instances, so each assignment of a converted
        /// brush counts as a change and raises the notification, even for the same colour.
        /// </summary>
        public Brush SourceNamespacesMessageForeground
        {
            get
            {
                return _sourceNamespacesMessageForeground;
            }
            set
            {
                if (_sourceNamespacesMessageForeground != value)
                {
                    _sourceNamespacesMessageForeground = value;
                    NotifyPropertyChanged("SourceNamespacesMessageForeground");
                }
            }
        }
        public string SourceNamespacesMessage
        {
            get
            {
                return _sourceNamespacesMessage;
            }
            set
            {
                if (_sourceNamespacesMessage != value)
                {
                    _sourceNamespacesMessage = value;
                    NotifyPropertyChanged("SourceNamespacesMessage");
                }
            }
        }
        public Visibility SourceNamespacesMessageVisibility
        {
            get
            {
                return _sourceNamespacesMessageVisibility;
            }
            set
            {
                if (_sourceNamespacesMessageVisibility != value)
                {
                    _sourceNamespacesMessageVisibility = value;
                    NotifyPropertyChanged("SourceNamespacesMessageVisibility");
                }
            }
        }
        /// <summary>
        /// The build and reset methods set this to 0 when hiding the message; BuildTargetNamespaces
        /// uses 1 to show its loading message.
        /// </summary>
        public int SourceNamespacesMessageZIndex
        {
            get
            {
                return _sourceNamespacesMessageZIndex;
            }
            set
            {
                if (_sourceNamespacesMessageZIndex != value)
                {
                    _sourceNamespacesMessageZIndex = value;
                    NotifyPropertyChanged("SourceNamespacesMessageZIndex");
                }
            }
        }

        /// <summary>
        /// Source Mapi profiles and stores
        /// </summary>
        /// <summary>
        /// Properties
        /// <summary>
        public List<string> SourceMapiProfiles
        {
            get
            {
                return _sourceMapiProfiles;
            }
            set
            {
                if (_sourceMapiProfiles != value)
                {
                    _sourceMapiProfiles = value;
                    NotifyPropertyChanged("SourceMapiProfiles");
                }
            }
        }

        // Methods
        public void ReloadSourceMapiProfiles()
        {
            IsSourceMapiProfilesLoaded = false;

            Update_ReloadSourceMapiProfileLink();

            // Passing SessionSettings.SourceMapiProfile keeps the current choice selected after
            // the reload if the new list still contains it; a null profile falls back to the
            // localized default.
            ResetSourceMapiProfiles(false, false, SessionSettings.SourceMapiProfile);

            BuildSourceMapiProfiles(true);
        }

        /// <summary>
        /// Starts a profile build unless the list is already loaded. If a load is in progress, it
        /// either kills that load's console (killConsole true) or returns. Without killConsole it
        /// also returns unless the source format is MAPI.
        /// </summary>
        public void BuildSourceMapiProfiles(bool killConsole = false)
        {
            if (IsSourceMapiProfilesLoaded)
                return;
            // When this kill branch runs, the MailFormat.MAPI check below is skipped, so a reload
            // proceeds whatever the source format is.
            if (killConsole && IsSourceMapiProfileListLoading)
                CloseSourceMapiProfileConsole(ClosingMode.Kill);
            else
            {
                if (IsSourceMapiProfileListLoading)
                    return;
                if (SessionSettings.SourceMailFormat != MailFormat.MAPI)
                    return;
            }

            // On the first load only, the list is seeded with the default plus the saved profile,
            // so the saved choice is shown while the query runs.
            if (IsSourceMapiProfilesFirstLoading)
            {
                IsSourceMapiProfilesFirstLoading = false;
                InitSourceMapiProfiles(SessionSettings.DelayedSourceMapiProfile);
            }
            Run_BackgroundWorker_BuildSourceMapiProfileList();
        }
        /// <summary>
        /// Follows the same replace-and-flag pattern as the namespace worker: a busy predecessor is
        /// only flagged with StopProcess.
        /// </summary>
        public void Run_BackgroundWorker_BuildSourceMapiProfileList()
        {
            if (_BackgroundWorker_BuildSourceMapiProfileList == null)
            {
                _BackgroundWorker_BuildSourceMapiProfileList = new ExBackgroundWorker();
                _BackgroundWorker_BuildSourceMapiProfileList.DoWork += _BackgroundWorker_BuildSourceMapiProfileList_DoWork;
                _BackgroundWorker_BuildSourceMapiProfileList.RunWorkerAsync();
            }
            else
            {
                if (_BackgroundWorker_BuildSourceMapiProfileList.IsBusy)
                    _BackgroundWorker_BuildSourceMapiProfileList.StopProcess = true;
                _BackgroundWorker_BuildSourceMapiProfileList = new ExBackgroundWorker();
                _BackgroundWorker_BuildSourceMapiProfileList.DoWork += _BackgroundWorker_BuildSourceMapiProfileList_DoWork;
                _BackgroundWorker_BuildSourceMapiProfileList.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Hands the raising worker to the build so that it checks that worker's own StopProcess
        /// flag.
        /// </summary>
        private void _BackgroundWorker_BuildSourceMapiProfileList_DoWork(object sender, DoWorkEventArgs e)
        {
            ExBackgroundWorker bw = sender as ExBackgroundWorker;
            this.BuildSourceMapiProfiles(ref bw);
        }
        /// <summary>
        /// Queries the MAPI profiles through a console and publishes them with the saved profile
        /// reselected. If Outlook is required but not installed, the method returns before taking
        /// the lock and leaves the list and the loaded flag unchanged.
        /// </summary>
        public void BuildSourceMapiProfiles(ref ExBackgroundWorker exBackgroundWorker)
        {
            // The requirement depends on the source format and its Outlook option. It is computed
            // once and also selects how the console is started below.
            bool isOutlookRequired = MailFormatHelper.IsMapiFormat(_sessionSettings.SourceMailFormat, _sessionSettings.SourceHasOutlookOption);
            if (isOutlookRequired && !App.IsOutlookInstalled)
                return;

            lock (LockBuildSourceMapiProfileList)
            {
                if (_backgroundWorker_BuildSourceMapiProfileList_Counter < _mainWindow_VM.MaxConcurrentQueryConsoles)
                {
                    _backgroundWorker_BuildSourceMapiProfileList_Counter++;
                    List<string> result = new List<string>();
                    if (A4MSourceMapiProfileConsoleModel == null)
                        A4MSourceMapiProfileConsoleModel = new A4MMapiProfileConsoleModel();
                    // The argument is true only when Outlook is required and the 64-bit Outlook
                    // flag is set.
                    if (A4MSourceMapiProfileConsoleModel.Run(isOutlookRequired && App.IsOutlook64Installed))
                    {
                        A4MSourceMapiProfileConsoleModel.SetCacheTempRoot(Aid4MailSettings_VM.Get().CacheFolder, Aid4MailSettings_VM.Get().TempFolder);
                        GetMapiProfilesArgs getMapiProfilesArgs = new GetMapiProfilesArgs();
                        int exitCode = 0;
                        try
                        {
                            SourceMapiProfilesCursor = Cursors.Wait;
                            getMapiProfilesArgs = A4MSourceMapiProfileConsoleModel.GetMapiProfiles();
                        }
                        catch (ExceptionEx ex) { exitCode = ex.ExitCode; }
                        // The stop path also refreshes the reload link before returning, so the
                        // link reflects the state of the aborted load.
                        if (exBackgroundWorker.StopProcess)
                        {
                            _backgroundWorker_BuildSourceMapiProfileList_Counter--;
                            Update_ReloadSourceMapiProfileLink();
                            return;
                        }
                        // Unlike the namespace and store builds, a failed query or a failed start
                        // adds no default entry. The published list is then empty and the
                        // selection below falls back to the localized default.
                        if (exitCode == 0 && getMapiProfilesArgs != null)
                        {
                            result.Add(App.Localized["strDefaultMapiProfile"] ?? "");
                            if (getMapiProfilesArgs.Result != null)
                            {
                                for (int i = 0; i < getMapiProfilesArgs.Result.Profiles.Count; i++)
                                {
                                    if (getMapiProfilesArgs.Result.Profiles[i] != "")
                                        result.Add(getMapiProfilesArgs.Result.Profiles[i]);
                                }
                            }

                        }
                    }
                    // Marked loaded even after a failure, so BuildSourceMapiProfiles returns at
                    // once until a reset or reload clears the flag.
                    IsSourceMapiProfilesLoaded = true;
                    if (A4MSourceMapiProfileConsoleModel != null)
                        A4MSourceMapiProfileConsoleModel.Quit(true);
                    A4MSourceMapiProfileConsoleModel = null;

                    // Assign backing field not property to avoid combobox reset
                    // Will need to Notify_SourceMapiProfile later
                    _sourceMapiProfiles = new List<string>();
                    if (!exBackgroundWorker.StopProcess)
                        _sourceMapiProfiles = result;
                    // Example: delayed "P1" with result [default, "P1"] selects "P1"; with an
                    // empty result the default name is selected even though the list does not
                    // contain it.
                    if (result.Contains(SessionSettings.DelayedSourceMapiProfile))
                        SessionSettings.SourceMapiProfile = SessionSettings.DelayedSourceMapiProfile;
                    else
                        SessionSettings.SourceMapiProfile = App.Localized["strDefaultMapiProfile"] ?? "";
                    // Both notifications are raised explicitly because the backing field was
                    // assigned directly.
                    NotifyPropertyChanged("SourceMapiProfiles");
                    SessionSettings.Notify_SourceMapiProfile();

                    SourceMapiProfilesCursor = Cursors.Arrow;
                    _backgroundWorker_BuildSourceMapiProfileList_Counter--;

                    // The reload link is refreshed only after the counter has been decremented.
                    Update_ReloadSourceMapiProfileLink();
                }
            }
        }

        /// <summary>
        /// Seeds the list with the localized default and, if it differs, the given profile.
        /// Example: "P1" gives [default, "P1"]; the default name gives [default]. The Add happens
        /// on the list already assigned, so the property raises no second notification.
        /// </summary>
        public void InitSourceMapiProfiles(string mapiProfile)
        {
            SourceMapiProfiles = new List<string>() { App.Localized["strDefaultMapiProfile"] ?? "" };
            if (mapiProfile != (App.Localized["strDefaultMapiProfile"] ?? ""))
                SourceMapiProfiles.Add(mapiProfile);
            IsSourceMapiProfilesLoaded = false;

            // The setting is assigned the given profile directly, before any query has confirmed
            // that it exists.
            SessionSettings.SourceMapiProfile = mapiProfile;
        }

        /// <summary>
        /// Takes the same lock as the build. A build already inside its locked section therefore
        /// finishes first, and the StopProcess flag set afterwards applies only to the worker
        /// currently held in the field.
        /// </summary>
        public void ResetSourceMapiProfiles(bool killProcess = false, bool resetList = false, string mapiProfile = null)
        {
            lock (LockBuildSourceMapiProfileList)
            {
                // With killProcess false, a running console is left for its build to quit.
                if (killProcess && A4MSourceMapiProfileConsoleModel != null)
                {
                    A4MSourceMapiProfileConsoleModel.Quit(true);
                    A4MSourceMapiProfileConsoleModel = null;
                }
                if (_BackgroundWorker_BuildSourceMapiProfileList != null)
                    _BackgroundWorker_BuildSourceMapiProfileList.StopProcess = true;
                IsSourceMapiProfilesLoaded = false;
                // A null mapiProfile makes the localized default the selection to restore.
                SessionSettings.DelayedSourceMapiProfile = mapiProfile ?? App.Localized["strDefaultMapiProfile"] ?? "";
            }
        }
        /// <summary>
        /// Properties
        /// <summary>
        public Cursor SourceMapiProfilesCursor
        {
            get
            {
                return _sourceMapiProfilesCursor;
            }
            set
            {
                if (_sourceMapiProfilesCursor != value)
                {
                    _sourceMapiProfilesCursor = value;
                    NotifyPropertyChanged("SourceMapiProfilesCursor");
                }
            }
        }

        /// <summary>
        /// Like the other list properties, this notifies only when a different list instance is
        /// assigned, not when items are added.
        /// </summary>
        public List<string> SourceMapiStores
        {
            get
            {
                return _sourceMapiStores;
            }
            set
            {
                if (_sourceMapiStores != value)
                {
                    _sourceMapiStores = value;
                    NotifyPropertyChanged("SourceMapiStores");
                }
            }
        }

        // Methods
        public void BuildSourceMapiStores(bool killConsole = false)
        {
            if (IsSourceMapiStoresLoaded)
                return;
            if (killConsole && IsSourceMapiStoreListLoading)
                CloseSourceMapiStoreConsole(ClosingMode.Kill);
            else
            {
                if (IsSourceMapiStoreListLoading)
                    return;
                if (SessionSettings.SourceMailFormat != MailFormat.MAPI)
                    return;
            }

            InitSourceMapiStores(SessionSettings.DelayedSourceMapiStore);
            Run_BackgroundWorker_BuildSourceMapiStoreList();
        }
        public void Run_BackgroundWorker_BuildSourceMapiStoreList()
        {
            if (_BackgroundWorker_BuildSourceMapiStoreList == null)
            {
                _BackgroundWorker_BuildSourceMapiStoreList = new ExBackgroundWorker();
                _BackgroundWorker_BuildSourceMapiStoreList.DoWork += _BackgroundWorker_BuildSourceMapiStoreList_DoWork;
                _BackgroundWorker_BuildSourceMapiStoreList.RunWorkerAsync();
            }
            else
            {
                if (_BackgroundWorker_BuildSourceMapiStoreList.IsBusy)
                    _BackgroundWorker_BuildSourceMapiStoreList.StopProcess = true;
                _BackgroundWorker_BuildSourceMapiStoreList = new ExBackgroundWorker();
                _BackgroundWorker_BuildSourceMapiStoreList.DoWork += _BackgroundWorker_BuildSourceMapiStoreList_DoWork;
                _BackgroundWorker_BuildSourceMapiStoreList.RunWorkerAsync();
            }
        }
        private void _BackgroundWorker_BuildSourceMapiStoreList_DoWork(object sender, DoWorkEventArgs e)
        {
            ExBackgroundWorker bw = sender as ExBackgroundWorker;
            this.BuildSourceMapiStores(ref bw);
        }
        /// <summary>
        /// Queries the stores of the selected MAPI profile and publishes them with the saved store
        /// reselected. When Outlook is required but not installed, the method instead sets a fixed
        /// list and returns without the lock, without the console, and without setting the loaded
        /// flag.
        /// </summary>
        public void BuildSourceMapiStores(ref ExBackgroundWorker exBackgroundWorker)
        {
            bool isOutlookRequired = MailFormatHelper.IsMapiFormat(_sessionSettings.SourceMailFormat, _sessionSettings.SourceHasOutlookOption);
            if (isOutlookRequired && !App.IsOutlookInstalled)
            {
                // The fixed list holds four localized store names. The saved store is appended
                // only if it matches none of them. Example: a saved "S1" gives five entries, a
                // saved default name gives four.
                SourceMapiStores = new List<string>() { App.Localized["strDefaultMapiStore"] ?? "", App.Localized["strDelegateMapiStore"] ?? "", App.Localized["strPrivateMapiStore"] ?? "", App.Localized["strPublicMapiStore"] ?? "" };
                if (SessionSettings.DelayedSourceMapiStore != (App.Localized["strDefaultMapiStore"] ?? ""))
                    if (SessionSettings.DelayedSourceMapiStore != (App.Localized["strDelegateMapiStore"] ?? ""))
                        if (SessionSettings.DelayedSourceMapiStore != (App.Localized["strPrivateMapiStore"] ?? ""))
                            if (SessionSettings.DelayedSourceMapiStore != (App.Localized["strPublicMapiStore"] ?? ""))
                                SourceMapiStores.Add(SessionSettings.DelayedSourceMapiStore);
                return;
            }

            lock (LockBuildSourceMapiStoreList)
            {
                if (_backgroundWorker_BuildSourceMapiStoreList_Counter < _mainWindow_VM.MaxConcurrentQueryConsoles)
                {
                    _backgroundWorker_BuildSourceMapiStoreList_Counter++;
                    List<string> result = new List<string>();
                    if (A4MSourceMapiStoreConsoleModel == null)
                        A4MSourceMapiStoreConsoleModel = new A4MMapiStoreConsoleModel();
                    if (A4MSourceMapiStoreConsoleModel.Run(isOutlookRequired && App.IsOutlook64Installed))
                    {
                        A4MSourceMapiStoreConsoleModel.SetCacheTempRoot(Aid4MailSettings_VM.Get().CacheFolder, Aid4MailSettings_VM.Get().TempFolder);

                        GetMapiStoresArgs getMapiStoreArgs = new GetMapiStoresArgs();
                        int exitCode = 0;
                        try
                        {
                            SourceMapiStoresCursor = Cursors.Wait;
                            // The stores are requested for the current profile, or for the delayed
                            // profile while the current profile is still null.
                            if (SessionSettings.SourceMapiProfile == null)
                                getMapiStoreArgs = A4MSourceMapiStoreConsoleModel.GetMapiStores(SessionSettings.DelayedSourceMapiProfile);
                            else
                                getMapiStoreArgs = A4MSourceMapiStoreConsoleModel.GetMapiStores(SessionSettings.SourceMapiProfile.ToString());
                        }
                        catch (ExceptionEx ex) { exitCode = ex.ExitCode; }
                        // The stop path refreshes the store reload link before leaving, as the
                        // profile build does.
                        if (exBackgroundWorker.StopProcess)
                        {
                            _backgroundWorker_BuildSourceMapiStoreList_Counter--;
                            Update_ReloadSourceMapiStoreLink();
                            return;
                        }
                        // A successful query lists the default store first, followed by each
                        // non-empty store name in console order.
                        if (exitCode == 0 && getMapiStoreArgs != null)
                        {
                            result.Add(App.Localized["strDefaultMapiStore"] ?? "");
                            if (getMapiStoreArgs.Result != null)
                            {
                                for (int i = 0; i < getMapiStoreArgs.Result.Stores.Count; i++)
                                {
                                    if (getMapiStoreArgs.Result.Stores[i] != "")
                                        result.Add(getMapiStoreArgs.Result.Stores[i]);
                                }
                            }

                        }
                        else
                        {
                            // Each failure path adds the default entry, so the published list is
                            // empty only when a stop is flagged after the query.
                            result.Add(App.Localized["strDefaultMapiStore"] ?? "");
                        }
                    }
                    else
                        result.Add(App.Localized["strDefaultMapiStore"] ?? "");
                    // Set true even when the console failed to start or the query failed.
                    IsSourceMapiStoresLoaded = true;

                    if (A4MSourceMapiStoreConsoleModel != null)
                        A4MSourceMapiStoreConsoleModel.Quit(true);
                    A4MSourceMapiStoreConsoleModel = null;

                    // Assign backing field not property to avoid combobox reset
                    // Will need to Notify_SourceMapiStore later 
                    _sourceMapiStores = new List<string>();
                    if (!exBackgroundWorker.StopProcess)
                        _sourceMapiStores = result;
                    // Here the list notification comes before the selection is assigned.
                    // Notify_SourceMapiStore below then announces the final selection.
                    NotifyPropertyChanged("SourceMapiStores");
                    // Example: delayed "S1" with result [default, "S1"] selects "S1"; otherwise
                    // the localized default is selected.
                    if (result.Contains(SessionSettings.DelayedSourceMapiStore))
                        SessionSettings.SourceMapiStore = SessionSettings.DelayedSourceMapiStore;
                    else
                        SessionSettings.SourceMapiStore = App.Localized["strDefaultMapiStore"] ?? "";
                    SessionSettings.Notify_SourceMapiStore();

                    SourceMapiStoresCursor = Cursors.Arrow;
                    _backgroundWorker_BuildSourceMapiStoreList_Counter--;

                    Update_ReloadSourceMapiStoreLink();

                }
            }
        }

        /// <summary>
        /// Same seeding as InitSourceMapiProfiles: the default entry plus the given store if it
        /// differs, added to the already assigned list without a new notification. The setting is
        /// assigned the store before any query has confirmed it.
        /// </summary>
        public void InitSourceMapiStores(string mapiStore)
        {
            SourceMapiStores = new List<string>() { App.Localized["strDefaultMapiStore"] ?? "" };
            if (mapiStore != (App.Localized["strDefaultMapiStore"] ?? ""))
                SourceMapiStores.Add(mapiStore);
            IsSourceMapiStoresLoaded = false;

            SessionSettings.SourceMapiStore = mapiStore;
        }

        /// <summary>
        /// Restarts the store query. forceReload bypasses the loaded check, and killConsole kills a
        /// load still in progress instead of returning. Unlike BuildSourceMapiStores, it does not
        /// check the mail format and does not reseed the list.
        /// </summary>
        public void ReloadSourceMapiStores(bool killConsole = false, bool forceReload = false, bool resetList = false, string mapiStore = null)
        {
            if (IsSourceMapiStoresLoaded && !forceReload)
                return;
            if (killConsole && IsSourceMapiStoreListLoading)
                CloseSourceMapiStoreConsole(ClosingMode.Kill);
            else if (IsSourceMapiStoreListLoading)
                return;

            // Cleared before the worker starts, so the reload link refreshed next shows the store
            // list as not loaded.
            IsSourceMapiStoresLoaded = false;

            Update_ReloadSourceMapiStoreLink();

            Run_BackgroundWorker_BuildSourceMapiStoreList();
        }
        /// <summary>
        /// Properties
        /// <summary>
        public Cursor SourceMapiStoresCursor
        {
            get
            {
                return _sourceMapiStoresCursor;
            }
            set
            {
                if (_sourceMapiStoresCursor != value)
                {
                    _sourceMapiStoresCursor = value;
                    NotifyPropertyChanged("SourceMapiStoresCursor");
                }
            }
        }
        #endregion

        /// <summary>
        /// Target Properties
        /// </summary>
        /// <summary>
        /// Properties
        /// <summary>
        public List<string> TargetNamespaces
        {
            get
            {
                return _targetNamespaces;
            }
            set
            {
                if (_targetNamespaces != value)
                {
                    _targetNamespaces = value;
                    NotifyPropertyChanged("TargetNamespaces");
                }
            }
        }

        // Methods
        public void BuildTargetNamespaces()
        {
            // && binds tighter than ||, so this returns when the list is already loaded, when the
            // target has no namespace, or when the format needs an IMAP file and the file name is
            // "(None)".
            if (IsTargetNamespacesLoaded || !SessionSettings.TargetHasNamespace || MailFormatHelper.NeedsImapFile(SessionSettings.TargetMailFormat) && SessionSettings.TargetImapFullFileName == "(None)")
                return;

            // Shows the loading message before the worker starts; the worker hides it again when
            // its build completes.
            TargetNamespacesMessageForeground = (SolidColorBrush)new BrushConverter().ConvertFrom("#333");
            TargetNamespacesMessage = App.Localized["strLoadingNamespaces"] ?? "";
            TargetNamespacesMessageVisibility = Visibility.Visible;
            TargetNamespacesMessageZIndex = 1;

            Run_BackgroundWorker_BuildTargetNamespaceList();
        }
        /// <summary>
        /// Same pattern as the source namespace worker: a busy predecessor is flagged with
        /// StopProcess, and the replacement gets CanProcess set to true.
        /// </summary>
        public void Run_BackgroundWorker_BuildTargetNamespaceList()
        {
            if (_BackgroundWorker_BuildTargetNamespaceList == null)
            {
                _BackgroundWorker_BuildTargetNamespaceList = new ExBackgroundWorker();
                _BackgroundWorker_BuildTargetNamespaceList.DoWork += _BackgroundWorker_BuildTargetNamespaceList_DoWork;
                _BackgroundWorker_BuildTargetNamespaceList.RunWorkerAsync();
            }
            else
            {
                if (_BackgroundWorker_BuildTargetNamespaceList.IsBusy)
                    _BackgroundWorker_BuildTargetNamespaceList.StopProcess = true;
                _BackgroundWorker_BuildTargetNamespaceList = new ExBackgroundWorker();
                _BackgroundWorker_BuildTargetNamespaceList.CanProcess = true;
                _BackgroundWorker_BuildTargetNamespaceList.DoWork += _BackgroundWorker_BuildTargetNamespaceList_DoWork;
                _BackgroundWorker_BuildTargetNamespaceList.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Passes the raising worker so the build checks that worker's own StopProcess flag.
        /// </summary>
        private void _BackgroundWorker_BuildTargetNamespaceList_DoWork(object sender, DoWorkEventArgs e)
        {
            ExBackgroundWorker bw = sender as ExBackgroundWorker;
            this.BuildTargetNamespaces(ref bw);
        }
        /// <summary>
        /// Same flow as BuildSourceNamespaces but for TargetImapFullFileName and the target fields.
        /// The list is notified before TargetNamespace is assigned, and no separate selection
        /// notification is raised here.
        /// </summary>
        public void BuildTargetNamespaces(ref ExBackgroundWorker exBackgroundWorker)
        {
            lock (LockBuildTargetNamespaceList)
            {
                // With the counter at or above MaxConcurrentQueryConsoles nothing happens, and the
                // loading message shown by BuildTargetNamespaces stays visible.
                if (_backgroundWorker_BuildTargetNamespaceList_Counter < _mainWindow_VM.MaxConcurrentQueryConsoles)
                {
                    _backgroundWorker_BuildTargetNamespaceList_Counter++;

                    List<string> result = new List<string>();
                    if (A4MTargetNamespaceConsoleModel == null)
                        A4MTargetNamespaceConsoleModel = new A4MNamespaceConsoleModel();
                    if (A4MTargetNamespaceConsoleModel.Run())
                    {
                        A4MTargetNamespaceConsoleModel.SetCacheTempRoot(Aid4MailSettings_VM.Get().CacheFolder, Aid4MailSettings_VM.Get().TempFolder);

                        GetNamespaceArgs getNamespaceArgs = new GetNamespaceArgs();
                        int exitCode = 0;
                        try
                        {
                            TargetNamespacesCursor = Cursors.Wait;
                            getNamespaceArgs = A4MTargetNamespaceConsoleModel.GetNamespace(SessionSettings.TargetImapFullFileName.ToString());
                        }
                        catch (ExceptionEx ex) { exitCode = ex.ExitCode; }
                        // A stopped worker returns before the loading message is hidden and before
                        // the console is quit.
                        if (exBackgroundWorker.StopProcess)
                        {
                            _backgroundWorker_BuildTargetNamespaceList_Counter--;
                            return;
                        }
                        // Example: namespaces ["", "X"] give [default, "X"]; Result null gives
                        // [default].
                        if (exitCode == 0 && getNamespaceArgs != null)
                        {
                            result.Add(App.Localized["strDefaultNamespace"] ?? "");
                            if (getNamespaceArgs.Result != null)
                            {
                                for (int i = 0; i < getNamespaceArgs.Result.Namespaces.Count; i++)
                                {
                                    if (getNamespaceArgs.Result.Namespaces[i] != "")
                                        result.Add(getNamespaceArgs.Result.Namespaces[i]);
                                }
                            }

                        }
                        else
                        {
                            // Sometimes GetNamespace throws an exception, while the UI still shows "Default" as the default namespace
                            // To avoid a discordance, we add "Default" to the loaded namespaces
                            result.Add(App.Localized["strDefaultNamespace"] ?? "");
                        }
                    }
                    // Set even when the console failed to start, so BuildTargetNamespaces returns
                    // until ResetTargetNamespaces clears it.
                    IsTargetNamespacesLoaded = true;
                    if (A4MTargetNamespaceConsoleModel != null)
                        A4MTargetNamespaceConsoleModel.Quit(true);
                    A4MTargetNamespaceConsoleModel = null;

                    try
                    {
                        // The message is hidden on the UI thread. It is skipped when there is no
                        // current Application, and any exception from Invoke is swallowed.
                        Application.Current?.Dispatcher.Invoke(() =>
                        {
                            this.TargetNamespacesMessageForeground = (SolidColorBrush)new BrushConverter().ConvertFrom("#333");
                            this.TargetNamespacesMessage = "";
                            this.TargetNamespacesMessageVisibility = Visibility.Collapsed;
                            this.TargetNamespacesMessageZIndex = 0;
                        });
                    }
                    catch (Exception) { }

                    // Assign backing field not property to avoid confbox reset
                    _targetNamespaces = new List<string>();
                    // A stop flagged after the earlier check leaves an empty list published.
                    if (!exBackgroundWorker.StopProcess)
                        _targetNamespaces = result;
                    NotifyPropertyChanged("TargetNamespaces");
                    // The saved target namespace is reselected only if the new list contains it;
                    // otherwise the localized default is selected.
                    if (result.Contains(SessionSettings.DelayedTargetNamespace))
                        SessionSettings.TargetNamespace = SessionSettings.DelayedTargetNamespace;
                    else
                        SessionSettings.TargetNamespace = App.Localized["strDefaultNamespace"] ?? "";
                    TargetNamespacesCursor = Cursors.Arrow;
                    _backgroundWorker_BuildTargetNamespaceList_Counter--;

                }
            }
        }

        /// <summary>
        /// Mirrors ResetSourceNamespaces for the target: hides the message, optionally quits the
        /// console, flags the current worker, empties the list through the property, clears the
        /// loaded flag and makes the default the next selection to restore.
        /// </summary>
        public void ResetTargetNamespaces(bool killProcess)
        {
            this.TargetNamespacesMessageForeground = (SolidColorBrush)new BrushConverter().ConvertFrom("#333");
            this.TargetNamespacesMessage = "";
            this.TargetNamespacesMessageVisibility = Visibility.Collapsed;
            this.TargetNamespacesMessageZIndex = 0;

            // With killProcess false the console stays up; its build quits it when the build
            // completes.
            if (killProcess && A4MTargetNamespaceConsoleModel != null)
            {
                A4MTargetNamespaceConsoleModel.Quit(true);
                A4MTargetNamespaceConsoleModel = null;
            }
            if (_BackgroundWorker_BuildTargetNamespaceList != null)
                _BackgroundWorker_BuildTargetNamespaceList.StopProcess = true;
            // Assigned through the property, so the empty list is announced immediately.
            TargetNamespaces = new List<string>();
            IsTargetNamespacesLoaded = false;
            SessionSettings.DelayedTargetNamespace = App.Localized["strDefaultNamespace"] ?? "";
        }
        /// <summary>
        /// Properties
        /// <summary>
        public Cursor TargetNamespacesCursor
        {
            get
            {
                return _targetNamespacesCursor;
            }
            set
            {
                if (_targetNamespacesCursor != value)
                {
                    _targetNamespacesCursor = value;
                    NotifyPropertyChanged("TargetNamespacesCursor");
                }
            }
        }
        /// <summary>
        /// Each converted brush is a new instance, so every assignment from BrushConverter raises
        /// the notification.
        /// </summary>
        public Brush TargetNamespacesMessageForeground
        {
            get
            {
                return _targetNamespacesMessageForeground;
            }
            set
            {
                if (_targetNamespacesMessageForeground != value)
                {
                    _targetNamespacesMessageForeground = value;
                    NotifyPropertyChanged("TargetNamespacesMessageForeground");
                }
            }
        }
        public string TargetNamespacesMessage
        {
            get
            {
                return _targetNamespacesMessage;
            }
            set
            {
                if (_targetNamespacesMessage != value)
                {
                    _targetNamespacesMessage = value;
                    NotifyPropertyChanged("TargetNamespacesMessage");
                }
            }
        }
        public Visibility TargetNamespacesMessageVisibility
        {
            get
            {
                return _targetNamespacesMessageVisibility;
            }
            set
            {
                if (_targetNamespacesMessageVisibility != value)
                {
                    _targetNamespacesMessageVisibility = value;
                    NotifyPropertyChanged("TargetNamespacesMessageVisibility");
                }
            }
        }
        public int TargetNamespacesMessageZIndex
        {
            get
            {
                return _targetNamespacesMessageZIndex;
            }
            set
            {
                if (_targetNamespacesMessageZIndex != value)
                {
                    _targetNamespacesMessageZIndex = value;
                    NotifyPropertyChanged("TargetNamespacesMessageZIndex");
                }
            }
        }

        /// <summary>
        /// Target Mapi profiles and stores
        /// </summary>
        /// <summary>
        /// Properties
        /// <summary>
        public List<string> TargetMapiStores
        {
            get
            {
                return _targetMapiStores;
            }
            set
            {
                if (_targetMapiStores != value)
                {
                    _targetMapiStores = value;
                    NotifyPropertyChanged("TargetMapiStores");
                }
            }
        }
    }
}
