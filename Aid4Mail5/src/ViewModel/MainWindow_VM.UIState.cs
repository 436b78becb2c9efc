/*
 * Keeps the main window's on-screen state in step with the project. It tracks which session is
 * selected, refreshes the session settings page for it, and chooses the page to show. It also sets
 * what the top bar, menus and buttons display, along with the zoom steps, taskbar progress and a
 * set of status flags. Setting SelectedSessionIndex is the main path: it clamps the index,
 * resolves SelectedSession, resets stale settings to "(None)", picks the page, and may start the
 * folder-tree timer. SetSelectedPage sets the page flags, announces the computed Show/Enable
 * properties that read them, then calls UpdateTopBarMainPage. Three dispatcher timers share one
 * pattern: Start attaches Tick and stores a session, and Tick stops itself before it runs that
 * session's background work.
 */
using Aid4Mail5.Interfaces;
using Microsoft.Win32;
using MVVM;
using System;
using System.Media;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;
using System.Windows.Threading;

namespace Aid4Mail5.ViewModel
{
    public partial class MainWindow_VM : Base_VM, INavigatorObserver
    {
        #region Session index
        // Selected session index
        public int SelectedSessionIndex
        {
            get
            {
                return (_selectedSessionIndex);
            }
            // The setter has two parts. The block that saves, marks the project modified and
            // clamps runs only when the value changes. Everything from resolving SelectedSession
            // onward runs on every assignment. So assigning the current index again re-applies the
            // whole page refresh for the selected session.
            set
            {
                // The lock serializes concurrent setters, so two selections cannot interleave
                // their page and settings updates.
                lock (LockSelectedSessionIndex)
                {
                    // Into_SelectedSessionIndex is true for the whole body of the setter and is
                    // set back to false as its last step. Other code can read it to tell whether a
                    // selection change is in progress.
                    Into_SelectedSessionIndex = true;

                    if (_selectedSessionIndex != value)
                    {
                        if (App.IsInitialized)
                        {
                            // Stopping before starting detaches the Tick handler before Start
                            // attaches it again, so the handler is attached only once. The timer
                            // is given SelectedSession as it stands before this assignment. The
                            // session being left is therefore the one whose ini file gets saved.
                            _DispatcherTimer_SaveSessionIniFile_Stop();
                            _DispatcherTimer_SaveSessionIniFile_Start(SelectedSession);
                        }

                        // Both search assistants are closed so that neither stays open over the
                        // settings of a different session.
                        OpenSearchBoxFolderAssistant(false, false);
                        OpenSearchBoxItemAssistant(false, false);

                        // Executed before alert message
                        if (Project != null)
                        {
                            Project.IsModified = true;
                        }

                        // An index outside 0..Count-1 becomes -1, meaning no selection. For
                        // example, with 3 sessions, a value of 3 or -5 stores -1 and a value of 2
                        // is kept.
                        _selectedSessionIndex = ((value < 0) || (value >= Project.Sessions.Count)) ? -1 : value;
                        NotifyPropertyChanged($"SelectedSessionIndex");
                    }

                    // This is resolved after the clamp, so SelectedSession is either null (index
                    // -1) or a real entry of Project.Sessions.
                    SelectedSession = (_selectedSessionIndex == -1) ? (Session)null : Project.Sessions[_selectedSessionIndex];

                    // Jump to session tab
                    if (SelectedSession != null)
                    {
                        // The flag is set to false here and back to true at the end of this block.
                        // All the assignments to SessionSettings below, such as the "(None)"
                        // resets, run while it is off.
                        SelectedSession.SessionSettings.CanChange_IsModified_Flag = false;

                        // The scroll position stored on the session is restored, so each session
                        // reopens at its own scroll offset.
                        SessionSettingsPage.ScrollToVerticalOffset(SelectedSession.ScrollViewerVerticalOffset);

                        SessionSettingsPage.SaveSelectedSessionName(null);

                        // The page is chosen in priority order. First, a pending request for the
                        // settings page is consumed and then cleared. Next, the progress page is
                        // loaded when the progress log or error log is showing but the session has
                        // no hyperlink for that log file. Otherwise the current overview page is
                        // added to the Navigator history, when adding is allowed. In the
                        // condition, && binds tighter than ||, so each log check pairs with its
                        // own hyperlink test.
                        if (_selectSessionSettingsPage)
                        {
                            _selectSessionSettingsPage = false;
                            LoadSessionSettingsPage();
                        }
                        else if (_isSessionProgressLogPageSelected && !SelectedSession.ShowHyperlinkProgressLogFilePath
                            || _isSessionErrorLogPageSelected && !SelectedSession.ShowHyperlinkErrorLogFilePath)
                        {
                            LoadSessionProgressPage();
                        }
                        else if (Navigator.Get().AllowAddingPage)
                        {
                            Navigator.Get().Add((Page)MainPage.OverviewFrame.Content, Project.Sessions[_selectedSessionIndex]);
                        }

                        // These flags enable the previous/next arrows. For example, with 3
                        // sessions, index 0 gives previous off and next on, while index 2 gives
                        // previous on and next off.
                        IsNavToPreviousSessionEnabled = _selectedSessionIndex > 0;
                        IsNavToNextSessionEnabled = _selectedSessionIndex < Project.Sessions.Count - 1;

                        // The top bar (title and "n/m" rank) is refreshed only while one of the
                        // four session pages is showing.
                        if (IsSessionSettingsPageSelected
                            || IsSessionProgressPageSelected || IsSessionProgressLogPageSelected || IsSessionErrorLogPageSelected)
                        {
                            UpdateTopBarMainPage();
                        }

                        // The native filter section needs the source format to accept it and the
                        // license to allow it. When the format does not accept it, both it and the
                        // native search query are turned off.
                        if (MailFormatHelper.AcceptsNativeFilterSection(SelectedSession.SessionSettings.SourceMailFormat, SelectedSession.SessionSettings.SourceHasOutlookOption))
                        {
                            SelectedSession.SessionSettings.ShowNativeFilterSection = A4MLicense.CanShowNativeFilterSection;
                            SelectedSession.SessionSettings.ShowNativeSearchQuery = MailFormatHelper.AcceptsNativeSearchQuery(SelectedSession.SessionSettings.SourceMailFormat, SelectedSession.SessionSettings.SourceHasOutlookOption);
                        }
                        else
                        {
                            SelectedSession.SessionSettings.ShowNativeFilterSection = false;
                            SelectedSession.SessionSettings.ShowNativeSearchQuery = false;
                        }
                        // Hidden by default for every session; only a Google Vault source shows it
                        // again below.
                        SessionSettingsPage.stpTargetCloudAttachmentLocation.Visibility = Visibility.Collapsed;
                        // Source IMAP server
                        if (SelectedSession.SessionSettings.SourceMailFormat == MailFormat.IMAP)
                        {
                            // An IMAP settings file name that is not in the loaded dictionary is
                            // replaced with "(None)". That sentinel is also what
                            // ShowSourceNamespaceSection compares against.
                            if (!A4MFileManager.SourceImapFileDictionary.ContainsKey(SelectedSession.SessionSettings.SourceImapFullFileName))
                            {
                                SelectedSession.SessionSettings.SourceImapFullFileName = "(None)";
                            }

                            if (SelectedSession.SessionSettings.SourceHasNamespace)
                            {
                                SelectedSession.BuildSourceNamespaces();
                            }
                        }
                        else if (SelectedSession.SessionSettings.SourceMailFormat == MailFormat.MAPI)
                        {
                            // For a MAPI source, the profile list is rebuilt first. Then the
                            // stores are reloaded, with the store name deferred in
                            // DelayedSourceMapiStore passed in.
                            SelectedSession.BuildSourceMapiProfiles(false);
                            SelectedSession.ReloadSourceMapiStores(false, false, true, SelectedSession.SessionSettings.DelayedSourceMapiStore);
                        }
                        else if (SelectedSession.SessionSettings.SourceMailFormat == MailFormat.Proofpoint)
                        {
                            // A WPF PasswordBox.Password is not a bindable dependency property, so
                            // the stored zip password is copied into the control in code.
                            SessionSettingsPage.pwdSourcePassword.Password = SelectedSession.SessionSettings.SourceZipPassword;
                        }
                        else if (SelectedSession.SessionSettings.SourceMailFormat == MailFormat.GoogleVault)
                        {
                            SessionSettingsPage.stpTargetCloudAttachmentLocation.Visibility = Visibility.Visible;
                        }

                        // Target IMAP server
                        if (SelectedSession.SessionSettings.TargetMailFormat == MailFormat.IMAP)
                        {
                            // This check mirrors the source IMAP check: an unknown target IMAP
                            // file name falls back to "(None)", and namespaces are rebuilt only
                            // when the target has them.
                            if (!A4MFileManager.TargetImapFileDictionary.ContainsKey(SelectedSession.SessionSettings.TargetImapFullFileName))
                            {
                                SelectedSession.SessionSettings.TargetImapFullFileName = "(None)";
                            }

                            if (SelectedSession.SessionSettings.TargetHasNamespace)
                            {
                                SelectedSession.BuildTargetNamespaces();
                            }
                        }

                        else if (SelectedSession.SessionSettings.TargetMailFormat == MailFormat.MAPI)
                        {
                            // For a MAPI target, profiles are rebuilt before the stores are
                            // reloaded with the deferred target store name.
                            SelectedSession.BuildTargetMapiProfiles(false);
                            SelectedSession.ReloadTargetMapiStores(false, false, true, SelectedSession.SessionSettings.DelayedTargetMapiStore);
                        }

                        else if (SelectedSession.SessionSettings.TargetMailFormat == MailFormat.PDF)
                        {
                            // A PDF target shows the embedded-attachments option.
                            SelectedSession.SessionSettings.ShowAllowEmbeddedAttachments = true;
                        }
                        else if(SelectedSession.SessionSettings.TargetMailFormat == MailFormat.HTML)
                        {
                            // An HTML target has the append-mail option switched off.
                            SelectedSession.SessionSettings.EnableAppendMail = false;
                        }

                        // For formats that support exporting to a single file, the
                        // folder-path-format visibility and the target location placeholder are
                        // refreshed together.
                        if (MailFormatHelper.AcceptsExportToASingleFileOption(SelectedSession.SessionSettings.TargetMailFormat))
                        {
                            SelectedSession.SessionSettings.Update_ShowTargetFolderPathFormat();
                            SessionSettingsPage.Adjust_TargetLocationPlaceHolder_AccordingTo_ExportAllToASingleFileOption();
                        }

                        // Target fields file
                        if (MailFormatHelper.NeedsFieldsFileName(SelectedSession.SessionSettings.TargetMailFormat))
                        {
                            // The fields dictionary is loaded for the target format. This happens
                            // before any fields file name of the session is looked up.
                            A4MFileManager.LoadFieldsFileDictionary(SelectedSession.SessionSettings.TargetMailFormat);
                        }

                        // Modifier script
                        if (!A4MFileManager.ModifierScriptDictionary.ContainsKey(SelectedSession.SessionSettings.ModifierScriptFullName))
                        {
                            // A modifier script or filter script name that is no longer in its
                            // dictionary is reset to "(None)". This keeps the selection pointing
                            // at an entry that exists.
                            SelectedSession.SessionSettings.ModifierScriptFullName = "(None)";
                        }

                        // Filter script
                        if (!A4MFileManager.FilterScriptDictionary.ContainsKey(SelectedSession.SessionSettings.ScriptFileFullName))
                        {
                            SelectedSession.SessionSettings.ScriptFileFullName = "(None)";
                        }

                        // Folder-tree handling runs only once the app is initialized, and it takes
                        // one of three branches. If the source is incompatible with the Google API
                        // credentials, the tree is cleared and rebuilt. If the tree is neither
                        // loaded nor loading, a load is scheduled. If the tree is still loading, a
                        // loading message is shown.
                        if (App.IsInitialized)
                        {
                            if (!SelectedSession.CheckIfSourceFormatCompatibleWithGoogleApiCredentials())
                            {
                                // The pending build is stopped before the tree is cleared, and the
                                // load flag and both links are reset. A queued tick therefore
                                // cannot rebuild the tree for stale state.
                                _DispatcherTimer_BuildSourceFolderTree_Stop();

                                // Clear SourceFolderTree
                                SelectedSession.ClearSourceFolderTree(true, true);
                                SelectedSession.IsSourceFolderTreeLoaded = false;
                                SelectedSession.Update_ExportSourceFolderTreeLink();
                                SelectedSession.Update_ReloadSourceFolderTreeLink();

                                // A new build is scheduled only when the "select in folder tree"
                                // option is checked. Otherwise the tree stays empty.
                                if (SelectedSession.SessionSettings.IsChecked_SelectInFolderTree)
                                {
                                    _DispatcherTimer_BuildSourceFolderTree_Start(SelectedSession);
                                }
                            }
                            else if (!SelectedSession.IsSourceFolderTreeLoaded && !SelectedSession.IsSourceFolderTreeLoading)
                            {
                                // A build is scheduled only if the session says the tree can be
                                // loaded. Stop is called first, so the Tick handler is attached
                                // once.
                                if (SelectedSession.CheckIfFolderTreeCanBeLoaded())
                                {
                                    _DispatcherTimer_BuildSourceFolderTree_Stop();

                                    if (SelectedSession.SessionSettings.IsChecked_SelectInFolderTree)
                                    {
                                        _DispatcherTimer_BuildSourceFolderTree_Start(SelectedSession);
                                    }
                                }
                            }
                            else if (SelectedSession.IsSourceFolderTreeLoading && !SelectedSession.IsSourceFolderTreeLoaded)
                            {
                                // Thunderbird sources get their own loading text. The ?? binds
                                // tighter than ?:, so each branch falls back to "" on its own when
                                // its localized string is null.
                                SelectedSession.ShowSourceFolderTreeMessage((SelectedSession.SessionSettings.SourceMailFormat != MailFormat.Thunderbird)
                                    ? App.Localized["strLoadingFolderTree"] ?? "" : App.Localized["strLoadingFolderTree_2"] ?? "", false);
                            }
                        }

                        // Dispatcher.Invoke runs the block synchronously on the UI thread. If
                        // Application.Current is null, the block is skipped. Any exception from
                        // the block is swallowed, so the rest of the setter still runs.
                        try
                        {
                            Application.Current?.Dispatcher.Invoke(new Action(() =>
                            {
                                // The settings page is disabled while the session's console is
                                // running, and enabled otherwise.
                                SessionSettingsPage.EnablePage(!SelectedSession.IsConsoleRunning);
                                SelectedSession.Update_StatusLinks(true, true);
                                SelectedSession.Update_ShowTargetFolderPathFormat(); //it’s ok here cause no popup
                                SelectedSession.SessionSettings.Update_Popups(); // it’s ok here cause no popup
                            }));
                        }
                        catch (Exception) { }

                        // Whichever log page is showing reloads its content, so it shows the newly
                        // selected session's log.
                        if (_isSessionProgressLogPageSelected)
                        {
                            SetProgressLog();
                        }

                        if (_isSessionErrorLogPageSelected)
                        {
                            SetErrorLog();
                        }

                        // SelectedSession is announced here, after all of its settings have been
                        // adjusted, so bindings read the final values.
                        NotifyPropertyChanged($"SelectedSession");

                        // Restored only on this path. When no session is selected, the flag was
                        // never cleared.
                        SelectedSession.SessionSettings.CanChange_IsModified_Flag = true;
                    }

                    // The session commands (Reset among them) follow the newly selected session.
                    UpdateUI_SessionsItems();

                    // Reset even when the index did not change, so the flag is false again after
                    // every assignment.
                    Into_SelectedSessionIndex = false;
                }
            }
        }
        #endregion Session index

