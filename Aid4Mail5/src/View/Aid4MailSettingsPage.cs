/*
 * Code-behind for a WPF settings page whose DataContext is the settings view model. It filters
 * typed and pasted text for folder paths, name templates and counters, and checks the default
 * project folder, showing an error label when needed. The constructor sets the DataContext and
 * registers paste handlers. Loaded saves the session list state, hides the list, checks the folder
 * and, on first load only, picks the tab. Unloaded restores the list, writes the app ini file and
 * re-checks the selected session. The Google credential boxes push their values and write the
 * OAuth ini file when they lose focus.
 */
using Aid4Mail5.Model;
using Aid4Mail5.Tools;
using Aid4Mail5.ViewModel;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Aid4Mail5.View
{
    /// <summary>
    /// Logique d'interaction pour Aid4MailSettingsPage.xaml
    /// </summary>
    public partial class Aid4MailSettingsPage : Page
    {
        /// <summary>
        /// Main window view model; used for dialogs, folder pickers, session list state and the
        /// selected session.
        /// </summary>
        private MainWindow_VM _mainWindow_VM;
        /// <summary>
        /// Settings view model; it is also the DataContext, so the page's bindings and the code
        /// here share its values.
        /// </summary>
        private Aid4MailSettings_VM _aid4MailSettings_VM;

        /// <summary>
        /// Matches any run of non-digit characters. IsCounterValid is true only when there is no
        /// such run, so "123" and the empty string pass and "12a" fails.
        /// </summary>
        private static readonly Regex _regexNumeric = new Regex("[^0-9]+");

        private static bool IsCounterValid(string text)
        {
            return !_regexNumeric.IsMatch(text);
        }

        /// <summary>
        /// Set true by the constructor and cleared by the first Loaded, so the tab is chosen once
        /// per page instance, not on every return to the page.
        /// </summary>
        public bool FirstAid4MailSettingsPageLoading
        {
            get;
            set;
        }

        /// <summary>
        /// Character class that rejects / * ? " &lt; &gt; | but lets backslash and colon through,
        /// so Windows paths such as C:\Data can still be typed.
        /// </summary>
        private string _invalidCharPatternInPath = @"[/*?""<>|]";

        /// <summary>
        /// Project name templates reject backslash, slash, ? " &lt; &gt; |. Colon and star are
        /// allowed here, and TextBoxProjectName_PreviewTextInput limits each to one.
        /// </summary>
        private string _invalidCharPatternInTemplateProjectName = "[\\\\/?\"<>|]";

        /// <summary>
        /// Session name templates also allow ?, and TextBoxSessionName_PreviewTextInput limits it,
        /// like colon and star, to one occurrence.
        /// </summary>
        private string _invalidCharPatternInTemplateSessionName = "[\\\\/\"<>|]";

        public Aid4MailSettingsPage(MainWindow_VM mainWindow_VM, Aid4MailSettings_VM aid4MailSettings_VM)
        {
            InitializeComponent();

            _mainWindow_VM = mainWindow_VM;
            _aid4MailSettings_VM = aid4MailSettings_VM;

            // Binds the XAML to the shared settings view model, not to the main window one.
            this.DataContext = _aid4MailSettings_VM;

            FirstAid4MailSettingsPageLoading = true;

            // strip invalid path characters from text pasted into the cache and temp folders
            DataObject.AddPastingHandler(tbxCacheFolder, DefaultDataFolderPasteHandler);
            // Both folder boxes share one paste handler, which finds the target box through the
            // sender.
            DataObject.AddPastingHandler(tbxTempFolder, DefaultDataFolderPasteHandler);

            // only allow paste of digits to project counter
            DataObject.AddPastingHandler(tbxProjectNameCounter, NumericPasteHandler);

            // only allow paste of digits to session counter
            DataObject.AddPastingHandler(tbxSessionNameCounter, NumericPasteHandler);
        }

        private void SelectDefaultProjectFolder_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SelectDefaultProjectFolder();
            // Re-checks the project folder after the picker so the error label matches the new
            // path.
            CheckProjectFolderPath();
        }

        private void SelectCacheFolder_Click(object sender, RoutedEventArgs e)
        {
            // true selects the cache folder and false, below, the temp folder.
            _mainWindow_VM.SelectCacheTempFolder(true);
        }

        private void SelectTempFolder_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SelectCacheTempFolder(false);
        }

        /// <summary>
        /// Checks only the path pattern. Null counts as invalid, so a null input is rejected rather
        /// than accepted.
        /// </summary>
        private bool ValidateTextInput(string textInput)
        {
            if (textInput == null) { return false; }
            return !Regex.Match(textInput, _invalidCharPatternInPath).Success;
        }

        private void TbxProjectFolder_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!ValidateTextInput(e.Text))
            {
                _mainWindow_VM.MainWindow.ShowMessage($"{App.Localized["msgInvalidCharactersInPath_1"]}{App.Localized["msgInvalidCharactersInProjectPath"]}",
                    "Error", MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
                // Marking the event handled stops the rejected character from reaching the text
                // box.
                e.Handled = true;
            }
        }

        private void HlkStrictBehavior_Click(object sender, RoutedEventArgs e)
        {
            HelpProvider.ShowHelpTopicId("194");
        }

        private void Aid4MailSettingsPage_Loaded(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SetSelectedPage("Aid4MailSettingsPage");
            // Registers this page with the selected session in the Navigator.
            Navigator.Get().Add(this, _mainWindow_VM.SelectedSession);

            // When running from a USB key the default project folder cannot be changed, either by
            // the picker or by typing.
            hlkSelectDefaultProjectFolder.IsEnabled = !App.OnUsbKey;
            tbxProjectFolder.IsEnabled = !App.OnUsbKey;

            // Stores whether the session list was open, so Unloaded can reopen it after the page
            // hides it.
            _mainWindow_VM.SavSessionListIsOpen = _mainWindow_VM.SessionListIsOpen;
            _mainWindow_VM.ShowSessionList(false, true);

            var dirErrorType = CheckProjectFolderPath();

            if (FirstAid4MailSettingsPageLoading)
            {
                FirstAid4MailSettingsPageLoading = false;

                // If the folder has any error, the page opens the tab at index 1 and focuses the
                // folder box so the user sees the problem; otherwise it opens the first tab.
                if (dirErrorType != DirectoryError.None)
                {
                    tbcAid4MailSettingsPage.SelectedIndex = 1;
                    tbxProjectFolder.Focus();
                }
                else
                {
                    tbcAid4MailSettingsPage.SelectedIndex = 0;
                }
            }
        }

        private void Aid4MailSettingsPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Restores the session list state saved on load, writes the application ini file, then
            // checks the selected session against the Google API credentials.
            _mainWindow_VM.ShowSessionList(_mainWindow_VM.SavSessionListIsOpen, true);
            _mainWindow_VM.SaveAppIniFile(null, -1);
            CheckIfSelectedSessionIsReadyToStart();
        }

        /// <summary>
        /// General form of the check. The pattern is applied to the given text only, and null again
        /// returns false.
        /// </summary>
        private bool ValidateTextInput(string textInput, string invalidCharPattern)
        {
            if (textInput == null) { return false; }
            return !Regex.Match(textInput, invalidCharPattern).Success;
        }

        private void TextBoxProjectName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Counts over the current text plus the typed text. For "A:B" plus ":" the count is 2,
            // so the input is rejected with a message.
            int nbOfColon = (tbxProjectName.Text + e.Text).Count(c => c == ':');
            int nbOfStars = (tbxProjectName.Text + e.Text).Count(c => c == '*');
            if (nbOfColon > 1 || nbOfStars > 1)
            {
                _mainWindow_VM.MainWindow.ShowMessage($"{App.Localized["msgSpecialCharactersInTemplateName"]}",
                            App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
                e.Handled = true;
                return;
            }

            // After the count check, the typed characters are tested against the project template
            // pattern.
            if (!ValidateTextInput(e.Text, _invalidCharPatternInTemplateProjectName))
            {
                _mainWindow_VM.MainWindow.ShowMessage($"{App.Localized["msgInvalidCharactersInProjectTemplateName_1"]}{App.Localized["msgInvalidCharactersInProjectTemplateName_2"]}",
                    App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
                e.Handled = true;
            }
        }

        private void TextBoxSessionName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Same scheme as project names, with ? added to the characters limited to one
            // occurrence each.
            int nbOfQuestionMark = (tbxSessionName.Text + e.Text).Count(c => c == '?');
            int nbOfColon = (tbxSessionName.Text + e.Text).Count(c => c == ':');
            int nbOfStars = (tbxSessionName.Text + e.Text).Count(c => c == '*');
            if (nbOfQuestionMark > 1 || nbOfColon > 1 || nbOfStars > 1)
            {
                _mainWindow_VM.MainWindow.ShowMessage($"{App.Localized["msgSpecialCharactersInTemplateName"]}",
                            App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
                e.Handled = true;
                return;
            }

            if (!ValidateTextInput(e.Text, _invalidCharPatternInTemplateSessionName))
            {
                _mainWindow_VM.MainWindow.ShowMessage($"{App.Localized["msgInvalidCharactersInSessionTemplateName_1"]}{App.Localized["msgInvalidCharactersInSessionTemplateName_2"]}",
                    App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
                e.Handled = true;
            }
        }

        private void textboxSelectFolder_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!ValidateTextInput(e.Text, _invalidCharPatternInPath))
            {
                // The message shows the pattern without its brackets, giving the user the list of
                // disallowed characters.
                _mainWindow_VM.MainWindow.ShowMessage($"{App.Localized["msgInvalidCharactersInPath_1"]}" + _invalidCharPatternInPath.Substring(1, _invalidCharPatternInPath.Length - 2),
                    "Error", MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Text with no disallowed characters goes through the normal paste. Otherwise the
        /// disallowed characters are stripped, the cleaned text is inserted by hand and the normal
        /// paste is cancelled.
        /// </summary>
        private void DefaultDataFolderPasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                var pasteStr = e.DataObject.GetData(System.Windows.DataFormats.UnicodeText) as string;
                if (!ValidateTextInput(pasteStr, _invalidCharPatternInPath))
                {
                    Regex regex = new Regex(_invalidCharPatternInPath);
                    var newPasteStr = regex.Replace(pasteStr, string.Empty);

                    // Falls back to the cache folder box if the sender is not a TextBox.
                    var textBox = sender as TextBox ?? tbxCacheFolder;
                    var textBoxSelectionStart = textBox.SelectionStart;
                    var textBoxSelectionLength = textBox.SelectionLength;
                    var textBoxCaretIndex = textBox.CaretIndex;
                    // Removes the current selection, so the paste replaces it as a normal paste
                    // would.
                    var textWithoutSelection = textBox.Text.Substring(0, textBoxSelectionStart);
                    textWithoutSelection += textBox.Text.Substring(textBoxSelectionStart + textBoxSelectionLength);

                    // Example: text C:\abc with the caret at 3 and nothing selected; pasting x*y
                    // gives xy, the new text C:\xyabc and the caret at 5.
                    var newText = textWithoutSelection.Substring(0, textBox.CaretIndex) + newPasteStr;
                    newText += textWithoutSelection.Substring(textBoxCaretIndex);
                    textBox.Text = newText;
                    textBox.CaretIndex = textBoxCaretIndex + newPasteStr.Length;

                    // Cancelling stops WPF from also inserting the unfiltered clipboard text.
                    e.CancelCommand();
                }
            }
        }

        /// <summary>
        /// Creates the cache folder if it is missing. If creation throws, the box is cleared and
        /// the model's cache root is reset to empty while the temp folder is kept.
        /// </summary>
        private void tbxCacheFolder_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!Directory.Exists(tbxCacheFolder.Text))
            {
                try
                {
                    Directory.CreateDirectory(tbxCacheFolder.Text);
                }
                catch (Exception)
                {
                    tbxCacheFolder.Text = "";
                    A4MQueryConsoleModel.Get(false).SetCacheTempRoot("", _aid4MailSettings_VM.TempFolder, true);
                    // Leaving Handled false lets the LostFocus event keep routing to other
                    // handlers.
                    e.Handled = false;
                }
            }
        }

        /// <summary>
        /// Mirror of the cache folder handler: on failure the temp root is emptied and the cache
        /// folder is kept.
        /// </summary>
        private void tbxTempFolder_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!Directory.Exists(tbxTempFolder.Text))
            {
                try
                {
                    Directory.CreateDirectory(tbxTempFolder.Text);
                }
                catch (Exception)
                {
                    tbxTempFolder.Text = "";
                    A4MQueryConsoleModel.Get(false).SetCacheTempRoot(_aid4MailSettings_VM.CacheFolder, "", true);
                    e.Handled = false;
                }
            }
        }

        private void TextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A triple click selects the whole text.
            if (e.ClickCount == 3)
            {
                (sender as TextBox).SelectAll();
            }
        }

        private void TbxProjectFolder_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckProjectFolderPath();
        }

        /// <summary>
        /// Run at the start of every check so a stale error from an earlier path never stays on
        /// screen.
        /// </summary>
        private void _RemoveFolderPathErrorDescription()
        {
            _aid4MailSettings_VM.DefaultProjectFolderErrorDescription = "";
            lblDefaultProjectFolderErrorDescription.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Validates the project folder box, sets the error text and label to match, and returns
        /// the result; Loaded uses it to choose the tab.
        /// </summary>
        public DirectoryError CheckProjectFolderPath()
        {
            _RemoveFolderPathErrorDescription();

            if (tbxProjectFolder.Text == "")
            {
                // An empty box is filled with the application's projects folder. In WPF, setting
                // Text raises TbxProjectFolder_TextChanged, which runs this check on the new value
                // before this call goes on.
                tbxProjectFolder.Text = App.ProjectsFolderPath;
            }

            var error = Tools.Validator.CheckIfDirectoryIsFullyAccessible(tbxProjectFolder.Text);

            // Only these three errors show a message; any other result leaves the label hidden.
            if (error == DirectoryError.Invalid)
            {
                _aid4MailSettings_VM.DefaultProjectFolderErrorDescription = "This path is not valid";
                lblDefaultProjectFolderErrorDescription.Visibility = System.Windows.Visibility.Visible;
            }
            else if (error == DirectoryError.DriveInaccessible)
            {
                _aid4MailSettings_VM.DefaultProjectFolderErrorDescription = "This drive is inaccessible";
                lblDefaultProjectFolderErrorDescription.Visibility = System.Windows.Visibility.Visible;
            }
            else if (error == DirectoryError.Inaccessible)
            {
                _aid4MailSettings_VM.DefaultProjectFolderErrorDescription = "This path is inaccessible";
                lblDefaultProjectFolderErrorDescription.Visibility = System.Windows.Visibility.Visible;
            }
            return error;
        }

        private void TbxProjectFolder_TextChanged(object sender, TextChangedEventArgs e)
        {
            // When trimming changes the text, the assignment raises this handler again on the
            // trimmed value.
            tbxProjectFolder.Text = tbxProjectFolder.Text.Trim();
            // Empty text is not checked while typing, so clearing the box does not put the default
            // back at once; CheckProjectFolderPath fills it on focus loss or on the next load.
            if (!string.IsNullOrEmpty(tbxProjectFolder.Text))
            {
                CheckProjectFolderPath();
            }
        }

        private void TbxProjectNameCounter_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks any typed character that is not a digit.
            e.Handled = !IsCounterValid(e.Text);
        }

        private void TbxSessionNameCounter_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsCounterValid(e.Text);
        }

        private void RbtnBatesNumberingScope_Checked(object sender, RoutedEventArgs e)
        {
            // Checking this option forces the maximum number of concurrent sessions to 1.
            Aid4MailSettings_VM.Get().MaxConcurrentSessions = 1;
        }

        private void RbtnBatesNumberingScope_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking restores the value kept in SavMaxConcurrentSessions.
            Aid4MailSettings_VM.Get().MaxConcurrentSessions = Aid4MailSettings_VM.Get().SavMaxConcurrentSessions;
        }

        private void CbxMaxConcurrentSessions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While the session Bates numbering scope is set, each selection is copied into the
            // saved value that Unchecked restores.
            if (Aid4MailSettings_VM.Get().IsSessionBatesNumberingScope)
            {
                _aid4MailSettings_VM.SavMaxConcurrentSessions = _aid4MailSettings_VM.MaxConcurrentSessions;
            }
        }

        /// <summary>
        /// Unlike the folder paste handler, this one does not strip anything. It cancels a paste
        /// that holds non-digits or has no string data at all.
        /// </summary>
        private void NumericPasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                var text = (string)e.DataObject.GetData(typeof(string));
                if (!IsCounterValid(text))
                    e.CancelCommand();
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void ChbxProcessOnlyEmails_Click(object sender, RoutedEventArgs e)
        {
            // Toggling this option reloads the project's MAPI source folder trees.
            _mainWindow_VM.Project.ReloadMapiSourceFolderTrees();
        }

        private void SelectPython32DllFolder_Click(object sender, RoutedEventArgs e)
        {
            // The bool passed picks the 64-bit folder: false here for 32-bit, true below for
            // 64-bit.
            _mainWindow_VM.SelectPythonDLLFolder(textboxPython32DllFolder.Text, false);
        }

        private void SelectPython64DllFolder_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SelectPythonDLLFolder(textboxPython64DllFolder.Text, true);
        }

        private void TextboxClientID_LostFocus(object sender, RoutedEventArgs e)
        {
            // Pushes the typed value into the bound property before the OAuth ini file is written,
            // so the file gets the current text.
            textboxClientID.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            OAuth.Get().SaveAuthGoogleIniFile();
        }

        private void TextboxClientSecret_LostFocus(object sender, RoutedEventArgs e)
        {
            textboxClientSecret.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            OAuth.Get().SaveAuthGoogleIniFile();
        }

        private void TbxRedirectUrl_LostFocus(object sender, RoutedEventArgs e)
        {
            tbxRedirectUrl.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            OAuth.Get().SaveAuthGoogleIniFile();
        }

        private void TbxUserAgent_LostFocus(object sender, RoutedEventArgs e)
        {
            tbxUserAgent.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            OAuth.Get().SaveAuthGoogleIniFile();
        }

        /// <summary>
        /// Commits every listed text box to its bound property in one call, then writes the OAuth
        /// ini file.
        /// </summary>
        public void UpdateBoundSources()
        {
            tbxProjectFolder.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            tbxProjectName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbxProjectNameCounter.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbxSessionName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbxSessionNameCounter.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            txbxMboxExt.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbxCacheFolder.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbxTempFolder.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            textboxPython32DllFolder.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            textboxPython64DllFolder.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            textboxClientID.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            textboxClientSecret.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbxRedirectUrl.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbxUserAgent.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            OAuth.Get().SaveAuthGoogleIniFile();
        }

        /// <summary>
        /// Acts only when a session is selected and the Google API credentials section is shown.
        /// </summary>
        public void CheckIfSelectedSessionIsReadyToStart()
        {
            if (_mainWindow_VM.SelectedSession != null && Aid4MailSettings_VM.Get().ShowGoogleApiCredentialsSection)
            {
                // A non-blank client ID and secret clear the selected session's source format
                // error before it is re-checked below.
                if (!string.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().ClientID) && !string.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().ClientSecret))
                {
                    _mainWindow_VM.SelectedSession.RemoveSourceMailFormatErrorDescription();
                }

                // A Gmail session in the Error state is re-checked so it can leave that state once
                // credentials are present.
                if (_mainWindow_VM.SelectedSession.SessionSettings.SourceMailFormat == MailFormat.Gmail && _mainWindow_VM.SelectedSession.Status == SessionStatus.Error)
                {
                    _mainWindow_VM.SelectedSession.CheckIfReadyToStart(null, null);
                }

                // A Gmail session reloads its source folder tree whether or not it was in error.
                if (_mainWindow_VM.SelectedSession.SessionSettings.SourceMailFormat == MailFormat.Gmail)
                {
                    _mainWindow_VM.SelectedSession.ReloadSourceFolderTree(true);
                }
            }
        }
    }
}
