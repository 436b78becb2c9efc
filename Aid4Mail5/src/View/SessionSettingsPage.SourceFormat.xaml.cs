/*
 * Drives the source-format part of the session settings page: it shows and hides panels as the
 * source mail format changes, checks the session name as it is typed, pasted or left, and routes
 * link clicks for IMAP files, email addresses, search boxes and scripts to the main window view
 * model. Most handlers act only when _mainWindow_VM.SelectedSession is set, and they pass the work
 * to that session or its SessionSettings. The session-name handlers share _savSessionName, the
 * last accepted name. PreviewKeyUp shows errors as the user types, LostKeyboardFocus reverts bad
 * input to that saved name, and PreviewTextInput and PasteHandler keep characters matching the
 * invalid-character patterns out. The format handler first resets a fixed set of panels to their
 * defaults, then turns on what the chosen format needs, and pushes the combo value to its binding
 * source inside each branch.
 */
namespace Aid4Mail5.View
{
	using Aid4Mail5.Controls;
	using Aid4Mail5.ViewModel;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Text.RegularExpressions;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;

	public partial class SessionSettingsPage : Page
	{
		/// <summary>
		/// Holding the left Ctrl key opens the source IMAP file from App.ImapFilesFolderPath in
		/// Notepad as raw text; without it, the view model's own editor opens, and true selects the
		/// source side. Only the left Ctrl key is tested, so the right Ctrl key takes the editor
		/// path.
		/// </summary>
		private void EditSourceIMAPTokenFile()
		{
			if (Keyboard.IsKeyDown(Key.LeftCtrl))
			{
				string fileName = App.ImapFilesFolderPath + Path.DirectorySeparatorChar + _mainWindow_VM.SelectedSession.SessionSettings.SourceImapFullFileName;
				Process.Start("notepad.exe", fileName);
			}
			else
			{
				if (_mainWindow_VM.SelectedSession != null)
				{
					_mainWindow_VM.EditImapFile(true);
				}
			}
		}

		/// <summary>
		/// Mirrors the source IMAP edit for the target side: Notepad on the TargetImapFullFileName
		/// when the left Ctrl key is down, otherwise EditImapFile(false).
		/// </summary>
		private void EditTargetFile_Click(object sender, RoutedEventArgs e)
		{
			if (Keyboard.IsKeyDown(Key.LeftCtrl))
			{
				string fileName = App.ImapFilesFolderPath + Path.DirectorySeparatorChar + _mainWindow_VM.SelectedSession.SessionSettings.TargetImapFullFileName;
				Process.Start("notepad.exe", fileName);
			}
			else
			{
				if (_mainWindow_VM.SelectedSession != null)
				{
					_mainWindow_VM.EditImapFile(false);
				}
			}
		}

		/// <summary>
		/// Passes the inverse of the assistant's current open state, so one click opens a closed
		/// assistant and closes an open one.
		/// </summary>
		private void OpenCloseSearchBoxFolderAssistant_Click(object sender, RoutedEventArgs e)
		{
			_mainWindow_VM.OpenSearchBoxFolderAssistant(!SearchBoxFolder.Assistant.IsOpen, true);
		}

		/// <summary>
		/// Clears the folder search box through the page reference the view model holds, not
		/// through this instance's field directly.
		/// </summary>
		private void FolderSearchClear_Click(object sender, RoutedEventArgs e)
		{
			if (_mainWindow_VM.SelectedSession != null)
			{
				_mainWindow_VM.SessionSettingsPage.SearchBoxFolder.Clear();
			}
		}

		/// <summary>
		/// Validation is run by the session settings themselves; typing in the box later turns it
		/// off again (see tbxFolderSearchCriteria_TextChanged).
		/// </summary>
		private void FolderSearchValidate_Click(object sender, RoutedEventArgs e)
		{
			if (_mainWindow_VM.SelectedSession != null)
			{
				_mainWindow_VM.SelectedSession.SessionSettings.ValidateFolderSearchCriteria();
			}
		}

		/// <summary>
		/// Same open/close toggle as the folder assistant, applied to the item search assistant.
		/// </summary>
		private void OpenCloseSearchBoxItemAssistant_Click(object sender, RoutedEventArgs e)
		{
			_mainWindow_VM.OpenSearchBoxItemAssistant(!SearchBoxItem.Assistant.IsOpen, true);
		}

