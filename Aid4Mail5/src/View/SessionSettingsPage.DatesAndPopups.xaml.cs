/*
 * Handles the session settings page's input events and hands most decisions to the main window
 * view model and its selected session. Typing in target boxes clears that field's error on the
 * session, and paired check boxes keep dependent settings consistent. Popup menus return a plain
 * string that is matched against fixed labels to choose an action. Date boxes are checked against
 * year, year-month or full-date patterns. The token buttons open their popups only when a mouse
 * press was recorded in a flag first; the chosen token is then written into the template box at
 * the caret.
 */
using Aid4Mail5.Controls;
using Aid4Mail5.Model;
using Aid4Mail5.Tools;
using Aid4Mail5.ViewModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Path = System.IO.Path;


namespace Aid4Mail5.View
{
    /// <summary>
    /// Interaction logic for SessionSettingsPage.xaml
    /// </summary>
    public partial class SessionSettingsPage : Page
    {
        /// <summary>
        /// Re-runs the start-readiness check as the user edits the target location, but not for key
        /// releases that cannot have changed the text.
        /// </summary>
        private void TbxTargetMailLocation_KeyUp(object sender, KeyEventArgs e)
        {
            // Releasing a Ctrl key on its own is not an edit, so nothing is rechecked.
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl) return;
            // Ctrl+C only copies, so the text is unchanged and the check is skipped.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                if (e.Key == Key.C) return;
            // While the console is running, Ctrl+X and Ctrl+V are also skipped, so cut and paste
            // do not trigger the readiness check during that time.
            if (_mainWindow_VM.SelectedSession.IsConsoleRunning)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    if (e.Key == Key.X) return;
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    if (e.Key == Key.V) return;
            }
            RemoveTargetMailLocationErrorDescription();
            // The live box text is passed in directly; UpdateBoundSources is where this box's
            // binding is pushed to its source explicitly.
            _mainWindow_VM.SelectedSession.CheckIfReadyToStart(null, tbxTargetMailLocation.Text);
        }

        /// <summary>
        /// Only typing clears the PST error; the TextChanged handler below refreshes the links for
        /// every text change, including ones not made at the keyboard.
        /// </summary>
        private void TbxTargetPstFile_KeyUp(object sender, KeyEventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                _mainWindow_VM.SelectedSession.RemoveTargetPstFileErrorDescription();
                _mainWindow_VM.SelectedSession.Update_PasswordTargetPstFileLink();
            }
        }

        /// <summary>
        /// Runs for any change to the text, so both links follow the box content even when the user
        /// did not type it.
        /// </summary>
        private void TbxTargetPstFile_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                _mainWindow_VM.SelectedSession.Update_PasswordTargetPstFileLink();
                _mainWindow_VM.SelectedSession.Update_SelectTargetMailLocationLink();
            }
        }

        private void TbxTargetFolderPathTemplate_KeyUp(object sender, KeyEventArgs e)
        {
            _mainWindow_VM.SelectedSession?.RemoveTargetFolderPathTemplateErrorDescription();
        }

        private void TbxTargetFileNameTemplate_TextChanged(object sender, TextChangedEventArgs e)
        {
            _mainWindow_VM.SelectedSession?.RemoveTargetFileNameTemplateErrorDescription();
        }

        /// <summary>
        /// The edit link is enabled for any entry but the first. The field's error is cleared on
        /// every selection change.
        /// </summary>
        private void CmbxTargetFieldsFileName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            hlkEditTargetEmailFieldList.IsEnabled = cmbxTargetFieldsFileName.SelectedIndex != 0;
            _mainWindow_VM.SelectedSession?.RemoveTargetFieldsFileNameErrorDescription();
        }

        public void ShowSelectedFoldersLabel(bool show)
        {
            lblSelectedFoldersLabel.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void PwdSourcePassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Only the length of the secure password is read, so the placeholder shows while the
            // box is empty without the text being read as a plain string.
            tbxSourcePassword_placeholder.Visibility = pwdSourcePassword.SecurePassword.Length > 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Commits pending edits from the page into the session. A non-empty ValidatedName becomes
        /// Name unless another session, identified by DisplayIndex, already uses it. Otherwise
        /// ValidatedName is set back to Name and the name error is cleared. Example: Name "A",
        /// ValidatedName "B", and "B" already used elsewhere: ValidatedName returns to "A".
        /// </summary>
        public void UpdateBoundSources()
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                // An empty validated name is never committed; it is reverted like a duplicate one.
                if (!String.IsNullOrEmpty(_mainWindow_VM.SelectedSession.ValidatedName))
                {
                    if (!_mainWindow_VM.Project.IsSessionNameAlreadyExists(_mainWindow_VM.SelectedSession.DisplayIndex, _mainWindow_VM.SelectedSession.ValidatedName))
                    {
                        _mainWindow_VM.SelectedSession.Name = _mainWindow_VM.SelectedSession.ValidatedName;
                    }
                    else
                    {
                        _mainWindow_VM.SelectedSession.ValidatedName = _mainWindow_VM.SelectedSession.Name;
                        _mainWindow_VM.SelectedSession.RemoveSessionNameErrorDescription();
                    }
                }
                else
                {
                    _mainWindow_VM.SelectedSession.ValidatedName = _mainWindow_VM.SelectedSession.Name;
                    _mainWindow_VM.SelectedSession.RemoveSessionNameErrorDescription();
                }

                // For this one source format, and only while the settings page is selected, the
                // password is copied over by hand. A WPF PasswordBox's Password is not a
                // dependency property and cannot be data-bound.
                if (_mainWindow_VM.SelectedSession.SessionSettings.SourceMailFormat == MailFormat.Proofpoint && _mainWindow_VM.IsSessionSettingsPageSelected)
                {
                    _mainWindow_VM.SetSourceZipPassword(pwdSourcePassword.Password);
                }
            }
            // These three boxes have their bindings pushed explicitly, so their current text
            // reaches the model without waiting for the binding's own update trigger.
            tbxSourceMailLocation.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbxTargetMailLocation.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            tbxTargetCloudAttachmentLocation.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        private void PwdSourcePassword_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the password box from the stored settings once it loads, since it has no
            // binding that could do this.
            pwdSourcePassword.Password = _mainWindow_VM.SelectedSession?.SessionSettings.SourceZipPassword;
        }

        /// <summary>
        /// Checking the download option pre-fills the target section of the session settings.
        /// </summary>
        private void ChbxSourceMimecastDownload_Checked(object sender, RoutedEventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                _mainWindow_VM.SelectedSession.SessionSettings.PreFillTargetSection();
            }
        }

        /// <summary>
        /// Incremental processing needs saved incremental data. Turning it on also turns on saving,
        /// and the Unchecked handler below turns processing off when saving is unchecked.
        /// </summary>
        private void ChxIncrementalProcessing_Checked(object sender, RoutedEventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                _mainWindow_VM.SelectedSession.SessionSettings.SaveIncrementalData = true;
            }
        }

        private void ChbxSaveIncrementalData_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                _mainWindow_VM.SelectedSession.SessionSettings.IncrementalProcessing = false;
            }
        }

        /// <summary>
        /// Searching file metadata or searching inside containers both turn on attachment
        /// searching. Unchecking attachment search turns both of them off again.
        /// </summary>
        private void ChxSearchFileMetadata_Checked(object sender, RoutedEventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                _mainWindow_VM.SelectedSession.SessionSettings.SearchAttachments = true;
            }
        }

        private void ChxSearchInContainers_Checked(object sender, RoutedEventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                _mainWindow_VM.SelectedSession.SessionSettings.SearchAttachments = true;
            }
        }


        private void ChxSearchAttachments_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                _mainWindow_VM.SelectedSession.SessionSettings.SearchInContainers = false;
                _mainWindow_VM.SelectedSession.SessionSettings.SearchFileMetadata = false;
            }
        }

        /// <summary>
        /// SelectedItem is compared as a string, so the match is by value and must equal the label
        /// exactly, including the single ellipsis character. Any other choice is treated as a file.
        /// </summary>
        private void FSPopup_SelectSourceFolderOrFile_SelectionChanged(object sender, EventArgs e)
        {
            if (FSPopup_SelectSourceFolderOrFile.SelectedItem == "Folder…")
            {
                _mainWindow_VM.SelectSourceMailFolderLocation(tbxSourceMailLocation.Text);
            }
            else
            {
                _mainWindow_VM.SelectSourceMailFileLocation(tbxSourceMailLocation.Text);
            }
        }

        /// <summary>
        /// Acts on the three known labels and ignores any other. Remove passes true here and false
        /// in the target handler below, and Revalidate uses isSource to pick the side.
        /// </summary>
        private void FSPopup_MoreSourceEmailAddress_SelectionChanged(object sender, EventArgs e)
        {
            if (FSPopup_MoreSourceEmailAddress.SelectedItem == "Import")
            {
                _mainWindow_VM.ImportSourceA4MFile();
            }
            else if (FSPopup_MoreSourceEmailAddress.SelectedItem == "Remove")
            {
                DeleteOAuthTokenFile(true);
            }
            else if (FSPopup_MoreSourceEmailAddress.SelectedItem == "Revalidate")
            {
                _mainWindow_VM.AddEmailAddress(isSource: true, revalidate: true);
            }
        }

        /// <summary>
        /// Mirrors the source handler, with false and isSource: false for the target side.
        /// </summary>
        private void FSPopup_MoreTargetEmailAddress_SelectionChanged(object sender, EventArgs e)
        {
            if (FSPopup_MoreTargetEmailAddress.SelectedItem == "Import")
            {
                _mainWindow_VM.ImportTargetA4MFile();
            }
            else if (FSPopup_MoreTargetEmailAddress.SelectedItem == "Remove")
            {
                DeleteOAuthTokenFile(false);
            }
            else if (FSPopup_MoreTargetEmailAddress.SelectedItem == "Revalidate")
            {
                _mainWindow_VM.AddEmailAddress(isSource: false, revalidate: true);
            }
        }

        /// <summary>
        /// Only Import and Remove exist for IMAP token files; the source handler passes true to
        /// DeleteImapFile and the target handler passes false.
        /// </summary>
        private void FSPopup_MoreSourceIMAPTokenFile_SelectionChanged(object sender, EventArgs e)
        {
            if (FSPopup_MoreSourceIMAPTokenFile.SelectedItem == "Import")
            {
                _mainWindow_VM.ImportSourceA4MFile();
            }
            else if (FSPopup_MoreSourceIMAPTokenFile.SelectedItem == "Remove")
            {
                DeleteImapFile(true);
            }
        }

        private void FSPopup_MoreTargetIMAPTokenFile_SelectionChanged(object sender, EventArgs e)
        {
            if (FSPopup_MoreTargetIMAPTokenFile.SelectedItem == "Import")
            {
                _mainWindow_VM.ImportTargetA4MFile();
            }
            else if (FSPopup_MoreTargetIMAPTokenFile.SelectedItem == "Remove")
            {
                DeleteImapFile(false);
            }
        }

        /// <summary>
        /// The raw label is stored for display. The Tokenization flag is true only when the label
        /// equals the enum member name returned by TokenizationMode.On.ToString(); any other label
        /// gives false.
        /// </summary>
        private void FSPopup_SelectTokenization_BS_SelectionChanged(object sender, EventArgs e)
        {
            _mainWindow_VM.SelectedSession.SessionSettings.TokenizationLabel = FSPopup_SelectTokenization_BS.SelectedItem;
            _mainWindow_VM.SelectedSession.SessionSettings.Tokenization = FSPopup_SelectTokenization_BS.SelectedItem == ViewModel.TokenizationMode.On.ToString() ? true : false;
        }

        /// <summary>
        /// SmartCaseDetection is true only when the label equals the text of CaseDetection.Auto.
        /// The label itself is stored unchanged.
        /// </summary>
        private void FSPopup_CaseDetection_BS_SelectionChanged(object sender, EventArgs e)
        {
            _mainWindow_VM.SelectedSession.SessionSettings.SmartCaseDetection = FSPopup_CaseDetection_BS.SelectedItem == ViewModel.CaseDetection.Auto.ToString() ? true : false;
            _mainWindow_VM.SelectedSession.SessionSettings.CaseDetectionLabel = FSPopup_CaseDetection_BS.SelectedItem;
        }

        /// <summary>
        /// Same logic as the _BS tokenization popup, applied to the same two settings, so either
        /// popup drives the session.
        /// </summary>
        private void FSPopup_SelectTokenization_SelectionChanged(object sender, EventArgs e)
        {
            _mainWindow_VM.SelectedSession.SessionSettings.TokenizationLabel = FSPopup_SelectTokenization.SelectedItem;
            _mainWindow_VM.SelectedSession.SessionSettings.Tokenization = FSPopup_SelectTokenization.SelectedItem == ViewModel.TokenizationMode.On.ToString() ? true : false;
        }

        /// <summary>
        /// Same logic as the _BS case-detection popup, writing the same two settings.
        /// </summary>
        private void FSPopup_CaseDetection_SelectionChanged(object sender, EventArgs e)
        {
            _mainWindow_VM.SelectedSession.SessionSettings.SmartCaseDetection = FSPopup_CaseDetection.SelectedItem == ViewModel.CaseDetection.Auto.ToString() ? true : false;
            _mainWindow_VM.SelectedSession.SessionSettings.CaseDetectionLabel = FSPopup_CaseDetection.SelectedItem;
        }

        /// <summary>
        /// Same dispatch as the source folder/file popup: only the exact "Folder…" label picks a
        /// folder, and anything else picks a file.
        /// </summary>
        private void FSPopup_SelectTargetFolderOrFile_SelectionChanged(object sender, EventArgs e)
        {
            if (FSPopup_SelectTargetFolderOrFile.SelectedItem == "Folder…")
            {
                _mainWindow_VM.SelectTargetMailFolderLocation(tbxTargetMailLocation.Text);
            }
            else
            {
                _mainWindow_VM.SelectTargetMailFileLocation(tbxTargetMailLocation.Text);
            }
        }

        /// <summary>
        /// Both handlers run App.DoEvents and then reload the source folder tree, so toggling
        /// either option rebuilds the tree.
        /// </summary>
        private void ChbxIncludeHiddenFolders_Click(object sender, RoutedEventArgs e)
        {
            App.DoEvents();
            _mainWindow_VM.SelectedSession.ReloadSourceFolderTree_V();
        }
        private void ChbxMapiOpenRemoteStore_Click(object sender, RoutedEventArgs e)
        {
            App.DoEvents();
            _mainWindow_VM.SelectedSession.ReloadSourceFolderTree_V();
        }

        /// <summary>
        /// Sets Handled to block any typed text that the validator rejects as not being digits or
        /// the hyphen.
        /// </summary>
        private void TbxDate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !Validator.IsIntegerOrAdditionalChars(e.Text, "-");
        }

        /// <summary>
        /// Validates the trimmed specific date against the patterns yyyy, yyyy-MM and yyyy-MM-dd,
        /// for example "2021", "2021-05" or "2021-05-17".
        /// </summary>
        private void CheckNativeDate()
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                if (!Validator.IsValidDate(tbxNativeDate.Text.Trim(), new string[] { "yyyy", "yyyy-MM", "yyyy-MM-dd" }, true))
                {
                    // The error text is stored on the session whatever mode is selected. The label
                    // is shown only while the specific-date option is checked.
                    _mainWindow_VM.SelectedSession.NativeDateErrorDescription = "Invalid date or format";
                    lblNativeDateErrorDescription.Visibility = rbtnNativeSpecificDate.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    _mainWindow_VM.SelectedSession.NativeDateErrorDescription = "";
                    lblNativeDateErrorDescription.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void TbxNativeDate_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            CheckNativeDate();
        }

        /// <summary>
        /// Same check for the range start. Its label is shown only while the date range option is
        /// checked.
        /// </summary>
        private void CheckNativeDateFrom()
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                if (!Validator.IsValidDate(tbxNativeDateFrom.Text.Trim(), new string[] { "yyyy", "yyyy-MM", "yyyy-MM-dd" }, true))
                {
                    _mainWindow_VM.SelectedSession.NativeDateFromErrorDescription = "Invalid date or format";
                    lblNativeDateFromErrorDescription.Visibility = rbtnNativeDateRange.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    _mainWindow_VM.SelectedSession.NativeDateFromErrorDescription = "";
                    lblNativeDateFromErrorDescription.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void TbxNativeDateFrom_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            CheckNativeDateFrom();
        }

        /// <summary>
        /// Same check for the range end, also tied to the date range option.
        /// </summary>
        private void CheckNativeDateTo()
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                if (!Validator.IsValidDate(tbxNativeDateTo.Text.Trim(), new string[] { "yyyy", "yyyy-MM", "yyyy-MM-dd" }, true))
                {
                    _mainWindow_VM.SelectedSession.NativeDateToErrorDescription = "Invalid date or format";
                    lblNativeDateToErrorDescription.Visibility = rbtnNativeDateRange.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    _mainWindow_VM.SelectedSession.NativeDateToErrorDescription = "";
                    lblNativeDateToErrorDescription.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void TbxNativeDateTo_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            CheckNativeDateTo();
        }

        /// <summary>
        /// Runs whenever the native date box changes visibility, which happens as the user switches
        /// between a single date and a range. It re-checks the single date and the range start; the
        /// range end is not re-checked here.
        /// </summary>
        private void TbxNativeDate_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CheckNativeDate();
            CheckNativeDateFrom();

            // A valid value is carried over into an empty box of the newly chosen mode. Example:
            // range start "2020-01" with an empty single-date box copies "2020-01" when switching
            // to a single date. A box that already has text is never overwritten.
            if (rbtnNativeSpecificDate.IsChecked == true)
            {
                // This carry-over check uses the untrimmed text and passes false as the last
                // argument, unlike the keystroke checks, which pass true.
                if (Validator.IsValidDate(tbxNativeDateFrom.Text, new string[] { "yyyy", "yyyy-MM", "yyyy-MM-dd" }, false) && String.IsNullOrWhiteSpace(tbxNativeDate.Text))
                {
                    tbxNativeDate.Text = tbxNativeDateFrom.Text;
                }
                // Focus goes to whichever box belongs to the checked mode, so the user can type
                // into it at once.
                _mainWindow_VM.SessionSettingsPage.tbxNativeDate.Focus();
            }
            else
            {
                if (Validator.IsValidDate(tbxNativeDate.Text, new string[] { "yyyy", "yyyy-MM", "yyyy-MM-dd" }, false) && String.IsNullOrWhiteSpace(tbxNativeDateFrom.Text))
                {
                    tbxNativeDateFrom.Text = tbxNativeDate.Text;
                }
                _mainWindow_VM.SessionSettingsPage.tbxNativeDateFrom.Focus();
            }
        }

        /// <summary>
        /// Same validation as CheckNativeDate, for the second date filter. Its error label depends
        /// on rbtnSpecificDate.
        /// </summary>
        private void CheckDate()
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                if (!Validator.IsValidDate(tbxDate.Text.Trim(), new string[] { "yyyy", "yyyy-MM", "yyyy-MM-dd" }, true))
                {
                    _mainWindow_VM.SelectedSession.DateErrorDescription = "Invalid date or format";
                    lblDateErrorDescription.Visibility = rbtnSpecificDate.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    _mainWindow_VM.SelectedSession.DateErrorDescription = "";
                    lblDateErrorDescription.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void TbxDate_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            CheckDate();
        }

        /// <summary>
        /// Range start for the second filter; its label is shown only while rbtnDateRange is
        /// checked.
        /// </summary>
        private void CheckDateFrom()
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                if (!Validator.IsValidDate(tbxDateFrom.Text.Trim(), new string[] { "yyyy", "yyyy-MM", "yyyy-MM-dd" }, true))
                {
                    _mainWindow_VM.SelectedSession.DateFromErrorDescription = "Invalid date or format";
                    lblDateFromErrorDescription.Visibility = rbtnDateRange.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    _mainWindow_VM.SelectedSession.DateFromErrorDescription = "";
                    lblDateFromErrorDescription.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void TbxDateFrom_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            CheckDateFrom();
        }

        /// <summary>
        /// Range end for the second filter, also tied to rbtnDateRange.
        /// </summary>
        private void CheckDateTo()
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                if (!Validator.IsValidDate(tbxDateTo.Text.Trim(), new string[] { "yyyy", "yyyy-MM", "yyyy-MM-dd" }, true))
                {
                    _mainWindow_VM.SelectedSession.DateToErrorDescription = "Invalid date or format";
                    lblDateToErrorDescription.Visibility = rbtnDateRange.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    _mainWindow_VM.SelectedSession.DateToErrorDescription = "";
                    lblDateToErrorDescription.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void TbxDateTo_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            CheckDateTo();
        }

        /// <summary>
        /// Same mode-switch logic as TbxNativeDate_IsVisibleChanged, applied to the second filter's
        /// boxes: re-check, copy a valid value into an empty box, then focus.
        /// </summary>
        private void TbxDate_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CheckDate();
            CheckDateFrom();

            if (rbtnSpecificDate.IsChecked == true)
            {
                if (Validator.IsValidDate(tbxDateFrom.Text, new string[] { "yyyy", "yyyy-MM", "yyyy-MM-dd" }, false) && String.IsNullOrWhiteSpace(tbxDate.Text))
                {
                    tbxDate.Text = tbxDateFrom.Text;
                }
                _mainWindow_VM.SessionSettingsPage.tbxDate.Focus();
            }
            else
            {
                if (Validator.IsValidDate(tbxDate.Text, new string[] { "yyyy", "yyyy-MM", "yyyy-MM-dd" }, false) && String.IsNullOrWhiteSpace(tbxDateFrom.Text))
                {
                    tbxDateFrom.Text = tbxDate.Text;
                }
                _mainWindow_VM.SessionSettingsPage.tbxDateFrom.Focus();
            }
        }

        /// <summary>
        /// The combo items are string pairs whose Key is the list's file name. The path is built by
        /// joining the search lists folder, a separator and that name.
        /// </summary>
        private void HlkSearchListEdit_Click(object sender, RoutedEventArgs e)
        {
            if (cmbxSearchList.SelectedItem != null)
            {
                KeyValuePair<string, string> keyVal = (KeyValuePair<string, string>)cmbxSearchList.SelectedItem;
                string a4mPath = App.SearchListsFolderPath + Path.DirectorySeparatorChar + keyVal.Key;
                _mainWindow_VM.OpenA4MEditor(A4MFileManager.A4MFileType.SearchListFile, a4mPath);
            }
        }

        /// <summary>
        /// A null path opens the editor with no existing file, for a new search list.
        /// </summary>
        private void HlkSearchListAdd_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.OpenA4MEditor(A4MFileManager.A4MFileType.SearchListFile, null);
        }

        /// <summary>
        /// As with the field list combo, the first entry leaves the edit link disabled.
        /// </summary>
        private void CmbxSearchList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            hlkSearchListEdit.IsEnabled = cmbxSearchList.SelectedIndex != 0;
        }

        /// <summary>
        /// Import installs the chosen file into the search lists folder; Remove deletes the search
        /// list file through the view model.
        /// </summary>
        private void FSPopup_MoreSearchList_SelectionChanged(object sender, EventArgs e)
        {
            if (FSPopup_MoreSearchList.SelectedItem == "Import")
            {
                _mainWindow_VM.InstallA4MFileIn(A4MFileManager.A4MFileType.SearchListFile, App.SearchListsFolderPath);
            }
            else if (FSPopup_MoreSearchList.SelectedItem == "Remove")
            {
                _mainWindow_VM.DeleteA4MFile(A4MFileManager.A4MFileType.SearchListFile);
            }
        }

        /// <summary>
        /// Modifier and filter scripts are both installed into the user scripts folder; each popup
        /// passes its own file type.
        /// </summary>
        private void FSPopup_MoreModifierScript_SelectionChanged(object sender, EventArgs e)
        {
            if (FSPopup_MoreModifierScript.SelectedItem == "Import")
            {
                _mainWindow_VM.InstallA4MFileIn(A4MFileManager.A4MFileType.ModifierScript, App.UserScriptsFolderPath);
            }
            else if (FSPopup_MoreModifierScript.SelectedItem == "Remove")
            {
                _mainWindow_VM.DeleteA4MFile(A4MFileManager.A4MFileType.ModifierScript);
            }
        }

        /// <summary>
        /// Unlike the other lists, Import here goes through the general target import rather than
        /// InstallA4MFileIn. Remove deletes the fields file.
        /// </summary>
        private void FSPopup_MoreTargetEmailFieldList_SelectionChanged(object sender, EventArgs e)
        {
            if (FSPopup_MoreTargetEmailFieldList.SelectedItem == "Import")
            {
                _mainWindow_VM.ImportTargetA4MFile();
            }
            else if (FSPopup_MoreTargetEmailFieldList.SelectedItem == "Remove")
            {
                _mainWindow_VM.DeleteA4MFile(A4MFileManager.A4MFileType.FieldsFile);
            }
        }

        private void FSPopup_MoreFilterScript_SelectionChanged(object sender, EventArgs e)
        {
            if (FSPopup_MoreFilterScript.SelectedItem == "Import")
            {
                _mainWindow_VM.InstallA4MFileIn(A4MFileManager.A4MFileType.FilterScript, App.UserScriptsFolderPath);
            }
            else if (FSPopup_MoreFilterScript.SelectedItem == "Remove")
            {
                _mainWindow_VM.DeleteA4MFile(A4MFileManager.A4MFileType.FilterScript);
            }
        }

        /// <summary>
        /// Any mouse-wheel scroll of the page closes the operator submenus of both search boxes.
        /// Using the preview event lets this run before the scroll viewer handles the wheel.
        /// </summary>
        private void svSessionSettingsPage_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            SearchBoxFolder.SearchOperatorSelector.CloseSubmenu();
            SearchBoxItem.SearchOperatorSelector.CloseSubmenu();
        }

        private void FolderStructureTemplate_ClearClick(object sender, RoutedEventArgs e)
        {
            ClearTextBox(tbxTargetFolderPathTemplate);
        }

        private void FileNameTemplate_ClearClick(object sender, RoutedEventArgs e)
        {
            ClearTextBox(tbxTargetFileNameTemplate);
        }

        /// <summary>
        /// Empties the box by replacing its whole selection, then gives it focus so the user can
        /// type straight away.
        /// </summary>
        private void ClearTextBox(TextBox textBox)
        {
            textBox.SelectAll();
            textBox.SelectedText = "";
            textBox.Focus();
        }

        /// <summary>
        /// The flag records that a mouse press reached the button. A Click that comes without one,
        /// such as from the keyboard, does not open the popup.
        /// </summary>
        private void FolderStructureTokens_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _folderStructureTokens_IsActive = true;
        }

        /// <summary>
        /// The flag is cleared when used, so each mouse press allows only one popup opening.
        /// </summary>
        private void FolderStructureTokens_Click(object sender, RoutedEventArgs e)
        {
            if (_folderStructureTokens_IsActive)
            {
                _folderStructureTokens_IsActive = false;
                Popup_FolderStructureTokens.IsOpen = true;
            }
        }

        /// <summary>
        /// After a token is inserted, the folder path template error is cleared, as happens when
        /// typing in that box.
        /// </summary>
        private void Popup_FolderStructureTokens_SelectionChanged(object sender, EventArgs e)
        {
            InsertTemplateToken(Popup_FolderStructureTokens.SelectedItem, tbxTargetFolderPathTemplate);
            _mainWindow_VM.SelectedSession?.RemoveTargetFolderPathTemplateErrorDescription();
        }

        /// <summary>
        /// Same press-then-click gate as the folder structure tokens, using its own flag.
        /// </summary>
        private void FileNameTokens_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _fileNameTokens_IsActive = true;
        }

        private void FileNameTokens_Click(object sender, RoutedEventArgs e)
        {
            if (_fileNameTokens_IsActive)
            {
                _fileNameTokens_IsActive = false;
                Popup_FileNameTokens.IsOpen = true;
            }
        }

        /// <summary>
        /// After a token is inserted, the file name template error is cleared.
        /// </summary>
        private void Popup_FileNameTokens_SelectionChanged(object sender, EventArgs e)
        {
            InsertTemplateToken(Popup_FileNameTokens.SelectedItem, tbxTargetFileNameTemplate);
            _mainWindow_VM.SelectedSession?.RemoveTargetFileNameTemplateErrorDescription();
        }

        /// <summary>
        /// Replaces the current selection with the token, or inserts it at the caret if nothing is
        /// selected. The caret is then moved just past it. Example: with "ab|c" and the caret at 2,
        /// inserting "TOKEN" gives "abTOKENc" and the caret ends at 2 + 5 = 7.
        /// </summary>
        private void InsertTemplateToken(string token, TextBox textBox)
        {
            textBox.SelectedText = token;
            // After SelectedText is set, the selection covers the inserted token and CaretIndex is
            // its start. Adding the selection length puts the caret after the token, and setting
            // CaretIndex also drops the selection.
            textBox.CaretIndex = textBox.CaretIndex + textBox.SelectedText.Length;
            textBox.Focus();
        }
    }
}
