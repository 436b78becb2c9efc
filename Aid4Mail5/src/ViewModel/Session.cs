/*
 * Builds the source and target folder trees shown for a session by starting an
 * A4MFolderTreeConsoleModel, asking it for the folder list of the configured mailbox, and turning
 * that flat list of tab-separated paths into nested FolderTree_VM items. Each builder runs on a
 * background worker under its own lock. Each builder also keeps a counter capped by
 * MaxConcurrentQueryConsoles, which it decrements again before leaving. ResetSourceFolderTree and
 * ResetTargetFolderTree set StopProcess on the running worker so its result is discarded. The
 * reload methods save and re-read the folder selection, clear the tree and start a new build. UI
 * messages are pushed through the WPF dispatcher, and any exception there is swallowed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Windows.Media;
using MVVM;
using Aid4Mail5.Tools;
using Aid4Mail5.Model;
using System.Windows.Controls;
using System.Collections;
using System.Windows.Shapes;
using System.Windows.Input;
using static Aid4Mail5.ViewModel.Session;

namespace Aid4Mail5.ViewModel
{
	public partial class Session : Base_VM
	{
		#region Build source folder tree

		/// <summary>
		/// Runs on the source tree background worker. It gets the folder list from a console,
		/// rebuilds the tree, replays the saved folder selection onto it and publishes it, unless
		/// the worker was stopped meanwhile.
		/// </summary>
		private void _BuildSourceFolderTree(ref ExBackgroundWorker exBackgroundWorker)
		{
			// Serializes source tree builds so two workers never replace
			// A4MSourceFolderTreeConsoleModel or the tree list at the same time.
			lock (LockBuildSourceFolderTree)
			{
				// Both flags are cleared on entry: a forced reload is being served now, and any
				// earlier error no longer applies.
				ForceReloadFolderTree = false;
				HasSourceFolderTreeError = false;

				// Check if outlook is installed
				bool useOutlook = MailFormatHelper.IsMapiFormat(_sessionSettings.SourceMailFormat,  _sessionSettings.SourceHasOutlookOption);
				// These early exits come before the counter is incremented, so they need no
				// decrement.
				if (useOutlook && App.IsOutlookInstalled == false) 
				{
					try
					{
						Application.Current?.Dispatcher.Invoke(new Action(() =>
						{
							HideSourceFolderTreeMessage();
							ShowSourceFolderTreeMessage("Unable to perform task because Outlook is not installed", true);
						}));
					}
					catch (Exception)
					{
						return;
					}
					return;
				}

				if (_sessionSettings.SourceMailFormat == MailFormat.Gmail)
				{
					// Gmail needs a client ID and secret in the application settings. If either is
					// blank, the build stops with a message instead of launching a console.
					if (string.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().ClientID) || string.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().ClientSecret))
					{
						try
						{
							Application.Current?.Dispatcher.Invoke(new Action(() =>
							{
								HideSourceFolderTreeMessage();
								ShowSourceFolderTreeMessage(App.Localized["msgGoogleAPICredentialsMissing"] ?? "", true);
							}));
						}
						catch (Exception)
						{
							return;
						}
						return;
					}
				}

				// CanProcess false or StopProcess true means the worker was cancelled before any
				// console was started.
				if (exBackgroundWorker.CanProcess == false || exBackgroundWorker.StopProcess)
				{
					return;
				}

				// Refuses to start another console when the number of running source builds
				// already reaches the configured maximum. Every path below the increment must
				// decrement it again.
				if (_backgroundWorker_BuildSourceFolderTree_Counter >= _mainWindow_VM.MaxConcurrentQueryConsoles)
				{
					return;
				}
				_backgroundWorker_BuildSourceFolderTree_Counter++;

				List<FolderTree_VM> sourceFolderTreeViewNew = new();

				// A console left over from an earlier build is told to quit before its field is
				// overwritten with a new instance.
				A4MSourceFolderTreeConsoleModel?.Quit(true);

				// Run console to get folder tree
				A4MSourceFolderTreeConsoleModel = new A4MFolderTreeConsoleModel();
				// The flag asks for the 64-bit console only when Outlook is used and a 64-bit
				// Outlook is installed. If Run fails, no tree is built and the method falls
				// through to cleanup with an empty list.
				if (A4MSourceFolderTreeConsoleModel.Run(useOutlook && App.IsOutlook64Installed))
				{
					A4MSourceFolderTreeConsoleModel.SetCacheTempRoot(Aid4MailSettings_VM.Get().CacheFolder, Aid4MailSettings_VM.Get().TempFolder);

					// The meaning of sourceAddress and delegateAddress depends on the format. IMAP
					// gives the IMAP file and an optional namespace. MAPI gives the profile and
					// store. OAuth formats give the token file and a mailbox. PST gives the file
					// and its password. Anything else gives the mail location alone.
					string sourceAddress = "";
					string delegateAddress = "";
					string folderPathSeparatorChar = "\t";
					if (SessionSettings.SourceMailFormat == MailFormat.IMAP)
					{
						sourceAddress = SessionSettings.SourceImapFullFileName;
						// A namespace equal to the localized default name is treated like no
						// namespace, so an empty string is passed.
						if (SessionSettings.SourceHasNamespace 
							&& SessionSettings.SourceNamespace != (App.Localized["strDefaultNamespace"] ?? ""))
						{
							delegateAddress = SessionSettings.SourceNamespace;
						}
						else
						{
							delegateAddress = "";
						}
					}
					else if (SessionSettings.SourceMailFormat == MailFormat.MAPI)
					{
						// The profile and store fall back to their delayed values only when the
						// direct value is null; an empty string is not replaced.
						sourceAddress = SessionSettings.SourceMapiProfile ?? SessionSettings.DelayedSourceMapiProfile;
						delegateAddress = SessionSettings.SourceMapiStore ?? SessionSettings.DelayedSourceMapiStore;
					}
					else if (MailFormatHelper.NeedsOAuthTokenFile(SessionSettings.SourceMailFormat))
					{
						sourceAddress = SessionSettings.SourceOAuthTokenFullFileName;
						if (SessionSettings.SourceMailFormat == MailFormat.Gmail)
						{
							folderPathSeparatorChar = "\t";
							delegateAddress = "me";
						}
						else
						{
							// The delegate address is used only when it is enabled and not blank
							// after trimming. Otherwise "me" is sent, as for Gmail.
							if (SessionSettings.SourceHasDelegateAddress && string.IsNullOrEmpty(SessionSettings.SourceDelegateAddress.Trim()) == false)
							{
								delegateAddress = SessionSettings.SourceDelegateAddress;
							}
							else
							{
								delegateAddress = "me";
							}
						}
					}
					else if (MailFormatHelper.IsPstFormat(SessionSettings.SourceMailFormat))
					{
						sourceAddress = SessionSettings.SourceMailLocation;
						delegateAddress = SessionSettings.SourcePstPassword;
					}
					else
					{
						sourceAddress = SessionSettings.SourceMailLocation;
						delegateAddress = "";
					}

					// An empty address or "(None)" means nothing is configured, so no console call
					// is made and any message is simply hidden.
					if (sourceAddress != "" 
						&& sourceAddress != "(None)")
					{
						// Starts a timer that shows the loading message. Every path after the
						// console call stops it again.
						_DispatcherTimer_ShowMessageLoadingFolderTree_Start();

						GetFolderTreeArgs FolderTreeArgs = new GetFolderTreeArgs();
						int ExitCode = 0;
						try
						{
							SourceFolderTreeViewCursor = System.Windows.Input.Cursors.Wait;

							if (A4MSourceFolderTreeConsoleModel == null)
								FolderTreeArgs = null;
							else
							{
								string sourceMailFormatStrTemp = "";
								// When a source Outlook option is available, the console format
								// uses the user's Outlook choice combined with Outlook being
								// installed. Otherwise it depends only on whether Outlook is
								// installed.
								if (_mainWindow_VM.IsMsgSourceOutlookOptionAvailable
									|| _mainWindow_VM.IsPstSourceOutlookOptionAvailable)
									sourceMailFormatStrTemp = MailFormatHelper.ConvertMailFormatToConsoleMailFormat(SessionSettings.SourceMailFormat,
										SessionSettings.SourceHasOutlookOption && App.IsOutlookInstalled);
								else
									sourceMailFormatStrTemp = MailFormatHelper.ConvertMailFormatToConsoleMailFormat(SessionSettings.SourceMailFormat,
										App.IsOutlookInstalled);

								bool sourceIncludeHiddenFolders = false;
								// Hidden folders are requested only for Enterprise or Investigator
								// licenses. For other editions the session setting is ignored and
								// false is sent.
								if (_mainWindow_VM.A4MLicense.IsEnterpriseEdition
									|| _mainWindow_VM.A4MLicense.IsInvestigatorEdition)
									sourceIncludeHiddenFolders = SessionSettings.IncludeHiddenFolders;

								FolderTreeArgs = A4MSourceFolderTreeConsoleModel.GetFolderTree(
									ProjectSettings_VM.Get().ProjectFolderPath, Name,
									sourceMailFormatStrTemp, sourceAddress, delegateAddress,
									"source",
									Aid4MailSettings_VM.Get().IncludeEmptyFolders,
									sourceIncludeHiddenFolders,
									Aid4MailSettings_VM.Get().PreserveSourcePst,
									SessionSettings.MapiOpenRemoteStore,
									Aid4MailSettings_VM.Get().ProcessOnlyEmails,
									true); // Create folder for source PST files
							}   
						}
						catch (ExceptionEx exceptionEx)
						{
							// Only ExceptionEx is caught here, and its exit code is kept to choose
							// the error message below.
							ExitCode = exceptionEx.ExitCode;
						}

						// A reset during the console call sets StopProcess. The build then undoes
						// its loading UI and counter and leaves without publishing a tree.
						if (exBackgroundWorker.StopProcess)
						{
							_DispatcherTimer_ShowMessageLoadingFolderTree_Stop();
							try
							{
								Application.Current?.Dispatcher.Invoke(new Action(() =>
								{
									HideSourceFolderTreeMessage();
								}));
							}
							catch (Exception)
							{
							}
							SourceFolderTreeViewCursor = System.Windows.Input.Cursors.Arrow;

							_backgroundWorker_BuildSourceFolderTree_Counter--;
							Update_ExportSourceFolderTreeLink();
							Update_ReloadSourceFolderTreeLink();
							Update_ShowHideEmptyFoldersLink(true);
							return;
						}

						_DispatcherTimer_ShowMessageLoadingFolderTree_Stop();
						// A tree is built only for exit code 0 with a non-null result. A null
						// Result shows the console's error text, and a nonzero exit code shows a
						// generic message.
						if (ExitCode == 0 && FolderTreeArgs != null)
						{
							if (FolderTreeArgs.Result != null)
							{
								try
								{
									Application.Current?.Dispatcher.Invoke(new Action(() =>
									{
										HideSourceFolderTreeMessage();
									}));
								}
								catch (Exception)
								{
								}

								// The stack holds FolderNode pairs of path and view-model along
								// the current branch, starting with the root. Whatever is on top
								// is the candidate parent for the next entry.
								Stack stack = new();
								string text = "[ROOT]";

								_hasSpecialRoot = false;
								int flags = 0;
								// With no folders at all, the root is labelled "[ROOT] (0)".
								if (FolderTreeArgs.Result.Folders.Count == 0)
								{
									text += " (0)";
								}
								FolderTree_VM topFolderTreeViewItem = new SourceFolderTree_VM(this, "Root", text, 0, flags, true);
								stack.Push(new FolderNode("Root", topFolderTreeViewItem));
								sourceFolderTreeViewNew.Add(topFolderTreeViewItem);
								FolderTree_VM folderTreeRoot = topFolderTreeViewItem;

								if (FolderTreeArgs.Result.Folders.Count > 0)
								{
									// The index advances only when a real entry has been added.
									// When a folder in the middle of a path is missing from the
									// list, a placeholder node is pushed instead and the same
									// entry is examined again against it.
									for (int i = 0; i < FolderTreeArgs.Result.Folders.Count;)
									{
										string peekPath = ((FolderNode)stack.Peek()).Path;
										// An entry belongs under the top node when it starts with
										// that node's path plus a tab. Otherwise nodes are popped
										// until a prefix matches, or until only the root is left.
										if (FolderTreeArgs.Result.Folders[i].Name.Contains(folderPathSeparatorChar)
											&& FolderTreeArgs.Result.Folders[i].Name.StartsWith(peekPath + folderPathSeparatorChar))
										{
											topFolderTreeViewItem = ((FolderNode)stack.Peek()).FolderTree_VM;
										}
										else
										{
											do
											{
												if (stack.Count > 1)
													stack.Pop();
												peekPath = ((FolderNode)stack.Peek()).Path;
												topFolderTreeViewItem = ((FolderNode)stack.Peek()).FolderTree_VM;
											}
											while (stack.Count > 1 && !FolderTreeArgs.Result.Folders[i].Name.StartsWith(peekPath + folderPathSeparatorChar));
										}

										// The root has no path to strip, so -1 keeps the full
										// name. For any other parent, its path and the following
										// tab are cut off.
										int topLength = topFolderTreeViewItem.IsRoot ? -1 : topFolderTreeViewItem.Path.Length;

										text = FolderTreeArgs.Result.Folders[i].Name;
										if (topLength > -1)
										{
											text = FolderTreeArgs.Result.Folders[i].Name.Substring(topLength + 1);
										}

										// Example: with "Inbox" on top, the entry "Inbox\tWork\tA"
										// leaves "Work\tA". A placeholder "Work (0)" with path
										// "Inbox\tWork" is pushed. On the next pass the remaining
										// text is "A", which becomes a real child of Work.
										if (text.Contains(folderPathSeparatorChar))
										{
											int pos = text.IndexOf(folderPathSeparatorChar);
											string tempStr = text.Substring(0, pos);
											string pathTemp = (topFolderTreeViewItem.IsRoot) ? tempStr : topFolderTreeViewItem.Path + folderPathSeparatorChar + tempStr;
											FolderTree_VM folderTreeChild = new SourceFolderTree_VM(this, pathTemp, tempStr + " (0)", flags, 0, false);
											topFolderTreeViewItem.Children.Add(folderTreeChild);
											folderTreeChild.SetParentAndUpdateCumulativeSize(topFolderTreeViewItem);
											stack.Push(new FolderNode(pathTemp, folderTreeChild));
										}
										else
										{
											string tempSizeStr = "";
											// A "[ROOT]" entry holds messages stored directly in
											// the mailbox root. A positive size is added to the
											// root's label and cumulative size, and
											// _hasSpecialRoot is set. This entry is never pushed
											// onto the stack.
											if (FolderTreeArgs.Result.Folders[i].Name == "[ROOT]")
											{
												if (FolderTreeArgs.Result.Folders[i].Size > 0)
												{
													_hasSpecialRoot = true;

													folderTreeRoot.Size = FolderTreeArgs.Result.Folders[i].Size;
													// "{0:#,##0}" adds group separators, so 1234567
													// becomes 1,234,567 under a culture that uses
													// commas.
													tempSizeStr = String.Format("{0:#,##0}", folderTreeRoot.Size);
													folderTreeRoot.Name += " (" + tempSizeStr + ")";
													folderTreeRoot.UpdateRootCumulativeSize(FolderTreeArgs.Result.Folders[i].Size);
												}
											}
											else
											{
												tempSizeStr = String.Format("{0:#,##0}", FolderTreeArgs.Result.Folders[i].Size);
												text += GL.LEFT_TO_RIGHT + " (" + tempSizeStr + ")";
												// SetParentAndUpdateCumulativeSize links the child
												// to its parent and passes its size up the chain.
												FolderTree_VM folderTreeChild = new SourceFolderTree_VM(this, FolderTreeArgs.Result.Folders[i].Name, text, flags, FolderTreeArgs.Result.Folders[i].Size, false);
												topFolderTreeViewItem.Children.Add(folderTreeChild);
												folderTreeChild.SetParentAndUpdateCumulativeSize(topFolderTreeViewItem);
												stack.Push(new FolderNode(FolderTreeArgs.Result.Folders[i].Name, folderTreeChild));
											}
											i++;
										}
									}
								}
								IsSourceFolderTreeLoaded = true;
								// StopBuildSourceTree requests that this result be dropped. The
								// flag is consumed here and the field is emptied.
								if (StopBuildSourceTree)
								{
									StopBuildSourceTree = false;
									_sourceFolderTreeView = new List<FolderTree_VM>();
								}
								else
								{
									NotifyPropertyChanged(nameof(SourceFolderTreeView));
								}
							}
							else
							{
								// The tree is still marked as loaded despite the error, so
								// BuildSourceFolderTree will not retry until a reload is forced.
								IsSourceFolderTreeLoaded = true;
								HasSourceFolderTreeError = true;
								try
								{
									Application.Current?.Dispatcher.Invoke(new Action(() =>
									{
										if (FolderTreeArgs.ErrorMsg != "")
											ShowSourceFolderTreeMessage(FolderTreeArgs.ErrorMsg, true);
										else
											ShowSourceFolderTreeMessage(App.Localized["msgNoDescriptionError"] ?? "", true);
									}));
								}
								catch (Exception)
								{
								}
							}
						}
						else
						{
							IsSourceFolderTreeLoaded = true;
							HasSourceFolderTreeError = true;
							try
							{
								Application.Current?.Dispatcher.Invoke(new Action(() =>
								{
									ShowSourceFolderTreeMessage(App.Localized["msgGetFolderTreeErrorOccured"] ?? "", true);
								}));
							}
							catch (Exception)
							{
							}
						}
					}
					else
					{
						try
						{
							Application.Current?.Dispatcher.Invoke(new Action(() =>
							{
								HideSourceFolderTreeMessage();
							}));
						}
						catch (Exception)
						{
						}
					}
				}

				// For MAPI the console process is killed; for every other format it is asked to
				// quit.
				if (SessionSettings.SourceMailFormat == MailFormat.MAPI)
					A4MSourceFolderTreeConsoleModel?.Kill();
				else
					A4MSourceFolderTreeConsoleModel?.Quit(true);

				if (sourceFolderTreeViewNew.Count > 0)
				{
					// In "skip" mode the listed folders are excluded and the rest are included. A
					// root that is not listed is therefore checked in skip mode and unchecked in
					// include mode, and a listed root gets the opposite state.
					bool sourceSkipSelectedFolders = SessionSettings.FolderList.ToLower() == "skip";
					// The modified flag stays off while the saved selection is replayed onto the
					// new tree and is turned back on afterwards.
					SessionSettings.CanChange_IsSourceFolderTreeModified_Flag = false;

					if (SessionSettings.FilterFolderList.Contains(sourceFolderTreeViewNew[0].Path))
					{
						sourceFolderTreeViewNew[0].SetIsChecked(!sourceSkipSelectedFolders, false, false);
					}
					else
					{
						sourceFolderTreeViewNew[0].SetIsChecked(sourceSkipSelectedFolders, false, false);
					}
					ManageFolderTree.CheckFolderTreeItems(sourceFolderTreeViewNew[0], SessionSettings.FilterFolderList, sourceSkipSelectedFolders);
					// The counter is passed by reference and increases for each empty folder that
					// gets hidden.
					ManageFolderTree.SetVisibilityInFolderTree(sourceFolderTreeViewNew[0], HideEmptyFolders, ref CounterHiddenEmptyFolderTreeItems);
					SessionSettings.CanChange_IsSourceFolderTreeModified_Flag = true;
				}

				// A stopped worker publishes an empty list instead of the tree it built. The
				// change notification is raised either way.
				_sourceFolderTreeView = new List<FolderTree_VM>();
				if (exBackgroundWorker.StopProcess == false)
				{
					_sourceFolderTreeView = sourceFolderTreeViewNew;
				}
				NotifyPropertyChanged(nameof(SourceFolderTreeView));

				SourceFolderTreeViewCursor = System.Windows.Input.Cursors.Arrow;

				// Matches the increment made before the console was started.
				_backgroundWorker_BuildSourceFolderTree_Counter--;
				Update_ExportSourceFolderTreeLink();
				Update_ReloadSourceFolderTreeLink();
				Update_ShowHideEmptyFoldersLink(true);
				if (HasSourceFolderTreeError == false)
				{
					// SetVisibilityInFolderTree reads element 0, so it is called only when the
					// published tree is not empty.
					if (SourceFolderTreeView.Count > 0)
						SetVisibilityInFolderTree();
					UpdateSelectedFoldersLabel();
				}
			}
		}

		/// <summary>
		/// Saves the session INI when the tree selection changed or the filter list must be reset.
		/// It then re-reads the folder list so the in-memory list matches the file before the tree
		/// is reset.
		/// </summary>
		public void ClearSourceFolderTree(bool backgroundQuit = false, bool resetFilterFolderList = false)
		{
			SelectedFoldersLabel = "";

			if (SessionSettings.IsSourceFolderTreeModified || resetFilterFolderList)
				SaveSessionIniFile(true, resetFilterFolderList);
			SessionSettings.ReadFolderListFromSessionIniFile();

			Update_ShowHideEmptyFoldersLink(false);
			ResetSourceFolderTree(backgroundQuit);
		}

		public void ReloadSourceFolderTree(bool backgroundQuit = false)
		{
			// IsSourceFolderTreeLoaded is cleared after the reset so that BuildSourceFolderTree's
			// guard lets the rebuild through.
			ClearSourceFolderTree(backgroundQuit);
			IsSourceFolderTreeLoaded = false;
			Update_ExportSourceFolderTreeLink();
			Update_ReloadSourceFolderTreeLink();
			BuildSourceFolderTree();
		}

		public void ReloadSourceFolderTree_V()
		{
			// Stops any running console, resets the filter folder list and empties the tree. The
			// rebuild happens only when selection in the folder tree is enabled for the session.
			ClearSourceFolderTree(true, true);
			IsSourceFolderTreeLoaded = false;
			ResetSourceFolderTree(false);
			if (SessionSettings.IsChecked_SelectInFolderTree)
			{
				BuildSourceFolderTree();
			}
		}

		public void ShowSelectedFoldersLabel(bool show)
		{
			try
			{
				Application.Current?.Dispatcher.Invoke(new Action(() =>
				{
					_mainWindow_VM.SessionSettingsPage.ShowSelectedFoldersLabel(show);
				}));
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Does nothing while the tree is empty. The label names the action the next click will
		/// perform, not the current state.
		/// </summary>
		public void ShowHideEmptyFolders()
		{
			if (SourceFolderTreeView.Count > 0)
			{
				HideEmptyFolders = !HideEmptyFolders;
				SetVisibilityInFolderTree();
				ShowHideEmptyFoldersLabel = HideEmptyFolders ? "Show empty folders" : "Hide empty folders";
			}
		}

		public void SetVisibilityInFolderTree()
		{
			// The counter is reset first because the helper only adds to it. The caller must make
			// sure the tree has at least one item.
			CounterHiddenEmptyFolderTreeItems = 0;
			ManageFolderTree.SetVisibilityInFolderTree(SourceFolderTreeView[0], HideEmptyFolders, ref CounterHiddenEmptyFolderTreeItems);
			UpdateSelectedFoldersLabel();
		}

		/// <summary>
		/// As with the other properties here, the setter raises PropertyChanged only when the value
		/// actually changes.
		/// </summary>
		public string ShowHideEmptyFoldersLabel
		{
			get
			{
				return _showHideEmptyFoldersLabel;
			}
			set
			{
				if (_showHideEmptyFoldersLabel != value)
				{
					_showHideEmptyFoldersLabel = value;
					NotifyPropertyChanged(nameof(ShowHideEmptyFoldersLabel));
				}
			}
		}

		public string SelectedFoldersLabel
		{
			get
			{
				return _selectedFoldersLabel;
			}
			set
			{
				if (_selectedFoldersLabel != value)
				{
					_selectedFoldersLabel = value;
					NotifyPropertyChanged(nameof(SelectedFoldersLabel));
				}
			}
		}

		public void BuildSourceFolderTree()
		{
			// Skips the build when a tree is already loaded and no reload is forced, or when
			// CheckIfFolderTreeCanBeLoaded refuses.
			if ((IsSourceFolderTreeLoaded && ForceReloadFolderTree == false)
				|| CheckIfFolderTreeCanBeLoaded() == false)
				return;

			Run_BackgroundWorker_BuildSourceFolderTree();
			_mainWindow_VM.ResetCursor();
		}

		/// <summary>
		/// Empties the source tree right away. With backgroundQuit, the running console is killed
		/// for MAPI and Gmail and asked to quit for other formats.
		/// </summary>
		public void ResetSourceFolderTree(bool backgroundQuit = false)
		{
			ShowSelectedFoldersLabel(false);
			HideSourceFolderTreeMessage();
			if (backgroundQuit && A4MSourceFolderTreeConsoleModel != null)
			{
				if (SessionSettings.SourceMailFormat == MailFormat.MAPI
					|| SessionSettings.SourceMailFormat == MailFormat.Gmail)
					A4MSourceFolderTreeConsoleModel.Kill();
				else
					A4MSourceFolderTreeConsoleModel.Quit(true);
			}
			// A running build sees StopProcess and throws away its result instead of publishing
			// it.
			if (_BackgroundWorker_BuildSourceFolderTree != null)
				_BackgroundWorker_BuildSourceFolderTree.StopProcess = true;
			_sourceFolderTreeView = new List<FolderTree_VM>();
			NotifyPropertyChanged(nameof(SourceFolderTreeView));
		}

		public System.Windows.Input.Cursor SourceFolderTreeViewCursor
		{
			get
			{
				return _sourceFolderTreeViewCursor;
			}
			set
			{
				if (_sourceFolderTreeViewCursor != value)
				{
					_sourceFolderTreeViewCursor = value;
					NotifyPropertyChanged(nameof(SourceFolderTreeViewCursor));
				}
			}
		}
		#endregion

		#region Build target folder tree

		/// <summary>
		/// With killProcess, the target console is asked to quit and released. Any running target
		/// worker is flagged to stop.
		/// </summary>
		public void ResetTargetFolderTree(bool killProcess = false)
		{
			HideTargetFolderTreeMessage();
			if (killProcess && A4MTargetFolderTreeConsoleModel != null)
			{
				A4MTargetFolderTreeConsoleModel.Quit(true);
				A4MTargetFolderTreeConsoleModel = null;
			}
			if (_BackgroundWorker_BuildTargetFolderTree != null)
				_BackgroundWorker_BuildTargetFolderTree.StopProcess = true;
			_targetFolderTreeView = new List<FolderTree_VM>();
			NotifyPropertyChanged(nameof(TargetFolderTreeView));
		}

		public System.Windows.Input.Cursor TargetFolderTreeViewCursor
		{
			get
			{
				return _targetFolderTreeViewCursor;
			}
			set
			{
				if (_targetFolderTreeViewCursor != value)
				{
					_targetFolderTreeViewCursor = value;
					NotifyPropertyChanged(nameof(TargetFolderTreeViewCursor));
				}
			}
		}

		/// <summary>
		/// Builds the target tree the same way as the source tree, with a few differences. No sizes
		/// appear in the labels, "[ROOT]" entries are skipped, and afterwards the configured target
		/// location is selected in the tree.
		/// </summary>
		private void _BuildTargetFolderTree(ref ExBackgroundWorker exBackgroundWorker)
		{
			// Check if outlook is installed
			bool useOutlook = MailFormatHelper.IsMapiFormat(_sessionSettings.TargetMailFormat, true);
			// Runs before the lock and before the counter increment, so nothing needs undoing
			// beyond resetting the cursor.
			if (useOutlook && App.IsOutlookInstalled == false)
			{
				try
				{
					Application.Current?.Dispatcher.Invoke(new Action(() =>
					{
						HideTargetFolderTreeMessage();
						ShowTargetFolderTreeMessage("Unable to perform task because Outlook is not installed", true);
					}));
				}
				catch (Exception)
				{
				}
				TargetFolderTreeViewCursor = System.Windows.Input.Cursors.Arrow;
				return;
			}
			lock (LockBuildTargetFolderTree)
			{
				if (_backgroundWorker_BuildTargetFolderTree_Counter >= _mainWindow_VM.MaxConcurrentQueryConsoles)
				{
					return;
				}
				_backgroundWorker_BuildTargetFolderTree_Counter++;

				List<FolderTree_VM> targetFolderTreeViewNew = new();

				A4MTargetFolderTreeConsoleModel?.Quit(true);

				// Start console to get folder tree
				A4MTargetFolderTreeConsoleModel = new A4MFolderTreeConsoleModel();
				if (A4MTargetFolderTreeConsoleModel.Run(useOutlook && App.IsOutlook64Installed))
				{
					A4MTargetFolderTreeConsoleModel.SetCacheTempRoot(Aid4MailSettings_VM.Get().CacheFolder, Aid4MailSettings_VM.Get().TempFolder);

					string address = "";
					string delegateAddress = "";
					string folderPathSeparatorChar = "\t";
					if (SessionSettings.TargetMailFormat == MailFormat.IMAP)
					{
						address = SessionSettings.TargetImapFullFileName;
						if (SessionSettings.TargetHasNamespace
							&& SessionSettings.TargetNamespace != (App.Localized["strDefaultNamespace"] ?? ""))
						{
							delegateAddress = SessionSettings.TargetNamespace;
						}
						else
						{
							delegateAddress = "";
						}
					}
					else if (SessionSettings.TargetMailFormat == MailFormat.MAPI)
					{
						// Falls back to the delayed profile and store only when the direct values
						// are null.
						if (SessionSettings.TargetMapiProfile == null)
							address = SessionSettings.DelayedTargetMapiProfile;
						else
							address = SessionSettings.TargetMapiProfile;

						if (SessionSettings.TargetMapiStore == null)
							delegateAddress = SessionSettings.DelayedTargetMapiStore;
						else
							delegateAddress = SessionSettings.TargetMapiStore;
					}
					else if (MailFormatHelper.NeedsOAuthTokenFile(SessionSettings.TargetMailFormat))
					{
						address = SessionSettings.TargetOAuthTokenFullFileName;
						if (SessionSettings.TargetMailFormat == MailFormat.Gmail)
						{
							folderPathSeparatorChar = "\t";
							delegateAddress = "me";
						}
						else
						{
							if (SessionSettings.TargetHasDelegateAddress && string.IsNullOrEmpty(SessionSettings.TargetDelegateAddress.Trim()) == false)
							{
								delegateAddress = SessionSettings.TargetDelegateAddress;
							}
							else
							{
								delegateAddress = "me";
							}
						}
					}
					else if (MailFormatHelper.IsPstFormat(SessionSettings.TargetMailFormat))
					{
						address = SessionSettings.TargetPstFile;
						delegateAddress = SessionSettings.TargetPstPassword;
					}
					else
					{
						address = SessionSettings.TargetMailLocation;
						delegateAddress = "";
					}

					if (address != "" && address != "(None)")
					{
						GetFolderTreeArgs FolderTreeArgs = new GetFolderTreeArgs();
						int ExitCode = 0;
						try
						{
							if (A4MTargetFolderTreeConsoleModel == null)
								FolderTreeArgs = null;
							else
							{
								string targetMailFormatStrTemp = "";
								// Every PST target format is sent to the console as "MapiPst",
								// whatever Outlook option is chosen.
								if (MailFormatHelper.IsPstFormat(SessionSettings.TargetMailFormat))
									targetMailFormatStrTemp = "MapiPst";
								else if (_mainWindow_VM.IsMsgTargetOutlookOptionAvailable)
									targetMailFormatStrTemp = MailFormatHelper.ConvertMailFormatToConsoleMailFormat(SessionSettings.TargetMailFormat,
										SessionSettings.TargetHasOutlookOption && App.IsOutlookInstalled);
								else
									targetMailFormatStrTemp = MailFormatHelper.ConvertMailFormatToConsoleMailFormat(SessionSettings.TargetMailFormat,
										App.IsOutlookInstalled);

								bool targetIncludeHiddenFolders = false;
								if (_mainWindow_VM.A4MLicense.IsEnterpriseEdition
									|| _mainWindow_VM.A4MLicense.IsInvestigatorEdition)
									targetIncludeHiddenFolders = SessionSettings.IncludeHiddenFolders;

								FolderTreeArgs = A4MTargetFolderTreeConsoleModel.GetFolderTree(
									ProjectSettings_VM.Get().ProjectFolderPath, Name,
								   targetMailFormatStrTemp, address, delegateAddress,
								   "target",
								   Aid4MailSettings_VM.Get().IncludeEmptyFolders,
								   targetIncludeHiddenFolders,
								   Aid4MailSettings_VM.Get().PreserveSourcePst,
								   SessionSettings.MapiOpenRemoteStore,
								   Aid4MailSettings_VM.Get().ProcessOnlyEmails,
								   false); // Do not create dir for PST files
							}
						}
						catch (ExceptionEx exceptionEx)
						{
							ExitCode = exceptionEx.ExitCode;
						}

						// On stop the counter is released and the method returns without
						// publishing or selecting anything.
						if (exBackgroundWorker.StopProcess)
						{
							_backgroundWorker_BuildTargetFolderTree_Counter--;
							return;
						}

						_DispatcherTimer_ShowMessageLoadingFolderTree_Stop();
						if (ExitCode == 0 && FolderTreeArgs != null)
						{
							// Unlike the source build, an empty folder list counts as a failure
							// here and shows the console's error text.
							if (FolderTreeArgs.Result != null
								&& FolderTreeArgs.Result.Folders.Count > 0)
							{
								Stack stack = new();

								// Add topmost tree view item
								FolderTree_VM topFolderTreeViewItem = new TargetFolderTree_VM(this, "Root", "[ROOT]", 0, 0, true);
								stack.Push(new FolderNode("Root", topFolderTreeViewItem));
								targetFolderTreeViewNew.Add(topFolderTreeViewItem);

								// The new list is published and announced while it holds only the
								// root. The children are added to that same list afterwards.
								_targetFolderTreeView = targetFolderTreeViewNew;
								NotifyPropertyChanged(nameof(TargetFolderTreeView));

								if (FolderTreeArgs.Result.Folders.Count > 0)
								{
									for (int i = 0; i < FolderTreeArgs.Result.Folders.Count ;)
									{
										string peekPath = ((FolderNode)stack.Peek()).Path;
										if (FolderTreeArgs.Result.Folders[i].Name.Contains(folderPathSeparatorChar)
											&& FolderTreeArgs.Result.Folders[i].Name.StartsWith(peekPath + folderPathSeparatorChar))
										{
											topFolderTreeViewItem = ((FolderNode)stack.Peek()).FolderTree_VM;
										}
										else
										{
											do
											{
												if (stack.Count > 1)
													stack.Pop();
												peekPath = ((FolderNode)stack.Peek()).Path;
												topFolderTreeViewItem = ((FolderNode)stack.Peek()).FolderTree_VM;
											}
											while (stack.Count > 1 && !FolderTreeArgs.Result.Folders[i].Name.StartsWith(peekPath + folderPathSeparatorChar));
										}

										int topLength = topFolderTreeViewItem.IsRoot ? -1 : topFolderTreeViewItem.Path.Length;

										string text = FolderTreeArgs.Result.Folders[i].Name;
										if (topLength > -1)
										{
											text = FolderTreeArgs.Result.Folders[i].Name.Substring(topLength + 1);
										}

										if (text.Contains(folderPathSeparatorChar))
										{
											int pos = text.IndexOf(folderPathSeparatorChar);
											string tempStr = text.Substring(0, pos);
											string pathTemp = (topFolderTreeViewItem.IsRoot ) ? tempStr : topFolderTreeViewItem.Path + folderPathSeparatorChar + tempStr;
											// Placeholder nodes for folders missing from the list
											// take the flags and size of the entry currently being
											// processed.
											FolderTree_VM folderTreeChild = new TargetFolderTree_VM(this, pathTemp, tempStr + " (0)", FolderTreeArgs.Result.Folders[i].Flags, FolderTreeArgs.Result.Folders[i].Size ,false);
											topFolderTreeViewItem.Children.Add(folderTreeChild);
											stack.Push(new FolderNode(pathTemp, folderTreeChild));
										}
										else
										{
											// "[ROOT]" entries add no node but still advance the
											// index.
											if (FolderTreeArgs.Result.Folders[i].Name != "[ROOT]")
											{
												FolderTree_VM folderTreeChild = new TargetFolderTree_VM(this, FolderTreeArgs.Result.Folders[i].Name, text, 0, FolderTreeArgs.Result.Folders[i].Size, false);
												topFolderTreeViewItem.Children.Add(folderTreeChild);
												stack.Push(new FolderNode(FolderTreeArgs.Result.Folders[i].Name, folderTreeChild));
											}
											i++;
										}
									}
								}
								topFolderTreeViewItem.Initialize();
								IsTargetFolderTreeLoaded = true;
								if (StopBuildTargetTree)
								{
									StopBuildTargetTree = false;
									_targetFolderTreeView = new List<FolderTree_VM>();
								}
								else {
									Application.Current?.Dispatcher.Invoke(new Action(() =>
									{
										HideTargetFolderTreeMessage();
									}));
									NotifyPropertyChanged(nameof(TargetFolderTreeView));
								}
							}
							else
							{
								IsTargetFolderTreeLoaded = true;
								try
								{
									Application.Current?.Dispatcher.Invoke(new Action(() =>
									{
										ShowTargetFolderTreeMessage(FolderTreeArgs.ErrorMsg, true);
									}));
								}
								catch (Exception)
								{
								}
							}
						}
						else
						{
							try
							{
								Application.Current?.Dispatcher.Invoke(new Action(() =>
								{
									ShowTargetFolderTreeMessage(App.Localized["msgGetFolderTreeErrorOccured"] ?? "", true);
								}));
							}
							catch (Exception)
							{
							}
						}
					}
				}

				// The target console is always asked to quit and its field released, whatever the
				// outcome.
				A4MTargetFolderTreeConsoleModel?.Quit(true);
				A4MTargetFolderTreeConsoleModel = null;

				if (targetFolderTreeViewNew.Count > 0)
				{
					// Selects the deepest existing folder that matches the target location.
					// Example: for "Archive\2020\Q1" with only "Archive\t2020" present, the search
					// fails and "Q1" is trimmed off. "Archive\2020" is then found and selected,
					// and DummySubfolder becomes "Q1".
					string findPath = SessionSettings.TargetMailLocation;
					bool isPathRootOnly = false;

					while (FindAndSelectPath(targetFolderTreeViewNew[0], ref findPath) == false)
					{
						// When no backslash remains after position 0, nothing matched. The whole
						// location becomes the remainder and the root is selected.
						int pos = findPath.LastIndexOf("\\");
						if (pos > 0)
						{
							findPath = findPath.Substring(0, pos);
						}
						else
						{
							isPathRootOnly = true;
							break;
						}
					}

					string remainderPath = "";
					if (isPathRootOnly)
					{
						remainderPath = SessionSettings.TargetMailLocation;
					}
					else if (findPath.Length < SessionSettings.TargetMailLocation.Length)
					{ 
						// The +1 skips the backslash between the matched prefix and the remainder.
						// A full match leaves the remainder empty.
						remainderPath = SessionSettings.TargetMailLocation.Substring(findPath.Length + 1);
					}
					DummySubfolder = remainderPath;

					if (isPathRootOnly)
					{
						targetFolderTreeViewNew[0].IsSelected = true;
						targetFolderTreeViewNew[0].IsChecked = true;
					}
				}

				if (exBackgroundWorker.StopProcess == false)
				{
					_targetFolderTreeView = targetFolderTreeViewNew;
				}
				NotifyPropertyChanged(nameof(TargetFolderTreeView));
				TargetFolderTreeViewCursor = System.Windows.Input.Cursors.Arrow;

				_backgroundWorker_BuildTargetFolderTree_Counter--;
			}
		}

		/// <summary>
		/// Searches depth first, comparing each node's tab-separated path with backslashes
		/// substituted against the given path. The first match is selected and checked. Once a
		/// match is found, no further siblings are descended into.
		/// </summary>
		private bool FindAndSelectPath(FolderTree_VM folderTree_VM, ref string path)
		{
			bool found = false;
			for (int i = 0; i < folderTree_VM.Children.Count; i++)
			{
				if (folderTree_VM.Children[i].Path.Replace("\t", "\\") == path)
				{
					folderTree_VM.Children[i].IsSelected = true;
					folderTree_VM.Children[i].IsChecked = true;
					found = true;
					break;
				}

				if (found == false)
					found = FindAndSelectPath(folderTree_VM.Children[i], ref path);
			}
			return found;
		}
		#endregion

		#region Build source namespaces

		public List<string> SourceNamespaces
		{
			get
			{
				return _sourceNamespaces;
			}
			set
			{
				if (_sourceNamespaces != value)
				{
					_sourceNamespaces = value;
					NotifyPropertyChanged(nameof(SourceNamespaces));
				}
			}
		}

		public void BuildSourceNamespaces()
		{
			// Loads namespaces only once, only when the namespace option is on, and not for
			// formats that need an IMAP file when that file is "(None)".
			if (IsSourceNamespacesLoaded
				|| SessionSettings.SourceHasNamespace == false
				|| (MailFormatHelper.NeedsImapFile(SessionSettings.SourceMailFormat)
				&& SessionSettings.SourceImapFullFileName == "(None)"))
			{
				return;
			}

			// Shows the loading message in front of the namespace list before the background
			// worker starts filling it.
			SourceNamespacesMessageForeground = (SolidColorBrush)new BrushConverter().ConvertFrom("#333");
			SourceNamespacesMessage = App.Localized["strLoadingNamespaces"] ?? "";
			SourceNamespacesMessageVisibility = Visibility.Visible;
			SourceNamespacesMessageZIndex = 1;
			Run_BackgroundWorker_BuildSourceNamespaceList();
		}
		#endregion
	}
}
