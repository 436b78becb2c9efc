using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using MVVM;
using Aid4Mail5.Model;
using Aid4Mail5.Tools;
using Aid4Mail5.Tools.Json;

namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// Running a session, and the target MAPI profile and store lists. The session is processed by
    /// the helper engine, started like the query consoles and told by JSON lines on its standard
    /// input what to do. While it runs, it writes the session's progress ini file and logs, which
    /// are read back here once a second.
    /// </summary>
    public partial class Session : Base_VM
    {
        private Process _processA4MSessionConsole;
        private DispatcherTimer _dispatcherTimer_Progress;
        private ConsoleStatus _consoleStatus = ConsoleStatus.None;
        private DateTime _runStartUtc;
        private string _exitCodeMessage;

        public ConsoleStatus ConsoleStatus
        {
            get { return _consoleStatus; }
            private set
            {
                if (_consoleStatus != value)
                {
                    _consoleStatus = value;
                    NotifyPropertyChanged(nameof(ConsoleStatus));
                    NotifyPropertyChanged(nameof(IsConsoleRunning));
                    // The main window's flags and the settings page follow the engine's state.
                    _OnUIThread(() => _mainWindow_VM.UpdateMainSessionFlags());
                    _OnPage(p => p.EnablePage(!IsConsoleRunning));
                }
            }
        }

        public bool IsConsoleRunning { get { return _consoleStatus == ConsoleStatus.Running; } }

        /// <summary>
        /// The engine's text for the exit code of the last run, shown on the progress page.
        /// </summary>
        public string ExitCodeMessage
        {
            get { return _exitCodeMessage; }
            private set { if (_exitCodeMessage != value) { _exitCodeMessage = value; NotifyPropertyChanged("ExitCodeMessage"); } }
        }

        #region Run, pause, resume, stop
        /// <summary>
        /// Saves the modified settings, clears the progress and starts the engine on this session.
        /// Returns false when the session is not ready or the engine cannot be started.
        /// </summary>
        public bool Run()
        {
            if (IsConsoleRunning || IsRunning)
                return false;
            // Not forced: a session whose profile, store or namespace lists never loaded holds them
            // only in the Delayed* values, and a forced save would overwrite the file's choices.
            SaveSessionIniFile(false, false);
            if (!CheckIfReadyToStart())
                return false;
            Progress.Clear();
            ExitCodeMessage = null;
            _runStartUtc = DateTime.UtcNow;
            Status = SessionStatus.Initializing;
            // As for the folder-tree and MAPI consoles: the 64-bit engine only for an Outlook
            // format (source or target) with 64-bit Outlook.
            bool use64 = (MailFormatHelper.IsMapiFormat(_sessionSettings.SourceMailFormat, _sessionSettings.SourceHasOutlookOption)
                || MailFormatHelper.IsMapiFormat(_sessionSettings.TargetMailFormat, _sessionSettings.TargetHasOutlookOption)) && App.IsOutlook64Installed;
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(use64 ? App.A4M64ExeName : App.A4M32ExeName)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    StandardInputEncoding = new UTF8Encoding(false),
                    StandardOutputEncoding = Encoding.UTF8
                };
                _processA4MSessionConsole = new Process { StartInfo = startInfo, EnableRaisingEvents = true };
                _processA4MSessionConsole.OutputDataReceived += (s, e) => _OnSessionConsoleReply(e.Data);
                _processA4MSessionConsole.ErrorDataReceived += (s, e) => { };
                _processA4MSessionConsole.Exited += _ProcessA4MSessionConsole_Exited;
                _processA4MSessionConsole.Start();
                _processA4MSessionConsole.BeginOutputReadLine();
                _processA4MSessionConsole.BeginErrorReadLine();
            }
            catch (Exception e)
            {
                _processA4MSessionConsole = null;
                Status = SessionStatus.FailedAtStart;
                ShowSessionNameErrorDescription(e.Message);
                return false;
            }
            ConsoleStatus = ConsoleStatus.Running;
            _WriteCommand(new A4MCommandSetCacheTempRoot
            {
                Command = A4MCommandValues.CommandSetCacheTempRoot,
                CacheFolder = Aid4MailSettings_VM.Get().CacheFolder,
                TempFolder = Aid4MailSettings_VM.Get().TempFolder
            });
            _WriteCommand(new Dictionary<string, object>
            {
                { "Command", "RunSession" },
                { "ProjectFolder", ProjectSettings_VM.Get().ProjectFolderPath },
                { "SessionName", Name },
                { "SessionUID", UID },
                { "SettingsFile", SettingsFilePath },
                { "ProgressFile", ProgressFilePath },
                { "ProgressLogFile", ProgressLogFilePath },
                { "ErrorLogFile", ErrorLogFilePath }
            });
            _StartProgressTimer();
            return true;
        }

        public void Pause()
        {
            if (Status == SessionStatus.Processing && _WriteCommand(new A4MCommand { Command = "Pause" }))
                Status = SessionStatus.Paused;
        }

        public void Resume()
        {
            if (Status == SessionStatus.Paused && _WriteCommand(new A4MCommand { Command = "Resume" }))
                Status = SessionStatus.Processing;
        }

        /// <summary>
        /// Asks the engine to stop; it ends the session in its own time according to the mode. A
        /// session waiting its turn has not started: it takes back the status of its last run.
        /// </summary>
        public void Stop(StopMode stopMode = StopMode.Orderly)
        {
            if (IsWaiting)
            {
                Status = SessionStatus.NotReady;
                ReadProgress();
                CheckIfReadyToStart();
            }
            else if (IsRunning && !IsStopping && _WriteCommand(new Dictionary<string, object> { { "Command", "Stop" }, { "Mode", stopMode.ToString() } }))
                Status = SessionStatus.Stopping;
        }

        /// <summary>
        /// Ends the engine at once; the session is aborted with what it has written so far.
        /// </summary>
        public void ForceStop()
        {
            try
            {
                if (_processA4MSessionConsole != null && !_processA4MSessionConsole.HasExited)
                    _processA4MSessionConsole.Kill(true);
            }
            catch (Exception) { }
            if (IsRunning)
                Status = SessionStatus.Aborted;
        }

        /// <summary>
        /// A reset session forgets its last run: progress, progress file and logs go, and its
        /// status is worked out again from its settings.
        /// </summary>
        public void ResetProgress()
        {
            if (IsConsoleRunning)
                return;
            Progress.Clear();
            ExitCodeMessage = null;
            foreach (string path in new[] { ProgressFilePath, ProgressLogFilePath, ErrorLogFilePath })
            {
                try { if (File.Exists(path)) File.Delete(path); } catch (Exception) { }
            }
            Status = SessionStatus.NotReady;
            CheckIfReadyToStart(null, null);
            Update_StatusLinks(true, true);
        }

        private bool _WriteCommand(object command)
        {
            try
            {
                if (_processA4MSessionConsole == null || _processA4MSessionConsole.HasExited)
                    return false;
                _processA4MSessionConsole.StandardInput.WriteLine(new NetJsonWriter(command).BuildJson());
                _processA4MSessionConsole.StandardInput.Flush();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads a reply line of the engine into QueryArgs, as the console threads do. An error
        /// reply fails the session (at start while it is still initializing), shows its message
        /// and asks the engine to quit, so the exit handler ends the run.
        /// </summary>
        private void _OnSessionConsoleReply(string json)
        {
            object reply = new QueryArgs();
            NetJsonReader.ReadObject(json, ref reply);
            if (((QueryArgs)reply).ErrorCode == (int)ErrorCode.Ok)
                return;
            _OnUIThread(() =>
            {
                Status = Status == SessionStatus.Initializing ? SessionStatus.FailedAtStart : SessionStatus.Failed;
                ShowSessionNameErrorDescription(((QueryArgs)reply).ErrorMsg);
                _WriteCommand(new A4MCommand { Command = A4MCommandValues.CommandQuit });
            });
        }

        private void _ProcessA4MSessionConsole_Exited(object sender, EventArgs e)
        {
            try
            {
                Application.Current?.Dispatcher.Invoke(new Action(() => _OnSessionConsoleExited((Process)sender)));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The engine's last progress file gives the final status; an engine that ended without
        /// one failed, or was aborted when it was force-stopped. The final status is written back.
        /// </summary>
        private void _OnSessionConsoleExited(Process process)
        {
            _dispatcherTimer_Progress?.Stop();
            int exitCode = process.ExitCode;
            ExitCodeMessage = A4MQueryConsoleModel.Get(false)?.GetExitCodeMessage(exitCode)?.Result;
            _ReadProgress();
            if (IsRunning)
                Status = IsStopping ? SessionStatus.Stopped : (exitCode == 0 ? SessionStatus.Successful : SessionStatus.Failed);
            // The final status is kept in the progress file, so a session reopened later does not
            // show the engine's last running state.
            _sessionSettings.SaveProgressIniFile(true);
            ConsoleStatus = exitCode == 0 ? ConsoleStatus.Finished : ConsoleStatus.Failed;
            process.Dispose();
            _processA4MSessionConsole = null;
            _AfterProgressRead();
            ConsoleStatus = ConsoleStatus.Finalized;
            _mainWindow_VM.ResetTaskbarItemInfo();
            _mainWindow_VM.StartWaitingSessions();
        }

        private void _StartProgressTimer()
        {
            if (_dispatcherTimer_Progress == null)
            {
                _dispatcherTimer_Progress = new DispatcherTimer(DispatcherPriority.Background, Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher) { Interval = TimeSpan.FromSeconds(1) };
                _dispatcherTimer_Progress.Tick += (s, e) =>
                {
                    _ReadProgress();
                    _AfterProgressRead();
                };
            }
            _dispatcherTimer_Progress.Start();
        }

        private void _AfterProgressRead()
        {
            Update_StatusLinks(true, true);
            _mainWindow_VM.UpdateTaskbarItemInfo(this);
            // A log is read only while its page shows it; the page reads it again when it opens.
            if (_mainWindow_VM.SelectedSession == this)
            {
                if (_mainWindow_VM.IsSessionProgressLogPageSelected)
                    _mainWindow_VM.ReloadProgressLog();
                if (_mainWindow_VM.IsSessionErrorLogPageSelected)
                    _mainWindow_VM.ReloadErrorLog();
            }
        }

        /// <summary>
        /// Reads the engine's progress file into the bound progress and takes over the status the
        /// engine reports while it runs.
        /// </summary>
        private void _ReadProgress()
        {
            // A progress file not written since this run started is the last run's.
            if (!File.Exists(ProgressFilePath) || File.GetLastWriteTimeUtc(ProgressFilePath) < _runStartUtc || !_sessionSettings.ReadProgressIniFile())
                return;
            _ApplyProgressData();
            // A pause, resume or stop asked for here holds until the engine reports a later state.
            ProgressData d = Progress.ProgressData;
            if (IsRunning && d.SessionStatus != SessionStatus.NotReady
                && !(IsPaused && d.SessionStatus == SessionStatus.Processing)
                && !(Status == SessionStatus.Processing && d.SessionStatus == SessionStatus.Paused)
                && !(IsStopping && (d.SessionStatus == SessionStatus.Processing || d.SessionStatus == SessionStatus.Paused)))
            {
                Status = d.SessionStatus;
                // A run the engine reports ended is told to quit, as the other consoles are, so the
                // exit handler ends it.
                if (!IsRunning)
                    _WriteCommand(new A4MCommand { Command = A4MCommandValues.CommandQuit });
            }
        }

        /// <summary>
        /// Shows the progress of the last run of a session just opened, with the status it ended
        /// in.
        /// </summary>
        public void ReadProgress()
        {
            if (!File.Exists(ProgressFilePath) || !_sessionSettings.ReadProgressIniFile())
                return;
            _ApplyProgressData();
            if (!_IsDefaultStatus(Progress.ProgressData.SessionStatus))
                Status = Progress.ProgressData.SessionStatus;
            // A run that did not end through the exit handler left a running status; with no
            // engine it is over: stopped when it was stopping, aborted otherwise.
            if (IsRunning && _processA4MSessionConsole == null)
                Status = IsStopping ? SessionStatus.Stopped : SessionStatus.Aborted;
        }

        private void _ApplyProgressData()
        {
            ProgressData d = Progress.ProgressData;
            Progress.TotalItems = d.TotalItems;
            Progress.SourceSize = d.SourceSize;
            Progress.PercentProcessed = d.PercentProcessed;
            Progress.BytesProcessed = d.BytesProcessed;
            Progress.ItemName = d.ItemName;
            Progress.ItemsPerSecond = d.ItemsPerSecond;
            Progress.ItemsProcessed = d.ItemsProcessed;
            Progress.ItemsCompleted = d.ItemsCompleted;
            Progress.ItemsSkipped = d.ItemsSkipped;
            Progress.ItemsFailed = d.ItemsFailed;
            Progress.FolderName = d.FolderName;
            Progress.FolderSize = d.FolderSize;
            Progress.FolderItems = d.FolderItems;
            Progress.FolderProcessed = d.FolderProcessed;
            Progress.FolderPercent = d.FolderPercent;
            Progress.FolderBytesProcessed = d.FolderBytesProcessed;
            Progress.FoldersProcessed = d.FoldersProcessed;
            Progress.FoldersCompleted = d.FoldersCompleted;
            Progress.FoldersFailed = d.FoldersFailed;
            Progress.FoldersSkipped = d.FoldersSkipped;
            Progress.FoldersSkippedFilter = d.FoldersSkippedFilter;
            Progress.FoldersSkippedIncremental = d.FoldersSkippedIncremental;
            Progress.FoldersSkippedInvalid = d.FoldersSkippedInvalid;
            Progress.FoldersSkippedUnprocessed = d.FoldersSkippedUnprocessed;
            Progress.ItemsSkippedFilter = d.ItemsSkippedFilter;
            Progress.ItemsSkippedIncremental = d.ItemsSkippedIncremental;
            Progress.ItemsSkippedInvalid = d.ItemsSkippedInvalid;
            Progress.ItemsSkippedUnprocessed = d.ItemsSkippedUnprocessed;
            Progress.SkippedUnprocessed = d.SkippedUnprocessed;
            Progress.ErrorSource = d.ErrorSource;
            Progress.ErrorTarget = d.ErrorTarget;
            Progress.ErrorOther = d.ErrorOther;
            Progress.ElapsedTime = d.ElapsedTime;
            Progress.SecondsRemaining = d.SecondsRemaining;
            Progress.BytesPerSecond = d.BytesPerSecond;
            Progress.MailStoreName = d.MailStoreName;
        }
        #endregion

        #region Target MAPI profiles and stores
        public List<string> TargetMapiProfiles { get { return _targetMapiProfiles; } set { if (_targetMapiProfiles != value) { _targetMapiProfiles = value; NotifyPropertyChanged("TargetMapiProfiles"); } } }
        public bool IsTargetMapiProfilesLoaded { get; set; }
        public bool IsTargetMapiStoresLoaded { get; set; }

        public void BuildTargetMapiProfiles(bool killConsole = false)
        {
            if (IsTargetMapiProfilesLoaded || _sessionSettings.TargetMailFormat != MailFormat.MAPI)
                return;
            // Seeded like InitSourceMapiProfiles: the remembered profile is listed and selected
            // (and so saved) before the console's list arrives.
            List<string> profiles = new List<string> { App.Localized["strDefaultMapiProfile"] ?? "" };
            if (!profiles.Contains(_sessionSettings.DelayedTargetMapiProfile))
                profiles.Add(_sessionSettings.DelayedTargetMapiProfile);
            TargetMapiProfiles = profiles;
            _sessionSettings.TargetMapiProfile = _sessionSettings.DelayedTargetMapiProfile;
            _RunTargetMapiList(false, killConsole);
        }

        public void ReloadTargetMapiProfiles()
        {
            IsTargetMapiProfilesLoaded = false;
            _sessionSettings.DelayedTargetMapiProfile = _sessionSettings.TargetMapiProfile ?? _sessionSettings.DelayedTargetMapiProfile;
            _RunTargetMapiList(false, true);
        }

        public void BuildTargetMapiStores(bool killConsole = false)
        {
            if (IsTargetMapiStoresLoaded || _sessionSettings.TargetMailFormat != MailFormat.MAPI)
                return;
            _RunTargetMapiList(true, killConsole);
        }

        /// <summary>
        /// forceReload reloads a loaded list; resetList starts it again from the default store and
        /// the given store (when set), which is selected again if the reload still lists it.
        /// </summary>
        public void ReloadTargetMapiStores(bool killConsole = false, bool forceReload = false, bool resetList = false, string mapiStore = null)
        {
            if (IsTargetMapiStoresLoaded && !forceReload)
                return;
            if (resetList)
            {
                List<string> stores = new List<string> { App.Localized["strDefaultMapiStore"] ?? "" };
                if (mapiStore != null && !stores.Contains(mapiStore))
                    stores.Add(mapiStore);
                TargetMapiStores = stores;
                _sessionSettings.TargetMapiStore = mapiStore ?? stores[0];
            }
            if (mapiStore != null)
                _sessionSettings.DelayedTargetMapiStore = mapiStore;
            IsTargetMapiStoresLoaded = false;
            _RunTargetMapiList(true, killConsole);
        }

        private void _RunTargetMapiList(bool stores, bool killConsole)
        {
            // Each list has its own worker and console, so loading one does not stop the other.
            if (killConsole)
                _CloseConsole(stores ? A4MTargetMapiStoreConsoleModel : A4MTargetMapiProfileConsoleModel, ClosingMode.Kill);
            if (stores)
                _BackgroundWorker_BuildTargetMapiStoreList = _RestartWorker(_BackgroundWorker_BuildTargetMapiStoreList, (s, e) => _BuildTargetMapiList((ExBackgroundWorker)s, true));
            else
                _BackgroundWorker_BuildTargetMapiProfileList = _RestartWorker(_BackgroundWorker_BuildTargetMapiProfileList, (s, e) => _BuildTargetMapiList((ExBackgroundWorker)s, false));
        }

        /// <summary>
        /// Built like the source lists: the default entry first, then what the console lists; the
        /// remembered choice stays selected when the new list still holds it.
        /// </summary>
        private void _BuildTargetMapiList(ExBackgroundWorker exBackgroundWorker, bool stores)
        {
            bool use64 = MailFormatHelper.IsMapiFormat(_sessionSettings.TargetMailFormat, _sessionSettings.TargetHasOutlookOption) && App.IsOutlook64Installed;
            if (!App.IsOutlookInstalled)
                return;
            lock (LockBuildTargetMapiList)
            {
                if (_backgroundWorker_BuildTargetMapiList_Counter >= _mainWindow_VM.MaxConcurrentQueryConsoles)
                    return;
                _backgroundWorker_BuildTargetMapiList_Counter++;
                string defaultEntry = stores ? App.Localized["strDefaultMapiStore"] ?? "" : App.Localized["strDefaultMapiProfile"] ?? "";
                List<string> result = new List<string> { defaultEntry };
                try
                {
                    if (stores)
                    {
                        A4MTargetMapiStoreConsoleModel = new A4MMapiStoreConsoleModel();
                        if (A4MTargetMapiStoreConsoleModel.Run(use64))
                        {
                            A4MTargetMapiStoreConsoleModel.SetCacheTempRoot(Aid4MailSettings_VM.Get().CacheFolder, Aid4MailSettings_VM.Get().TempFolder);
                            GetMapiStoresArgs args = A4MTargetMapiStoreConsoleModel.GetMapiStores(_sessionSettings.TargetMapiProfile ?? _sessionSettings.DelayedTargetMapiProfile);
                            if (args?.Result != null)
                                result.AddRange(args.Result.Stores.FindAll(x => x != ""));
                        }
                    }
                    else
                    {
                        A4MTargetMapiProfileConsoleModel = new A4MMapiProfileConsoleModel();
                        if (A4MTargetMapiProfileConsoleModel.Run(use64))
                        {
                            A4MTargetMapiProfileConsoleModel.SetCacheTempRoot(Aid4MailSettings_VM.Get().CacheFolder, Aid4MailSettings_VM.Get().TempFolder);
                            GetMapiProfilesArgs args = A4MTargetMapiProfileConsoleModel.GetMapiProfiles();
                            if (args?.Result != null)
                                result.AddRange(args.Result.Profiles.FindAll(x => x != ""));
                        }
                    }
                }
                catch (ExceptionEx) { }
                _CloseConsole(stores ? A4MTargetMapiStoreConsoleModel : A4MTargetMapiProfileConsoleModel, ClosingMode.BackgroundQuit);
                _backgroundWorker_BuildTargetMapiList_Counter--;
                if (exBackgroundWorker.StopProcess)
                    return;
                if (stores)
                {
                    IsTargetMapiStoresLoaded = true;
                    TargetMapiStores = result;
                    _sessionSettings.TargetMapiStore = result.Contains(_sessionSettings.DelayedTargetMapiStore) ? _sessionSettings.DelayedTargetMapiStore : defaultEntry;
                }
                else
                {
                    IsTargetMapiProfilesLoaded = true;
                    TargetMapiProfiles = result;
                    _sessionSettings.TargetMapiProfile = result.Contains(_sessionSettings.DelayedTargetMapiProfile) ? _sessionSettings.DelayedTargetMapiProfile : defaultEntry;
                }
            }
        }
        #endregion
    }
}
