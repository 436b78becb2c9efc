/*
 * Handles several main-window tasks. It builds a hardware license signature through a query
 * console and copies it to the clipboard, and it loads the lookup dictionaries allowed by the
 * license edition. It also saves and restores the two main splitter widths as star sizes, and
 * tracks click and Shift-click ranges in the progress and error log lists. Finally, it imports
 * user files into the application folders. Splitter widths pass through the MementoSplitterState
 * singleton: _ReadSplitterState fills it from an ini file, UpdateMementoSplitterState fills it
 * from the live grid, and RestaureGUIFromMementoSplitterState writes it back to the grid.
 * ImportSourceA4MFile and ImportTargetA4MFile choose a file type and folder from the session's
 * mail format, then hand off to InstallA4MFileIn.
 */
using Aid4Mail5.Interfaces;
using Aid4Mail5.Model;
using Aid4Mail5.Singletons;
using Aid4Mail5.Tools;
using Aid4Mail5.View;

using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;


namespace Aid4Mail5.ViewModel
{
	// ReSharper disable once InconsistentNaming
	public partial class MainWindow_VM : MVVM.Base_VM, INavigatorObserver
	{
		/// <summary>
		/// Dims the main window, asks for a signature type and drive, then runs the query console
		/// and requests the hardware signature. If the dialog is cancelled, the console fails to
		/// run, or the result is null, no message appears and only the opacity is restored. The
		/// message title is the localized menu caption with "_" and "…" removed, so a caption like
		/// "_Create…" becomes "Create".
		/// </summary>
		public void CreateLicenseSignature()
		{
			MainWindow.Opacity = 0.5;
			var selectTypeMachineSig = new SelectTypeSignatureDlg(this, MainWindow);
			if (selectTypeMachineSig.ShowDialog() == true)
			{
				// Run must succeed before GetHardwareSig is called; when it returns false the
				// method falls through silently.
				A4MQueryConsoleModel console = A4MQueryConsoleModel.Get(false);
				if (console.Run())
				{
					HardwareSigArgs hardwareSigArgs = console.GetHardwareSig(selectTypeMachineSig.Type, selectTypeMachineSig.Drive);
					if (hardwareSigArgs != null)
					{
						// A zero ErrorCode means Result holds the signature; any other code shows
						// ErrorMsg with an error icon instead.
						if (hardwareSigArgs.ErrorCode == 0)
						{
							// SetText returns null on success; otherwise its text describes the
							// clipboard failure, which is shown in a warning asking the user to
							// retry.
							string? status = ClipboardHandler.SetText(hardwareSigArgs.Result);
							if (status == null)
							{
								MainWindow.ShowMessage(App.Localized["msgGetHardwareSigSuccess"] ?? "",
									(App.Localized["mnuCreateLicenseSignature"] ?? "").Replace("_", "").Replace("…", ""),
									MessageBoxDlgButtons.OK,
									System.Drawing.SystemIcons.Information);
							}
							else
							{
								string msg = "Error copying license signature to Clipboard:"
									+ System.Environment.NewLine + status
									+ System.Environment.NewLine + System.Environment.NewLine + "Please try again later.";
								MainWindow.ShowMessage(msg,
									(App.Localized["mnuCreateLicenseSignature"] ?? "").Replace("_", "").Replace("…", ""),
									MessageBoxDlgButtons.OK,
									System.Drawing.SystemIcons.Warning);
							}
						}
						else
						{
							MainWindow.ShowMessage(hardwareSigArgs.ErrorMsg,
								(App.Localized["mnuCreateLicenseSignature"] ?? "").Replace("_", "").Replace("…", ""),
								MessageBoxDlgButtons.OK,
								System.Drawing.SystemIcons.Error);
						}
					}
				}
			}

			// Restores full opacity whether the signature dialog was accepted or cancelled.
			MainWindow.Opacity = 1;
		}
		/// <summary>
		/// Mail format dictionaries are loaded for every edition. Filter and modifier script
		/// dictionaries load only for the Enterprise or Investigator edition. IMAP and OAuth token
		/// dictionaries load for any edition except Light. The fields file dictionary depends on
		/// the selected session's target format, so it is skipped when no session is selected.
		/// </summary>
		private void _LoadAllDictionaries()
		{
			// Mail Format
			LoadSourceMailFormatDictionary();
			LoadTargetMailFormatDictionary();

			if (A4MLicense.IsEnterpriseEdition || A4MLicense.IsInvestigatorEdition)
			{
				// Script path
				A4MFileManager.LoadFilterScriptDictionary();
				A4MFileManager.LoadModifierScriptDictionary();
			}

			if (A4MLicense.IsLightEdition == false)
			{
				// Imap Files path
				A4MFileManager.LoadSourceImapFileDictionary();
				A4MFileManager.LoadTargetImapFileDictionary();

				// Auth Files path
				A4MFileManager.LoadSourceOAuthTokenDictionary();
				A4MFileManager.LoadTargetOAuthTokenDictionary();
			}

			// Stemming and word-list files, offered by the project settings
			A4MFileManager.LoadStemmingFileDictionary();
			A4MFileManager.LoadTokenizationFileDictionary();

			// Tokens
			A4MTokens.Get().LoadTokenDictonaries(A4MLicense);
			// Runs after the token dictionaries are loaded so the popup menus reflect them; the
			// null-conditional skips this when the settings page does not exist yet.
			SessionSettingsPage?.UpdateTokenPopupMenus();

			// Fields files
			if (SelectedSession != null)
				A4MFileManager.LoadFieldsFileDictionary(SelectedSession.SessionSettings.TargetMailFormat);
		}