        #region Selected page
        /// <summary>
        /// Sets true only the Is…Selected flag whose name equals selectedPage. An unrecognized name
        /// leaves all thirteen false, and the top bar then falls through to the session title. The
        /// computed Show…/Enable… properties read these flags but have no backing fields, so each
        /// of them must be announced by name here.
        /// </summary>
        public void SetSelectedPage(string selectedPage)
        {
            // Each flag is assigned on every call, so the flag of the previous page is always
            // cleared.
            IsHomePageSelected = (selectedPage == "HomePage");
            IsNewsPageSelected = (selectedPage == "NewsPage");
            IsAid4MailSettingsPageSelected = (selectedPage == "Aid4MailSettingsPage");
            IsProjectSettingsPageSelected = (selectedPage == "ProjectSettingsPage");
            IsSessionSettingsPageSelected = (selectedPage == "SessionSettingsPage");
            IsSessionProgressPageSelected = (selectedPage == "SessionProgressPage");
            IsSessionProgressLogPageSelected = (selectedPage == "SessionProgressLogPage");
            IsSessionErrorLogPageSelected = (selectedPage == "SessionErrorLogPage");
            IsActivationLicense_IntroPageSelected = (selectedPage == "ActivationLicense_IntroPage");
            IsActivationLicensePage_Selected = (selectedPage == "ActivationLicensePage");
            IsProxySettingsPageSelected = (selectedPage == "ProxySettingsPage");
            IsProxySettingsHttpPage_Selected = (selectedPage == "ProxySettingsHttpPage");
            IsProxySettingsImapPage_Selected = (selectedPage == "ProxySettingsImapPage");
            // Properties added later that derive from the page flags need a line here as well, or
            // their bindings keep showing the old page.
            NotifyPropertyChanged($"ShowButton_ShowSessionList");
            NotifyPropertyChanged($"Btn_ShowSessionList_Caption");
            NotifyPropertyChanged($"ShowContinueToBasicSettingsButton");
            NotifyPropertyChanged($"ShowButtonsBar");
            NotifyPropertyChanged($"ShowFullViewMenu");
            NotifyPropertyChanged($"ShowSessionMenu");
            NotifyPropertyChanged($"ShowSettingsMenu");
            NotifyPropertyChanged($"ShowMainPageOpacityMask");
            NotifyPropertyChanged($"Enable_ShowHideSessionListMenu");
            NotifyPropertyChanged($"ShowHelpPanel");

            // The same page name is passed on, so the switch in UpdateTopBarMainPage sees which
            // page was chosen.
            UpdateTopBarMainPage(selectedPage);

            // The session commands are refreshed after the top bar, because ShowPageCloseButton
            // may have just changed.
            UpdateUI_SessionsItems();
        }
        #endregion Selected page