		private void ItemSearchClear_Click(object sender, RoutedEventArgs e)
		{
			if (_mainWindow_VM.SelectedSession != null)
			{
				_mainWindow_VM.SessionSettingsPage.SearchBoxItem.Clear();
			}
		}

		private void ItemSearchValidate_Click(object sender, RoutedEventArgs e)
		{
			if (_mainWindow_VM.SelectedSession != null)
			{
				_mainWindow_VM.SelectedSession.SessionSettings.ValidateItemSearchCriteria();
			}
		}

		/// <summary>
		/// True selects the source side and false the target side, the same meaning the IMAP edit
		/// handlers give the flag.
		/// </summary>
		private void AddSourceImapFile_Click(object sender, RoutedEventArgs e)
		{
			_mainWindow_VM.AddImapFile(true);
		}

		private void AddTargetImapFile_Click(object sender, RoutedEventArgs e)
		{
			_mainWindow_VM.AddImapFile(false);
		}

		/// <summary>
		/// The first argument picks source (true) or target (false); both address handlers pass
		/// false as the second argument.
		/// </summary>
		private void AddSourceEmailAddress_Click(object sender, RoutedEventArgs e)
		{
			_mainWindow_VM.AddEmailAddress(true, false);
		}

		private void AddTargetEmailAddress_Click(object sender, RoutedEventArgs e)
		{
			_mainWindow_VM.AddEmailAddress(false, false);
		}

		/// <summary>
		/// On leaving the box, an empty or duplicate name is rejected: the live error from
		/// PreviewKeyUp is cleared, the last accepted name is restored with the caret at its end,
		/// focus is pulled back and the event is marked handled. Only a name that passes both
		/// checks becomes the new saved name and session name.
		/// </summary>
		private void TbxSessionName_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (_mainWindow_VM.SelectedSession != null)
			{
				//An error message was shown if the textbox became empty and we wanted to create a new session. On MS Windows 10, the showing of this error message
				//made the textbox outline turn blue, as it should appear for a focused control. We had to work around it.

				TextBox tbx = sender as TextBox;
				// Trimming makes a name of only spaces count as empty, so "   " is treated like ""
				// and reverted.
				string tbxContent = tbx.Text.Trim();

				if (tbxContent == "")
				{
					_mainWindow_VM.SelectedSession.RemoveSessionNameErrorDescription();
					tbx.Text = _savSessionName;
					tbx.CaretIndex = _savSessionName.Length;
					tbx.Focus();
					e.Handled = true;

					return;
				}

				// The check receives the session's own DisplayIndex together with the trimmed
				// name.
				if (_mainWindow_VM.Project.IsSessionNameAlreadyExists(_mainWindow_VM.SelectedSession.DisplayIndex, tbxContent))
				{
					_mainWindow_VM.SelectedSession.RemoveSessionNameErrorDescription();
					tbx.Text = _savSessionName;
					tbx.CaretIndex = _savSessionName.Length;
					tbx.Focus();
					e.Handled = true;

					return;
				}

				// The saved name changes only after both checks pass, so a later revert always
				// goes back to the last name that was accepted here.
				_savSessionName = tbxContent;

				if (_mainWindow_VM.SelectedSession != null)
				{
					_mainWindow_VM.SelectedSession.Name = tbxContent;
				}

				// The top bar is refreshed so it shows the new session name.
				_mainWindow_VM.UpdateTopBarMainPage("");
			}
		}

		/// <summary>
		/// A space typed while the caret is at position 0 is swallowed, so typing cannot give the
		/// name a leading space; spaces anywhere else pass through.
		/// </summary>
		private void TbxSessionName_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			TextBox tbx = sender as TextBox;

