/*
 * Lets the user pick source and target mail locations, export the source folder list, edit script
 * files and set archive passwords for the selected session, each through a modal dialog. The
 * picker methods share one path: dim the main window, take a start path from the argument, the
 * last location saved for the current mail format, or a store path, climb to the nearest existing
 * folder, trim a trailing backslash, show a file or folder dialog, then write the chosen path into
 * the session settings. A changed source location clears the source folder tree, kills its
 * console, marks it unloaded and rebuilds it only when the session selects folders in the tree.
 * Most methods do nothing when no session is selected; the password methods and the string
 * properties at the end do not check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.Mail;
using System.Windows;
using System.Windows.Input;

using MVVM;
using Microsoft.Win32;
using Aid4Mail5.Interfaces;

using Aid4Mail5.View;
using WinForms = System.Windows.Forms;

namespace Aid4Mail5.ViewModel
{
	public partial class MainWindow_VM : Base_VM, INavigatorObserver
	{
		/// <summary>
		/// Chooses a source file or folder depending on the source format. An empty argument means
		/// start from the last location stored for that format, or from GetStorePath("Source") when
		/// none is stored.
		/// </summary>
		public void SelectSourceMailLocation(string mailLocation = "")
		{
			if (SelectedSession != null)
			{
				// Dims the main window while the modal dialog is open; the method sets opacity
				// back to 1 before returning.
				MainWindow.Opacity = 0.5;

				var initialSourceMailLocation = Aid4MailSettings_VM.Get().GetLastSourceMailLocationFromFormat(SelectedSession.SessionSettings.SourceMailFormat);

				if (mailLocation == "")
				{
					mailLocation = initialSourceMailLocation == "" ? GetStorePath("Source") : initialSourceMailLocation;
				}

				try
				{
					// Climbs from a missing path to its nearest existing ancestor. For example,
					// "D:\Mail\Old\box.pst" with no Old folder becomes "D:\Mail\Old", then
					// "D:\Mail". When GetParent returns null at a root, ToString throws, the inner
					// catch sets "", and the loop condition ends the walk.
					if (!Directory.Exists(mailLocation))
					{
						while (!Directory.Exists(mailLocation) && mailLocation != "")
						{
							try
							{
								mailLocation = Directory.GetParent(mailLocation).ToString();
							}
							catch (Exception)
							{
								mailLocation = "";
							}
						}
					}

					// If folder path ends with a '\', remove it
					if ((File.GetAttributes(mailLocation) & FileAttributes.Directory) == FileAttributes.Directory)
					{
						// The earlier walk leaves either an existing folder or "". For "",
						// File.GetAttributes throws, and the outer catch leaves the start path
						// empty. For "D:\Mail\" the trailing backslash is dropped, giving
						// "D:\Mail".
						if (mailLocation.EndsWith(@"\"))
						{
							mailLocation = mailLocation.Substring(0, mailLocation.Length - 1);
						}
					}
				}
				catch (Exception)
				{
					mailLocation = "";
				}

				// Formats that need a single file get a file-open dialog filtered to that format.
				// All other formats get a folder picker.
				if (MailFormatHelper.RequiresSingleFile(SelectedSession.SessionSettings.SourceMailFormat))
				{
					OpenFileDialog dlg = new OpenFileDialog
					{
						CheckFileExists = true,
						CheckPathExists = true,
						Filter = MailFormatHelper.GetDialogFilter(SelectedSession.SessionSettings.SourceMailFormat),
						InitialDirectory = mailLocation
					};

					// GetValueOrDefault turns a null dialog result into false, so a closed or
					// cancelled dialog leaves the settings untouched.
					if (dlg.ShowDialog().GetValueOrDefault())
					{
						mailLocation = dlg.FileName;

						// The error text is cleared on every confirmed choice, even when the same
						// path is picked again.
						SelectedSession.RemoveSourceMailLocationErrorDescription();

						// Only a different path resets the tree. Picking the same path again keeps
						// an already loaded tree.
						if (mailLocation != SelectedSession.SessionSettings.SourceMailLocation)
						{
							// Called while SourceMailLocation still holds the previous path,
							// because the new value is assigned on the next line.
							SessionSettingsPage.SaveSelectedSessionName(mailLocation);
							SelectedSession.SessionSettings.SourceMailLocation = mailLocation;

							SelectedSession.SessionSettings.SaveLastSourceMailLocationFromFormat(mailLocation);

							// This order matters: clear the tree, enable the reload link, kill the
							// tree console, mark the tree unloaded, reset it. Only after that can
							// it be rebuilt from the new location.
							SelectedSession.ClearSourceFolderTree(true, true);

							SelectedSession.EnableReloadSourceFolderTreeLink = true;
							SelectedSession.CloseSourceFolderTreeConsole(ClosingMode.Kill);
							SelectedSession.IsSourceFolderTreeLoaded = false;
							SelectedSession.ResetSourceFolderTree(false);

							// A rebuild starts immediately only when the session selects folders
							// in the tree. Otherwise the tree stays empty until it is reloaded.
							if (SelectedSession.SessionSettings.IsChecked_SelectInFolderTree)
							{
								SelectedSession.BuildSourceFolderTree();
							}

						}
					}
				}
				else
				{
					// The folder picker is wrapped because showing it can throw. Any exception
					// becomes an error message box, and the opacity is still restored afterwards.
					try
					{
						FolderPicker Dialog = new FolderPicker { InputPath = mailLocation };
						if (Dialog.ShowDialog(null, false).GetValueOrDefault())
						{
							mailLocation = Dialog.ResultPath;

							SelectedSession.RemoveSourceMailLocationErrorDescription();

							if (mailLocation != SelectedSession.SessionSettings.SourceMailLocation)
							{
								SessionSettingsPage.SaveSelectedSessionName(mailLocation);
								SelectedSession.SessionSettings.SourceMailLocation = mailLocation;

								SelectedSession.SessionSettings.SaveLastSourceMailLocationFromFormat(mailLocation);

								SelectedSession.ClearSourceFolderTree(true, true);

								SelectedSession.EnableReloadSourceFolderTreeLink = true;
								SelectedSession.CloseSourceFolderTreeConsole(ClosingMode.Kill);
								SelectedSession.IsSourceFolderTreeLoaded = false;
								SelectedSession.ResetSourceFolderTree(false);

								if (SelectedSession.SessionSettings.IsChecked_SelectInFolderTree)
								{
									SelectedSession.BuildSourceFolderTree();
								}
							}
						}
					}
					catch
					{
						string strMessage = "Error displaying Windows dialog box. This may be due to your Windows setup (e.g. FIPS compliance)."+
							Environment.NewLine + Environment.NewLine + "Please contact our support at <helpdesk@support.example>";
						MainWindow.ShowMessage(strMessage, App.Aid4Mail, MessageBoxDlgButtons.OK,
							SystemIcons.Error, MessageBoxDefaultButton.Button1);
					}
				}
				MainWindow.Opacity = 1;
			}
		}

		/// <summary>
		/// Same preparation as SelectSourceMailLocation, but it always shows the folder picker,
		/// whatever the source format.
		/// </summary>
		public void SelectSourceMailFolderLocation(string mailLocation = "")
		{
			if (SelectedSession != null)
			{
				MainWindow.Opacity = 0.5;

				var initialSourceMailLocation = Aid4MailSettings_VM.Get().GetLastSourceMailLocationFromFormat(SelectedSession.SessionSettings.SourceMailFormat);

				if (mailLocation == "")
				{
					mailLocation = initialSourceMailLocation == "" ? GetStorePath("Source") : initialSourceMailLocation;
				}

				try
				{
					if (!Directory.Exists(mailLocation))
					{
						while (!Directory.Exists(mailLocation) && mailLocation != "")
						{
							try
							{
								mailLocation = Directory.GetParent(mailLocation).ToString();
							}
							catch (Exception)
							{
								mailLocation = "";
							}
						}
					}

					// If folder path ends with a '\', remove it
					if ((File.GetAttributes(mailLocation) & FileAttributes.Directory) == FileAttributes.Directory)
					{
						if (mailLocation.EndsWith(@"\"))
						{
							mailLocation = mailLocation.Substring(0, mailLocation.Length - 1);
						}
					}
				}
				catch (Exception)
				{
					mailLocation = "";
				}

				// Second upward walk, starting from the already trimmed location. For an existing
				// folder the loop does not run. For "", GetParent throws and the empty catch keeps
				// initialPath as "".
				var initialPath = "";
				var localMailLocation = mailLocation;

				
				try
				{
					initialPath = localMailLocation;
					while (!Directory.Exists(initialPath))
					{
						initialPath = Directory.GetParent(initialPath).ToString();
					}
				}
				catch (Exception)
				{
				}

				// On a confirmed, changed folder, the session settings, the stored last location
				// and the source tree go through the same reset sequence as in
				// SelectSourceMailLocation.
				try
				{
					FolderPicker Dialog = new FolderPicker { InputPath = initialPath };
					if (Dialog.ShowDialog(null, false).GetValueOrDefault())
					{
						mailLocation = Dialog.ResultPath;

						SelectedSession.RemoveSourceMailLocationErrorDescription();

						if (mailLocation != SelectedSession.SessionSettings.SourceMailLocation)
						{
							SessionSettingsPage.SaveSelectedSessionName(mailLocation);
							SelectedSession.SessionSettings.SourceMailLocation = mailLocation;

							SelectedSession.SessionSettings.SaveLastSourceMailLocationFromFormat(mailLocation);

							SelectedSession.ClearSourceFolderTree(true, true);

							SelectedSession.EnableReloadSourceFolderTreeLink = true;
							SelectedSession.CloseSourceFolderTreeConsole(ClosingMode.Kill);
							SelectedSession.IsSourceFolderTreeLoaded = false;
							SelectedSession.ResetSourceFolderTree(false);
							
							if (SelectedSession.SessionSettings.IsChecked_SelectInFolderTree)
							{
								SelectedSession.BuildSourceFolderTree();
							}
						}
					}
				}
				catch
				{
					string strMessage = "Error displaying Windows dialog box. This may be due to your Windows setup (e.g. FIPS compliance)." +
						Environment.NewLine + Environment.NewLine + "Please contact our support at <helpdesk@support.example>";
					MainWindow.ShowMessage(strMessage, App.Aid4Mail, MessageBoxDlgButtons.OK,
						SystemIcons.Error, MessageBoxDefaultButton.Button1);
				}
				MainWindow.Opacity = 1;
			}
		}

		/// <summary>
		/// Always shows a file-open dialog filtered to the source format, whatever that format is.
		/// Unlike the other pickers, no try block surrounds the dialog here.
		/// </summary>
		public void SelectSourceMailFileLocation(string mailLocation = "")
		{
			if (SelectedSession != null)
			{
				MainWindow.Opacity = 0.5;

				var initialSourceMailLocation = Aid4MailSettings_VM.Get().GetLastSourceMailLocationFromFormat(SelectedSession.SessionSettings.SourceMailFormat);

				if (mailLocation == "")
				{
					mailLocation = initialSourceMailLocation == "" ? GetStorePath("Source") : initialSourceMailLocation;
				}

				try
				{
					if (!Directory.Exists(mailLocation))
					{
						while (!Directory.Exists(mailLocation) && mailLocation != "")
						{
							try
							{
								mailLocation = Directory.GetParent(mailLocation).ToString();
							}
							catch (Exception)
							{
								mailLocation = "";
							}
						}
					}

					// If folder path ends with a '\', remove it
					if ((File.GetAttributes(mailLocation) & FileAttributes.Directory) == FileAttributes.Directory)
					{
						if (mailLocation.EndsWith(@"\"))
						{
							mailLocation = mailLocation.Substring(0, mailLocation.Length - 1);
						}
					}
				}
				catch (Exception)
				{
					mailLocation = "";
				}
				
				OpenFileDialog dlg = new OpenFileDialog
				{
					CheckFileExists = true,
					CheckPathExists = true,
					Filter = MailFormatHelper.GetDialogFilter(SelectedSession.SessionSettings.SourceMailFormat),
					InitialDirectory = mailLocation
				};

				// A confirmed, changed file goes through the same settings update and tree reset
				// as the other source pickers.
				if (dlg.ShowDialog().GetValueOrDefault())
				{
					mailLocation = dlg.FileName;

					SelectedSession.RemoveSourceMailLocationErrorDescription();

					if (mailLocation != SelectedSession.SessionSettings.SourceMailLocation)
					{
						SessionSettingsPage.SaveSelectedSessionName(mailLocation);
						SelectedSession.SessionSettings.SourceMailLocation = mailLocation;

						SelectedSession.SessionSettings.SaveLastSourceMailLocationFromFormat(mailLocation);

						SelectedSession.ClearSourceFolderTree(true, true);

						SelectedSession.EnableReloadSourceFolderTreeLink = true;
						SelectedSession.CloseSourceFolderTreeConsole(ClosingMode.Kill);
						SelectedSession.IsSourceFolderTreeLoaded = false;
						SelectedSession.ResetSourceFolderTree(false);
						
						if (SelectedSession.SessionSettings.IsChecked_SelectInFolderTree)
						{
							SelectedSession.BuildSourceFolderTree();
						}
					}
				}


				MainWindow.Opacity = 1;
			}
		}

		/// <summary>
		/// Saves the loaded source folder tree to a text file and then opens that file. The start
		/// folder is the project folder, or the Documents folder when no project folder is set.
		/// </summary>
		public void SelectExportSourceFolderTreeLocation(string exportLocation = "")
		{
			if (SelectedSession != null)
			{
				MainWindow.Opacity = 0.5;

				var initialExportLocation = ProjectSettings_VM.Get().ProjectFolderPath;

				if (exportLocation == "")
				{
					exportLocation = initialExportLocation == "" ? App.DocumentsFolderPath : initialExportLocation;
				}

				try
				{
					// An existing file also skips the upward walk here. GetAttributes then shows
					// it is not a directory, so a file path is passed on as InitialDirectory
					// unchanged.
					if (!File.Exists(exportLocation) && !Directory.Exists(exportLocation))
					{
						while (!Directory.Exists(exportLocation) && exportLocation != "")
						{
							try
							{
								exportLocation = Directory.GetParent(exportLocation).ToString();
							}
							catch (Exception)
							{
								exportLocation = "";
							}
						}
					}

					// If folder path ends with a '\', remove it
					if ((File.GetAttributes(exportLocation) & FileAttributes.Directory) == FileAttributes.Directory)
					{
						if (exportLocation.EndsWith(@"\"))
						{
							exportLocation = exportLocation.Substring(0, exportLocation.Length - 1);
						}
					}
				}
				catch (Exception)
				{
					exportLocation = "";
				}

				string filter = "Text File (*.txt)|*.txt";
				
				// The suggested name is built from the session name. For a session "Work", it is
				// "Folders - Work.txt".
				var dlg = new Microsoft.Win32.SaveFileDialog
				{
					AddExtension = true,
					CheckPathExists = true,
					DefaultExt = ".txt",
					FileName = "Folders - " + SelectedSession.Name + ".txt",
					Filter = filter,
					InitialDirectory = exportLocation
				};

				if (dlg.ShowDialog().GetValueOrDefault())
				{
					exportLocation = dlg.FileName;

					// The export runs only when the source tree has been loaded. Otherwise
					// confirming the dialog writes nothing.
					if (SelectedSession.IsSourceFolderTreeLoaded)
					{
						SelectedSession.ManageFolderTree.Export(SelectedSession.SourceFolderTreeView, SelectedSession.CounterFolderTreeItems, SelectedSession.HideEmptyFolders,  exportLocation);
						// UseShellExecute opens the text file with the program associated with
						// .txt files.
						Process.Start(new ProcessStartInfo(exportLocation) { UseShellExecute = true });
 					}
				}

				MainWindow.Opacity = 1;
			}
		}

		/// <summary>
		/// For PST targets, sets the target PST file. For other formats, sets the target folder and
		/// stores it as the last location for the target format.
		/// </summary>
		public void SelectTargetMailLocation(string mailLocation = "")
		{
			if (SelectedSession != null)
			{
				MainWindow.Opacity = 0.5;

				string initialTargetMailLocation = Aid4MailSettings_VM.Get().GetLastTargetMailLocationFromFormat(SelectedSession.SessionSettings.TargetMailFormat);

				if (mailLocation == "")
				{
					mailLocation = initialTargetMailLocation == "" ? GetStorePath("Target") : initialTargetMailLocation;
				}

				try
				{
					if (!Directory.Exists(mailLocation))
					{
						while (!Directory.Exists(mailLocation) && mailLocation != "")
						{
							try
							{
								mailLocation = Directory.GetParent(mailLocation).ToString();
							}
							catch (Exception)
							{
								mailLocation = "";
							}
						}
					}

					// If folder path ends with a '\', remove it
					if ((File.GetAttributes(mailLocation) & FileAttributes.Directory) == FileAttributes.Directory)
					{
						if (mailLocation.EndsWith(@"\"))
						{
							mailLocation = mailLocation.Substring(0, mailLocation.Length - 1);
						}
					}
				}
				catch (Exception)
				{
					mailLocation = "";
				}

				if (MailFormatHelper.IsPstFormat(SelectedSession.SessionSettings.TargetMailFormat))
				{
					// File and path checks are off so a PST name that does not exist yet can be
					// typed.
					OpenFileDialog dlg = new OpenFileDialog
					{
						CheckFileExists = false,
						CheckPathExists = false,
						Filter = MailFormatHelper.GetDialogFilter(MailFormat.PST),
						InitialDirectory = mailLocation
					};

					if (dlg.ShowDialog().GetValueOrDefault())
					{
						mailLocation = dlg.FileName;

						if (mailLocation != SelectedSession.SessionSettings.TargetPstFile)
						{
							SelectedSession.SessionSettings.TargetPstFile = mailLocation;
						}
					}
					// Runs even when the dialog was cancelled. A PST file set earlier still clears
					// the error text.
					if (SelectedSession.SessionSettings.TargetPstFile !="")
					{
						SelectedSession.RemoveTargetPstFileErrorDescription();
					}
				}
				else
				{
					try
					{
						// A confirmed, changed folder updates TargetMailLocation and the
						// per-format last location. The error text is cleared on any confirmation.
						FolderPicker Dialog = new FolderPicker { InputPath = mailLocation };
						if (Dialog.ShowDialog(null, false).GetValueOrDefault())
						{
							mailLocation = Dialog.ResultPath;

							SelectedSession.RemoveTargetMailLocationErrorDescription();

							if (mailLocation != SelectedSession.SessionSettings.TargetMailLocation)
							{
								SelectedSession.SessionSettings.TargetMailLocation = mailLocation;
								SelectedSession.SessionSettings.SaveLastTargetMailLocationFromFormat(mailLocation);
							}
						}
					}
					catch
					{
						string strMessage = "Error displaying Windows dialog box. This may be due to your Windows setup (e.g. FIPS compliance)." +
							Environment.NewLine + Environment.NewLine + "Please contact our support at <helpdesk@support.example>";
						MainWindow.ShowMessage(strMessage, App.Aid4Mail, MessageBoxDlgButtons.OK,
							SystemIcons.Error, MessageBoxDefaultButton.Button1);
					}
				}
				MainWindow.Opacity = 1;
			}
		}

		/// <summary>
		/// initialTargetMailLocation is always "", so an empty argument always starts the dialog at
		/// GetStorePath("Target").
		/// </summary>
		public void SelectTargetCloudAttachmentLocation(string mailLocation = "")
		{
			if (SelectedSession != null)
			{
				MainWindow.Opacity = 0.5;

				string initialTargetMailLocation = "";

				if (mailLocation == "")
				{
					mailLocation = initialTargetMailLocation == "" ? GetStorePath("Target") : initialTargetMailLocation;
				}

				try
				{
					if (!Directory.Exists(mailLocation))
					{
						while (!Directory.Exists(mailLocation) && mailLocation != "")
						{
							try
							{
								mailLocation = Directory.GetParent(mailLocation).ToString();
							}
							catch (Exception)
							{
								mailLocation = "";
							}
						}
					}

					// If folder path ends with a '\', remove it
					if ((File.GetAttributes(mailLocation) & FileAttributes.Directory) == FileAttributes.Directory)
					{
						if (mailLocation.EndsWith(@"\"))
						{
							mailLocation = mailLocation.Substring(0, mailLocation.Length - 1);
						}
					}
				}
				catch (Exception)
				{
					mailLocation = "";
				}

				try
				{
					FolderPicker Dialog = new FolderPicker { InputPath = mailLocation };
					if (Dialog.ShowDialog(null, false).GetValueOrDefault())
					{
						mailLocation = Dialog.ResultPath;

						// Clears the target mail location error, not a separate one, then stores
						// the folder as TargetCloudAttachmentLocation when it changed.
						SelectedSession.RemoveTargetMailLocationErrorDescription();

						if (mailLocation !=  SelectedSession.SessionSettings.TargetCloudAttachmentLocation)
						{
							SelectedSession.SessionSettings.TargetCloudAttachmentLocation = mailLocation;
						}
					}
				}
				catch
				{
					string strMessage = "Error displaying Windows dialog box. This may be due to your Windows setup (e.g. FIPS compliance)." +
						Environment.NewLine + Environment.NewLine + "Please contact our support at <helpdesk@support.example>";
					MainWindow.ShowMessage(strMessage, App.Aid4Mail, MessageBoxDlgButtons.OK,
						SystemIcons.Error, MessageBoxDefaultButton.Button1);
				}
				MainWindow.Opacity = 1;
			}
		}

		/// <summary>
		/// Follows the same steps and settings as SelectTargetMailLocation: a PST file dialog for
		/// PST targets, a folder picker otherwise.
		/// </summary>
		public void SelectTargetMailFolderLocation(string mailLocation = "")
		{
			if (SelectedSession != null)
			{
				MainWindow.Opacity = 0.5;

				var initialTargetMailLocation = Aid4MailSettings_VM.Get().GetLastTargetMailLocationFromFormat(SelectedSession.SessionSettings.TargetMailFormat);

				if (mailLocation == "")
				{
					mailLocation = initialTargetMailLocation == "" ? GetStorePath("Target") : initialTargetMailLocation;
				}

				try
				{
					if (!Directory.Exists(mailLocation))
					{
						while (!Directory.Exists(mailLocation) && mailLocation != "")
						{
							try
							{
								mailLocation = Directory.GetParent(mailLocation).ToString();
							}
							catch (Exception)
							{
								mailLocation = "";
							}
						}
					}

					// If folder path ends with a '\', remove it
					if ((File.GetAttributes(mailLocation) & FileAttributes.Directory) == FileAttributes.Directory)
					{
						if (mailLocation.EndsWith(@"\"))
						{
							mailLocation = mailLocation.Substring(0, mailLocation.Length - 1);
						}
					}
				}
				catch (Exception)
				{
					mailLocation = "";
				}

				if (MailFormatHelper.IsPstFormat(SelectedSession.SessionSettings.TargetMailFormat))
				{
					OpenFileDialog dlg = new OpenFileDialog
					{
						CheckFileExists = false,
						CheckPathExists = false,
						Filter = MailFormatHelper.GetDialogFilter(MailFormat.PST),
						InitialDirectory = mailLocation
					};

					if (dlg.ShowDialog().GetValueOrDefault())
					{
						mailLocation = dlg.FileName;

						if (mailLocation != SelectedSession.SessionSettings.TargetPstFile)
						{
							SelectedSession.SessionSettings.TargetPstFile = mailLocation;
						}
					}
					if (SelectedSession.SessionSettings.TargetPstFile != "")
					{
						SelectedSession.RemoveTargetPstFileErrorDescription();
					}
				}
				else
				{
					try
					{
						FolderPicker Dialog = new FolderPicker { InputPath = mailLocation };
						if (Dialog.ShowDialog(null, false).GetValueOrDefault())
						{
							mailLocation = Dialog.ResultPath;

							SelectedSession.RemoveTargetMailLocationErrorDescription();

							if (mailLocation != SelectedSession.SessionSettings.TargetMailLocation)
							{
								SelectedSession.SessionSettings.TargetMailLocation = mailLocation;
								SelectedSession.SessionSettings.SaveLastTargetMailLocationFromFormat(mailLocation);
							}
						}
					}
					catch
					{
						string strMessage = "Error displaying Windows dialog box. This may be due to your Windows setup (e.g. FIPS compliance)." +
							Environment.NewLine + Environment.NewLine + "Please contact our support at <helpdesk@support.example>";
						MainWindow.ShowMessage(strMessage, App.Aid4Mail, MessageBoxDlgButtons.OK,
							SystemIcons.Error, MessageBoxDefaultButton.Button1);
					}
				}
				MainWindow.Opacity = 1;
			}
		}

		/// <summary>
		/// Uses save dialogs so the user can name a target file that may not exist yet.
		/// </summary>
		public void SelectTargetMailFileLocation(string mailLocation = "")
		{
			if (SelectedSession != null)
			{
				MainWindow.Opacity = 0.5;

				// The file name is taken from the argument before it is replaced by a folder. An
				// empty argument gives an empty suggested name, and "D:\Out\a.pst" suggests
				// "a.pst".
				var initialFileName = Path.GetFileName(mailLocation);

				var initialTargetMailLocation = Aid4MailSettings_VM.Get().GetLastTargetMailLocationFromFormat(SelectedSession.SessionSettings.TargetMailFormat);

				if (mailLocation == "")
				{
					mailLocation = initialTargetMailLocation == "" ? GetStorePath("Target") : initialTargetMailLocation;
				}

				try
				{
					if (!Directory.Exists(mailLocation))
					{
						while (!Directory.Exists(mailLocation) && mailLocation != "")
						{
							try
							{
								mailLocation = Directory.GetParent(mailLocation).ToString();
							}
							catch (Exception)
							{
								mailLocation = "";
							}
						}
					}

					// If folder path ends with a '\', remove it
					if ((File.GetAttributes(mailLocation) & FileAttributes.Directory) == FileAttributes.Directory)
					{
						if (mailLocation.EndsWith(@"\"))
						{
							mailLocation = mailLocation.Substring(0, mailLocation.Length - 1);
						}
					}
				}
				catch (Exception)
				{
					mailLocation = "";
				}

				if (MailFormatHelper.IsPstFormat(SelectedSession.SessionSettings.TargetMailFormat))
				{
					// OverwritePrompt is off so an existing PST can be chosen without a warning.
					// Only this branch pre-fills the file name.
					SaveFileDialog dlg = new SaveFileDialog
					{
						CheckFileExists = false,
						CheckPathExists = false,
						OverwritePrompt = false,
						Filter = MailFormatHelper.GetDialogFilter(SelectedSession.SessionSettings.TargetMailFormat),
						InitialDirectory = mailLocation,
						FileName = initialFileName,

					};

					if (dlg.ShowDialog().GetValueOrDefault())
					{
						mailLocation = dlg.FileName;

						if (mailLocation != SelectedSession.SessionSettings.TargetPstFile)
						{
							SelectedSession.SessionSettings.TargetPstFile = mailLocation;
						}
					}

					// As in the other PST branches, the error text clears whenever a PST file is
					// set, including after a cancel.
					if (SelectedSession.SessionSettings.TargetPstFile != "")
					{
						SelectedSession.RemoveTargetPstFileErrorDescription();
					}
				}
				else
				{
					// Non-PST targets store the chosen file path in TargetMailLocation and save it
					// as the last location for the format.
					SaveFileDialog dlg = new SaveFileDialog
					{
						CheckFileExists = false,
						CheckPathExists = false,
						OverwritePrompt = false,
						Filter = MailFormatHelper.GetDialogFilter(SelectedSession.SessionSettings.TargetMailFormat),
						InitialDirectory = mailLocation,

					};

					if (dlg.ShowDialog().GetValueOrDefault())
					{
						mailLocation = dlg.FileName;

						SelectedSession.RemoveTargetMailLocationErrorDescription();

						if (mailLocation != SelectedSession.SessionSettings.TargetMailLocation)
						{
							SelectedSession.SessionSettings.TargetMailLocation = mailLocation;
							SelectedSession.SessionSettings.SaveLastTargetMailLocationFromFormat(mailLocation);
						}
					}
				}
				MainWindow.Opacity = 1;
			}
		}

		/// <summary>
		/// Lets the user pick the target location from the target folder tree shown in a dialog.
		/// The tree is reset and its build timer restarted before the dialog opens.
		/// </summary>
		public void SelectTargetMailLocationInTargetFolderTree()
		{
			if (SelectedSession != null)
			{
				MainWindow.Opacity = 0.5;

				SelectedSession.ResetTargetFolderTree(false);

				// Stops any running build timer first, then starts one for the currently selected
				// session.
				_DispatcherTimer_BuildTargetFolderTree_Stop();
				_DispatcherTimer_BuildTargetFolderTree_Start(SelectedSession);

				// Thunderbird targets get a different loading message. The ?? "" passes an empty
				// text when the localized string is null.
				SelectedSession.ShowTargetFolderTreeMessage((SelectedSession.SessionSettings.TargetMailFormat
					!= MailFormat.Thunderbird ? App.Localized["strLoadingFolderTree"] : App.Localized["strLoadingFolderTree_2"]) ?? "", false);
				SelectedSession.TargetFolderTreeViewCursor = Cursors.Wait;

				SelectIMAPFolderDlg dlg = new SelectIMAPFolderDlg(this, MainWindow, "Target location", "");
				// DummySubfolder is cleared before the dialog can set anything.
				SelectedSession.DummySubfolder = "";

				try
				{
					if (dlg.ShowDialog().GetValueOrDefault())
					{
						// The dialog path separates levels with tabs. They become backslashes, so
						// "Inbox\tWork" is stored as "Inbox\Work".
						SelectedSession.SessionSettings.TargetMailLocation = dlg.SelectedPath.Replace("\t", @"\");
					}
				}
				catch (Exception)
				{
				}
				// The target tree console is killed after the dialog closes, whether it was
				// confirmed, cancelled or threw.
				SelectedSession.CloseTargetFolderTreeConsole(ClosingMode.Kill);
				MainWindow.Opacity = 1;
			}
		}

		/// <summary>
		/// Opens the script and list editor as a modal window. If a file was added there, the
		/// editor reloads the matching dictionary and selects that file.
		/// </summary>
		public void OpenA4MEditor(A4MFileManager.A4MFileType a4MFileType, string filePath = null)
		{
			if (SelectedSession != null)
			{
				MainWindow.Opacity = 0.5;

				// The editor's view model is reset with the zoom, file type and path before the
				// window is created from it.
				A4MEditor_VM.Get().Reset(Zoom, a4MFileType, filePath);
				A4MEditor editorWindow = new A4MEditor(this);

				// The first opening is centered on the main window. Later openings reuse the
				// position and size kept in the editor view model.
				if (_isFirstA4MEditorOpening == true)
				{
					_isFirstA4MEditorOpening = false;
					editorWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				}
				else
				{
					editorWindow.WindowStartupLocation = WindowStartupLocation.Manual;
					editorWindow.Left = A4MEditor_VM.Get().Left;
					editorWindow.Top = A4MEditor_VM.Get().Top;
					editorWindow.Width = A4MEditor_VM.Get().Width;
					editorWindow.Height = A4MEditor_VM.Get().Height;
				}

				editorWindow.ShowDialog();

				// After the modal editor closes, a newly added file makes its dictionary reload
				// first. Then only the file name, without its folder, is stored. Tokenization
				// files go to project settings; the other types go to session settings. Other file
				// types change nothing.
				if (A4MEditor_VM.Get().IsFileAdded == true)
				{
					if (a4MFileType == A4MFileManager.A4MFileType.SearchListFile)
					{
						A4MFileManager.LoadSearchListFileDictionary();
						SelectedSession.SessionSettings.SearchListFile = Path.GetFileName(A4MEditor_VM.Get().Document.FilePath);
					}
					else if (a4MFileType == A4MFileManager.A4MFileType.TokenizationFile)
					{
						A4MFileManager.LoadTokenizationFileDictionary();
						ProjectSettings_VM.Get().TokenizationFile = Path.GetFileName(A4MEditor_VM.Get().Document.FilePath);
					}
					else if (a4MFileType == A4MFileManager.A4MFileType.FilterScript)
					{
						A4MFileManager.LoadFilterScriptDictionary();
						SelectedSession.SessionSettings.ScriptFileFullName = Path.GetFileName(A4MEditor_VM.Get().Document.FilePath);
					}
					else if (a4MFileType == A4MFileManager.A4MFileType.ModifierScript)
					{
						A4MFileManager.LoadModifierScriptDictionary();
						SelectedSession.SessionSettings.ModifierScriptFullName = Path.GetFileName(A4MEditor_VM.Get().Document.FilePath);
					}
				}
				MainWindow.Opacity = 1;
			}
		}

		/// <summary>
		/// Reads SelectedSession without a null check, so a session must be selected. A confirmed
		/// password reloads the source folder tree so it is read again with that password.
		/// </summary>
		public void SetPasswordSourcePstFile()
		{
			MainWindow.Opacity = 0.5;
			PstPasswordDlg dlg = new PstPasswordDlg(MainWindow, SelectedSession.SessionSettings.SourcePstPassword);
			if (dlg.ShowDialog().GetValueOrDefault())
			{
				SelectedSession.SessionSettings.SourcePstPassword = dlg.pwdPstFile.Password;
				SelectedSession.ReloadSourceFolderTree(false);
			}
			MainWindow.Opacity = 1;
		}

		/// <summary>
		/// Unlike the source version, the target password is stored without reloading any tree.
		/// </summary>
		public void SetPasswordTargetPstFile()
		{
			MainWindow.Opacity = 0.5;
			PstPasswordDlg dlg = new PstPasswordDlg(MainWindow, SelectedSession.SessionSettings.TargetPstPassword);
			if (dlg.ShowDialog().GetValueOrDefault())
			{
				SelectedSession.SessionSettings.TargetPstPassword = dlg.pwdPstFile.Password;
			}
			MainWindow.Opacity = 1;
		}

		/// <summary>
		/// Reloads the source folder tree only when the password actually changes, so setting the
		/// same value again costs nothing.
		/// </summary>
		public void SetSourceZipPassword(string sourceZipPassword)
		{
			if (SelectedSession.SessionSettings.SourceZipPassword != sourceZipPassword)
			{
				SelectedSession.SessionSettings.SourceZipPassword = sourceZipPassword;
				SelectedSession.ReloadSourceFolderTree(false);
			}
		}


		/// <summary>
		/// Backed by _startPageTitle. Like the properties below, it raises a change notification
		/// only when the value differs.
		/// </summary>
		public string IntroQuickLicenseSelectionPageTitle
		{
			get { return _startPageTitle; }
			set
			{
				if (_startPageTitle != value)
				{
					_startPageTitle = value;
					NotifyPropertyChanged("IntroQuickLicenseSelectionPageTitle");
				}
			}
		}

		/// <summary>
		/// Backed by _startPageText; an equal value leaves it unchanged and raises no notification.
		/// </summary>
		public string IntroQuickLicenseSelectionPageText
		{
			get { return _startPageText; }
			set
			{
				if (_startPageText != value)
				{
					_startPageText = value;
					NotifyPropertyChanged("IntroQuickLicenseSelectionPageText");
				}
			}
		}

		/// <summary>
		/// Backed by _buttonContinueTrialLabel; it notifies only on change.
		/// </summary>
		public string ButtonContinueTrialLabel
		{
			get { return _buttonContinueTrialLabel; }
			set
			{
				if (_buttonContinueTrialLabel != value)
				{
					_buttonContinueTrialLabel = value;
					NotifyPropertyChanged("ButtonContinueTrialLabel");
				}
			}
		}

		/// <summary>
		/// Backed by _homePageReadMoreTitle, despite the different property name; it notifies only
		/// on change.
		/// </summary>
		public string IntroLicenseSelectionPageReadMoreTitle
		{
			get { return _homePageReadMoreTitle; }
			set
			{
				if (_homePageReadMoreTitle != value)
				{
					_homePageReadMoreTitle = value;
					NotifyPropertyChanged("IntroLicenseSelectionPageReadMoreTitle");
				}
			}
		}

		/// <summary>
		/// Backed by _homePageReadMoreContent; the notification name matches the property name.
		/// </summary>
		public string IntroLicenseSelectionPageReadMoreContent
		{
			get { return _homePageReadMoreContent; }
			set
			{
				if (_homePageReadMoreContent != value)
				{
					_homePageReadMoreContent = value;
					NotifyPropertyChanged("IntroLicenseSelectionPageReadMoreContent");
				}
			}
		}
	}
}