        //============
        // SELECT TAB
        //============
        #region Selected tab
        public void UpdateTopBarMainPage(string selectedPage = "")
        {
            // The top-bar flags and the rank are reset first, so a page that returns early does
            // not keep the previous page's close button or rank.
            ShowPageCloseButton = false;
            ShowTopMenuLink = false;
            RankSession = "";
            ShowF1Message = false;

            // When in stand-by / selecting no tab
            switch (selectedPage)
            {
                // HOME
                case "HomePage":
                    // Each of the seven pages listed here gets a fixed title and returns early.
                    // Only the home page leaves the close button hidden. Some titles are literal
                    // English text and others come from App.Localized, with "" as the fallback.
                    TopRightTitle = "Home";
                    return;

                // NEWS
                case "NewsPage":
                    ShowPageCloseButton = true;
                    TopRightTitle = "News & Blog Articles";
                    return;

                // AID4MAIL SETTINGS
                case "Aid4MailSettingsPage":
                    ShowPageCloseButton = true;
                    TopRightTitle = App.Localized["strSessionSettingsPage"] ?? ""; // "Session Settings";
                    return;

                // PROJECT SETTINGS
                case "ProjectSettingsPage":
                    ShowPageCloseButton = true;
                    TopRightTitle = App.Localized["strProjectSettings"] ?? ""; // "Project Settings";
                    return;

                // LICENSE / ACTIVATION
                case "ActivationLicensePage":
                    ShowPageCloseButton = true;
                    TopRightTitle = "Activate License";
                    return;

                // PROXY HTTP
                case "ProxySettingsHttpPage":
                    ShowPageCloseButton = true;
                    TopRightTitle = App.Localized["strProxySettingsHttp"] ?? "";
                    return;

                // PROXY IMAP
                case "ProxySettingsImapPage":
                    ShowPageCloseButton = true;
                    TopRightTitle = App.Localized["strProxySettingsImap"] ?? "";
                    return;
            }

            // Any other name reaches this point, including the default "" and the four session
            // page names, and the top menu link is shown.
            ShowTopMenuLink = true;

            // When a session tab is selected
            if (SelectedSession != null)
            {
                // When no session is selected, TopRightTitle and ShowRankSessionSection keep the
                // values they had before.
                TopRightTitle = SelectedSession.Name;

                // With fewer than two sessions the rank section is hidden, since the rank would
                // always be "1/1" or refer to nothing.
                if (Project.Sessions.Count < 2)
                {
                    ShowRankSessionSection = false;
                    RankSession = "";
                }
                else
                {
                    ShowRankSessionSection = true;
                    // Converts the zero-based index to a one-based rank. For example, index 2 of 5
                    // sessions shows "3/5".
                    RankSession = $"{_selectedSessionIndex + 1}" + "/" + $"{Project.Sessions.Count}";
                }
            }

            // The F1 message is shown for every page that falls through, whether or not a session
            // is selected.
            ShowF1Message = true;
        }
        #endregion Selected tab

