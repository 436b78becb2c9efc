/*
 * Shows the error log of the session selected in MainWindow_VM and lets the user refresh, select,
 * copy, open or locate it. The page holds no log data and passes each action to MainWindow_VM. On
 * load it registers itself, updates the settings tabs, and either refreshes a running session's
 * log or sets the stored one. On unload it turns the session list navigation buttons off.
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

public partial class SessionErrorLogPage : Page
{
    private MainWindow_VM  _mainWindow_VM;
    /// <summary>
    /// Bounds of the range copied by CopyErrorLogListBox, both starting at 0. They may be in either
    /// order and are put in ascending order before copying.
    /// </summary>
    public int SelStart, SelStop;

    public SessionErrorLogPage(MainWindow_VM mainWindow_VM)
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
            _RefreshErrorLog();
            // F5 is marked handled so that no other handler processes it after the refresh.
            e.Handled  = true;
        }
    }

    private void RefreshErrorLog_Click(object sender, RoutedEventArgs e)
    {
        _RefreshErrorLog();
    }

    private void _RefreshErrorLog()
    {
        // After the view model reloads the log, the last entry is made current and scrolled into
        // view so the newest error is visible.
        _mainWindow_VM.RefreshErrorLog(_mainWindow_VM.SelectedSession);

        ErrorLogListBox.Items.MoveCurrentToLast();
        ErrorLogListBox.ScrollIntoView(ErrorLogListBox.Items.CurrentItem);
        ErrorLogListBox.Focus();
    }

    private void ErrorLogFile_Click(object sender, RoutedEventArgs e)
    {
        _mainWindow_VM.OpenErrorLogFile();
    }

    private void OpenErrorLogFile_Click(object sender, RoutedEventArgs e)
    {
        _mainWindow_VM.OpenErrorLogFile();
    }

    private void CopyErrorLogListBox(object sender, RoutedEventArgs e)
    {
        // When every item is selected, the whole log is copied by count; an empty list also
        // matches, since both counts are 0.
        if (ErrorLogListBox.SelectedItems.Count == ErrorLogListBox.Items.Count)
        {
            _mainWindow_VM.CopyAllErrorLog(ErrorLogListBox.Items.Count);
        }
        else
        {
            // The swap keeps the count positive: SelStart 7 and SelStop 3 become 3 and 7, which
            // gives 7 - 3 + 1 = 5 entries from index 3. The swapped values stay in the fields.
            if (SelStart > SelStop)
            {
                int temp = SelStop;
                SelStop  = SelStart;
                SelStart = temp;
            }

            _mainWindow_VM.CopyErrorLog(SelStart, SelStop - SelStart + 1);
        }
    }

    private void SelectAllErrorLogListBox_Click(object sender, RoutedEventArgs e)
    {
        // Clearing and then selecting all makes the selected count equal the item count, so the
        // next copy takes the copy-all branch.
        ErrorLogListBox.SelectedItems.Clear();
        ErrorLogListBox.SelectAll();
        ErrorLogListBox.Focus();
    }

    private void SessionErrorLogPage_Loaded(object sender, RoutedEventArgs e)
    {
        if (!_mainWindow_VM.IsSessionErrorLogPageSelected)  // prevent duplicate processing due to tabnavigation
        {
            _mainWindow_VM.SetSelectedPage(nameof(SessionErrorLogPage));
            _mainWindow_VM.LastSettingsPageTabs = SettingsPageTabs.ErrorLog;

            if (_mainWindow_VM.SelectedSession != null)  // fix to avoid crash while navigating
            {
                Navigator.Get().Add(this, _mainWindow_VM.SelectedSession);
            }

            _mainWindow_VM.MainPage.UpdateSettingsPageTabs(SettingsPageTabs.ErrorLog);

            _mainWindow_VM.AreSessionListNavButtonsEnabled = true;
        }

        // A running session's log is still growing, so it is reloaded and scrolled to the end;
        // otherwise the view model only sets the log.
        if (_mainWindow_VM.SelectedSession?.IsRunning == true)
        {
            _RefreshErrorLog();
        }
        else
        {
            _mainWindow_VM.SetErrorLog();
        }

        dpSessionErrorLogPage.Focus();
    }

    private void SessionErrorLogPage_Unloaded(object sender, RoutedEventArgs e)
    {
        // Undoes the enabling done in the Loaded handler; it runs on every unload, even when the
        // Loaded guard skipped the enabling.
        _mainWindow_VM.AreSessionListNavButtonsEnabled = false;
    }

    private void CopyErrorLogFilePath_Click(object sender, RoutedEventArgs e)
    {
        string errorMsg = Aid4Mail5.Tools.ClipboardHandler.SetText(_mainWindow_VM.SelectedSession.DisplayErrorLogFilePath);

        // A non-null result from ClipboardHandler.SetText is the failure message.
        if (errorMsg != null)
        {
            _mainWindow_VM.MainWindow.ShowMessage(errorMsg, "Copy error", MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
        }
    }

    private void LocateInExplorer_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // An exception from locating the file is shown in a message box and is not passed on
            // from the click handler.
            Helpers.LocateInExplorer(_mainWindow_VM.SelectedSession.DisplayErrorLogFilePath, true);
        }
        catch (Exception exc)
        {
            _mainWindow_VM.MainWindow.ShowMessage(exc.Message, App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
        }
    }
}
