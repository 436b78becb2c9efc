/*
 * Code-behind for the project settings page. It checks the name typed into tbxProjectName against
 * the projects folder and commits it, and it filters typed and pasted text in the project name,
 * start number and notes boxes. It also keeps the encryption error label in step with the three
 * permission check boxes and the two password boxes. Loaded shows the stored name, hides the
 * session list and registers the page with the Navigator; Unloaded restores the session list,
 * resets the permissions when no password is given, and saves the project INI file. Token links
 * open TwoLevelPopup lists, and the chosen token is inserted at the caret of a paired text box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Aid4Mail5.Controls;
using Aid4Mail5.Tools;
using Aid4Mail5.ViewModel;
using Microsoft.Win32;
using static Aid4Mail5.ViewModel.A4MFileManager;

namespace Aid4Mail5.View
{
    public partial class ProjectSettingsPage
    {
        /// <summary>
        /// Main window view model passed to the constructor; the page uses it for navigation, the
        /// session list, message boxes and the Project object that holds the name error text and
        /// the INI file.
        /// </summary>
        private MainWindow_VM _mainWindow_VM;

        /// <summary>
        /// Prevents closing (unloading) the pdf options Tokens until the mouse button is released,
        /// </summary>
        private bool prefixBatesTokens_IsActive;
        /// <summary>
        /// Each of these flags is set by its link's PreviewMouseDown handler and cleared by the
        /// matching Click handler. That handler opens the popup only while the flag is set, so a
        /// Click that did not start with a mouse press on that link does nothing.
        /// </summary>
        private bool suffixBatesTokens_IsActive;
        private bool pdfAuthorTokens_IsActive;
        private bool pdfTitleTokens_IsActive;
        private bool pdfSubjectTokens_IsActive;
        private bool pdfKeywordsTokens_IsActive;
        private bool headerTextLeftTokens_IsActive;
        private bool headerTextRightTokens_IsActive;
        private bool footerTextLeftTokens_IsActive;
        private bool footerTextRightTokens_IsActive;

        /// <summary>
        /// Matches any run of one or more non-digit characters, so a single match anywhere makes a
        /// text invalid.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex _regexNumeric = new System.Text.RegularExpressions.Regex("[^0-9]+");

        /// <summary>
        /// Returns true only when the text contains no non-digit character. "00123" passes, "12-3"
        /// fails, and an empty string passes because nothing matches.
        /// </summary>
        private static bool IsBatesValid(string text)
        {
            return !(_regexNumeric.IsMatch(text));
        }

        /// <summary>
        /// Set to true by the constructor and cleared on the first Loaded, so the first tab is
        /// selected and the name box focused only on the first visit.
        /// </summary>
        public bool FirstProjectSettingsPageLoading { get; set; }

        /// <summary>
        /// Matches any one of the characters that Windows does not allow in file or folder names.
        /// The project name becomes a folder under the projects folder, so these characters are
        /// blocked.
        /// </summary>
        private string _invalidCharPattern = @"[\\/:*?""<>|]";
        /// <summary>
        /// Same character set plus newline, tab and carriage return; used only to strip pasted
        /// text, where line breaks can arrive from the clipboard.
        /// </summary>
        private string _invalidCharPatternExtended = @"[\\/:*?""<>|\n\t\r]";


        /// <summary>
        /// The DataContext is whatever ProjectSettings_VM.Get() returns, so the XAML bindings and
        /// the code below share that one settings object.
        /// </summary>
        public ProjectSettingsPage(MainWindow_VM mainWindow_VM)
        {
            InitializeComponent();

            _mainWindow_VM = mainWindow_VM;
            this.DataContext = ProjectSettings_VM.Get();

            // Each box gets its own paste filter because typing checks in PreviewTextInput do not
            // cover clipboard pastes.
            DataObject.AddPastingHandler(tbxProjectName, ProjectNamePasteHandler);

            DataObject.AddPastingHandler(tbxStartNumber, NumericPasteHandler);

            DataObject.AddPastingHandler(tbxNotes, NotesPasteHandler);

            // Makes the next Loaded run the first-visit steps of selecting the first tab and
            // focusing the name box.
            FirstProjectSettingsPageLoading = true;
        } // constructor ProjectSettingsPage

        private void BtnContinue_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.OpenSourceSettings(true);
        } // private void BtnContinue_Click

        private void ProjectSettingsPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Writes the stored name straight into the box, which discards any uncommitted text
            // left from an earlier visit.
            tbxProjectName.Text = ProjectSettings_VM.Get().Name;

            _mainWindow_VM.SetSelectedPage("ProjectSettingsPage");

            // Registers this page with the Navigator under the currently selected session.
            Navigator.Get().Add(this, _mainWindow_VM.SelectedSession);

            // Clears any name error left over from the last visit, since the box now holds the
            // stored and valid name.
            _mainWindow_VM.Project.ProjectNameErrorDescription = "";
            lblProjectNameErrorDescription.Visibility = Visibility.Hidden;

            // Only the error label is refreshed here; the returned value is ignored.
            CheckPasswords();

            // The Tokens links offer the file name tokens, taken again on each visit because a
            // new licence rebuilds them.
            foreach (TwoLevelPopup popup in new[] { Popup_PrefixBatesTokens, Popup_SuffixBatesTokens, Popup_PdfAuthorTokens, Popup_PdfTitleTokens,
                Popup_PdfSubjectTokens, Popup_PdfKeywordsTokens, Popup_HeaderTextLeftTokens, Popup_HeaderTextRightTokens, Popup_FooterTextLeftTokens, Popup_FooterTextRightTokens })
                popup.ItemsSource = A4MTokens.FileNameTokens;

            // Saves the current open state so that Unloaded can pass it back to ShowSessionList.
            _mainWindow_VM.SavSessionListIsOpen = _mainWindow_VM.SessionListIsOpen;
            _mainWindow_VM.ShowSessionList(false, true);


            // Set fakus at textbox ProjectName after loading this page for the first time.
            // The focus cannot be set in method InitializeComponent because the page is not completely loaded at this time.
            if (FirstProjectSettingsPageLoading)
            {
                // Cleared first so that later visits leave the chosen tab and focus as they are.
                FirstProjectSettingsPageLoading = false;

                tbcProjectSettingsPage.SelectedIndex = 0;

                tbxProjectName.Focus();
            }
        }

        /// <summary>
        /// Unload runs before the INI save, so any permission reset it makes is included in the
        /// saved file.
        /// </summary>
        private void ProjectSettingsPage_Unloaded(object sender, RoutedEventArgs e)
        {
            Unload();

            _mainWindow_VM.ShowSessionList(_mainWindow_VM.SavSessionListIsOpen, false);


            _mainWindow_VM.Project.SaveProjectIniFile();  // The password must be saved in any case

            // Leaves the Unloaded event unhandled so that other handlers still receive it.
            e.Handled = false;
        }

        /// <summary>
        /// If CheckPasswords fails, meaning some permission is unchecked while both password boxes
        /// are empty, all three permissions are set back to true. For example, if printing is
        /// unchecked and no password is entered, leaving the page turns printing, copying and
        /// editing all back on. The Continue button is hidden on every unload.
        /// </summary>
        public void Unload()
        {
            // No encryption without passwords (password required)
            if (!CheckPasswords())
            {
                ProjectSettings_VM.Get().AllowPrinting = true;
                ProjectSettings_VM.Get().AllowCopying = true;
                ProjectSettings_VM.Get().AllowEditing = true;
            }

            ProjectSettings_VM.Get().ShowContinueButton = false;
        }

        /// <summary>
        /// Blocks Return so the name stays on one line. Blocks Space only when the caret is at
        /// position 0, so a name cannot start with a space.
        /// </summary>
        private void TbxProjectName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Return) || ((e.Key == Key.Space) && (tbxProjectName.CaretIndex == 0)))
                e.Handled = true;
        }

        /// <summary>
        /// Checks the whole current text after every key release, so the error label also follows
        /// edits that the PreviewTextInput check did not see.
        /// </summary>
        private void TbxProjectName_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            string projectsFolderPath = Aid4MailSettings_VM.Get().ProjectsFolderPath;
            // Ensures a trailing separator before the name is appended, so "C:\Projects" becomes
            // "C:\Projects\" and "C:\Projects\Case2" is tested instead of "C:\ProjectsCase2".
            if (!projectsFolderPath.EndsWith(@"\"))
                projectsFolderPath += System.IO.Path.DirectorySeparatorChar;

            string projectName = tbxProjectName.Text;

            // A blank or whitespace-only name shows the empty-name error and returns before the
            // folder check.
            if (tbxProjectName.Text.Trim() == "")
            {
                // The ?? "" keeps the error text non-null if the localized entry yields null.
                _mainWindow_VM.Project.ProjectNameErrorDescription = App.Localized["msgProjectNameCannotBeEmpty"] ?? "";
                lblProjectNameErrorDescription.Visibility = Visibility.Visible;
                e.Handled = false;
                return;
            }

            // The current project's own name is skipped, because its folder always exists. With
            // current name "Case1" and typed "Case2", the error appears only if a folder named
            // Case2 exists.
            if ((projectName != ProjectSettings_VM.Get().Name) && (System.IO.Directory.Exists(projectsFolderPath + projectName)))
            {
                _mainWindow_VM.Project.ProjectNameErrorDescription = App.Localized["msgProjectNameAlreadyExists"] ?? "";
                lblProjectNameErrorDescription.Visibility = Visibility.Visible;
            }
            else
            {
                _mainWindow_VM.Project.ProjectNameErrorDescription = "";
                lblProjectNameErrorDescription.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Null counts as invalid. Otherwise the input is valid when it contains none of the
        /// characters in _invalidCharPattern.
        /// </summary>
        private bool ValidateTextInput(string textInput)
        {
            if (textInput == null)
                return false;

            return !System.Text.RegularExpressions.Regex.Match(textInput, _invalidCharPattern).Success;
        }

        /// <summary>
        /// Runs before the character reaches the box. A forbidden character is rejected with a
        /// message box; otherwise the text that would result is built and checked for a name
        /// collision.
        /// </summary>
        private void TbxProjectName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!ValidateTextInput(e.Text))
            {
                _mainWindow_VM.MainWindow.ShowMessage(App.Localized["msgInvalidCharactersInProjectName_1"]
                                                    + App.Localized["msgInvalidCharactersInProjectName_2"],
                                                      App.Aid4Mail, MessageBoxDlgButtons.OK,
                                                      SystemIcons.Warning, MessageBoxDefaultButton.Button1);
                // Marking the event handled stops the forbidden character from being inserted.
                e.Handled = true;
                return;
            }

            // Insert character that result from the current text input (e.Text) to calculate the fitting text field value.
            string textBefore = tbxProjectName.Text.Substring(0, tbxProjectName.SelectionStart);
            string textAfter = tbxProjectName.Text.Substring(tbxProjectName.SelectionStart + tbxProjectName.SelectionLength);

            // The selection is replaced by the typed text. For example, with "Proj",
            // SelectionStart 2 and SelectionLength 1, typing "x" gives "Pr" + "x" + "j" = "Prxj".
            string projectName = textBefore + e.Text + textAfter;


            string projectsFolderPath = Aid4MailSettings_VM.Get().ProjectsFolderPath;
            if (!projectsFolderPath.EndsWith(@"\"))
                projectsFolderPath += System.IO.Path.DirectorySeparatorChar;

            // Same collision rule as in the key-up handler, applied here to the text that would
            // result from the typed character.
            if ((projectName != ProjectSettings_VM.Get().Name) && (System.IO.Directory.Exists(projectsFolderPath + projectName)))
            {
                _mainWindow_VM.Project.ProjectNameErrorDescription = App.Localized["msgProjectNameAlreadyExists"] ?? "";
                lblProjectNameErrorDescription.Visibility = Visibility.Visible;
            }
            else
            {
                _mainWindow_VM.Project.ProjectNameErrorDescription = "";
                lblProjectNameErrorDescription.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Acts only when the pasted text contains characters from the extended pattern; clean text
        /// is left to the normal paste. When something was stripped, the handler inserts the
        /// cleaned text itself and cancels the original paste.
        /// </summary>
        private void ProjectNamePasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                // GetDataPresent has confirmed that string data exists, and the Unicode text is
                // read for filtering.
                string clipboardText = e.DataObject.GetData(DataFormats.UnicodeText) as string;
                string modifiedClipboardText = System.Text.RegularExpressions.Regex.Replace(clipboardText,
                                                                                            _invalidCharPatternExtended, "");
                if (modifiedClipboardText != clipboardText)
                {
                    // Warn the user about copy/pasting invalid characters.
                    // The style of the message box must be the same as the project name entry error message below the name entry,
                    // otherwise this message box will induce the project name entry error message to be deleted by the window manager.
                    // In this case it appears as if shortly after pasting characters into the project name entry field the error entry message will disappear.
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        _mainWindow_VM.MainWindow.ShowMessage(App.Localized["msgInvalidCharactersInProjectName_1"]
                                                            + App.Localized["msgInvalidCharactersInProjectName_2"]
                                                            + App.Localized["msgInvalidCharacters_3"],
                                                              App.Aid4Mail, MessageBoxDlgButtons.OK,
                                                              SystemIcons.Warning, MessageBoxDefaultButton.Button1);
                    }));

                    // If nothing but whitespace is left after stripping, nothing is inserted, and
                    // the paste is still cancelled below.
                    if (!String.IsNullOrWhiteSpace(modifiedClipboardText))
                    {
                        // Calculate the new text to paste after removing invalid characters.
                        // These calculations are necessary because the declaration the effect of pasting
                        // the current clipboard text is done later after this handler terminates.
                        int selectionStart = tbxProjectName.SelectionStart;
                        int selectionLength = tbxProjectName.SelectionLength;
                        int caretIndex = tbxProjectName.CaretIndex;

                        // temp is the current text with the selection removed; temp2 inserts the
                        // cleaned text at the caret. For example, "Case" with the caret at 4 and
                        // clipboard "1:2" gives the cleaned text "12" and the result "Case12".
                        string temp = tbxProjectName.Text.Substring(0, selectionStart);
                        temp += tbxProjectName.Text.Substring(selectionStart + selectionLength);
                        string temp2 = temp.Substring(0, tbxProjectName.CaretIndex) + modifiedClipboardText;
                        temp2 += temp.Substring(caretIndex);

                        // Insert the filtered and trimmed input into project name entry field.
                        tbxProjectName.Text = temp2.Substring(0, Math.Min(temp2.Length, tbxProjectName.MaxLength));
                        // Places the caret just after the inserted text, at 4 + 2 = 6 in the
                        // example above.
                        tbxProjectName.CaretIndex = caretIndex + modifiedClipboardText.Length;
                    }
                    // Declare the current clipboard text to have been pasted and prevent this effect.
                    e.CancelCommand();
                }
            }
        }

        /// <summary>
        /// A triple click selects the whole text of whichever TextBox raised the event.
        /// </summary>
        private void TextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 3)
                (sender as TextBox).SelectAll();
        }

        /// <summary>
        /// The pasted text replaces the whole notes text rather than being inserted at the caret,
        /// and each "\r\n" becomes a single space, so "a\r\nb" becomes "a b". A lone "\n" is kept
        /// as it is. The default paste is then cancelled.
        /// </summary>
        private void NotesPasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string clipboardText = e.DataObject.GetData(DataFormats.UnicodeText) as string;
                string modifiedClipboardText = clipboardText.Replace("\r\n", " ");

                tbxNotes.Text = modifiedClipboardText;
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Locates the project folder by using Windows explorer
        /// </summary>
        private void LocateInExplorer_Click(object sender, RoutedEventArgs e)
        {
            // Any exception from opening Explorer is shown to the user as a warning instead of
            // being thrown on.
            try
            {
                Helpers.LocateInExplorer(ProjectSettings_VM.Get().ProjectFolderPath);
            }
            catch (Exception ex)
            {
                _mainWindow_VM.MainWindow.ShowMessage(ex.Message, App.Aid4Mail, MessageBoxDlgButtons.OK,
                                                      SystemIcons.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Copies the project folder to the clipboard
        /// </summary>
        private void CopyProjectFolderPath_Click(object sender, RoutedEventArgs e)
        {
            // SetText returns null on success and an error message otherwise; only a message is
            // shown, under the title "Copy error".
            string err = ClipboardHandler.SetText(ProjectSettings_VM.Get().ProjectFolderPath);
            if (err != null)
                _mainWindow_VM.MainWindow.ShowMessage(err, "Copy error", MessageBoxDlgButtons.OK,
                                                      SystemIcons.Warning, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Commits the name when the box loses focus. The text is trimmed, and if it differs from
        /// the stored name it is either restored (when blank) or passed to
        /// CreateOrUpdateProjectName. On success the GUI INI file is saved and the binding source
        /// is updated.
        /// </summary>
        private void TextboxProjectName_LostFocus(object sender, RoutedEventArgs e)
        {
            tbxProjectName.Text = tbxProjectName.Text.Trim();
            if (tbxProjectName.Text != ProjectSettings_VM.Get().Name)
            {
                // An emptied box falls back to the stored name and clears the error, instead of
                // committing an empty name.
                if (tbxProjectName.Text.Trim() == "")
                {
                    // Restore project name
                    tbxProjectName.Text = ProjectSettings_VM.Get().Name;

                    _mainWindow_VM.Project.ProjectNameErrorDescription = "";
                    lblProjectNameErrorDescription.Visibility = Visibility.Hidden;

                    return;
                }

                // If the rename fails, the typed text stays in the box and the rename error is
                // shown; the stored name and the binding source are not touched.
                if (!_mainWindow_VM.Project.CreateOrUpdateProjectName(tbxProjectName.Text))
                {
                    _mainWindow_VM.Project.ProjectNameErrorDescription = App.Localized["msgProjectCouldNotBeRenamed"] ?? "";
                    lblProjectNameErrorDescription.Visibility = Visibility.Visible;
                    e.Handled = false;
                    return;
                }
                else
                {
                    // The GUI INI file is saved only after a successful rename.
                    Gui.Get().SaveGuiIniFile();

                    //  Update the bound textbox explicitly.

                    BindingExpression expression = BindingOperations.GetBindingExpression(tbxProjectName, TextBox.TextProperty);
                    // Pushes the committed name to the bound property explicitly.
                    expression.UpdateSource();

                }
            }
        }

        /// <summary>
        /// Maintains the text in the project name textbox after first UpdateSource()
        /// The other box being typed in, which pushes its text only on losing the focus, pushes it now.
        /// </summary>
        public void UpdateBoundSources()
        {
            if (Keyboard.FocusedElement is TextBox textBox && textBox != tbxProjectName)
                textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            // Trimming comes before the comparison, so "Case1 " matches a stored name of "Case1"
            // and no rename happens.
            tbxProjectName.Text = tbxProjectName.Text.Trim();
            if (tbxProjectName.Text != ProjectSettings_VM.Get().Name)
            {
                if (tbxProjectName.Text.Trim() == "")
                {
                    // Restore project name
                    tbxProjectName.Text = ProjectSettings_VM.Get().Name;

                    _mainWindow_VM.Project.ProjectNameErrorDescription = "";
                    lblProjectNameErrorDescription.Visibility = Visibility.Hidden;

                    return;
                }

                // On failure it returns with the error shown and no save, as the focus-loss path
                // does.
                if (!_mainWindow_VM.Project.CreateOrUpdateProjectName(tbxProjectName.Text))
                {
                    _mainWindow_VM.Project.ProjectNameErrorDescription = App.Localized["msgProjectCouldNotBeRenamed"] ?? "";
                    lblProjectNameErrorDescription.Visibility = Visibility.Visible;
                    return;
                }
                else
                {
                    // As in the focus-loss path, the GUI INI file is saved before the name is
                    // pushed to the bound property.
                    Gui.Get().SaveGuiIniFile();

                    //  Update the bound textbox explicitly.
                    BindingExpression expression = BindingOperations.GetBindingExpression(tbxProjectName, TextBox.TextProperty);
                    expression.UpdateSource();
                }
            }
        }

        /// <summary>
        /// A typed character is blocked when it contains any non-digit, so only 0 to 9 reach the
        /// start number box.
        /// </summary>
        private void TbxStartNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsBatesValid(e.Text);
        }

        /// <summary>
        /// A paste with no string data is cancelled. A string paste is cancelled as a whole if any
        /// character is not a digit, so "12a" inserts nothing and "120" is pasted normally.
        /// </summary>
        private void NumericPasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                var text = (string)e.DataObject.GetData(typeof(string));
                if (!IsBatesValid(text))
                    e.CancelCommand();
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Any click on a permission check box refreshes the encryption error label.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckPasswords();
        }

        /// <summary>
        /// Each change to a password box refreshes the label, so it hides as soon as a password is
        /// typed.
        /// </summary>
        private void TbxPassword_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckPasswords();
        }

        /// <summary>
        /// Returns true when all three permissions are checked, since there is nothing to restrict,
        /// or when at least one password box is non-empty. It returns false only when some
        /// permission is unchecked and both passwords are empty. For example, copying unchecked
        /// with an owner password "x" passes, while copying unchecked with no passwords fails.
        /// </summary>
        private bool CheckPasswords()
        {
            if((chbxAllowPrinting.IsChecked==true) && (chbxAllowCopying.IsChecked == true) && (chbxAllowEditing.IsChecked == true))
            {
                lblEncryptError.Visibility = Visibility.Hidden;
                return true;
            }  

            if (tbxOwnerPassword.Text == "" && tbxboxUserPassword.Text == "")
            {
                // Scrolls to the label only when it first becomes visible, so each later keystroke
                // or click does not scroll the view again.
                if (lblEncryptError.Visibility != Visibility.Visible)
                {
                    lblEncryptError.Visibility = Visibility.Visible;
                    svPdfProjectSettingsPage.ScrollToEnd();
                }

                return false;
            }
            
            lblEncryptError.Visibility = Visibility.Hidden;
            return true;
        }

        /// <summary>
        /// Does nothing when no session is selected; otherwise it installs a stemming file into the
        /// user dictionaries folder.
        /// </summary>
        private void InstallStemming_Click(object sender, RoutedEventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null)
                _mainWindow_VM.InstallA4MFileIn(A4MFileType.StemmingFile, App.UserDictionariesFolderPath);
        }

        private void InstallTokenizationFile_Click(object sender, RoutedEventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null)
                _mainWindow_VM.InstallA4MFileIn(A4MFileType.TokenizationFile, App.TokenizationFolderPath);
        }

        /// <summary>
        /// The word list items are KeyValuePair&lt;string, string&gt;, and the Key is joined to the
        /// tokenization folder as a file name. A Key of "words.txt" gives TokenizationFolderPath +
        /// separator + "words.txt", which is opened in the editor.
        /// </summary>
        private void HlkTokenizationFileEdit_Click(object sender, RoutedEventArgs e)
        {
            if (cmbxWordList.SelectedItem != null)
            {
                var wordListItem = (KeyValuePair<string, string>)cmbxWordList.SelectedItem;
                
                var path = App.TokenizationFolderPath + System.IO.Path.DirectorySeparatorChar + wordListItem.Key;

                _mainWindow_VM.OpenA4MEditor(A4MFileType.TokenizationFile, path);
            }
        }

        /// <summary>
        /// Opens the tokenization editor without a path.
        /// </summary>
        private void HlkTokenizationFileAdd_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.OpenA4MEditor(A4MFileType.TokenizationFile);
        }

        /// <summary>
        /// Only the items "Import" and "Remove" trigger an action; any other selection is ignored.
        /// </summary>
        private void FSPopup_MoreTokenizationFile_SelectionChanged(object sender, EventArgs e)
        {
            if (FSPopup_MoreTokenizationFile.SelectedItem == "Import")
                _mainWindow_VM.InstallA4MFileIn(A4MFileType.TokenizationFile, App.TokenizationFolderPath);

            else if (FSPopup_MoreTokenizationFile.SelectedItem == "Remove")
                _mainWindow_VM.DeleteA4MFile(A4MFileType.TokenizationFile);
        }

        private void CmbxWordList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The Edit link is disabled while the first word list entry, at index 0, is selected.
            hlkTokenizationFileEdit.IsEnabled = cmbxWordList.SelectedIndex != 0;
        }

        private void TabItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as TabItem).IsSelected && !(bool)e.NewValue) // When current View disappears, set active view back to first item.
                tbcProjectSettingsPage.SelectedIndex = 0;
        }

        private void ClearTextBox(TextBox textBox)
        {
            textBox.SelectAll(); textBox.SelectedText = ""; textBox.Focus();
        }

        /// <summary>
        /// Marks that the mouse press began on this link; PrefixBatesTokens_Click opens the popup
        /// only after such a press.
        /// </summary>
        private void PrefixBatesTokens_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            prefixBatesTokens_IsActive = true;
        }

        /// <summary>
        /// Consumes the flag before opening, so each mouse press opens the popup at most once.
        /// </summary>
        private void PrefixBatesTokens_Click(object sender, RoutedEventArgs e)
        {
            if (prefixBatesTokens_IsActive)
            {
                prefixBatesTokens_IsActive = false;
                Popup_PrefixBatesTokens.IsOpen = true;
            }
        }

        private void SuffixBatesTokens_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            suffixBatesTokens_IsActive = true;
        }

        private void SuffixBatesTokens_Click(object sender, RoutedEventArgs e)
        {
            if (suffixBatesTokens_IsActive)
            {
                suffixBatesTokens_IsActive = false;
                Popup_SuffixBatesTokens.IsOpen = true;
            }
        }

        private void PdfAuthorTokens_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            pdfAuthorTokens_IsActive = true;
        }

        private void PdfAuthorTokens_Click(object sender, RoutedEventArgs e)
        {
            if (pdfAuthorTokens_IsActive)
            {
                pdfAuthorTokens_IsActive = false;
                Popup_PdfAuthorTokens.IsOpen = true;
            }
        }

        private void PdfTitleTokens_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            pdfTitleTokens_IsActive = true;
        }

        private void PdfTitleTokens_Click(object sender, RoutedEventArgs e)
        {
            if (pdfTitleTokens_IsActive)
            {
                pdfTitleTokens_IsActive = false;
                Popup_PdfTitleTokens.IsOpen = true;
            }
        }

        private void PdfSubjectTokens_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            pdfSubjectTokens_IsActive = true;
        }

        private void PdfSubjectTokens_Click(object sender, RoutedEventArgs e)
        {
            if (pdfSubjectTokens_IsActive)
            {
                pdfSubjectTokens_IsActive = false;
                Popup_PdfSubjectTokens.IsOpen = true;
            }
        }

        private void PdfKeywordsTokens_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            pdfKeywordsTokens_IsActive = true;
        }

        private void PdfKeywordsTokens_Click(object sender, RoutedEventArgs e)
        {
            if (pdfKeywordsTokens_IsActive)
            {
                pdfKeywordsTokens_IsActive = false;
                Popup_PdfKeywordsTokens.IsOpen = true;
            }
        }

        private void HeaderTextLeftTokens_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            headerTextLeftTokens_IsActive = true;
        }

        private void HeaderTextLeftTokens_Click(object sender, RoutedEventArgs e)
        {
            if (headerTextLeftTokens_IsActive)
            {
                headerTextLeftTokens_IsActive = false;
                Popup_HeaderTextLeftTokens.IsOpen = true;
            }
        }

        private void HeaderTextRightTokens_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            headerTextRightTokens_IsActive = true;
        }

        private void HeaderTextRightTokens_Click(object sender, RoutedEventArgs e)
        {
            if (headerTextRightTokens_IsActive)
            {
                headerTextRightTokens_IsActive = false;
                Popup_HeaderTextRightTokens.IsOpen = true;
            }
        }

        private void FooterTextLeftTokens_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            footerTextLeftTokens_IsActive = true;
        }

        private void FooterTextLeftTokens_Click(object sender, RoutedEventArgs e)
        {
            if (footerTextLeftTokens_IsActive)
            {
                footerTextLeftTokens_IsActive = false;
                Popup_FooterTextLeftTokens.IsOpen = true;
            }
        }

        private void FooterTextRightTokens_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            footerTextRightTokens_IsActive = true;
        }

        private void FooterTextRightTokens_Click(object sender, RoutedEventArgs e)
        {
            if (footerTextRightTokens_IsActive)
            {
                footerTextRightTokens_IsActive = false;
                Popup_FooterTextRightTokens.IsOpen = true;
            }
        }

        /// <summary>
        /// Each popup selection handler inserts the chosen token into the text box paired with that
        /// popup through InsertTemplateToken.
        /// </summary>
        private void Popup_PrefixBatesTokens_SelectionChanged(object sender, System.EventArgs e)
        {
            InsertTemplateToken(Popup_PrefixBatesTokens.SelectedItem, TbxPrefixBatesTokens);
        }

        private void Popup_SuffixBatesTokens_SelectionChanged(object sender, System.EventArgs e)
        {
            InsertTemplateToken(Popup_SuffixBatesTokens.SelectedItem, TbxSuffixBatesTokens);
        }

        

        private void Popup_PdfAuthorTokens_SelectionChanged(object sender, EventArgs e)
        {
            InsertTemplateToken(Popup_PdfAuthorTokens.SelectedItem, TbxPdfAuthor);
        }

        private void Popup_PdfTitleTokens_SelectionChanged(object sender, EventArgs e)
        {
            InsertTemplateToken(Popup_PdfTitleTokens.SelectedItem, TbxPdfTitle);
        }

        private void Popup_PdfSubjectTokens_SelectionChanged(object sender, EventArgs e)
        {
            InsertTemplateToken(Popup_PdfSubjectTokens.SelectedItem, TbxPdfSubject);
        }

        private void Popup_PdfKeywordsTokens_SelectionChanged(object sender, EventArgs e)
        {
            InsertTemplateToken(Popup_PdfKeywordsTokens.SelectedItem, TbxPdfKeywords); 
        }

        private void Popup_HeaderTextLeftTokens_SelectionChanged(object sender, EventArgs e)
        {
            InsertTemplateToken(Popup_HeaderTextLeftTokens.SelectedItem, TbxHeaderTextLeft); 
        }

        private void Popup_HeaderTextRightTokens_SelectionChanged(object sender, EventArgs e)
        {
           InsertTemplateToken(Popup_HeaderTextRightTokens.SelectedItem, TbxHeaderTextRight);
        }

        private void Popup_FooterTextLeftTokens_SelectionChanged(object sender, EventArgs e)
        {
            InsertTemplateToken(Popup_FooterTextLeftTokens.SelectedItem, TbxFooterTextLeft);
        }

        private void Popup_FooterTextRightTokens_SelectionChanged(object sender, EventArgs e)
        {
            InsertTemplateToken(Popup_FooterTextRightTokens.SelectedItem, TbxFooterTextRight);
        }


        /// <summary>
        /// Replaces the current selection with the token, or inserts it at the caret when nothing
        /// is selected. WPF leaves the inserted text selected, so adding its length to CaretIndex
        /// moves the caret past the token and clears the selection. For example, "AB" with the
        /// caret at 1 and a three-character token gives "A" + token + "B" with the caret at 4.
        /// Focus is then returned to the box.
        /// </summary>
        private void InsertTemplateToken(string token, TextBox textBox)
        {
            textBox.SelectedText = token;
            textBox.CaretIndex = textBox.CaretIndex + textBox.SelectedText.Length;
            textBox.Focus();
        }
    }
}