        // DISPATCHER TIMER

        #region BuildSourceFolderTree
        private void _DispatcherTimer_BuildSourceFolderTree_Start(Session session)
        {
            // When the timer field is null, nothing is scheduled. The session is stored on the
            // timer object, so the Tick handler later works on the session captured now, even if
            // another session has been selected by then.
            if (_exDispatcherTimer_BuildSourceFolderTree != null)
            {
                _exDispatcherTimer_BuildSourceFolderTree.Tick += _DispatcherTimer_BuildSourceFolderTree_Tick;
                _exDispatcherTimer_BuildSourceFolderTree.Session = session;
                _exDispatcherTimer_BuildSourceFolderTree.Start();
            }
        }

        /// <summary>
        /// Stop both halts the timer and detaches the handler. Start and Stop therefore have to
        /// stay paired for the handler to be attached once.
        /// </summary>
        private void _DispatcherTimer_BuildSourceFolderTree_Stop()
        {
            if (_exDispatcherTimer_BuildSourceFolderTree != null)
            {
                _exDispatcherTimer_BuildSourceFolderTree.Stop();
                _exDispatcherTimer_BuildSourceFolderTree.Tick -= _DispatcherTimer_BuildSourceFolderTree_Tick;
            }
        }

        /// <summary>
        /// A one-shot tick: it stops and detaches first, so the interval fires once per Start. Then
        /// it runs the source folder-tree build for the stored session, and does nothing when that
        /// session is null.
        /// </summary>
        private void _DispatcherTimer_BuildSourceFolderTree_Tick(object sender, EventArgs e)
        {
            _DispatcherTimer_BuildSourceFolderTree_Stop();
            _exDispatcherTimer_BuildSourceFolderTree.Session?.Run_BackgroundWorker_BuildSourceFolderTree();
        }
        #endregion BuildSourceFolderTree

