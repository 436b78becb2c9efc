/*
 * Responds to the selection lists and one checkbox on the session settings page by keeping the
 * selected session's settings and dependent views in step with the user's choice. The list
 * handlers mostly follow one pattern: compare the new selection with the value held in
 * SessionSettings, push the combo box's SelectedValue to its source with
 * BindingExpression.UpdateSource, and, only if the value changed, invalidate dependent state such
 * as namespaces, the source folder tree or MAPI stores. That state is rebuilt straight away only
 * when the matching option is switched on. Error descriptions are cleared only when
 * _mainWindow_VM.Into_SelectedSessionIndex is false. The target format handler first collapses
 * every optional panel and then reveals the ones the chosen format needs.
 */
namespace Aid4Mail5.View {
	using System;
	using System.Diagnostics;
	using System.Windows.Input;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;
	using ViewModel;

	public partial class SessionSettingsPage	{

		//==================================================================================================SourceImapFile handlers
		// SelectionChanged event handler for user selecting another imap account (maybe None)
		private void CbxSourceImapFile_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			// Nothing below runs without a selected session; the else branch at the end only
			// pushes the mail address binding.
			if (_mainWindow_VM.SelectedSession != null) {
				// The IMAP file error text is cleared only while Into_SelectedSessionIndex is
				// false; otherwise any existing error description is left in place.
				if (_mainWindow_VM.Into_SelectedSessionIndex == false)
					_mainWindow_VM.SelectedSession.RemoveSourceImapFileErrorDescription();
				// The file logic runs only for an IMAP source with an item selected, but the link
				// updates and the namespace notification after this block run for every source
				// format.
				if(_mainWindow_VM.SelectedSession.SessionSettings.SourceMailFormat == MailFormat.IMAP && ((ComboBox)sender).SelectedItem != null) {
					//  - selected KeyValuePair and remembered strings are like this: KeyValuePair<string,string> = (server:login, fullPathName)
					KeyValuePair<string,string> item = (KeyValuePair<string,string>)((ComboBox)sender).SelectedItem;
					// The literal key "(None)" marks the empty choice; it gets only a binding push
					// and a folder tree reset, with no namespace or tree rebuild.
					if (item.Key == "(None)") {
						// if user selected "(None)", we need to update the text box of cbxSourceImapAddress
						BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this.cbxSourceImapAddress, ComboBox.SelectedValueProperty);
						// UpdateSource writes the control's current SelectedValue into the bound
						// source property at once, instead of waiting for the binding's own update
						// trigger.
						bindingExpression.UpdateSource(); //"Update_Source_Property"
						
						_mainWindow_VM.SelectedSession.ResetSourceFolderTree(true);
					} else { // "(None)" is not selected
						// The comparison reads SourceImapFullFileName before the binding is pushed
						// below, so it sees the value held before this selection.
						if (item.Key != _mainWindow_VM.SelectedSession.SessionSettings.SourceImapFullFileName) { // user selected another imap file
							// update bindings just became outdated
							BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this.cbxSourceImapAddress, ComboBox.SelectedValueProperty);
							bindingExpression.UpdateSource(); //"Update_Source_Property"
							
							// update source namespaces
							_mainWindow_VM.SelectedSession.IsSourceNamespacesLoaded = false;
							// Namespaces are marked unloaded and reset before any rebuild, so a
							// rebuild never starts from the previous file's namespaces.
							_mainWindow_VM.SelectedSession.ResetSourceNamespaces(true);
							// IsChecked is a nullable bool, so an unset or indeterminate checkbox
							// counts as unchecked and the namespaces are not rebuilt.
							if (this.chbxSourceHasNamespace.IsChecked.GetValueOrDefault() == true) {
								_mainWindow_VM.SelectedSession.BuildSourceNamespaces();
							}
							// update source folder tree
							_mainWindow_VM.SelectedSession.ClearSourceFolderTree(true, true);
							// The tree goes through clear, flag as unloaded and reset in this
							// order, then is rebuilt only when IsChecked_SelectInFolderTree is on;
							// otherwise it stays empty until it is loaded again.
							_mainWindow_VM.SelectedSession.IsSourceFolderTreeLoaded = false;
							_mainWindow_VM.SelectedSession.ResetSourceFolderTree(false);
							if (_mainWindow_VM.SelectedSession.SessionSettings.IsChecked_SelectInFolderTree) {
								_mainWindow_VM.SelectedSession.BuildSourceFolderTree();
							}
						} else {
							// Re-selecting the file already in the settings just pushes the
							// binding and leaves namespaces and folder tree as they are.
							BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this.cbxSourceImapAddress, ComboBox.SelectedValueProperty);
							bindingExpression.UpdateSource(); //"Update_Source_Property"
						}
					}
					