		/// <summary>
		/// Reads the saved sessions and settings widths into the splitter memento, then applies
		/// them to the grid only while the session list is open.
		/// </summary>
		private void _ReadSplitterState()
		{
			try
			{
				// Uses the main ini file when it contains the GUI section, and the separate GUI
				// ini file otherwise.
				IniFileReader reader = new(
					App.IsGuiSectionExistsIntoA4MIniFile ? App.A4MIniPath : App.GuiIniPath);

				// Parses the file once; each Read then looks up a key in the Splitter section and
				// returns false when the key is absent, leaving the memento value unchanged.
				reader.ReadSettingsIniFile();
				if (reader.Read("Splitter", "SessionsWidth", out string sessionsWidth))
				{
					// Forces a star size, so "250" is stored as "250*" and "250*" stays as is. An
					// empty value makes the index throw; the catch below then skips the remaining
					// reads.
					if (sessionsWidth[sessionsWidth.Length - 1] != '*')
						sessionsWidth += "*";
					MementoSplitterState.Get().SessionsWidth = sessionsWidth;
				}
				if (reader.Read("Splitter", "SettingsWidth", out string settingsWidth))
				{
					if (settingsWidth[settingsWidth.Length - 1] != '*')
						settingsWidth += "*";
					MementoSplitterState.Get().SettingsWidth = settingsWidth;
				}
			}
			catch (Exception ex)
			{
				// Any read or parse failure is discarded, and the memento keeps whatever widths it
				// already held.
				_ = ex;
			}

            // data binding not yet available from here
            if (SessionListIsOpen)
				RestaureGUIFromMementoSplitterState();
		}
		/// <summary>
		/// Captures the current column widths into the memento as star strings. Convert.ToInt32
		/// rounds to the nearest integer with ties to even, so a width of 312.5 becomes "312*".
		/// </summary>
		public void UpdateMementoSplitterState()
		{
			try
			{
				string sessionsWidth = Convert.ToInt32(MainPage.mainPageSessions.Width.Value).ToString() + "*";
				string settingsWidth = Convert.ToInt32(MainPage.mainPageSettings.Width.Value).ToString() + "*";

				// A sessions column that rounds to zero, such as 0.4, gives "0*" and is not
				// stored, so a collapsed pane does not replace the remembered width.
				if (sessionsWidth != "0*" && settingsWidth != "*")
				{
					// Update Memento Splitter State
					MementoSplitterState.Get().SessionsWidth = sessionsWidth;
					MementoSplitterState.Get().SettingsWidth = settingsWidth;
				}
			}
			catch (Exception ex)
			{
				// Failures, including an overflow from Convert.ToInt32, are discarded and leave
				// the memento unchanged.
				_ = ex;
			}
		}
		/// <summary>
		/// Parses the memento strings into GridLength values and assigns them to the two columns,
		/// so "250*" becomes a star length with weight 250. If the first conversion throws, the
		/// settings column is left untouched.
		/// </summary>
		public void RestaureGUIFromMementoSplitterState()
		{
			try
			{
				GridLengthConverter gridLengthConverter = new();

				// Initializing Session width using Memento Splitter State
				MainPage.mainPageSessions.Width = (GridLength)gridLengthConverter.ConvertFromString(
					MementoSplitterState.Get().SessionsWidth);
				// Initializing Settings width using Memento Splitter State
				MainPage.mainPageSettings.Width = (GridLength)gridLengthConverter.ConvertFromString(
					MementoSplitterState.Get().SettingsWidth);

			}
			catch (Exception ex)
			{
				_ = ex;
			}
		}
		// --------------------------------------
		// Session Progress Log Events Management
		// --------------------------------------
		// Session Progress Log Events for ListBoxItem to copy log lines
		private void OnMouseLeftButtonDown(object sender, RoutedEventArgs e)
		{
			// The handler expects a ListBoxItem sender with non-null Content. The Content's full
			// type name decides whether the progress log or the error log page tracks the click.
			ListBoxItem? lboItem = sender as ListBoxItem;
			string logListBoxItemType = lboItem!.Content.GetType().ToString();

			// Ctrl without Shift clears the current selection before anything else. Without Shift,
			// the clicked index becomes both SelStart and SelStop, setting a new one-item anchor.
			// With Shift held, the anchor is kept so the mouse-up can extend the range from it.
			if(logListBoxItemType == "Aid4Mail5.ViewModel.ProgressLogLine")
			{
				if (Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LeftShift))
				{
					// Unselect all selected items
					SessionProgressLogPage.ProgressLogListBox.SelectedItems.Clear();
				}
				// Only the left Shift and left Ctrl keys are tested; the right-hand keys do not
				// count as modifiers here.
				if (!Keyboard.IsKeyDown(Key.LeftShift))
				{
					// Record the starting index of the click
					SessionProgressLogPage.SelStart = SessionProgressLogPage.ProgressLogListBox.ItemContainerGenerator.IndexFromContainer(lboItem);
					SessionProgressLogPage.SelStop = SessionProgressLogPage.SelStart;
				}
			}
			else if(logListBoxItemType == "Aid4Mail5.ViewModel.ErrorLogLine")
			{
				// Mirrors the progress-log branch for the error log list and its own SelStart and
				// SelStop.
				if (Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LeftShift))
				{
					// Unselect all selected items
					SessionErrorLogPage.ErrorLogListBox.SelectedItems.Clear();
				}
				if (!Keyboard.IsKeyDown(Key.LeftShift))
				{
					// Record the starting index of the click
					SessionErrorLogPage.SelStart = SessionErrorLogPage.ErrorLogListBox.ItemContainerGenerator.IndexFromContainer(lboItem);
					SessionErrorLogPage.SelStop = SessionErrorLogPage.SelStart;
				}

			}
		}
		// Session Progress Log Events for ListBoxItem to copy log lines
		private void OnMouseLeftButtonUp(object sender, RoutedEventArgs e)
		{
			// Sets only the end of the range, and only when left Shift is down. For example,
			// clicking item 3 and then Shift-clicking item 7 leaves SelStart at 3 and sets SelStop
			// to 7.
			ListBoxItem? lboItem = sender as ListBoxItem;
			string logListBoxItemType = lboItem!.Content.GetType().ToString();

			if(logListBoxItemType == "Aid4Mail5.ViewModel.ProgressLogLine")
			{
				if (Keyboard.IsKeyDown(Key.LeftShift))
				{
					// Record the end of the selection
					SessionProgressLogPage.SelStop = SessionProgressLogPage.ProgressLogListBox.ItemContainerGenerator.IndexFromContainer(lboItem);
				}
			}
			else if(logListBoxItemType == "Aid4Mail5.ViewModel.ErrorLogLine")
			{
				if (Keyboard.IsKeyDown(Key.LeftShift))
				{
					// Record the end of the selection
					SessionErrorLogPage.SelStop = SessionErrorLogPage.ErrorLogListBox.ItemContainerGenerator.IndexFromContainer(lboItem);
				}
			}
		}
		// Session Progress Log Events Event for ListBoxItem to copy log lines
		private void OnKeyUpEvent(object sender, RoutedEventArgs e)
		{
			// Applies the same Shift rule on key release, so a keyboard move with left Shift held
			// also updates the end of the range.
			ListBoxItem? lboItem = sender as ListBoxItem;
			string logListBoxItemType = lboItem!.Content.GetType().ToString();

			if(logListBoxItemType == "Aid4Mail5.ViewModel.ProgressLogLine")
			{
				if (Keyboard.IsKeyDown(Key.LeftShift))
				{
					// Record the end of the selection
					SessionProgressLogPage.SelStop = SessionProgressLogPage.ProgressLogListBox.ItemContainerGenerator.IndexFromContainer(lboItem);
				}
			}
			else if(logListBoxItemType == "Aid4Mail5.ViewModel.ErrorLogLine")
			{
				if (Keyboard.IsKeyDown(Key.LeftShift))
				{
					// Record the end of the selection
					SessionErrorLogPage.SelStop = SessionErrorLogPage.ErrorLogListBox.ItemContainerGenerator.IndexFromContainer(lboItem);
				}
			}
		}
		/// <summary>
		/// Only IMAP, Gmail and Microsoft365 sources take an import: IMAP goes to the IMAP files
		/// folder, and both OAuth token types go to the token folder. Any other source format
		/// leaves success false and does nothing. After a successful install, the source folder
		/// tree console is closed in the background, the tree is marked unloaded and reset, and it
		/// is rebuilt only when folder-tree selection is enabled. This discards the tree built
		/// before the import.
		/// </summary>
		public void ImportSourceA4MFile()
		{
			if (SelectedSession != null)
			{
				bool success = false;
				if (SelectedSession.SessionSettings.SourceMailFormat == MailFormat.IMAP)
				{
					success = InstallA4MFileIn(A4MFileManager.A4MFileType.ImapFile, App.ImapFilesFolderPath, true);
				}
				else if (SelectedSession.SessionSettings.SourceMailFormat == MailFormat.Gmail)
				{
					success = InstallA4MFileIn(A4MFileManager.A4MFileType.GoogleOAuthToken, App.OAuthTokensFolderPath, true);
				}
				else if (SelectedSession.SessionSettings.SourceMailFormat == MailFormat.Microsoft365)
				{
					success = InstallA4MFileIn(A4MFileManager.A4MFileType.MicrosoftOAuthToken, App.OAuthTokensFolderPath, true);
				}

				if (success)
				{
					// Closes the console before resetting the tree state, so the old console is
					// not left driving the reset tree.
					SelectedSession.CloseSourceFolderTreeConsole(ClosingMode.BackgroundQuit);
					SelectedSession.IsSourceFolderTreeLoaded = false;
					SelectedSession.ResetSourceFolderTree(false);

					// Update source folder tree
					if (SelectedSession.SessionSettings.IsChecked_SelectInFolderTree)
					{
						SelectedSession.BuildSourceFolderTree();
					}
				}
			}
		}
		/// <summary>
		/// Chooses the import type and folder from the target format. Fields-file formats go to the
		/// Fields folder under the user templates folder, and FreeForm goes to the freeform folder.
		/// EML, EMLX, DBX, DiskImage, GoogleVault and any unlisted format import nothing. The
		/// install result is ignored, and no folder tree is refreshed on the target side.
		/// </summary>
		public void ImportTargetA4MFile()
		{
			if (SelectedSession != null)
			{
				switch (SelectedSession.SessionSettings.TargetMailFormat)
				{
					case MailFormat.CSV:
					case MailFormat.CsvExcel:
						// CSV and CsvExcel share one fields file type, as TSV and TsvExcel do
						// further down.
						InstallA4MFileIn(A4MFileManager.A4MFileType.CsvFieldsFile, App.UserTemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName, false);
						break;
					case MailFormat.EML:
					case MailFormat.EMLX:
					case MailFormat.DBX:
					case MailFormat.DiskImage:
						break;
					case MailFormat.Gmail:
						InstallA4MFileIn(A4MFileManager.A4MFileType.GoogleOAuthToken, App.OAuthTokensFolderPath, false);
						break;
					case MailFormat.HTML:
						InstallA4MFileIn(A4MFileManager.A4MFileType.HtmlFieldsFile, App.UserTemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName, false);
						break;
					case MailFormat.GoogleVault:
						break;
					case MailFormat.FreeForm:
						InstallA4MFileIn(A4MFileManager.A4MFileType.FreeformFieldsFile, App.UserTemplatesFolderPath + Path.DirectorySeparatorChar + App.FreeformFolderName, false);
						break;
					case MailFormat.IMAP:
						InstallA4MFileIn(A4MFileManager.A4MFileType.ImapFile, App.ImapFilesFolderPath, false);
						break;
					case MailFormat.JSON:
						InstallA4MFileIn(A4MFileManager.A4MFileType.JsonFieldsFile, App.UserTemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName, false);
						break;
					case MailFormat.PDF:
						InstallA4MFileIn(A4MFileManager.A4MFileType.PdfFieldsFile, App.UserTemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName, false);
						break;
					case MailFormat.PlainText:
						InstallA4MFileIn(A4MFileManager.A4MFileType.TextFieldsFile, App.UserTemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName, false);
						break;
					case MailFormat.TSV:
					case MailFormat.TsvExcel:
						InstallA4MFileIn(A4MFileManager.A4MFileType.TsvFieldsFile, App.UserTemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName, false);
						break;
					case MailFormat.XML:
						InstallA4MFileIn(A4MFileManager.A4MFileType.XmlFieldsFile, App.UserTemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName, false);
						break;
				}
			}
		}
		/// <summary>
		/// Returns true only when A4MFileManager.InstallA4MFile reports success. Cancel, an
		/// incompatible file, a file already in the folder, or a declined overwrite all return
		/// false. isSource matters only for the IMAP and OAuth UI updates, and a null value counts
		/// as false there. The window stays dimmed while the dialogs are open.
		/// </summary>
		public bool InstallA4MFileIn(A4MFileManager.A4MFileType a4MFileType, string dstFolderPath, bool? isSource = null)
		{
			MainWindow.Opacity = 0.5;

			bool fileInstalled = false;

			OpenFileDialog openFileDialog = new()
			{
				CheckFileExists = true,
				CheckPathExists = true,
			};

			// Each file type sets three messages (already installed, overwrite question, failure),
			// a start folder, a dialog title and an extension filter; the default branch accepts
			// any file.
			string feedbackAlreadyInstall = "", requestUserToOverwrite = "", feedbackFailureMessage = "";
			string initialDirectory = "";
			switch (a4MFileType)
			{
				case A4MFileManager.A4MFileType.FilterScript:
					feedbackAlreadyInstall = App.Localized["msgScriptAlreadyInstalled"] ?? "";
					requestUserToOverwrite = App.Localized["qstScriptAlreadyExists"] ?? "";
					feedbackFailureMessage = App.Localized["msgScriptInstallationFailed"] ?? "";

					initialDirectory = App.DocumentsFolderPath;
					openFileDialog.Title = App.Localized["dlgAddPythonScript"] ?? "";
					// The filter string is "description | pattern", so an extension .ext yields
					// "Filter Script (*.ext) | *.ext".
					openFileDialog.Filter = "Filter Script (*" + A4MFileManager.FilterScriptFileExt
						+ ") | *" + A4MFileManager.FilterScriptFileExt;
					break;
				case A4MFileManager.A4MFileType.ModifierScript:
					feedbackAlreadyInstall = App.Localized["msgScriptAlreadyInstalled"] ?? "";
					requestUserToOverwrite = App.Localized["qstScriptAlreadyExists"] ?? "";
					feedbackFailureMessage = App.Localized["msgScriptInstallationFailed"] ?? "";

					initialDirectory = App.DocumentsFolderPath;
					openFileDialog.Title = App.Localized["dlgAddPythonScript"] ?? "";
					openFileDialog.Filter = "Modifier Script (*" + A4MFileManager.ModifierScriptFileExt
						+ ") | *" + A4MFileManager.ModifierScriptFileExt;
					break;
				// The generic, Google and Microsoft token types differ only in the extension
				// accepted by the filter.
				case A4MFileManager.A4MFileType.OAuthToken:
					feedbackAlreadyInstall = "This token is already installed.";
					requestUserToOverwrite = "A token with this name already exists." + Environment.NewLine + "Do you want to overwrite it?";
					feedbackFailureMessage = "The token failed to install.";

					initialDirectory = App.DocumentsFolderPath;
					openFileDialog.Title = App.Localized["dlgImportTokenFile"] ?? "";
					openFileDialog.Filter = "Token File (*" + A4MFileManager.OAuthTokenFileExt
						+ ") | *" + A4MFileManager.OAuthTokenFileExt;
					break;
				case A4MFileManager.A4MFileType.GoogleOAuthToken:
					feedbackAlreadyInstall = "This token is already installed.";
					requestUserToOverwrite = "A token with this name already exists." + Environment.NewLine + "Do you want to overwrite it?";
					feedbackFailureMessage = "The token failed to install.";

					initialDirectory = App.DocumentsFolderPath;
					openFileDialog.Title = App.Localized["dlgImportTokenFile"] ?? "";
					openFileDialog.Filter = "Token File (*" + A4MFileManager.GoogleOAuthTokenFileExt
						+ ") | *" + A4MFileManager.GoogleOAuthTokenFileExt;
					break;
				case A4MFileManager.A4MFileType.MicrosoftOAuthToken:
					feedbackAlreadyInstall = "This token is already installed.";
					requestUserToOverwrite = "A token with this name already exists." + Environment.NewLine + "Do you want to overwrite it?";
					feedbackFailureMessage = "The token failed to install.";

					initialDirectory = App.DocumentsFolderPath;
					openFileDialog.Title = App.Localized["dlgImportTokenFile"] ?? "";
					openFileDialog.Filter = "Token File (*" + A4MFileManager.MicrosoftOAuthTokenFileExt
						+ ") | *" + A4MFileManager.MicrosoftOAuthTokenFileExt;
					break;
				case A4MFileManager.A4MFileType.ImapFile:
					feedbackAlreadyInstall = "This configuration is already installed.";
					requestUserToOverwrite = "A configuration with this name already exists." + Environment.NewLine + "Do you want to overwrite it?";
					feedbackFailureMessage = "The configuration failed to install.";

					initialDirectory = App.DocumentsFolderPath;
					openFileDialog.Title = App.Localized["dlgAddIMAPFile"] ?? "";
					openFileDialog.Filter = "IMAP Settings (*" + App.ImapIniExt
						+ ") | *" + App.ImapIniExt;
					break;
				case A4MFileManager.A4MFileType.CsvFieldsFile:
					feedbackAlreadyInstall = "This configuration is already installed.";
					requestUserToOverwrite = "A configuration with this name already exists." + Environment.NewLine + "Do you want to overwrite it?";
					feedbackFailureMessage = "The configuration failed to install.";

					initialDirectory = App.DocumentsFolderPath;
					openFileDialog.Title = "Import CSV Settings";
					openFileDialog.Filter = "CSV Settings (*" + A4MFileManager.CsvFieldsFileExt
						+ ") | *" + A4MFileManager.CsvFieldsFileExt;
					break;
				case A4MFileManager.A4MFileType.HtmlFieldsFile:
					feedbackAlreadyInstall = "This configuration is already installed.";
					requestUserToOverwrite = "A configuration with this name already exists." + Environment.NewLine + "Do you want to overwrite it?";
					feedbackFailureMessage = "The configuration failed to install.";

					initialDirectory = App.DocumentsFolderPath;
					openFileDialog.Title = "Import HTML Settings";
					openFileDialog.Filter = "Html Settings (*" + A4MFileManager.HtmlFieldsFileExt
						+ ") | *" + A4MFileManager.HtmlFieldsFileExt;
					break;
				case A4MFileManager.A4MFileType.JsonFieldsFile:
					feedbackAlreadyInstall = "This configuration is already installed.";
					requestUserToOverwrite = "A configuration with this name already exists." + Environment.NewLine + "Do you want to overwrite it?";
					feedbackFailureMessage = "The configuration failed to install.";

					initialDirectory = App.DocumentsFolderPath;
					openFileDialog.Title = "Import JSON Settings";
					openFileDialog.Filter = "JSON Settings (*" + A4MFileManager.JsonFieldsFileExt
						+ ") | *" + A4MFileManager.JsonFieldsFileExt;
					break;
				case A4MFileManager.A4MFileType.PdfFieldsFile:
					feedbackAlreadyInstall = "This configuration is already installed.";
					requestUserToOverwrite = "A configuration with this name already exists." + Environment.NewLine + "Do you want to overwrite it?";
					feedbackFailureMessage = "The configuration failed to install.";

					initialDirectory = App.DocumentsFolderPath;
					openFileDialog.Title = "Import PDF Settings";
					openFileDialog.Filter = "PDF Settings (*" + A4MFileManager.PdfFieldsFileExt
						+ ") | *" + A4MFileManager.PdfFieldsFileExt;
					break;
				case A4MFileManager.A4MFileType.TextFieldsFile:
					feedbackAlreadyInstall = "This configuration is already installed.";
					requestUserToOverwrite = "A configuration with this name already exists." + Environment.NewLine + "Do you want to overwrite it?";
					feedbackFailureMessage = "The configuration failed to install.";

					initialDirectory = App.DocumentsFolderPath;
					openFileDialog.Title = "Import Text Settings";
					openFileDialog.Filter = "Text Settings (*" + A4MFileManager.TextFieldsFileExt
						+ ") | *" + A4MFileManager.TextFieldsFileExt;
					break;
				case A4MFileManager.A4MFileType.TsvFieldsFile:
					feedbackAlreadyInstall = "This configuration is already installed.";
					requestUserToOverwrite = "A configuration with this name already exists." + Environment.NewLine + "Do you want to overwrite it?";
					feedbackFailureMessage = "The configuration failed to install.";

					initialDirectory = App.DocumentsFolderPath;
					openFileDialog.Title = "Import TSV Settings";
					openFileDialog.Filter = "TSV Settings (*" + A4MFileManager.TsvFieldsFileExt
						+ ") | *" + A4MFileManager.TsvFieldsFileExt;
					break;
				case A4MFileManager.A4MFileType.XmlFieldsFile:
					feedbackAlreadyInstall = "This configuration is already installed.";
					requestUserToOverwrite = "A configuration with this name already exists." + Environment.NewLine + "Do you want to overwrite it?";
					feedbackFailureMessage = "The configuration failed to install.";

					initialDirectory = App.DocumentsFolderPath;
					openFileDialog.Title = "Import XML Settings";
					openFileDialog.Filter = "XML Settings (*" + A4MFileManager.XmlFieldsFileExt
						+ ") | *" + A4MFileManager.XmlFieldsFileExt;
					break;
				// Stemming files start in the downloads folder and accept .txt or .stm; either is
				// renamed to the stemming extension on install.
				case A4MFileManager.A4MFileType.StemmingFile:
					feedbackAlreadyInstall = "This file is already installed.";
					requestUserToOverwrite = "A file with this name already exists." + Environment.NewLine + "Do you want to overwrite it?";
					feedbackFailureMessage = "The file failed to install.";

					initialDirectory = App.DownloadsFolderPath;
					openFileDialog.Title = "Import Stemming Dictionary";
					openFileDialog.Filter = "Lemmatization File (*.txt) | *.txt|Stemming Dictionary (*.stm) | *.stm";
					break;
				case A4MFileManager.A4MFileType.TokenizationFile:
					feedbackAlreadyInstall = "This file is already installed.";
					requestUserToOverwrite = "A file with this name already exists." + Environment.NewLine + "Do you want to overwrite it?";
					feedbackFailureMessage = "The file failed to install.";

					// Tokenization and search list files start in the projects folder instead of
					// the documents folder.
					initialDirectory = App.ProjectsFolderPath;
					openFileDialog.Title = "Import Tokenization File";
					openFileDialog.Filter = "Tokenization File (*.tkn) | *.tkn|All Files (*.txt) | *.txt";
					break;
				case A4MFileManager.A4MFileType.SearchListFile:
					feedbackAlreadyInstall = "This file is already installed.";
					requestUserToOverwrite = "A file with this name already exists." + Environment.NewLine + "Do you want to overwrite it?";
					feedbackFailureMessage = "The file failed to install.";
					initialDirectory = App.ProjectsFolderPath;
					openFileDialog.Title = "Import Search List File";
					openFileDialog.Filter = "Search List File (*.txt) | *.txt";
					break;
				default:
					feedbackAlreadyInstall = "This file is already installed.";
					requestUserToOverwrite = "A file with this name already exists." + Environment.NewLine + "Do you want to overwrite it?";
					feedbackFailureMessage = "The file failed to install.";

					initialDirectory = App.DocumentsFolderPath;
					openFileDialog.Title = "Import File";
					openFileDialog.Filter = "All Files (*.*) | *.*";
					break;
			}
			openFileDialog.InitialDirectory = initialDirectory;

			// A cancelled dialog skips everything and returns false.
			if(openFileDialog.ShowDialog() == true)
			{
				// User clicked on the OK button and opened some file
				string srcFilePath = openFileDialog.FileName;

				// Check if A4MFileType match with the bytes in the file
				if(A4MFileManager.IsFileCompatibleWithA4MFileType(srcFilePath, a4MFileType) == false)
				{
					// Content that fails the type check stops the import early. The same warning
					// text is used for every file type, and opacity must be restored here because
					// this path returns before the end.
					MainWindow.ShowMessage("This token is incompatible with the selected format.",
						openFileDialog.Title,
						MessageBoxDlgButtons.OK,
						System.Drawing.SystemIcons.Warning);
					MainWindow.Opacity = 1;
					return fileInstalled;
				}

				// Check if token already exists in the template folder
				if (Path.GetDirectoryName(srcFilePath) == dstFolderPath)
				{
					// Compares the source directory with the destination folder by exact string. A
					// file picked from that folder is reported as already installed, nothing is
					// copied, and the method returns false.
					_ = MainWindow.ShowMessage(feedbackAlreadyInstall, openFileDialog.Title,
						MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Information);
				}
				else
				{
					bool replaceFile = true;

					// The destination keeps the source file name inside the target folder.
					string dstFilePath = dstFolderPath + Path.DirectorySeparatorChar + Path.GetFileName(srcFilePath);
					if (a4MFileType == A4MFileManager.A4MFileType.StemmingFile)
					{
						// Stemming files are stored under the stemming extension, so "words.txt"
						// becomes "words" plus that extension. The overwrite check uses the
						// renamed path.
						dstFilePath = Path.ChangeExtension(dstFilePath, A4MFileManager.StemmingFileExt);
						if (File.Exists(dstFilePath))
						{
							replaceFile = (MainWindow.ShowMessage(requestUserToOverwrite, openFileDialog.Title,
								MessageBoxDlgButtons.YesNo, System.Drawing.SystemIcons.Exclamation) == MessageBoxDlgResult.Yes);
						}
					}
					else if (a4MFileType == A4MFileManager.A4MFileType.TokenizationFile)
					{
						// Tokenization files get the same treatment with the tokenization
						// extension.
						dstFilePath = Path.ChangeExtension(dstFilePath, A4MFileManager.TokenizationFileExt);
						if (File.Exists(dstFilePath))
						{
							replaceFile = (MainWindow.ShowMessage(requestUserToOverwrite, openFileDialog.Title,
								MessageBoxDlgButtons.YesNo, System.Drawing.SystemIcons.Exclamation) == MessageBoxDlgResult.Yes);
						}

					}
					else if (File.Exists(dstFilePath))
					{
						// Other types prompt only when a file of the same name exists; answering
						// No leaves replaceFile false, so nothing is installed and no further
						// message is shown.
						replaceFile = (MainWindow.ShowMessage(requestUserToOverwrite, openFileDialog.Title,
							MessageBoxDlgButtons.YesNo, System.Drawing.SystemIcons.Exclamation) == MessageBoxDlgResult.Yes);
					}

					if (replaceFile)
					{
						// The actual copy or conversion is delegated to
						// A4MFileManager.InstallA4MFile.
						fileInstalled = A4MFileManager.InstallA4MFile(srcFilePath, dstFilePath, a4MFileType);
						if (fileInstalled)
						{
							// On success, the new file is selected in the matching setting by file
							// name only, without its folder. The script, fields and search-list
							// cases use SelectedSession directly, so a session must be selected
							// for those types.
							switch (a4MFileType)
							{
								case A4MFileManager.A4MFileType.ImapFile:
									UpdateUI_ImapFiles(Path.GetFileName(dstFilePath), isSource.GetValueOrDefault());
									break;
								case A4MFileManager.A4MFileType.OAuthToken:
								case A4MFileManager.A4MFileType.GoogleOAuthToken:
								case A4MFileManager.A4MFileType.MicrosoftOAuthToken:
									UpdateUI_OAuthTokens(Path.GetFileName(dstFilePath), isSource.GetValueOrDefault());
									break;
								case A4MFileManager.A4MFileType.FilterScript:
									SelectedSession.SessionSettings.ScriptFileFullName = Path.GetFileName(dstFilePath);
									break;
								case A4MFileManager.A4MFileType.ModifierScript:
									SelectedSession.SessionSettings.ModifierScriptFullName = Path.GetFileName(dstFilePath);
									break;
								case A4MFileManager.A4MFileType.CsvFieldsFile:
								case A4MFileManager.A4MFileType.HtmlFieldsFile:
								case A4MFileManager.A4MFileType.JsonFieldsFile:
								case A4MFileManager.A4MFileType.PdfFieldsFile:
								case A4MFileManager.A4MFileType.TextFieldsFile:
								case A4MFileManager.A4MFileType.TsvFieldsFile:
								case A4MFileManager.A4MFileType.XmlFieldsFile:
									SelectedSession.SessionSettings.FieldsFileFullName = Path.GetFileName(dstFilePath);
									break;
								case A4MFileManager.A4MFileType.StemmingFile:
									// Stemming and tokenization choices are written to the project
									// settings singleton rather than to the session.
									ProjectSettings_VM.Get().Stemming = Path.GetFileName(dstFilePath);
									break;
								case A4MFileManager.A4MFileType.TokenizationFile:
									ProjectSettings_VM.Get().TokenizationFile = Path.GetFileName(dstFilePath);
									break;
								case A4MFileManager.A4MFileType.SearchListFile:
									SelectedSession.SessionSettings.SearchListFile = Path.GetFileName(dstFilePath);
									break;
							}
						}
						else
						{
							// Signal the user the token cannot be installed
							_ = MainWindow.ShowMessage(feedbackFailureMessage, openFileDialog.Title,
								MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Error);
						}
					}
				}
			}
			// Restores opacity for all remaining outcomes, including a failed install, which has
			// already shown the failure message.
			MainWindow.Opacity = 1;
			return fileInstalled;
		}
	}
}