        #region BuildTargetFolderTree
        /// <summary>
        /// Same Start pattern as the source tree timer, but it schedules the target folder-tree
        /// build.
        /// </summary>
        private void _DispatcherTimer_BuildTargetFolderTree_Start(Session session)
        {
            if (_exDispatcherTimer_BuildTargetFolderTree != null)
            {
                _exDispatcherTimer_BuildTargetFolderTree.Tick += _DispatcherTimer_BuildTargetFolderTree_Tick;
                _exDispatcherTimer_BuildTargetFolderTree.Session = session;
                _exDispatcherTimer_BuildTargetFolderTree.Start();
            }
        }

        private void _DispatcherTimer_BuildTargetFolderTree_Stop()
        {
            if (_exDispatcherTimer_BuildTargetFolderTree != null)
            {
                _exDispatcherTimer_BuildTargetFolderTree.Stop();
                _exDispatcherTimer_BuildTargetFolderTree.Tick -= _DispatcherTimer_BuildTargetFolderTree_Tick;
            }
        }

        /// <summary>
        /// Fires once, like the source tick, then starts the target tree build for the stored
        /// session.
        /// </summary>
        private void _DispatcherTimer_BuildTargetFolderTree_Tick(object sender, EventArgs e)
        {
            _DispatcherTimer_BuildTargetFolderTree_Stop();
            _exDispatcherTimer_BuildTargetFolderTree.Session?.Run_BackgroundWorker_BuildTargetFolderTree();
        }
        #endregion BuildTargetFolderTree

        #region SaveSessionIniFile
        /// <summary>
        /// The selection setter arms this timer with the session being left, so that session's ini
        /// file is saved after the timer's interval rather than at once.
        /// </summary>
        private void _DispatcherTimer_SaveSessionIniFile_Start(Session session)
        {
            if (_exDispatcherTimer_SaveSessionIniFile != null)
            {
                _exDispatcherTimer_SaveSessionIniFile.Tick += _DispatcherTimer_SaveSessionIniFile_Tick;
                _exDispatcherTimer_SaveSessionIniFile.Session = session;
                _exDispatcherTimer_SaveSessionIniFile.Start();
            }
        }

        private void _DispatcherTimer_SaveSessionIniFile_Stop()
        {
            if (_exDispatcherTimer_SaveSessionIniFile != null)
            {
                _exDispatcherTimer_SaveSessionIniFile.Stop();
                _exDispatcherTimer_SaveSessionIniFile.Tick -= _DispatcherTimer_SaveSessionIniFile_Tick;
            }
        }

        /// <summary>
        /// Stops itself, then starts the background save of the session ini file for the session
        /// stored at Start.
        /// </summary>
        private void _DispatcherTimer_SaveSessionIniFile_Tick(object sender, EventArgs e)
        {
            _DispatcherTimer_SaveSessionIniFile_Stop();
            _exDispatcherTimer_SaveSessionIniFile.Session?.Run_BackgroundWorker_SaveSessionIniFile();
        }
        #endregion SaveSessionIniFile

        // OTHERS
        #region Zoom
        public void UpdateZoom(bool zoomIn)
        {
            // If Zoom is not exactly one of the six listed values, newZoom keeps the current Zoom
            // and ApplyZoom gets it unchanged.
            double newZoom = Zoom;

            // The zoom steps go from 1.0 to 1.5 in steps of 0.1, matched by exact double
            // comparison. For example, at 1.2, zooming in gives 1.3 and zooming out gives 1.1.
            switch (Zoom)
            {
                case 1.0:
                    newZoom = zoomIn ? 1.1 : 1.0;
                    break;

                case 1.1:
                    newZoom = zoomIn ? 1.2 : 1.0;
                    break;

                case 1.2:
                    newZoom = zoomIn ? 1.3 : 1.1;
                    break;

                case 1.3:
                    newZoom = zoomIn ? 1.4 : 1.2;
                    break;

                case 1.4:
                    newZoom = zoomIn ? 1.5 : 1.3;
                    break;

                // The ends are clamped: at 1.5, zooming in stays at 1.5, and at 1.0 (above),
                // zooming out stays at 1.0.
                case 1.5:
                    newZoom = zoomIn ? 1.5 : 1.4;
                    break;
            }

            // The view model passes the step to ApplyZoom on MainPage and does not assign Zoom
            // itself here.
            MainPage.ApplyZoom(newZoom);
        }
        #endregion Zoom

        #region Jump commands
        /// <summary>
        /// Each jump command does nothing while a duplicating process is running.
        /// </summary>
        public void JumpToSource()
        {
            if (_isDuplicatingProcessRunning) { return; }

            OpenSourceSettings(true);
        }

        public void JumpToTarget()
        {
            if (_isDuplicatingProcessRunning) { return; }

            OpenTargetSettings();
        }

        public void JumpToFilter()
        {
            if (_isDuplicatingProcessRunning) { return; }

            OpenFilterSettings();
        }

        public void JumpToSessionTabs()
        {
            if (_isDuplicatingProcessRunning) { return; }

            LoadSessionSettingsPage();
            // DoEvents lets the settings page finish loading before the focus is moved to the
            // settings button.
            App.DoEvents();

            // SetFocusOnPreviousElement
            MainPage.btnSettings.Focus();
        }

