/*
 * Hosts the application's pages and menus. The constructor first restores the saved window bounds
 * from an ini file, then links the MainWindow_VM singleton to the navigator and to this window,
 * and only after that marks the app as initialized. ShowMessage builds a MessageBoxDlg_VM using
 * the current zoom and shows a modal MessageBoxDlg on the UI thread. Loaded records the starting
 * normal bounds, and Closing runs a shutdown in two passes, told apart by App.IsClosed. The menu
 * handlers forward to the view model, several of them calling ApplyAppAndProjectSettings first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using Aid4Mail5.Model;
using Aid4Mail5.ViewModel;

namespace Aid4Mail5.View
{
    /// <summary>
    /// The application window: the start and standard menus, the frame holding the intro page or
    /// the main page, and the processing and cleaning-up overlays.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly MainWindow_VM _mainWindow_VM;

        /// <summary>
        /// The window's normal bounds when it was opened; saved instead of the live ones when the
        /// window is closed maximized or minimized.
        /// </summary>
        public double WindowLeftAtStart { get; private set; }
        public double WindowTopAtStart { get; private set; }
        public double WindowWidthAtStart { get; private set; }
        public double WindowHeightAtStart { get; private set; }

        public MainWindow()
        {
            InitializeComponent();
            // Bounds are restored before the view model is set up, so the window already has its
            // size and place when Init_MainWindow_VM receives it.
            _RestoreWindowBounds();

            _mainWindow_VM = MainWindow_VM.Get();
            Navigator.Get().SetNavigatorObserver(_mainWindow_VM);
            DataContext = _mainWindow_VM;
            _mainWindow_VM.Init_MainWindow_VM(this);

            App.IsInitialized = true;
        }

        /// <summary>
        /// Shows a message box owned by this window and returns the button clicked.
        /// </summary>
        public MessageBoxDlgResult ShowMessage(string text, string caption, MessageBoxDlgButtons messageBoxDlgButtons, Icon icon = null,
            MessageBoxDefaultButton messageBoxDefaultButton = MessageBoxDefaultButton.Button1, bool isCheckboxVisible = false,
            string checkboxContent = null, bool isChecked = false)
        {
            // A null view model or a zoom of zero or less gives 1; e.g. Zoom 1.25 is passed on as
            // is, while Zoom 0 becomes 1.
            MessageBoxDlg_VM messageBoxDlg_VM = new MessageBoxDlg_VM(_mainWindow_VM?.Zoom > 0 ? _mainWindow_VM.Zoom : 1, messageBoxDlgButtons, messageBoxDefaultButton, isCheckboxVisible)
            {
                Caption = caption,
                Icon = icon,
                Text = text,
                CheckboxContent = checkboxContent,
                Checked = isChecked
            };

            // Dispatcher.Invoke runs the dialog on the window's UI thread, so ShowMessage also
            // works when called from another thread; ShowDialog blocks until the box closes, after
            // which Result holds the outcome.
            Dispatcher.Invoke(() => new MessageBoxDlg(this, messageBoxDlg_VM).ShowDialog());
            return messageBoxDlg_VM.Result;
        }

        /// <summary>
        /// Puts the window where the GUI ini file left it.
        /// </summary>
        private void _RestoreWindowBounds()
        {
            // An ini that cannot be read or parsed is ignored, and the window opens with its
            // default bounds.
            try
            {
                // The GUI settings are read from the main ini file when it has a GUI section,
                // otherwise from the separate GUI ini.
                IniFileReader iniFileReader = new IniFileReader(App.IsGuiSectionExistsIntoA4MIniFile ? App.A4MIniPath : App.GuiIniPath);
                iniFileReader.ReadGuiIniFile();
                // All four values must be read and the size must be at least MinWidth by
                // MinHeight, or none is applied; e.g. a stored width below MinWidth leaves the
                // default place and size.
                if (iniFileReader.Read("GUI", "WindowWidth", out double width) && iniFileReader.Read("GUI", "WindowHeight", out double height)
                    && iniFileReader.Read("GUI", "WindowLeft", out double left) && iniFileReader.Read("GUI", "WindowTop", out double top)
                    && width >= MinWidth && height >= MinHeight)
                {
                    // Manual makes WPF use the Left and Top set below instead of computing a
                    // startup position.
                    WindowStartupLocation = WindowStartupLocation.Manual;
                    Left = left;
                    Top = top;
                    Width = width;
                    Height = height;
                }
                // Only Maximized is restored; a stored Minimized or Normal state is ignored.
                if (iniFileReader.Read("GUI", "WindowState", typeof(WindowState), out Enum windowState) && (WindowState)windowState == WindowState.Maximized)
                {
                    // Maximizing after the bounds are set keeps them as the size the window
                    // returns to when the user restores it.
                    WindowState = WindowState.Maximized;
                }
            }
            catch (Exception)
            {
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // RestoreBounds holds the normal-state rectangle, so a window maximized from the ini
            // still records the size it would restore to, not the screen size.
            Rect bounds = RestoreBounds;
            WindowLeftAtStart = bounds.Left;
            WindowTopAtStart = bounds.Top;
            WindowWidthAtStart = bounds.Width;
            WindowHeightAtStart = bounds.Height;
        }

        /// <summary>
        /// Running sessions are stopped only when the user agrees; then the settings are saved, the
        /// sessions' engine consoles are told to quit and the engine clears its temporary resources
        /// behind the cleaning-up overlay. The window stays open until that completes and closes
        /// it again; only then is the query console told to quit.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Closed again by the cleaning-up worker, or by the user while it runs: the sessions
            // were stopped and the settings saved on the first close
            if (App.IsClosed)
            {
                // True from Run_BackgroundWorker_CleaningUp keeps the window open; once it returns
                // false, the query console is quit and the close goes through.
                e.Cancel = _mainWindow_VM.Run_BackgroundWorker_CleaningUp();
                if (!e.Cancel)
                {
                    A4MQueryConsoleModel.Get(false)?.Quit();
                }
                return;
            }

            if (_mainWindow_VM.HasSessionActive)
            {
                // Button2 makes No the default; any answer but Yes, including closing the box,
                // cancels the close and leaves sessions running.
                if (ShowMessage("Sessions are still running. Do you want to stop them and quit?", App.Aid4Mail, MessageBoxDlgButtons.YesNo,
                    SystemIcons.Question, MessageBoxDefaultButton.Button2) != MessageBoxDlgResult.Yes)
                {
                    e.Cancel = true;
                    return;
                }
                // Stops with StopMode.Immediate, while the Stop All menu item uses
                // StopMode.Orderly.
                _mainWindow_VM.StopAllSessions(StopMode.Immediate);
            }

            // Set only after the user has agreed, so a refused quit leaves the app open; from here
            // on, any later Closing event takes the first branch, and the saves below are not
            // repeated.
            App.IsClosed = true;

            if (_mainWindow_VM.SessionListIsOpen)
            {
                // The splitter state is recorded only while the session list is open, and before
                // the ini files are written.
                _mainWindow_VM.UpdateMementoSplitterState();
            }
            _mainWindow_VM.SaveAppIniFile();
            Gui.Get().SaveGuiIniFile();
            if (_mainWindow_VM.HasProjectOpened)
            {
                // An opened project is saved through the same view model call as the Save Project
                // menu item.
                _mainWindow_VM.SaveProject_Click();
            }

            // Checked apart from HasProjectOpened, so the consoles of each session are told to
            // quit whenever a project object exists.
            if (_mainWindow_VM.Project != null)
            {
                foreach (Session session in _mainWindow_VM.Project.Sessions)
                {
                    session.CloseSourceFolderTreeConsole(ClosingMode.Quit);
                    session.CloseTargetFolderTreeConsole(ClosingMode.Quit);
                    session.CloseSourceMapiProfileConsole(ClosingMode.Quit);
                    session.CloseSourceMapiStoreConsole(ClosingMode.Quit);
                }
            }
            // On this first pass, a true result cancels the close while the cleanup runs; the
            // query console is quit only in the pass above.
            e.Cancel = _mainWindow_VM.Run_BackgroundWorker_CleaningUp();
        }

        #region Menu
        /// <summary>
        /// Close raises Closing, so exiting from the menu goes through the same confirmation,
        /// saving and cleanup as closing the window.
        /// </summary>
        private void Exit_Click(object sender, RoutedEventArgs e) { Close(); }
        private void ProxySettingsIntro_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.LoadProxySettings_IntroPage(); }
        private void CheckAppUpdate_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.CheckAppUpdate(true); }
        private void CreateLicenseSignature_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.CreateLicenseSignature(); }
        private void Website_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.OpenURL(App.Aid4MailWebsite); }
        /// <summary>
        /// Opens the whole help file through AppHelp, where the dialogs show a single topic id
        /// through HelpProvider.
        /// </summary>
        private void HelpContents_Click(object sender, RoutedEventArgs e) { AppHelp.ShowChm(Aid4Mail5.Tools.HelpProvider.HelpFilePath); }
        /// <summary>
        /// ApplyAppAndProjectSettings runs first here and in the navigation, settings, proxy and
        /// license handlers below; the other handlers call the view model directly.
        /// </summary>
        private void CheckLatestNews_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.ApplyAppAndProjectSettings(); _mainWindow_VM.CheckLatestNews(); }
        private void MSOutlookInfo_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.ShowMSOutlookInfo_Click(); }

        private void NewProject_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.NewProject_Click(); }
        private void OpenProject_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.OpenProject_Click(); }
        private void SaveProject_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.SaveProject_Click(); }

        private void NewSession_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.NewSession(); }
        private void DuplicateSession_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.DuplicateSession(); }
        /// <summary>
        /// The type name of e.Source is passed on, e.g. "System.Windows.Controls.MenuItem" for a
        /// click raised by a menu item.
        /// </summary>
        private void DeleteSession_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.DeleteSelectedSession(e.Source.GetType().ToString()); }
        private void ResetSession_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.ResetSelectedSession(); }
        private void RunAll_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.RunAllSessions(); }
        private void ResumeAll_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.ResumeAllSessions(); }
        private void PauseAll_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.PauseAllSessions(); }
        private void StopAll_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.StopAllSessions(StopMode.Orderly); }
        private void PreviousSession_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.SelectPreviousSession(); }
        private void NextSession_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.SelectNextSession(); }
        private void MoveUp_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.MoveSelectedSessionUp(); }
        private void MoveDown_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.MoveSelectedSessionDown(); }
        private void MoveToTop_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.MoveSelectedSessionToTop(); }
        private void MoveToBottom_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.MoveSelectedSessionToBottom(); }

        private void Backward_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.ApplyAppAndProjectSettings(); _mainWindow_VM.BackwardNav(); }
        private void Forward_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.ApplyAppAndProjectSettings(); _mainWindow_VM.ForwardNav(); }
        private void JumpToSessionList_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.JumpToSessionList(); }
        private void JumpToSessionTabs_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.JumpToSessionTabs(); }
        private void JumpToSource_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.JumpToSource(); }
        private void JumpToTarget_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.JumpToTarget(); }
        private void JumpToFilter_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.JumpToFilter(); }

        /// <summary>
        /// UpdateZoom(true) zooms in and false zooms out; the same Zoom value also sets the zoom of
        /// message boxes in ShowMessage.
        /// </summary>
        private void ZoomIn_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.UpdateZoom(true); }
        private void ZoomOut_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.UpdateZoom(false); }

        private void SessionSettings_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.ApplyAppAndProjectSettings(); _mainWindow_VM.OpenLastSessionSettingsTab(); }
        private void ProjectSettings_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.ApplyAppAndProjectSettings(); _mainWindow_VM.ProjectSettings_Click(); }
        private void Options_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.ApplyAppAndProjectSettings(); _mainWindow_VM.Options_Click(); }
        private void ProxySettingsHttp_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.ApplyAppAndProjectSettings(); _mainWindow_VM.LoadProxySettingsHttpPage(); }
        private void ProxySettingsImap_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.ApplyAppAndProjectSettings(); _mainWindow_VM.LoadProxySettingsImapPage(); }
        private void ActivateLicense_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.ApplyAppAndProjectSettings(); _mainWindow_VM.LoadActivationLicensePage(); }
        /// <summary>
        /// Called without ApplyAppAndProjectSettings, unlike ActivateLicense_Click above.
        /// </summary>
        private void ImportLicenseKey_Click(object sender, RoutedEventArgs e) { _mainWindow_VM.ImportLicenseKey(); }
        #endregion
    }
}
