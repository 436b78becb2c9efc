/*
 * Code-behind for a WPF page that shows the progress of the selected session, bound to the same
 * MainWindow_VM the rest of the window uses. Loading the page registers it with the navigator for
 * the selected session, records Progress as the last settings tab and enables the session-list
 * navigation buttons; unloading disables those buttons again. Hyperlinks switch to the settings or
 * error log pages or reveal the target location. Right-click menu handlers pick between opening
 * the session's output and revealing it in Explorer based on TargetMailFormat. Errors from these
 * shell calls are shown in a message box instead of being thrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Aid4Mail5.ViewModel;
using Aid4Mail5.Tools;

namespace Aid4Mail5.View
{
    /// <summary>
    /// Interaction logic for SessionProgressPage.xaml
    /// </summary>
    public partial class SessionProgressPage : Page
    {
        /// <summary>
        /// Shared view model, also set as DataContext, so XAML bindings and these handlers read and
        /// change the same instance.
        /// </summary>
        private MainWindow_VM _mainWindow_VM;

        public SessionProgressPage(MainWindow_VM mainWindow_VM)
        {
            // Named XAML elements such as svSessionProgressPage exist only after this call.
            InitializeComponent();

            _mainWindow_VM = mainWindow_VM;
            DataContext = _mainWindow_VM;
        }
 
        private void SessionProgressPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs each time the page is shown, not once, so the selected page, tab state and
            // navigation history are refreshed on every return to this page.
            _mainWindow_VM.SetSelectedPage("SessionProgressPage");
            _mainWindow_VM.LastSettingsPageTabs = SettingsPageTabs.Progress;

            // Without a selected session the navigator entry is skipped, but the tab update,
            // button enabling and focus below still run.
            if (_mainWindow_VM.SelectedSession != null)
            {
                Navigator.Get().Add(this, _mainWindow_VM.SelectedSession);
            }

            _mainWindow_VM.MainPage.UpdateSettingsPageTabs(SettingsPageTabs.Progress);

            _mainWindow_VM.AreSessionListNavButtonsEnabled = true;

            svSessionProgressPage.Focus();
        }

        private void SessionProgressPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with the Loaded handler, so the navigation buttons stay enabled only while
            // this page is on screen.
            _mainWindow_VM.AreSessionListNavButtonsEnabled = false;
        }

        private void HlnkSessionSettingsPageLink_Click(object sender, RoutedEventArgs e)
        {
            // Resets the settings page scroll position before switching to it, so it opens at its
            // top rather than where it was last left.
            _mainWindow_VM.SessionSettingsPage.svSessionSettingsPage.ScrollToTop();
            _mainWindow_VM.LoadSessionSettingsPage();
        }

        private void HlnkErrorLogPageLink_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.LoadSessionErrorLogPage();
        }

        private void HlnkLocateInExplorer_Click(object sender, RoutedEventArgs e)
        {
            // Any exception, including one from a missing selected session or settings, ends up as
            // a warning message instead of escaping the click handler.
            try
            {
                Helpers.LocateInExplorer(_mainWindow_VM.SelectedSession.SessionSettings.TargetMailLocation, true);
            }
            catch (Exception ex)
            {
                _mainWindow_VM.MainWindow.ShowMessage(ex.Message, 
                    App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning);
            }
        }
        #region RightClickMenu

        /// <summary>
        /// PST formats go to _LocateTarget, the listed file formats go to _OpenTarget, and any
        /// format matching neither check does nothing. The two checks are separate ifs, so a format
        /// matching both would run both.
        /// </summary>
        private void OpenTarget_Click(object sender, RoutedEventArgs e)
        {
            if (MailFormatHelper.IsPstFormat(_mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat))
            {
                _LocateTarget();
            }

            if (_mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.CSV ||
                _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.EML ||
                _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.HTML ||
                _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.Mbox ||
                _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.Msg ||
                _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.PDF ||
                _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.PlainText ||
                _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.SeaMonkey ||
                _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.Thunderbird ||
                _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.TSV ||
                _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.XML)
            {
                _OpenTarget();
            }
        }

        private void LocateTargetInExplorer_Click(object sender, RoutedEventArgs e)
        {
            _LocateTarget();
        }

        /// <summary>
        /// Opens or reveals TargetMailLocation depending on format and export options. HTML opens
        /// index.html in its default application when present, otherwise reveals the folder. Mbox,
        /// SeaMonkey and Thunderbird are always revealed, with the extra argument only for
        /// single-file export. The remaining formats open the file directly for single-file export,
        /// otherwise reveal the folder. Each branch shows errors with an Error icon.
        /// </summary>
        private void _OpenTarget()
        {
            string locationPath = _mainWindow_VM.SelectedSession.SessionSettings.TargetMailLocation;

            if (_mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.HTML)
            {
                // The index file is used only when CreateIndex is set and the file is actually on
                // disk; for a location C:\Out the checked path is C:\Out\index.html.
                if (_mainWindow_VM.SelectedSession.SessionSettings.CreateIndex &&
                    System.IO.File.Exists(_mainWindow_VM.SelectedSession.SessionSettings.TargetMailLocation + "\\index.html"))
                {
                    locationPath = _mainWindow_VM.SelectedSession.SessionSettings.TargetMailLocation + "\\index.html";

                    try
                    {
                        // UseShellExecute lets the shell launch the file with its associated
                        // application instead of treating the path as an executable.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(locationPath) { UseShellExecute = true });
                    }
                    catch (Exception ex)
                    {
                        _mainWindow_VM.MainWindow.ShowMessage(ex.Message, 
                            App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Error);
                    }
                }
                else
                {
                    // Falls back to revealing the output folder when no index file can be opened.
                    locationPath = _mainWindow_VM.SelectedSession.SessionSettings.TargetMailLocation;

                    try
                    {
                        Helpers.LocateInExplorer(locationPath);
                    }
                    catch (Exception ex)
                    {
                        _mainWindow_VM.MainWindow.ShowMessage(ex.Message, 
                            App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Error);
                    }
                }
            }

            // These formats are never launched directly; both branches only call LocateInExplorer,
            // differing in the second argument.
            if (_mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.Mbox ||
                _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.SeaMonkey ||
                _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.Thunderbird)
            {
                if (_mainWindow_VM.SelectedSession.SessionSettings.ExportAllToASingleFile)
                {
                    locationPath = _mainWindow_VM.SelectedSession.SessionSettings.TargetMailLocation;

                    try
                    {
                        Helpers.LocateInExplorer(locationPath, true);
                    }
                    catch (Exception ex)
                    {
                        _mainWindow_VM.MainWindow.ShowMessage(ex.Message, 
                            App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Error);
                    }
                }
                else
                {
                    locationPath = _mainWindow_VM.SelectedSession.SessionSettings.TargetMailLocation;

                    try
                    {
                        Helpers.LocateInExplorer(locationPath);
                    }
                    catch (Exception ex)
                    {
                        _mainWindow_VM.MainWindow.ShowMessage(ex.Message, 
                            App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Error);
                    }
                }
            }

            // For these formats a single-file export means TargetMailLocation is treated as a file
            // to open directly; otherwise it is treated as a location to reveal.
            if (_mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.CSV ||
                _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.EML ||
                _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.Msg ||
                _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.PDF ||
                _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.PlainText ||
                _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.TSV ||
                _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.XML)
            {
                if (_mainWindow_VM.SelectedSession.SessionSettings.ExportAllToASingleFile)
                {
                    locationPath = _mainWindow_VM.SelectedSession.SessionSettings.TargetMailLocation;

                    try
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(locationPath) { UseShellExecute = true });
                    }
                    catch (Exception ex)
                    {
                        _mainWindow_VM.MainWindow.ShowMessage(ex.Message, 
                            App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Error);
                    }
                }
                else
                {
                    locationPath = _mainWindow_VM.SelectedSession.SessionSettings.TargetMailLocation;

                    try
                    {
                        Helpers.LocateInExplorer(locationPath);
                    }
                    catch (Exception ex)
                    {
                        _mainWindow_VM.MainWindow.ShowMessage(ex.Message, 
                            App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Reveals the target in Explorer, always passing true as the second argument. The path
        /// starts as TargetMailLocation, switches to index.html for HTML when CreateIndex is set
        /// and that file exists, and is finally replaced by TargetPstFile for PST formats. Failures
        /// show a warning message.
        /// </summary>
        private void _LocateTarget()
        {
            string locationPath = _mainWindow_VM.SelectedSession.SessionSettings.TargetMailLocation;

            if (_mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.HTML)
            {
                if (_mainWindow_VM.SelectedSession.SessionSettings.CreateIndex &&
                    System.IO.File.Exists(_mainWindow_VM.SelectedSession.SessionSettings.TargetMailLocation + "\\index.html"))
                {
                    locationPath = _mainWindow_VM.SelectedSession.SessionSettings.TargetMailLocation + "\\index.html";
                }
                else
                {
                    locationPath = _mainWindow_VM.SelectedSession.SessionSettings.TargetMailLocation;
                }
            }

            // Checked after the HTML case, so for PST formats the PST file path wins over any
            // earlier choice.
            if (MailFormatHelper.IsPstFormat(_mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat))
            {
                locationPath = _mainWindow_VM.SelectedSession.SessionSettings.TargetPstFile;
            }

            try
            {
                Helpers.LocateInExplorer(locationPath, true);
            }
            catch (Exception ex)
            {
                _mainWindow_VM.MainWindow.ShowMessage(ex.Message, 
                    App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning);
            }
        }

        private void CopyTargetPath_Click(object sender, RoutedEventArgs e)
        {
            // Copies TargetMailLocationLink, a separate property from the TargetMailLocation that
            // the open and locate actions use.
            _mainWindow_VM.CopyFilePath(_mainWindow_VM.SelectedSession.SessionSettings.TargetMailLocationLink);
        }


        #endregion
    }
}