					// update access token link
					_mainWindow_VM.SelectedSession.Update_EditSourceImapTokenFileLink();
					// Both the token link and the log file path are refreshed on every IMAP
					// selection, including "(None)" and an unchanged file.
					_mainWindow_VM.SelectedSession.UpdateSourceImapLogFilePath();
				}
				// update "Export tree to list" link
				_mainWindow_VM.SelectedSession.Update_ExportSourceFolderTreeLink();
				// Both folder tree links are refreshed even when the source is not IMAP or the
				// list has no selected item.
				_mainWindow_VM.SelectedSession.Update_ReloadSourceFolderTreeLink();
				// Tells the view model to re-evaluate whether the namespace section is shown,
				// since the chosen file can change that.
				_mainWindow_VM.Notify_ShowSourceNamespaceSection();
			} else {
				BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this.cbxSourceMailAddress, ComboBox.SelectedValueProperty);
				bindingExpression.UpdateSource(); //"Update_Source_Property"
			}
		}
		

		// SelectionChanged event handler for user selecting another Mapi profile
		private void CbxSourceMapiProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			// A null SelectedItem, for example while the profile list is being refilled, makes the
			// handler do nothing at all.
			if (_mainWindow_VM.SelectedSession != null && ((ComboBox)sender).SelectedItem != null) {
				// Profile items are plain strings, so they are compared directly with
				// SourceMapiProfile before the binding is pushed.
				if ((string)((ComboBox)sender).SelectedItem != _mainWindow_VM.SelectedSession.SessionSettings.SourceMapiProfile) {
					BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this.cbxSourceMapiProfile, ComboBox.SelectedValueProperty);
					bindingExpression.UpdateSource(); //"Update_Source_Property"

					// Some option must change in cbxSourceMapiStore
					this._mainWindow_VM.SelectedSession.SessionSettings.SourceMapiStore = App.Localized["strDefaultMapiStore"] ?? "";
					this._mainWindow_VM.SelectedSession.SessionSettings.DelayedSourceMapiStore = App.Localized["strDefaultMapiStore"] ?? "";
					// The old folder tree is cleared before the stores are reloaded, so nothing
					// from the previous profile's store remains visible.
					this._mainWindow_VM.SelectedSession.ClearSourceFolderTree(true, true);
					this._mainWindow_VM.SelectedSession.IsSourceFolderTreeLoaded = false;
					this._mainWindow_VM.SelectedSession.ResetSourceFolderTree(false);
					// Stores are reloaded for the new profile before the optional tree rebuild
					// below.
					this._mainWindow_VM.SelectedSession.ReloadSourceMapiStores(true, true, true, null);
					// The tree is rebuilt only when IsChecked_SelectInFolderTree is on; otherwise
					// it stays empty after the reset.
					if (this._mainWindow_VM.SelectedSession.SessionSettings.IsChecked_SelectInFolderTree) {
						this._mainWindow_VM.SelectedSession.BuildSourceFolderTree();
					}
					// update "Export tree to list" link
					_mainWindow_VM.SelectedSession.Update_ExportSourceFolderTreeLink();
					_mainWindow_VM.SelectedSession.Update_ReloadSourceFolderTreeLink();
				} else {
					// An unchanged profile only has its binding pushed.
					BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this.cbxSourceMapiProfile, ComboBox.SelectedValueProperty);
					bindingExpression.UpdateSource(); //"Update_Source_Property"
				}
			}
		}


		// SelectionChanged event handler for user selecting another Mapi profile
		private void CbxTargetMapiProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			// Both a session and a selected item are required; otherwise nothing happens.
			if (_mainWindow_VM.SelectedSession != null && ((ComboBox)sender).SelectedItem != null) {
				// TargetMapiProfile is compared before the binding push so the comparison sees the
				// value held before this change.
				if ((string)((ComboBox)sender).SelectedItem != _mainWindow_VM.SelectedSession.SessionSettings.TargetMapiProfile) {
					BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this.cbxTargetMapiProfile, ComboBox.SelectedValueProperty);
					bindingExpression.UpdateSource(); //"Update_Source_Property"

					// Unlike the source profile handler, the target one calls StopProcess on the
					// session before resetting the store, and it touches no folder tree.
					_mainWindow_VM.SelectedSession.StopProcess();

					// Some option must change in cbxTargetMAPIStores
					this._mainWindow_VM.SelectedSession.SessionSettings.TargetMapiStore = App.Localized["strDefaultMapiStore"] ?? "";
					// The target store and its delayed copy both fall back to the localized
					// default, or to an empty string when the lookup returns null.
					this._mainWindow_VM.SelectedSession.SessionSettings.DelayedTargetMapiStore = App.Localized["strDefaultMapiStore"] ?? "";
					// Reloads the target store list after the store has been reset to the default
					// name.
					this._mainWindow_VM.SelectedSession.ReloadTargetMapiStores(true, true, true, null);
				} else {
					BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this.cbxTargetMapiProfile, ComboBox.SelectedValueProperty);
					bindingExpression.UpdateSource(); //"Update_Source_Property"
				}
			}
		}
		

		// SelectionChanged event handler for user selecting Mapi store
		private void CbxSourceMapiStores_SelectionChanged(object sender, SelectionChangedEventArgs e) {

			// A null selection, for example while the store list is reloaded, is ignored.
			if (_mainWindow_VM.SelectedSession != null && ((ComboBox)sender).SelectedItem != null) {
				// Store items are strings and are compared with SourceMapiStore before the binding
				// is pushed.
				if ((string)((ComboBox)sender).SelectedItem != _mainWindow_VM.SelectedSession.SessionSettings.SourceMapiStore) {
					BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this.cbxSourceMapiStore, ComboBox.SelectedValueProperty);
					bindingExpression.UpdateSource(); //"Update_Source_Property"

					// The delayed copy is taken after the binding push, so it holds whatever
					// SourceMapiStore contains once UpdateSource has run.
					_mainWindow_VM.SelectedSession.SessionSettings.DelayedSourceMapiStore = _mainWindow_VM.SelectedSession.SessionSettings.SourceMapiStore;

					// Same tree sequence as for a profile change: clear, flag as unloaded, reset,
					// then rebuild only if IsChecked_SelectInFolderTree is on.
					this._mainWindow_VM.SelectedSession.ClearSourceFolderTree(true, true);
					this._mainWindow_VM.SelectedSession.IsSourceFolderTreeLoaded = false;
					this._mainWindow_VM.SelectedSession.ResetSourceFolderTree(false);
					if (this._mainWindow_VM.SelectedSession.SessionSettings.IsChecked_SelectInFolderTree) {
						this._mainWindow_VM.SelectedSession.BuildSourceFolderTree();
					}
					// update "Export tree to list" link
					_mainWindow_VM.SelectedSession.Update_ExportSourceFolderTreeLink();
					// The folder tree links are refreshed only in the changed-store branch.
					_mainWindow_VM.SelectedSession.Update_ReloadSourceFolderTreeLink();
				} else {
					// An unchanged store only pushes the binding.
					BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this.cbxSourceMapiStore, ComboBox.SelectedValueProperty);
					bindingExpression.UpdateSource(); //"Update_Source_Property"
				}
			}
		}
		

		// SelectionChanged event handler for user selecting Mapi store
		private void CbxTargetMapiStores_SelectionChanged(object sender, SelectionChangedEventArgs e) {

			// A null selection or a missing session leaves the target store settings untouched.
			if (_mainWindow_VM.SelectedSession != null && ((ComboBox)sender).SelectedItem != null) {
				if ((string)((ComboBox)sender).SelectedItem != _mainWindow_VM.SelectedSession.SessionSettings.TargetMapiStore) {
					BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this.cbxTargetMapiStore, ComboBox.SelectedValueProperty);
					bindingExpression.UpdateSource(); //"Update_Source_Property"

					// A target store change only syncs the delayed copy; nothing else is rebuilt.
					_mainWindow_VM.SelectedSession.SessionSettings.DelayedTargetMapiStore = _mainWindow_VM.SelectedSession.SessionSettings.TargetMapiStore;
				} else {
					// Re-selecting the current target store only pushes its binding.
					BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this.cbxTargetMapiStore, ComboBox.SelectedValueProperty);
					bindingExpression.UpdateSource(); //"Update_Source_Property"
				}
			}
		}
		

		// SelectionChanged event handler for user selecting another mail address (maybe None)
		private void CbxSourceMailAddress_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			// Without a selected session this handler does nothing.
			if (_mainWindow_VM.SelectedSession != null) {
					// The token error text is cleared only while Into_SelectedSessionIndex is
					// false.
					if (_mainWindow_VM.Into_SelectedSessionIndex == false)
						_mainWindow_VM.SelectedSession.RemoveSourceOAuthTokenFileErrorDescription();
				// The token logic runs only for source formats that
				// MailFormatHelper.NeedsOAuthTokenFile accepts, with an item selected; the links
				// and delegate notification below run in all cases.
				if (MailFormatHelper.NeedsOAuthTokenFile(_mainWindow_VM.SelectedSession.SessionSettings.SourceMailFormat) && ((ComboBox)sender).SelectedItem != null) {
					if (((ComboBox)sender).SelectedItem != null) {
						//  - selected KeyValuePair and remembered strings are like this: KeyValuePair<string,string> = (server:login, fullPathName)
						KeyValuePair<string,string> item = (KeyValuePair<string,string>)((ComboBox)sender).SelectedItem;
						// Choosing "(None)" resets the folder tree without clearing it or
						// rebuilding it.
						if (item.Key == "(None)") {
							// if user selected "(None)", we need to update the text box of cbxSourceMailAddress
							BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this.cbxSourceMailAddress, ComboBox.SelectedValueProperty);
							bindingExpression.UpdateSource(); //"Update_Source_Property"

							this._mainWindow_VM.SelectedSession.ResetSourceFolderTree(false);
						} else { // "(None)" is not selected
							// SourceOAuthTokenFullFileName is read before the binding push, so it
							// still holds the previous token file.
							if (item.Key != _mainWindow_VM.SelectedSession.SessionSettings.SourceOAuthTokenFullFileName) { // user selected another token file
								// update bindings just became outdated
								BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this.cbxSourceMailAddress, ComboBox.SelectedValueProperty);
								bindingExpression.UpdateSource(); //"Update_Source_Property"

								// The delegate address is reset before the tree is rebuilt for the
								// new account.
								_ResetDelegateAddress();
								
								// Clear, flag as unloaded and reset come first; the rebuild
								// happens only when IsChecked_SelectInFolderTree is on.
								this._mainWindow_VM.SelectedSession.ClearSourceFolderTree(true, true);
								this._mainWindow_VM.SelectedSession.IsSourceFolderTreeLoaded = false;
								this._mainWindow_VM.SelectedSession.ResetSourceFolderTree(false);
								if (this._mainWindow_VM.SelectedSession.SessionSettings.IsChecked_SelectInFolderTree) {
									this._mainWindow_VM.SelectedSession.BuildSourceFolderTree();
								}
							} else {
								// When the same token file is selected again, this branch pushes
								// the binding of cbxSourceFormat.
								BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this.cbxSourceFormat, ComboBox.SelectedValueProperty);
								bindingExpression.UpdateSource(); //"Update_Source_Property"
							}
						}
					}
				}
				// update "Export tree to list" link
				_mainWindow_VM.SelectedSession.Update_ExportSourceFolderTreeLink();
				_mainWindow_VM.SelectedSession.Update_ReloadSourceFolderTreeLink();
				// Asks the view model to re-evaluate whether the delegate section is shown after
				// the account choice.
				_mainWindow_VM.Notify_ShowSourceDelegateSection();
			}
		}


		// SelectionChanged event handler for user selecting source IMAP namespace
		private void CbxSourceIMAPNamespace_SelectionChanged(Object sender, SelectionChangedEventArgs e) {
			// Requires a session and a selected namespace string; otherwise the handler does
			// nothing.
			if (_mainWindow_VM.SelectedSession != null && ((ComboBox)sender).SelectedItem != null) {
				// SourceNamespace is compared before the binding is pushed below.
				if ((string)((ComboBox)sender).SelectedItem != _mainWindow_VM.SelectedSession.SessionSettings.SourceNamespace) {
					BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this.cbxSourceIMAPNamespace, ComboBox.SelectedValueProperty);
					bindingExpression.UpdateSource(); //"Update_Source_Property"
					// Unlike the other handlers, this one does not clear the tree first; it marks
					// it as unloaded, resets it and calls ReloadSourceFolderTree only when folder
					// selection is enabled.
					this._mainWindow_VM.SelectedSession.IsSourceFolderTreeLoaded = false;
					this._mainWindow_VM.SelectedSession.ResetSourceFolderTree(false);
					if (this._mainWindow_VM.SelectedSession.SessionSettings.IsChecked_SelectInFolderTree) {
						this._mainWindow_VM.SelectedSession.ReloadSourceFolderTree(false);
					}
				} else {
					// An unchanged namespace only pushes its binding.
					BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this.cbxSourceIMAPNamespace, ComboBox.SelectedValueProperty);
					bindingExpression.UpdateSource(); //"Update_Source_Property"
				}
			}
		}


		// SelectionChanged event handler for user selecting another target mail format
		private void CbxTargetFormat_SelectionChanged(Object sender, SelectionChangedEventArgs e) {
			// This handler tests only the selected item, not SelectedSession, so it relies on a
			// session being selected whenever the target format list changes.
			if (((ComboBox)sender).SelectedItem != null) {
				// Every target-related error text is cleared only while Into_SelectedSessionIndex
				// is false.
				if (_mainWindow_VM.Into_SelectedSessionIndex == false) {
					_mainWindow_VM.SelectedSession.RemoveTargetMailFormatErrorDescription();
					_mainWindow_VM.SelectedSession.RemoveTargetMailLocationErrorDescription();
					_mainWindow_VM.SelectedSession.RemoveSourceOAuthTokenFileErrorDescription();
					_mainWindow_VM.SelectedSession.RemoveTargetPstFileErrorDescription();
					_mainWindow_VM.SelectedSession.RemoveTargetFolderPathTemplateErrorDescription();
					_mainWindow_VM.SelectedSession.RemoveTargetFileNameTemplateErrorDescription();
					_mainWindow_VM.SelectedSession.RemoveTargetFieldsFileNameErrorDescription();
				}
				// Baseline layout: every optional panel is collapsed and the mailbox panel is
				// shown; the branches below re-show only what the new format needs, so nothing
				// from the previous format stays visible.
				stpTargetHasOutlookOption.Visibility = Visibility.Collapsed;
				wrpPasswordTargetPstFile.Visibility = Visibility.Collapsed;
				wrpFindTargetMailLocation.Visibility = Visibility.Collapsed;
				stpExportAllToASingleFile.Visibility = Visibility.Collapsed;
				wrpTargetMailbox.Visibility = Visibility.Visible;
				stpTargetHasExcelOption.Visibility = Visibility.Collapsed;
				stpPdfFileStandard.Visibility = Visibility.Collapsed;
				stpLimitPstFileSize.Visibility = Visibility.Collapsed;
				stpTargetFieldsFileName.Visibility = Visibility.Collapsed;

				// Embedded attachments are offered only for PDF, which turns the flag back on
				// further down.
				_mainWindow_VM.SelectedSession.SessionSettings.ShowAllowEmbeddedAttachments = false;

				// Labels return to their defaults here; the field title for file formats and the
				// PST location label override them later.
				lblTargetMailLocation.Content = "Location:";
				lblTargetFileContentFields.Content = "File content fields:";

				//  - selected KeyValuePair and remembered strings are like this: KeyValuePair<MailFormat,string> = (Format, description)
				KeyValuePair<MailFormat,string> item = (KeyValuePair<MailFormat,string>)((ComboBox)sender).SelectedItem;

				// Target defaults are reset only on a real format change, so selecting the current
				// format again keeps the user's target settings.
				if (item.Key != _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat) {
					_mainWindow_VM.SelectedSession.SessionSettings.ResetDefaultTargetSettings(item.Key);
				}

				if (_mainWindow_VM.Into_SelectedSessionIndex == false) {
					// The location is restored from the last one used for this format, and only
					// while Into_SelectedSessionIndex is false.
					_mainWindow_VM.SelectedSession.SessionSettings.TargetMailLocation = _mainWindow_VM.SelectedSession.SessionSettings.GetLastTargetMailLocationFromFormat(item.Key);
				}

				// None hides the whole target settings panel, but the format-specific branches
				// still run.
				stpTargetSettings.Visibility = item.Key == MailFormat.None ? Visibility.Collapsed : Visibility.Visible;
				
				// The Gmail target uses the mail address panel and hides the IMAP, MAPI and PST
				// panels.
				if (item.Key == MailFormat.Gmail) {
					this.tbxTargetMailLocation_placeholder.Text = App.Localized["lblOptionalFolderName"] ?? "";
					stpTargetMailAddress.Visibility = Visibility.Visible;
					stpTargetIMAP.Visibility = Visibility.Collapsed;
					stpTargetMapi.Visibility = Visibility.Collapsed;
					stpTargetPstFile.Visibility = Visibility.Collapsed;
					// When the format changed, the address choice goes back to "(None)" after the
					// binding is pushed; the token list is refreshed in both cases.
					if (item.Key != _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat) {
						BindingExpression bindingExpressionTargetFormat = BindingOperations.GetBindingExpression(this.cbxTargetFormat, ComboBox.SelectedValueProperty);
						bindingExpressionTargetFormat.UpdateSource();
						this.cbxTargetMailAddress.SelectedValue = "(None)";
					} else {
						BindingExpression bindingExpressionTargetFormat = BindingOperations.GetBindingExpression(this.cbxTargetFormat, ComboBox.SelectedValueProperty);
						bindingExpressionTargetFormat.UpdateSource();
					}
					_mainWindow_VM.RefreshTargetOAuthTokens();

				} else if (item.Key == MailFormat.IMAP) {
					// The IMAP target always pushes the format binding, then refreshes the token
					// file link and the list of IMAP files.
					tbxTargetMailLocation_placeholder.Text = App.Localized["lblOptionalFolderName"] ?? "";
					stpTargetMailAddress.Visibility = Visibility.Collapsed;
					stpTargetIMAP.Visibility = Visibility.Visible;
					stpTargetMapi.Visibility = Visibility.Collapsed;
					stpTargetPstFile.Visibility = Visibility.Collapsed;

					BindingExpression bindingExpressionTargetFormat = BindingOperations.GetBindingExpression(this.cbxTargetFormat, ComboBox.SelectedValueProperty);
					bindingExpressionTargetFormat.UpdateSource();
					_mainWindow_VM.SelectedSession.Update_EditTargetImapTokenFileLink();
					_mainWindow_VM.RefreshTargetImapFiles();

				} else if (item.Key == MailFormat.MAPI) {
					this.tbxTargetMailLocation_placeholder.Text = App.Localized["lblOptionalFolderName"] ?? "";
					this.stpTargetMailAddress.Visibility = Visibility.Collapsed;
					this.stpTargetIMAP.Visibility = Visibility.Collapsed;
					this.stpTargetMapi.Visibility = Visibility.Visible;
					this.stpTargetPstFile.Visibility = Visibility.Collapsed;

					// On a change to MAPI, the profile and store both return to their localized
					// defaults; profiles are reloaded before the store is reset and the stores are
					// reloaded.
					if (item.Key != _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat) {
						BindingExpression bindingExpressionTargetFormat = BindingOperations.GetBindingExpression(this.cbxTargetFormat, ComboBox.SelectedValueProperty);
						bindingExpressionTargetFormat.UpdateSource();
						_mainWindow_VM.SelectedSession.SessionSettings.TargetMapiProfile = App.Localized["strDefaultMapiProfile"] ?? "";
						_mainWindow_VM.SelectedSession.SessionSettings.DelayedTargetMapiProfile = App.Localized["strDefaultMapiProfile"] ?? "";
						_mainWindow_VM.SelectedSession.ReloadTargetMapiProfiles();
						_mainWindow_VM.SelectedSession.SessionSettings.TargetMapiStore = App.Localized["strDefaultMapiStore"] ?? "";
						_mainWindow_VM.SelectedSession.SessionSettings.DelayedTargetMapiStore = App.Localized["strDefaultMapiStore"] ?? "";
						_mainWindow_VM.SelectedSession.ReloadTargetMapiStores(true, true, true, null);
					} else {
						// Re-selecting MAPI keeps the current profile and store and only pushes
						// the binding.
						BindingExpression bindingExpressionTargetFormat = BindingOperations.GetBindingExpression(this.cbxTargetFormat, ComboBox.SelectedValueProperty);
						bindingExpressionTargetFormat.UpdateSource();
					}
				} else {
					// Every other format, None included, takes the file-based path below. The
					// Excel option text is set only for the CSV and TSV variants; the option panel
					// itself appears only where AcceptsExcelOption allows it.
					if (item.Key == MailFormat.CsvExcel || item.Key == MailFormat.CSV) {
						this.txbTargetHasExcelOption.Text = "CSV for Excel";
					} else if (item.Key == MailFormat.TSV || item.Key == MailFormat.TsvExcel) {
						this.txbTargetHasExcelOption.Text = "TSV for Excel";
					}
					// The fields label takes the field title returned for the format and adds a
					// colon.
					lblTargetFileContentFields.Content = EmailFieldList_VM.GetEmailFieldsTitle(item.Key, true) + ":";

					if (item.Key == MailFormat.HTML) {
						// The HTML target turns append mode off.
						_mainWindow_VM.SelectedSession.SessionSettings.EnableAppendMail = false;
					}
					//Format options, controls and popups
					if (MailFormatHelper.AcceptsOnlyPathName(item.Key, false)) {
						this.tbxTargetMailLocation_placeholder.Text = App.Localized["lblEnterPathName"] ?? "";
						_mainWindow_VM.SelectedSession.ShowTargetFolderOrFilePopup = false;
					} else if (MailFormatHelper.AcceptsExportOnlyToASingleFile(item.Key)) {
						this.tbxTargetMailLocation_placeholder.Text = App.Localized["lblEnterFileName"] ?? "";
						_mainWindow_VM.SelectedSession.ShowTargetFolderOrFilePopup = false;
					} else if (MailFormatHelper.AcceptsPathOrFileName(item.Key, false)) {
						// Formats that allow the single-file option let the current checkbox state
						// choose between the file name and path placeholders.
						if (MailFormatHelper.AcceptsExportToASingleFileOption(item.Key)) {
							Adjust_TargetLocationPlaceHolder_AccordingTo_ExportAllToASingleFileOption();
						} else {
							this.tbxTargetMailLocation_placeholder.Text = App.Localized["lblEnterPathOrFileName"] ?? "";
							_mainWindow_VM.SelectedSession.ShowTargetFolderOrFilePopup = true;
						}
					} else if (item.Key == MailFormat.MapiPst || item.Key == MailFormat.PST) {
						tbxTargetPstFile_placeholder.Text = App.Localized["lblEnterFileName"] ?? "";
						tbxTargetMailLocation_placeholder.Text = App.Localized["lblOptionalFolderName"] ?? "";
						_mainWindow_VM.SelectedSession.ShowTargetFolderOrFilePopup = false;
					}
					// The checkbox text is set for the listed formats; any other format that
					// accepts the option keeps the text left from an earlier selection.
					if (MailFormatHelper.AcceptsExportToASingleFileOption(item.Key)) {
						stpExportAllToASingleFile.Visibility = Visibility.Visible;
						if (item.Key == MailFormat.DiskImage || item.Key == MailFormat.Mbox || item.Key == MailFormat.OtherFormat) {
							txbExportAllToASingleFile.Text = "Export to a single mbox file";
						} else if (item.Key == MailFormat.SeaMonkey || item.Key == MailFormat.Thunderbird) {
							txbExportAllToASingleFile.Text = "Export to a single mailbox file";
						} else if (item.Key == MailFormat.PDF) {
							txbExportAllToASingleFile.Text = "Export to a single PDF file";
						} else if (item.Key == MailFormat.PlainText) {
							txbExportAllToASingleFile.Text = "Export to a single text file";
						}
					}
					// PST targets show both the password panel and the size limit panel.
					if (MailFormatHelper.IsPstFormat(item.Key)) {
						wrpPasswordTargetPstFile.Visibility = Visibility.Visible;
						stpLimitPstFileSize.Visibility = Visibility.Visible;
					}
					if (MailFormatHelper.NeedsFieldsFileName(item.Key)) {
						stpTargetFieldsFileName.Visibility = Visibility.Visible;
					}
					if (MailFormatHelper.AcceptsExcelOption(item.Key)) {
						stpTargetHasExcelOption.Visibility = Visibility.Visible;
					}
					// The Outlook option shows only when Outlook is installed and the view model
					// reports it as available for MSG or PST targets.
					if (MailFormatHelper.IsMsgFormat(item.Key) && App.IsOutlookInstalled) {
						stpTargetHasOutlookOption.Visibility = _mainWindow_VM.IsMsgTargetOutlookOptionAvailable ? Visibility.Visible : Visibility.Collapsed;
						txbTargetHasOutlookOption.Text = "Process using Outlook (recommended)";
					} else if (MailFormatHelper.IsPstFormat(item.Key) && App.IsOutlookInstalled) {
						stpTargetHasOutlookOption.Visibility = _mainWindow_VM.IsPstTargetOutlookOptionAvailable ? Visibility.Visible : Visibility.Collapsed;
						txbTargetHasOutlookOption.Text = "Process using Outlook (recommended)";
					}
					// PDF shows the file standard panel and allows embedded attachments.
					if (item.Key == MailFormat.PDF) {
						stpPdfFileStandard.Visibility = Visibility.Visible;
						_mainWindow_VM.SelectedSession.SessionSettings.ShowAllowEmbeddedAttachments = true;
					}
					if (MailFormatHelper.AcceptsMailLocationFinder(item.Key)) {
						wrpFindTargetMailLocation.Visibility = Visibility.Visible;
					}

					// show panel for target email account
					this.stpTargetMailAddress.Visibility = Visibility.Collapsed;
					this.stpTargetIMAP.Visibility = Visibility.Collapsed;
					this.stpTargetMapi.Visibility = Visibility.Collapsed;
					if (MailFormatHelper.IsPstFormat(item.Key)) {
						this.stpTargetPstFile.Visibility = Visibility.Visible;
						lblTargetMailLocation.Content = "Location in PST folder tree:";
					} else {
						this.stpTargetPstFile.Visibility = Visibility.Collapsed;
					}

					// Whether the target location can be opened depends on HasLocalLocation for
					// the format.
					_mainWindow_VM.SelectedSession.ShowOpenTargetLocation = MailFormatHelper.HasLocalLocation(item.Key);

					// On a real format change, the fields file dictionary is reloaded for the new
					// format. The previous fields file is kept only if that dictionary contains
					// it, otherwise the setting becomes "(None)".
					if (item.Key != _mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat) {
						if (item.Key == MailFormat.None) {
							// None also turns off the Mimecast download.
							_mainWindow_VM.SelectedSession.SessionSettings.SourceMimecastDownload = false;
						}
						string previousFieldsFileName = _mainWindow_VM.SelectedSession.SessionSettings.FieldsFileFullName;
						_mainWindow_VM.A4MFileManager.LoadFieldsFileDictionary(item.Key);
						if (_mainWindow_VM.A4MFileManager.FieldsFileDictionaryContainsKey(previousFieldsFileName)) {
							_mainWindow_VM.SelectedSession.SessionSettings.FieldsFileFullName = previousFieldsFileName;
						} else {
							_mainWindow_VM.SelectedSession.SessionSettings.FieldsFileFullName = "(None)";
						}
					}

					// The format binding is pushed last in this branch, after the settings above
					// have been adjusted.
					BindingExpression bindingExpressionTargetFormatDescr = BindingOperations.GetBindingExpression(this.cbxTargetFormat, ComboBox.SelectedValueProperty);
					bindingExpressionTargetFormatDescr.UpdateSource();
				}

				// These follow-up updates run for every format branch, so the file name formats,
				// location link and folder path format always match the new target format.
				if (_mainWindow_VM.SelectedSession != null) {
					_mainWindow_VM.SelectedSession.UpdateTargetFileNameFormatDictionary();
					_mainWindow_VM.SelectedSession.UpdateTargetFileNameFormat();
					_mainWindow_VM.SelectedSession.Update_SelectTargetMailLocationLink();
					_mainWindow_VM.SelectedSession.Update_ShowTargetFolderPathFormat();
				}
			}
		}


		// SelectionChanged event handler for TargetFolderPathFormat
		private void CbxTargetFolderPathFormat_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			// Any folder path format except Template turns off the Mimecast download; selecting
			// Template leaves that setting as it is.
			if (((ComboBox)sender).SelectedItem != null) {
				var item = (KeyValuePair<TargetFolderPathFormat, string>)((ComboBox)sender).SelectedItem;
				if (item.Key != TargetFolderPathFormat.Template) {
					_mainWindow_VM.SelectedSession.SessionSettings.SourceMimecastDownload = false;
				}
			}
		}


		//------------------------------------Target Settings Handlers: ExportAllToASingleFile

		// Click event handler for enabling or disabling 'Export all to a single file' option
		private void ChbxExportAllToASingleFile_Click(object sender, RoutedEventArgs e) {
			// The location error is cleared first, then the placeholder is recomputed, then the
			// settings recompute the append-mail flag for the new checkbox state.
			_mainWindow_VM.SelectedSession.RemoveTargetMailLocationErrorDescription();
			Adjust_TargetLocationPlaceHolder_AccordingTo_ExportAllToASingleFileOption();

			_mainWindow_VM.SelectedSession.SessionSettings.UpdateEnableAppendMail();
		}


		/// <summary>
		/// Adjusts target location according to 'Export all to a single file' option
		/// </summary>
		public void Adjust_TargetLocationPlaceHolder_AccordingTo_ExportAllToASingleFileOption() {
			// For example, with the single-file option on, the placeholder asks for a file name;
			// with it off, it asks for a path name. In both cases the folder-or-file popup is
			// hidden.
			if (_mainWindow_VM.SelectedSession.SessionSettings.ExportAllToASingleFile) {
				this.tbxTargetMailLocation_placeholder.Text = App.Localized["lblEnterFileName"] ?? "";
				
			} else {
				this.tbxTargetMailLocation_placeholder.Text = App.Localized["lblEnterPathName"] ?? "";
			}
			_mainWindow_VM.SelectedSession.ShowTargetFolderOrFilePopup = false;
		}
	}
}
