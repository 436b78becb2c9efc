/*
 * Shows the progress log of the session selected in MainWindow_VM, with the same refresh,
 * select-all and range-copy flow as the error log page. It adds open, copy-path and locate actions
 * for the progress log and for the source and target IMAP log files. All log work goes through
 * MainWindow_VM; the page only tracks the copy range in SelStart and SelStop and manages focus and
 * scrolling. Loading marks the page selected and refreshes or sets the log depending on whether
 * the session is running, and unloading turns the session list navigation buttons off.
 */
namespace Aid4Mail5.View;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Control = System.Windows.Controls.Control;
using System.Windows.Interop;
using Aid4Mail5.ViewModel;
using Aid4Mail5.Tools;
using Aid4Mail5.Model;

public partial class SessionProgressLogPage : Page
{
    private MainWindow_VM  _mainWindow_VM;
    /// <summary>
    /// Bounds of the copied range, both 0 at start. CopyProgressLogListBox puts them in ascending
    /// order before copying.
    /// </summary>
    public int SelStart, SelStop;

    public SessionProgressLogPage(MainWindow_VM mainWindow_VM)
    {
        InitializeComponent();

        _mainWindow_VM   = mainWindow_VM;
        DataContext      = _mainWindow_VM;

        SelStart = SelStop = 0;
    }

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.F5)
        {
            _RefreshProgressLog();
            // Marking F5 handled stops it from being processed again after the refresh.
            e.Handled  = true;
        }
    }

    private void OpenProgressLogFile_Click(object sender, RoutedEventArgs e)
    {
        // Opening uses ProgressLogFilePath, while the copy and locate actions use
        // DisplayProgressLogFilePath.
        _mainWindow_VM.OpenFile(_mainWindow_VM.SelectedSession.ProgressLogFilePath);
    }

    private void OpenSourceImapLogFile_Click(object sender, RoutedEventArgs e)
    {
        _mainWindow_VM.OpenFile(_mainWindow_VM.SelectedSession.SourceImapLogFilePath);
    }

    private void OpenTargetImapLogFile_Click(object sender, RoutedEventArgs e)
    {
        _mainWindow_VM.OpenFile(_mainWindow_VM.SelectedSession.TargetImapLogFilePath);
    }

    private void RefreshProgressLog_Click(object sender, RoutedEventArgs e)
    {
        _RefreshProgressLog();
    }

    private void _RefreshProgressLog()
    {
        _mainWindow_VM.RefreshProgressLog(_mainWindow_VM.SelectedSession);

        // The last entry is made current and scrolled into view after the reload, so the newest
        // progress line shows.
        ProgressLogListBox.Items.MoveCurrentToLast();
        ProgressLogListBox.ScrollIntoView(ProgressLogListBox.Items.CurrentItem);
        ProgressLogListBox.Focus();
    }

    private void CopyProgressLogListBox(object sender, RoutedEventArgs e)
    {
        // Equal counts, including an empty list where both are 0, send the whole log to
        // CopyAllProgressLog.
        if (ProgressLogListBox.SelectedItems.Count == ProgressLogListBox.Items.Count)
        {
            _mainWindow_VM.CopyAllProgressLog(ProgressLogListBox.Items.Count);
        }
        else
        {
            // Reversed bounds are swapped in place: 9 and 4 become 4 and 9, so CopyProgressLog
            // gets index 4 and count 6.
            if (SelStart > SelStop)
            {
                int temp = SelStop;
                SelStop  = SelStart;
                SelStart = temp;
            }

            _mainWindow_VM.CopyProgressLog(SelStart, SelStop - SelStart + 1);
        }
    }

    private void SelectAllProgressLogListBox_Click(object sender, RoutedEventArgs e)
    {
        ProgressLogListBox.SelectedItems.Clear();
        // Clearing first and then selecting all sends the next copy down the copy-all branch.
        ProgressLogListBox.SelectAll();
        ProgressLogListBox.Focus();
    }

    private void SessionProgressLogPage_Loaded(object sender, RoutedEventArgs e)
    {
        if (!_mainWindow_VM.IsSessionProgressLogPageSelected)  // prevent duplicate processing in tabnavigation case
        {
            _mainWindow_VM.SetSelectedPage(nameof(SessionProgressLogPage));
            _mainWindow_VM.LastSettingsPageTabs = SettingsPageTabs.ProgressLog;

            if (_mainWindow_VM.SelectedSession != null)  // fix to avoid crash while navigating
            {
                Navigator.Get().Add(this, _mainWindow_VM.SelectedSession);
            }

            _mainWindow_VM.MainPage.UpdateSettingsPageTabs(SettingsPageTabs.ProgressLog);

            _mainWindow_VM.AreSessionListNavButtonsEnabled = true;
        }

        // Only a session whose IsRunning is true is refreshed and scrolled; with no session or a
        // stopped one, SetProgressLog is used.
        if (_mainWindow_VM.SelectedSession?.IsRunning == true)
        {
            _RefreshProgressLog();
        }
        else
        {
            _mainWindow_VM.SetProgressLog();
        }

        dpSessionProgressLogPage.Focus();
    }

    private void SessionProgressLogPage_Unloaded(object sender, RoutedEventArgs e)
    {
        // Pairs with the enabling in the Loaded handler, but runs on every unload.
        _mainWindow_VM.AreSessionListNavButtonsEnabled = false;
    }

    private void CopyProgressLogFilePath_Click(object sender, RoutedEventArgs e)
    {
        // The path is passed to MainWindow_VM, which does the copy; this page shows no message of
        // its own.
        _mainWindow_VM.CopyFilePath(_mainWindow_VM.SelectedSession.DisplayProgressLogFilePath);
    }

    private void LocateProgressLogFileInExplorer_Click(object sender, RoutedEventArgs e)
    {
        _mainWindow_VM.LocateFileInExplorer(_mainWindow_VM.SelectedSession.DisplayProgressLogFilePath);
    }

    private void ProgressLogListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Only the left Ctrl key is checked; while it is held, the existing selection is cleared
        // before the list handles the click.
        if (Keyboard.IsKeyDown(Key.LeftCtrl))
        {
            ProgressLogListBox.SelectedItems.Clear();
        }
    }

    private void LocateSourceImapLogFileInExplorer_Click(object sender, RoutedEventArgs e)
    {
        _mainWindow_VM.LocateFileInExplorer(_mainWindow_VM.SelectedSession.SourceImapLogFilePath);
    }

    private void CopySourceImapLogFilePath_Click(object sender, RoutedEventArgs e)
    {
        _mainWindow_VM.CopyFilePath(_mainWindow_VM.SelectedSession.SourceImapLogFilePath);
    }

    private void LocateTargetImapLogFileInExplorer_Click(object sender, RoutedEventArgs e)
    {
        _mainWindow_VM.LocateFileInExplorer(_mainWindow_VM.SelectedSession.TargetImapLogFilePath);
    }

    private void CopyTargetImapLogFilePath_Click(object sender, RoutedEventArgs e)
    {
        _mainWindow_VM.CopyFilePath(_mainWindow_VM.SelectedSession.TargetImapLogFilePath);
    }
}