        /// <summary>
        /// Opens the session list if it is closed and the menu allows it, and saves the project ini
        /// so the open state is stored. It then returns to the settings page and selects by
        /// DisplayIndex - 1. For example, a session with DisplayIndex 3 is passed to SelectSession
        /// as 2. SelectedSession must not be null here.
        /// </summary>
        public void JumpToSessionList()
        {
            if (_isDuplicatingProcessRunning) { return; }

            if (!SessionListIsOpen && Enable_ShowHideSessionListMenu)
            {
                ShowSessionList(true, true);
                // The project ini is saved only when the list was actually opened by this call.
                Project.SaveProjectIniFile(true, -1L);
            }

            LoadSessionSettingsPage();                  // put back focus on session tab page
            App.DoEvents();

            // SelectSession receives one less than the session's DisplayIndex.
            SelectSession(SelectedSession.DisplayIndex - 1);
        }
        #endregion Jump commands

        #region TaskbarItemInfo
        /// <summary>
        /// Chooses the taskbar mode on the UI thread. With two or more sessions running, the bar is
        /// indeterminate, because no single percentage fits. Otherwise it is reset to normal at 0.
        /// Exceptions are swallowed.
        /// </summary>
        public void ResetTaskbarItemInfo()
        {
            try
            {
                Application.Current?.Dispatcher.Invoke(new Action(() =>
                {
                    if (Project.HasTwoOrMoreSessionsRunning())
                    {
                        MainWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Indeterminate;
                    }
                    else
                    {
                        MainWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
                        MainWindow.TaskbarItemInfo.ProgressValue = 0;
                    }
                }));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Moves the taskbar bar only when fewer than two sessions are running and this session is
        /// running below 100%. Otherwise the bar keeps its current state.
        /// </summary>
        public void UpdateTaskbarItemInfo(Session session)
        {
            try
            {
                Application.Current?.Dispatcher.Invoke(new Action(() =>
                {
                    if (!Project.HasTwoOrMoreSessionsRunning() && session != null && session.IsRunning && (session.Progress.PercentProcessed < 100))
                    {
                        // The cast makes the division a double division. For example, 45 percent
                        // becomes 0.45, which fits the 0..1 range of ProgressValue.
                        MainWindow.TaskbarItemInfo.ProgressValue = (double)session.Progress.PercentProcessed / 100;
                    }
                }));
            }
            catch (Exception) { }
        }
        #endregion TaskbarItemInfo

        #region Concurrent Query Consoles
        /// <summary>
        /// A plain auto-property: changes raise no notification.
        /// </summary>
        public int MaxConcurrentQueryConsoles { get; set; }
        #endregion Concurrent Query Consoles

        #region Has xx
        /// <summary>
        /// Each of these Has… flags has a private setter and is assigned only within this class.
        /// Each one except HasSessionStopping raises its notification only when the value actually
        /// changes.
        /// </summary>
        public bool HasSessionReady
        {
            get
            {
                return (_hasSessionReady);
            }
            private set
            {
                if (_hasSessionReady != value)
                {
                    _hasSessionReady = value;
                    NotifyPropertyChanged("HasSessionReady");
                }
            }
        }                        

        public bool HasSessionRunnable
        {
            get
            {
                return (_hasSessionRunnable);
            }
            private set
            {
                if (_hasSessionRunnable != value)
                {
                    _hasSessionRunnable = value;
                    NotifyPropertyChanged("HasSessionRunnable");
                }
            }
        }

        public bool HasSessionRunning
        {
            get
            {
                return (_hasSessionRunning);
            }
            private set
            {
                if (_hasSessionRunning != value)
                {
                    _hasSessionRunning = value;
                    NotifyPropertyChanged("HasSessionRunning");
                }
            }
        }

        public bool HasConsoleRunning
        {
            get
            {
                return (_hasConsoleRunning);
            }
            private set
            {
                if (_hasConsoleRunning != value)
                {
                    _hasConsoleRunning = value;
                    NotifyPropertyChanged("HasConsoleRunning");
                }
            }
        }

        public bool HasConsoleStrictRunning
        {
            get
            {
                return (_hasConsoleStrictRunning);
            }
            private set
            {
                if (_hasConsoleStrictRunning != value)
                {
                    _hasConsoleStrictRunning = value;
                    NotifyPropertyChanged("HasConsoleStrictRunning");
                }
            }
        }

        public bool HasSessionStopping
        {
            get
            {
                return (_hasSessionStopping);
            }
            // HasSessionStopping raises no property-changed notification, so bindings do not pick
            // up its changes.
            private set
            {
                if (_hasSessionStopping != value)
                {
                    _hasSessionStopping = value;
                }
            }
        }

        public bool HasSessionPaused
        {
            get
            {
                return (_hasSessionPaused);
            }
            private set
            {
                if (_hasSessionPaused != value)
                {
                    _hasSessionPaused = value;
                    NotifyPropertyChanged("HasSessionPaused");
                }
            }
        }


        public bool HasSessionActive
        {
            get
            {
                return (_hasSessionActive);
            }
            private set
            {
                if (_hasSessionActive != value)
                {
                    _hasSessionActive = value;
                    NotifyPropertyChanged("HasSessionActive");
                }
            }
        }


        public bool HasSessionWaiting
        {
            get
            {
                return (_hasSessionWaiting);
            }
            private set
            {
                if (_hasSessionWaiting != value)
                {
                    _hasSessionWaiting = value;
                    NotifyPropertyChanged("HasSessionWaiting");
                }
            }
        }

        public bool HasAllSessionsPaused
        {
            get
            {
                return (_hasAllSessionsPaused);
            }
            private set
            {
                if (_hasAllSessionsPaused != value)
                {
                    _hasAllSessionsPaused = value;
                    NotifyPropertyChanged("HasAllSessionsPaused");
                }
            }
        }

        /// <summary>
        /// HasQueryPauseAll has a public setter and raises no notification, unlike the flags above.
        /// </summary>
        public bool HasQueryPauseAll
        {
            get
            {
                return (_hasQueryPauseAll);
            }
            set
            {
                if (_hasQueryPauseAll != value)
                {
                    _hasQueryPauseAll = value;
                }
            }
        }

        /// <summary>
        /// True when the selected session is not in the not-ready state. It reads SelectedSession
        /// without a null check, so a session must be selected.
        /// </summary>
        public bool CanDeleteSession
        {
            get
            {
                return (!SelectedSession.IsNotReady);   // IsReady
            }
        }
        #endregion Has xx

        /// <summary>
        /// Shown on every page except the seven non-session pages: home, news, project settings,
        /// Aid4Mail settings, license activation, and the HTTP and IMAP proxy pages.
        /// </summary>
        public bool ShowButton_ShowSessionList
        {
            get
            {
                return (!IsHomePageSelected && !IsNewsPageSelected && !IsProjectSettingsPageSelected && 
                    !IsAid4MailSettingsPageSelected && !IsActivationLicensePage_Selected && 
                    !IsProxySettingsHttpPage_Selected && !IsProxySettingsImapPage_Selected);
            }
        }

        /// <summary>
        /// True only on the two settings pages.
        /// </summary>
        public bool ShowContinueToBasicSettingsButton
        {
            get
            {
                return (IsProjectSettingsPageSelected || IsAid4MailSettingsPageSelected);
            }
        }

        /// <summary>
        /// Outside the intro page, the title is built from the project name, a " - " separator when
        /// the name is not empty, App.Aid4Mail, the edition name, and " Trial" for trial licenses.
        /// For example, an unnamed project on a trial license gives App.Aid4Mail + " " + edition +
        /// " Trial". On the intro page, only App.Aid4Mail is shown.
        /// </summary>
        public void UpdateMainWindowTitle()
        {
            if (!_isInIntroPage)
            {
                MainWindowTitle = ProjectSettings_VM.Get().Name;
                if (!string.IsNullOrEmpty(MainWindowTitle))
                {
                    MainWindowTitle += " - ";
                }
                MainWindowTitle += App.Aid4Mail + " " + A4MLicense.EditionName;
                if (A4MLicense.IsTrialVersion)
                {
                    MainWindowTitle += " Trial";
                }
            }
            else
            {
                MainWindowTitle = App.Aid4Mail;
            }
        }

        public bool ShowHelpPanel
        {
            get
            {
                return(!IsProxySettingsPageSelected);
            }
        }

        /// <summary>
        /// ShowButtonsBar, ShowFullViewMenu and ShowSessionMenu all use the same test over the
        /// seven non-session page flags as ShowButton_ShowSessionList. Changing one of them does
        /// not change the others.
        /// </summary>
        public bool ShowButtonsBar
        {
            get
            {                
                return (!IsHomePageSelected && !IsNewsPageSelected && !IsProjectSettingsPageSelected && !IsAid4MailSettingsPageSelected
                    && !IsActivationLicensePage_Selected && !IsProxySettingsHttpPage_Selected && !IsProxySettingsImapPage_Selected);
            }
        }

        public bool ShowFullViewMenu
        {
            get
            {
                return (!IsHomePageSelected && !IsNewsPageSelected && !IsProjectSettingsPageSelected 
                    && !IsAid4MailSettingsPageSelected && !IsActivationLicensePage_Selected 
                    && !IsProxySettingsHttpPage_Selected && !IsProxySettingsImapPage_Selected);
            }
        }

        public bool ShowSessionMenu
        {
            get
            {
                return (!IsHomePageSelected && !IsNewsPageSelected && !IsProjectSettingsPageSelected 
                    && !IsAid4MailSettingsPageSelected && !IsActivationLicensePage_Selected 
                    && !IsProxySettingsHttpPage_Selected && !IsProxySettingsImapPage_Selected);
            }
        }

        public bool ShowSettingsMenu
        {
            get
            {
                return (!IsHomePageSelected);
            }
        }

        /// <summary>
        /// The opacity mask is turned off in Windows high-contrast mode and on the two settings
        /// pages.
        /// </summary>
        public bool ShowMainPageOpacityMask
        {
            get
            {
                return (!SystemParameters.HighContrast && !IsProjectSettingsPageSelected && !IsAid4MailSettingsPageSelected);                
            }
        }

        /// <summary>
        /// Needs an open project and no console running. It is disabled on five pages: project
        /// settings, Aid4Mail settings, license activation, HTTP proxy and IMAP proxy. Home and
        /// news still allow it.
        /// </summary>
        public bool Enable_ShowHideSessionListMenu
        {
            get
            {
                return (HasProjectOpened && !HasConsoleRunning && !IsProjectSettingsPageSelected && !IsAid4MailSettingsPageSelected 
                    && !IsActivationLicensePage_Selected && !IsProxySettingsHttpPage_Selected && !IsProxySettingsImapPage_Selected);
            }
        }

        /// <summary>
        /// Shown only when a session is selected and its source has an OAuth token file that is not
        /// "(None)". The source format must also accept a delegate address, and the license must
        /// allow the section.
        /// </summary>
        public bool ShowSourceDelegateSection
        {
            get
            {
                if (SelectedSession == null)
                {                    
                    return false;
                }
                
                return (SelectedSession.SessionSettings.SourceOAuthTokenFullFileName != "(None)"
                    && MailFormatHelper.AcceptsDelegateAddress(SelectedSession.SessionSettings.SourceMailFormat)
                    && A4MLicense.CanShowSourceDelegateSection);
            }
        }

        public bool ShowTargetDelegateSection
        {
            get
            {
                if (SelectedSession == null)
                {
                    return false;
                }

                return (SelectedSession.SessionSettings.TargetOAuthTokenFullFileName != "(None)"
                    && MailFormatHelper.AcceptsDelegateAddress(SelectedSession.SessionSettings.TargetMailFormat)
                    && A4MLicense.CanShowTargetDelegateSection);
            }
        }

        /// <summary>
        /// The delegate and namespace sections are computed with no backing field. Callers must use
        /// these Notify methods after changing a token file, a format or the IMAP file, or the
        /// binding keeps its old value.
        /// </summary>
        public void Notify_ShowSourceDelegateSection()
        {
            NotifyPropertyChanged("ShowSourceDelegateSection");
        }

        public void Notify_ShowTargetDelegateSection()
        {
            NotifyPropertyChanged("ShowTargetDelegateSection");
        }

        public bool ShowSourceNamespaceSection
        {
            get
            {
                // With no selected session, ?. yields null, and null != "(None)" is true. The
                // result then depends only on the license flag. The target version below behaves
                // the same way.
                return (SelectedSession?.SessionSettings.SourceImapFullFileName != "(None)"
                    && A4MLicense.CanShowSourceNamespaceSection);
            }
        }

        public void Notify_ShowSourceNamespaceSection()
        {
            NotifyPropertyChanged("ShowSourceNamespaceSection");
        }

        public bool ShowTargetNamespaceSection
        {
            get
            {
                return (SelectedSession?.SessionSettings.TargetImapFullFileName != "(None)"
                    && A4MLicense.CanShowTargetNamespaceSection);
            }
        }

        public void Notify_ShowTargetNamespaceSection()
        {
            NotifyPropertyChanged("ShowTargetNamespaceSection");
        }

        public bool SessionListIsOpen
        {
            get
            {
                return (_sessionListIsOpen);
            }
            set
            {
                if (_sessionListIsOpen != value)
                {
                    _sessionListIsOpen = value;
                    NotifyPropertyChanged("SessionListIsOpen");
                    // Btn_ShowSessionList_Caption is announced as well, because the caption
                    // depends on whether the list is open.
                    NotifyPropertyChanged("Btn_ShowSessionList_Caption");
                }
            }
        }

        public string ShowHideSessionListMenu
        {
            get
            {
                return (_showHideSessionListMenu);
            }
            set
            {
                if (_showHideSessionListMenu != value)
                {
                    _showHideSessionListMenu = value;
                    NotifyPropertyChanged("ShowHideSessionListMenu");
                }
            }
        }

        public bool ShowPageCloseButton
        {
            get
            {
                return (_showPageCloseButton);
            }
            set
            {
                if (_showPageCloseButton != value)
                {
                    _showPageCloseButton = value;
                    NotifyPropertyChanged("ShowPageCloseButton");
                    // Every real change of the close button also refreshes the session commands.
                    // UpdateTopBarMainPage resets it to false and may set it to true again, which
                    // can trigger this refresh twice.
                    UpdateUI_SessionsItems();
                }
            }
        }

        public bool ShowTopMenuLink
        {
            get
            {
                return (_showTopMenuLink);
            }
            set
            {
                if (_showTopMenuLink != value)
                {
                    _showTopMenuLink = value;
                    NotifyPropertyChanged("ShowTopMenuLink");
                }
            }
        }

        public bool ShowMainPageLogo
        {
            get
            {
                return (_showMainPageLogo);
            }
            set
            {
                if (_showMainPageLogo != value)
                {
                    _showMainPageLogo = value;
                    NotifyPropertyChanged("ShowMainPageLogo");
                }
            }
        }

        public bool ShowHorizontalStatView
        {
            get
            {
                return (_showHorizontalStatView);
            }
            set
            {
                if (_showHorizontalStatView != value)
                {
                    _showHorizontalStatView = value;
                    NotifyPropertyChanged("ShowHorizontalStatView");
                }
            }
        }

        /// <summary>
        /// The string properties from here on compare values before assigning, so assigning an
        /// equal value raises no notification.
        /// </summary>
        public string MainWindowTitle
        {
            get
            {
                return (_mainWindowTitle);
            }
            set
            {
                if (_mainWindowTitle != value)
                {
                    _mainWindowTitle = value;
                    NotifyPropertyChanged("MainWindowTitle");
                }
            }
        }

        public string TopRightTitle
        {
            get
            {
                return (_topRightTitle);
            }
            set
            {
                if (_topRightTitle != value)
                {
                    _topRightTitle = value;
                    NotifyPropertyChanged("TopRightTitle");
                }
            }
        }

        /// <summary>
        /// Set only in UpdateTopBarMainPage when a session is selected: hidden for fewer than two
        /// sessions, shown otherwise.
        /// </summary>
        public bool ShowRankSessionSection
        {
            get
            {
                return (_showRankSessionSection);
            }
            set
            {
                if (_showRankSessionSection != value)
                {
                    _showRankSessionSection = value;
                    NotifyPropertyChanged("ShowRankSessionSection");
                }
            }
        }

        public bool ShowF1Message
        {
            get
            {
                return (_showF1Message);
            }
            set
            {
                if (_showF1Message != value)
                {
                    _showF1Message = value;
                    NotifyPropertyChanged("ShowF1Message");
                }
            }
        }

        /// <summary>
        /// Holds the one-based "n/m" rank string, or "" when no rank applies.
        /// </summary>
        public string RankSession
        {
            get
            {
                return (_rankSession);
            }
            set
            {
                if (_rankSession != value)
                {
                    _rankSession = value;
                    NotifyPropertyChanged("RankSession");
                }
            }
        }

        public string ProcessingProgressMessage
        {
            get
            {
                return (_processingProgressMessage);
            }
            set
            {
                if (_processingProgressMessage != value)
                {
                    _processingProgressMessage = value;
                    NotifyPropertyChanged("ProcessingProgressMessage");
                }
            }
        }

        /// <summary>
        /// A plain value passed through to the binding; like the other setters, it notifies only
        /// when the value changes.
        /// </summary>
        public int ProcessingProgressPanelZIndex
        {
            get
            {
                return (_processingProgressPanelZIndex);
            }
            set
            {
                if (_processingProgressPanelZIndex != value)
                {
                    _processingProgressPanelZIndex = value;
                    NotifyPropertyChanged("ProcessingProgressPanelZIndex");
                }
            }
        }
    }
}