			if (e.Key == Key.Space && tbx.CaretIndex == 0)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Runs after every key release, so the error text follows the content live. It applies the
		/// same empty and duplicate checks as LostKeyboardFocus but only shows or removes a
		/// message; it never reverts the text. A missing localized string falls back to "".
		/// </summary>
		private void TbxSessionName_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			if (_mainWindow_VM.SelectedSession != null)
			{
				string tbxContent = tbxSessionName.Text.Trim();
				// UpdateBoundSources commits this typed name only if it passes the same checks.
				_mainWindow_VM.SelectedSession.ValidatedName = tbxContent;

				if (tbxContent == "")
				{
					_mainWindow_VM.SelectedSession.ShowSessionNameErrorDescription(App.Localized["msgSessionNameCannotBeEmpty"] ?? "");
					return;
				}

				if (_mainWindow_VM.Project.IsSessionNameAlreadyExists(_mainWindow_VM.SelectedSession.DisplayIndex, tbxContent))
				{
					_mainWindow_VM.SelectedSession.ShowSessionNameErrorDescription(App.Localized["msgSessionNameAlreadyExists"] ?? "");
					return;
				}

				_mainWindow_VM.SelectedSession.RemoveSessionNameErrorDescription();
			}
		}

		/// <summary>
		/// Returns false for null and for any text in which _invalidCharPattern matches anywhere;
		/// otherwise it returns true.
		/// </summary>
		bool ValidateTextInput(string textInput)
		{
			if (textInput == null)
				return false;
			else
				return !Regex.Match(textInput, _invalidCharPattern).Success;
		}

		/// <summary>
		/// Marking the event handled drops the typed text before it reaches the box, and the
		/// warning is shown for each rejected input.
		/// </summary>
		private void TbxSessionName_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			if (!ValidateTextInput(e.Text))
			{
				_mainWindow_VM.MainWindow.ShowMessage(
					App.Localized["msgInvalidCharactersInSessionName_1"] + App.Localized["msgInvalidCharactersInSessionName_2"],
					App.Aid4Mail,
					MessageBoxDlgButtons.OK,
					System.Drawing.SystemIcons.Warning,
					MessageBoxDefaultButton.Button1,
					false,
					null,
					false);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Pasted text is stripped of every match of _invalidCharPatternExtended. When nothing was
		/// removed, the normal paste goes ahead untouched. When something was removed, the handler
		/// builds the new text itself and cancels the built-in paste.
		/// </summary>
		private void PasteHandler(object sender, DataObjectPastingEventArgs e)
		{
			if (e.DataObject.GetDataPresent(typeof(string)))
			{
				string clipboardText = e.DataObject.GetData(DataFormats.UnicodeText) as string;
				string newText = Regex.Replace(clipboardText, _invalidCharPatternExtended, string.Empty);

				// The warning and the manual insert happen only when stripping changed the
				// clipboard text.
				if (newText != clipboardText)
				{
					// Use BeginInvoke to ensure the message box appears after the paste operation
					Dispatcher.BeginInvoke(new Action(() =>
					{
						_mainWindow_VM.MainWindow.ShowMessage(
						App.Localized["msgInvalidCharactersInSessionName_1"] + App.Localized["msgInvalidCharactersInSessionName_2"] + App.Localized["msgInvalidCharacters_3"],
						App.Aid4Mail,
						MessageBoxDlgButtons.OK,
						System.Drawing.SystemIcons.Warning,
						MessageBoxDefaultButton.Button1,
						false,
						null,
						false);
						return;
					}),
					null);

					// The current selection is the text the paste would replace. It is removed
					// first, then the cleaned text is inserted at the selection start. For
					// example, "abcdef" with start 2 and length 2 and a cleaned paste "XY" gives
					// "abef", then "abXYef", with the caret at 4.
					int selIdx = tbxSessionName.SelectionStart;
					int selLen = tbxSessionName.SelectionLength;

					string tbxContent = tbxSessionName.Text.Substring(0, selIdx); ;
					tbxContent += tbxSessionName.Text.Substring(selIdx + selLen);

					string tbxContentWithInsertedPastedData = tbxContent.Substring(0, selIdx) + newText;
					tbxContentWithInsertedPastedData += tbxContent.Substring(selIdx);
					// The result is cut to the box's maximum length, so a long paste keeps only its
					// head; the caret below may then sit past the end of the shortened text.
					tbxSessionName.Text = tbxContentWithInsertedPastedData.Substring(0, Math.Min(tbxContentWithInsertedPastedData.Length, tbxSessionName.MaxLength));

					tbxSessionName.CaretIndex = selIdx + newText.Length;
					// Cancelling stops the built-in paste, which would otherwise insert the
					// uncleaned clipboard text on top of the text just set.
					e.CancelCommand();
				}
			}
		}

		/// <summary>
		/// The script is looked for first in the user scripts folder. If no file exists there, the
		/// path under App.ScriptsFolderPath is used, without checking that it exists.
		/// </summary>
		private void HlkEditFilterScript_Click(object sender, RoutedEventArgs e)
		{
			var fileName = App.UserScriptsFolderPath + Path.DirectorySeparatorChar + _mainWindow_VM.SelectedSession.SessionSettings.ScriptFileFullName;
			if (!File.Exists(fileName))
			{
				fileName = App.ScriptsFolderPath + Path.DirectorySeparatorChar + _mainWindow_VM.SelectedSession.SessionSettings.ScriptFileFullName;
			}

			_mainWindow_VM.OpenA4MEditor(A4MFileManager.A4MFileType.FilterScript, fileName);
		}

		/// <summary>
		/// A null file name opens the editor for a new filter script instead of an existing file.
		/// </summary>
		private void HlkAddFilterScript_Click(object sender, RoutedEventArgs e)
		{
			_mainWindow_VM.OpenA4MEditor(A4MFileManager.A4MFileType.FilterScript, null);
		}

		/// <summary>
		/// Uses the same user-folder-first lookup as the filter script edit, applied to
		/// ModifierScriptFullName.
		/// </summary>
		private void HlkEditModifierScript_Click(object sender, RoutedEventArgs e)
		{
			var fileName = App.UserScriptsFolderPath + Path.DirectorySeparatorChar + _mainWindow_VM.SelectedSession.SessionSettings.ModifierScriptFullName;
			if (!File.Exists(fileName))
			{
				fileName = App.ScriptsFolderPath + Path.DirectorySeparatorChar + _mainWindow_VM.SelectedSession.SessionSettings.ModifierScriptFullName;
			}

			_mainWindow_VM.OpenA4MEditor(A4MFileManager.A4MFileType.ModifierScript, fileName);
		}

		private void HlkAddModifierScript_Click(object sender, RoutedEventArgs e)
		{
			_mainWindow_VM.OpenA4MEditor(A4MFileManager.A4MFileType.ModifierScript, null);
		}

		/// <summary>
		/// The edit link is disabled only when index 0 is selected; any other index enables it,
		/// including -1 when nothing is selected.
		/// </summary>
		private void cmbxModifierScript_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			hlkEditModifierScript.IsEnabled = cmbxModifierScript.SelectedIndex != 0;
		}

		private void cmbxFilterScript_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			hlkEditFilterScript.IsEnabled = cmbxFilterScript.SelectedIndex != 0;
		}

		/// <summary>
		/// Any edit to the criteria turns off the earlier validation result, so an old "valid"
		/// state never stays on changed text. The link states are then refreshed using whether the
		/// assistant is open.
		/// </summary>
		private void tbxFolderSearchCriteria_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (_mainWindow_VM.SelectedSession != null)
			{
				_mainWindow_VM.SelectedSession.SessionSettings.TurnOffFolderSearchCriteriaValidation();
				_mainWindow_VM.SelectedSession.Update_EnableFolderSearchLinks(SearchBoxFolder.Assistant.IsOpen);
			}
		}

		private void tbxItemSearchCriteria_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (_mainWindow_VM.SelectedSession != null)
			{
				_mainWindow_VM.SelectedSession.SessionSettings.TurnOffItemSearchCriteriaValidation();
				_mainWindow_VM.SelectedSession.Update_EnableItemSearchLinks(SearchBoxItem.Assistant.IsOpen);
			}
		}

		/// <summary>
		/// A triple click selects the whole text; single and double clicks keep their default
		/// behaviour.
		/// </summary>
		private void TextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ClickCount == 3)
				((TextBox)sender).SelectAll();
		}

		/// <summary>
		/// Reconfigures the source section for the chosen format. While Into_SelectedSessionIndex
		/// is true, the format, location, token-file and IMAP-file errors are left as they are;
		/// otherwise they are cleared first. A null SelectedItem skips all panel work but still
		/// reaches the refresh calls at the end.
		/// </summary>
		private void CbxSourceFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (_mainWindow_VM.SelectedSession != null)
			{
				if (_mainWindow_VM.Into_SelectedSessionIndex == false)
				{
					_mainWindow_VM.SelectedSession.RemoveSourceMailFormatErrorDescription();
					_mainWindow_VM.SelectedSession.RemoveSourceMailLocationErrorDescription();
					_mainWindow_VM.SelectedSession.RemoveSourceOAuthTokenFileErrorDescription();
					_mainWindow_VM.SelectedSession.RemoveSourceImapFileErrorDescription();
				}

				if (((ComboBox)sender).SelectedItem != null)
				{
					// These defaults are set on every change so that panels a previous format
					// turned on do not linger; each branch below turns back on only what its
					// format needs.
					stpSourceHasOutlookOption.Visibility = Visibility.Collapsed;
					stpSourceMimecastDownload.Visibility = Visibility.Collapsed;
					stpSourcePassword.Visibility = Visibility.Collapsed;
					wrpPasswordSourcePstFile.Visibility = Visibility.Collapsed;
					wrpFindSourceMailLocation.Visibility = Visibility.Collapsed;
					lblSourceMailLocation.Content = App.Localized["lblLocation"] ?? "";

					chxSkipUnpurged.Visibility = Visibility.Visible;

					stpTargetCloudAttachmentLocation.Visibility = Visibility.Collapsed;
					_mainWindow_VM.SelectedSession.SessionSettings.ShowMapiOpenRemoteStore = false;

					// The combo items are KeyValuePair<MailFormat, string>; Key is the format and
					// the string is not used here.
					KeyValuePair<MailFormat, string> cbVal = (KeyValuePair<MailFormat, string>)((ComboBox)sender).SelectedItem;

					// Each format remembers its own last location, so switching back to a format
					// restores the path it had.
					_mainWindow_VM.SelectedSession.SessionSettings.SourceMailLocation =
						_mainWindow_VM.SelectedSession.SessionSettings.GetLastSourceMailLocationFromFormat(cbVal.Key);

					// Hidden folders are offered only when the format accepts them and the licence
					// allows it. The MAPI branch later overrides this with the licence flag alone.
					_mainWindow_VM.SelectedSession.SessionSettings.ShowIncludeHiddenFolders =
						MailFormatHelper.AcceptsIncludeHiddenFoldersOption(cbVal.Key) &&
						_mainWindow_VM.A4MLicense.CanShowIncludeHiddenFoldersOption;

					// With no format selected, the whole settings panel is hidden and the folder
					// tree is marked unloaded and reset.
					if (cbVal.Key == MailFormat.None)
					{
						stpSourceSettings.Visibility = Visibility.Collapsed;

						_mainWindow_VM.SelectedSession.IsSourceFolderTreeLoaded = false;
						_mainWindow_VM.SelectedSession.ResetSourceFolderTree();
					}
					else
					{
						stpSourceSettings.Visibility = Visibility.Visible;
						_mainWindow_VM.SelectedSession.UpdateSelectedFoldersLabel();
					}

					// Cloud mailbox formats use the address panel. The compare against
					// SourceMailFormat runs before UpdateSource in both branches. A real change
					// also clears the folder tree and the chosen address, while an unchanged
					// format only pushes the binding.
					if (cbVal.Key == MailFormat.Gmail)
					{
						stpSourceMailLocation.Visibility = Visibility.Collapsed;
						stpSourceMailAddress.Visibility = Visibility.Visible;
						stpSourceIMAP.Visibility = Visibility.Collapsed;
						stpSourceMapiProfile.Visibility = Visibility.Collapsed;

						_mainWindow_VM.SelectedSession.SessionSettings.ShowNativeFilterSection = _mainWindow_VM.A4MLicense.CanShowNativeFilterSection;
						_mainWindow_VM.SelectedSession.SessionSettings.ShowNativeSearchQuery = true;

						if (cbVal.Key != _mainWindow_VM.SelectedSession.SessionSettings.SourceMailFormat)
						{
							cbxSourceFormat.GetBindingExpression(Selector.SelectedValueProperty).UpdateSource();
							_mainWindow_VM.SelectedSession.ClearSourceFolderTree();
							cbxSourceMailAddress.SelectedValue = "(None)";

							_mainWindow_VM.SelectedSession.IsSourceFolderTreeLoaded = false;
							_mainWindow_VM.SelectedSession.ResetSourceFolderTree();
						}
						else
						{
							cbxSourceFormat.GetBindingExpression(Selector.SelectedValueProperty).UpdateSource();
						}

						_mainWindow_VM.RefreshSourceOAuthTokens();
					}
					else if (cbVal.Key == MailFormat.Microsoft365)
					{
						stpSourceMailLocation.Visibility = Visibility.Collapsed;
						stpSourceMailAddress.Visibility = Visibility.Visible;
						stpSourceIMAP.Visibility = Visibility.Collapsed;
						stpSourceMapiProfile.Visibility = Visibility.Collapsed;

						_mainWindow_VM.SelectedSession.SessionSettings.ShowNativeFilterSection = _mainWindow_VM.A4MLicense.CanShowNativeFilterSection;
						_mainWindow_VM.SelectedSession.SessionSettings.ShowNativeSearchQuery = true;

						if (cbVal.Key != _mainWindow_VM.SelectedSession.SessionSettings.SourceMailFormat)
						{
							cbxSourceFormat.GetBindingExpression(Selector.SelectedValueProperty).UpdateSource();
							_mainWindow_VM.SelectedSession.ClearSourceFolderTree();
							cbxSourceMailAddress.SelectedValue = "(None)";

							_mainWindow_VM.SelectedSession.IsSourceFolderTreeLoaded = false;
							_mainWindow_VM.SelectedSession.ResetSourceFolderTree();
						}
						else
						{
							cbxSourceFormat.GetBindingExpression(Selector.SelectedValueProperty).UpdateSource();
						}

						_mainWindow_VM.RefreshSourceOAuthTokens();
					}
					else if (cbVal.Key == MailFormat.IMAP)
					{
						stpSourceMailLocation.Visibility = Visibility.Collapsed;
						stpSourceMailAddress.Visibility = Visibility.Collapsed;
						stpSourceIMAP.Visibility = Visibility.Visible;
						stpSourceMapiProfile.Visibility = Visibility.Collapsed;

						_mainWindow_VM.SelectedSession.SessionSettings.ShowNativeFilterSection = _mainWindow_VM.A4MLicense.CanShowNativeFilterSection;
						_mainWindow_VM.SelectedSession.SessionSettings.ShowNativeSearchQuery = true;

						if (cbVal.Key != _mainWindow_VM.SelectedSession.SessionSettings.SourceMailFormat)
						{
							cbxSourceFormat.GetBindingExpression(Selector.SelectedValueProperty).UpdateSource();
							_mainWindow_VM.SelectedSession.SessionSettings.SourceImapFullFileName = "";
							_mainWindow_VM.SelectedSession.ClearSourceFolderTree();
							cbxSourceImapAddress.SelectedValue = "(None)";

							_mainWindow_VM.SelectedSession.IsSourceFolderTreeLoaded = false;
							_mainWindow_VM.SelectedSession.ResetSourceFolderTree();
						}
						else
						{
							cbxSourceFormat.GetBindingExpression(Selector.SelectedValueProperty).UpdateSource();
						}

						_mainWindow_VM.SelectedSession.Update_EditSourceImapTokenFileLink();
						_mainWindow_VM.RefreshSourceImapFiles();
					}
					else if (cbVal.Key == MailFormat.MAPI)
					{
						stpSourceMailLocation.Visibility = Visibility.Collapsed;
						stpSourceMailAddress.Visibility = Visibility.Collapsed;
						stpSourceIMAP.Visibility = Visibility.Collapsed;
						stpSourceMapiProfile.Visibility = Visibility.Visible;

						chxSkipUnpurged.Visibility = Visibility.Collapsed;

						_mainWindow_VM.SelectedSession.SessionSettings.ShowMapiOpenRemoteStore = true;

						_mainWindow_VM.SelectedSession.SessionSettings.ShowNativeFilterSection = _mainWindow_VM.A4MLicense.CanShowNativeFilterSection;
						_mainWindow_VM.SelectedSession.SessionSettings.ShowNativeSearchQuery = false;
						_mainWindow_VM.SelectedSession.SessionSettings.ShowIncludeHiddenFolders = _mainWindow_VM.A4MLicense.CanShowIncludeHiddenFoldersOption;

						if (cbVal.Key != _mainWindow_VM.SelectedSession.SessionSettings.SourceMailFormat)
						{
							cbxSourceFormat.GetBindingExpression(Selector.SelectedValueProperty).UpdateSource();
							_mainWindow_VM.SelectedSession.SessionSettings.SourceMapiProfile = App.Localized["strDefaultMapiProfile"] ?? "";
							_mainWindow_VM.SelectedSession.SessionSettings.DelayedSourceMapiProfile = App.Localized["strDefaultMapiProfile"] ?? "";

							_mainWindow_VM.SelectedSession.ReloadSourceMapiProfiles();

							_mainWindow_VM.SelectedSession.SessionSettings.SourceMapiStore = App.Localized["strDefaultMapiStore"] ?? "";
							_mainWindow_VM.SelectedSession.SessionSettings.DelayedSourceMapiStore = App.Localized["strDefaultMapiStore"] ?? "";

							_mainWindow_VM.SelectedSession.ReloadSourceMapiStores(true, true, true);

							_mainWindow_VM.SelectedSession.ClearSourceFolderTree();

							_mainWindow_VM.SelectedSession.IsSourceFolderTreeLoaded = false;
							_mainWindow_VM.SelectedSession.ResetSourceFolderTree();

							if (_mainWindow_VM.SelectedSession.SessionSettings.IsChecked_SelectInFolderTree == true)
							{
								_mainWindow_VM.SelectedSession.BuildSourceFolderTree();
							}
						}
						else
						{
							cbxSourceFormat.GetBindingExpression(Selector.SelectedValueProperty).UpdateSource();
						}
					}
					else
					{
						// For this format, the target section is pre-filled only when the target
						// combo is set to None, so a target the user already chose is never
						// overwritten.
						if (cbVal.Key == MailFormat.Proofpoint && cbxTargetFormat.SelectedItem != null)
						{
							if (((KeyValuePair<MailFormat, string>)cbxTargetFormat.SelectedItem).Key == MailFormat.None)
							{
								_mainWindow_VM.SelectedSession.SessionSettings.PreFillTargetSection();
							}
						}
						else if (cbVal.Key == MailFormat.Mimecast)
						{
							stpSourceMimecastDownload.Visibility = Visibility.Visible;
						}

						if (cbVal.Key == MailFormat.GoogleVault)
						{
							stpTargetCloudAttachmentLocation.Visibility = Visibility.Visible;
						}

						// The first matching test wins. A format that accepts only a path never
						// reaches the file-name cases below, and only the path-or-file case
						// enables the folder-or-file popup. The OLM, OST and PST cases also
						// relabel the location field.
						if (MailFormatHelper.AcceptsOnlyPathName(cbVal.Key, true))
						{
							tbxSourceMailLocation_placeholder.Text = App.Localized["lblEnterExistingPathName"] ?? "";
							_mainWindow_VM.SelectedSession.ShowSourceFolderOrFilePopup = false;
						}
						else if (MailFormatHelper.AcceptsPathOrFileName(cbVal.Key, true))
						{
							tbxSourceMailLocation_placeholder.Text = App.Localized["lblEnterExistingPathOrFileName"] ?? "";
							_mainWindow_VM.SelectedSession.ShowSourceFolderOrFilePopup = true;
						}
						else if (cbVal.Key == MailFormat.OLM)
						{
							tbxSourceMailLocation_placeholder.Text = App.Localized["lblEnterExistingFileName"] ?? "";
							lblSourceMailLocation.Content = App.Localized["lblOlmFile"] ?? "";
							_mainWindow_VM.SelectedSession.ShowSourceFolderOrFilePopup = false;
						}
						else if (cbVal.Key == MailFormat.OST)
						{
							tbxSourceMailLocation_placeholder.Text = App.Localized["lblEnterExistingFileName"] ?? "";
							lblSourceMailLocation.Content = App.Localized["lblOstFile"] ?? "";
							_mainWindow_VM.SelectedSession.ShowSourceFolderOrFilePopup = false;
						}
						else if (MailFormatHelper.IsPstFormat(cbVal.Key))
						{
							tbxSourceMailLocation_placeholder.Text = App.Localized["lblEnterExistingFileName"] ?? "";
							lblSourceMailLocation.Content = App.Localized["lblPstFile"] ?? "";
							_mainWindow_VM.SelectedSession.ShowSourceFolderOrFilePopup = false;
							wrpPasswordSourcePstFile.Visibility = Visibility.Visible;
						}

						// The Outlook processing option is considered only when Outlook is
						// installed, and it is shown only if the view model's matching
						// availability flag allows it. The PST case also hides skip-unpurged.
						if (MailFormatHelper.IsMsgFormat(cbVal.Key) && App.IsOutlookInstalled)
						{
							stpSourceHasOutlookOption.Visibility = _mainWindow_VM.IsMsgSourceOutlookOptionAvailable
								? Visibility.Visible
								: Visibility.Collapsed;
							txbSourceHasOutlookOption.Text = "Process using Outlook (recommended)";
						}
						else if (MailFormatHelper.IsPstFormat(cbVal.Key) && App.IsOutlookInstalled)
						{
							stpSourceHasOutlookOption.Visibility = _mainWindow_VM.IsPstSourceOutlookOptionAvailable
								? Visibility.Visible
								: Visibility.Collapsed;
							txbSourceHasOutlookOption.Text = "Process using Outlook (recommended)";

							chxSkipUnpurged.Visibility = Visibility.Collapsed;
						}

						if (MailFormatHelper.AcceptsMailLocationFinder(cbVal.Key))
						{
							wrpFindSourceMailLocation.Visibility = Visibility.Visible;
						}

						if (cbVal.Key == MailFormat.Proofpoint)
						{
							stpSourcePassword.Visibility = Visibility.Visible;
						}

						// Every format in this branch uses the location panel, so it is shown last
						// and the address, IMAP and MAPI panels are hidden.
						stpSourceMailAddress.Visibility = Visibility.Collapsed;
						stpSourceMailLocation.Visibility = Visibility.Visible;
						stpSourceIMAP.Visibility = Visibility.Collapsed;
						stpSourceMapiProfile.Visibility = Visibility.Collapsed;

						// Whether the native filter section applies depends on the format and on
						// SourceHasOutlookOption; even then, the licence decides whether it is
						// shown.
						if (MailFormatHelper.AcceptsNativeFilterSection(cbVal.Key, _mainWindow_VM.SelectedSession.SessionSettings.SourceHasOutlookOption))
						{
							_mainWindow_VM.SelectedSession.SessionSettings.ShowNativeFilterSection = _mainWindow_VM.A4MLicense.CanShowNativeFilterSection;
						}
						else
						{
							_mainWindow_VM.SelectedSession.SessionSettings.ShowNativeFilterSection = false;
						}
						_mainWindow_VM.SelectedSession.SessionSettings.ShowNativeSearchQuery = false;

						// The folder tree is cleared, reset and rebuilt only when
						// select-in-folder-tree is checked and the format really changed; every
						// other path only pushes the combo value to its binding.
						if (_mainWindow_VM.SelectedSession.SessionSettings.IsChecked_SelectInFolderTree == true)
						{
							if (cbVal.Key != MailFormat.None && cbVal.Key != _mainWindow_VM.SelectedSession.SessionSettings.SourceMailFormat)
							{
								cbxSourceFormat.GetBindingExpression(Selector.SelectedValueProperty).UpdateSource();
								cbxSourceImapAddress.SelectedValue = "(None)";
								_mainWindow_VM.SelectedSession.ClearSourceFolderTree();

								_mainWindow_VM.SelectedSession.IsSourceFolderTreeLoaded = false;
								_mainWindow_VM.SelectedSession.ResetSourceFolderTree();
								_mainWindow_VM.SelectedSession.BuildSourceFolderTree();
							}
							else
							{
								cbxSourceFormat.GetBindingExpression(Selector.SelectedValueProperty).UpdateSource();
							}
						}
						else
						{
							cbxSourceFormat.GetBindingExpression(Selector.SelectedValueProperty).UpdateSource();
						}
					}
				}

				// These refreshes run for every selection change while a session exists, so filter
				// text, warnings, file-name formats and tree and password links follow the final
				// format state.
				_mainWindow_VM.SelectedSession.SessionSettings.Notify_FilterIsOnText();
				_mainWindow_VM.SelectedSession.SessionSettings.Update_ShowWarningNativeFilterSection();
				_mainWindow_VM.SelectedSession.UpdateTargetFileNameFormatDictionary();
				_mainWindow_VM.SelectedSession.Update_ExportSourceFolderTreeLink();
				_mainWindow_VM.SelectedSession.Update_ReloadSourceFolderTreeLink();
				_mainWindow_VM.SelectedSession.Update_PasswordSourcePstFileLink();
			}
		}
	}
}
