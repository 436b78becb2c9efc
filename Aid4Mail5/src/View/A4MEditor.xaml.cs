/*
 * Hosts the editor window for script and list files. Keyboard shortcuts and menu items send file
 * commands to File_VM on the editor view model. Editing commands act directly on the tbxEditor
 * text box. A second box, tbxInsertEditor, supplies text that is carried into the main editor
 * through the clipboard. The view model holds the modified flag, which drives the title and the
 * save prompt on closing, and it receives the window position and size when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Aid4Mail5.ViewModel;
using Aid4Mail5.Tools;

namespace Aid4Mail5.View
{
	/// <summary>
	/// Interaction logic for A4MEditor.xaml
	/// </summary>
	public partial class A4MEditor : Window
	{
		private MainWindow_VM _mainWindow_VM;
		private A4MEditor_VM _a4MEditor_VM;
		/// <summary>
		/// Stays false until the constructor finishes, so TbxEditor_TextChanged ignores any text
		/// change raised while InitializeComponent builds the window.
		/// </summary>
		private bool _isInitialized;

		public A4MEditor(MainWindow_VM mainWindow_VM)
		{
			_isInitialized = false;
			_mainWindow_VM = mainWindow_VM;

			_a4MEditor_VM = A4MEditor_VM.Get();

			this.DataContext = _a4MEditor_VM;

			// The shortcuts are command bindings on the window itself, so Ctrl+N, Ctrl+O, Ctrl+S
			// and Ctrl+Shift+S reach the same handlers as the menu items while focus is anywhere
			// inside the window.
			RoutedCommand cmdNew = new RoutedCommand();
			cmdNew.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Control));
			CommandBindings.Add(new CommandBinding(cmdNew, New_Click));

			RoutedCommand cmdOpen = new RoutedCommand();
			cmdOpen.InputGestures.Add(new KeyGesture(Key.O, ModifierKeys.Control));
			CommandBindings.Add(new CommandBinding(cmdOpen, Open_Click));

			RoutedCommand cmdSave = new RoutedCommand();
			cmdSave.InputGestures.Add(new KeyGesture(Key.S, ModifierKeys.Control));
			CommandBindings.Add(new CommandBinding(cmdSave, Save_Click));

			RoutedCommand cmdSaveAs = new RoutedCommand();
			cmdSaveAs.InputGestures.Add(new KeyGesture(Key.S, ModifierKeys.Control | ModifierKeys.Shift));
			CommandBindings.Add(new CommandBinding(cmdSaveAs, SaveAs_Click));

			InitializeComponent();

			// Owned by the main window and kept off the taskbar, so the editor has no taskbar
			// entry of its own.
			Owner = _mainWindow_VM.MainWindow;
			ShowInTaskbar = false;
			_isInitialized = true;
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			// Runs after the window source is created and removes the title bar icons through
			// IconHelper.
			IconHelper.RemoveIcon(this);
			IconHelper.RemoveMinIcon(this);
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			tbxEditor.Focus();
		}

		private void New_Click(object sender, RoutedEventArgs e)
		{
			_a4MEditor_VM.File_VM.NewFile();
		}

		private void Open_Click(object sender, RoutedEventArgs e)
		{
			_a4MEditor_VM.File_VM.OpenFileDlg();
		}

		private void Save_Click(object sender, RoutedEventArgs e)
		{
			_a4MEditor_VM.File_VM.SaveFile();
		}

		private void SaveAs_Click(object sender, RoutedEventArgs e)
		{
			_a4MEditor_VM.File_VM.SaveFileAs();
		}

		private void Insert_Click(object sender, RoutedEventArgs e)
		{
			// The selection start is passed as the insertion point, so inserted file text lands
			// where the caret or selection begins.
			_a4MEditor_VM.File_VM.InsertFileDlg(tbxEditor.SelectionStart);
		}

		private void Close_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void Undo_Click(object sender, RoutedEventArgs e)
		{
			tbxEditor.Undo();
		}

		private void Redo_Click(object sender, RoutedEventArgs e)
		{
			tbxEditor.Redo();
		}

		private void Cut_Click(object sender, RoutedEventArgs e)
		{
			tbxEditor.Cut();
		}

		private void Copy_Click(object sender, RoutedEventArgs e)
		{
			tbxEditor.Copy();
		}

		private void Paste_Click(object sender, RoutedEventArgs e)
		{
			tbxEditor.Paste();
		}

		private void SelectAll_Click(object sender, RoutedEventArgs e)
		{
			tbxEditor.Focus();
			tbxEditor.SelectAll();
		}

		private void SelectAll_InsertEditor_Click(object sender, RoutedEventArgs e)
		{
			tbxInsertEditor.Focus();
			tbxInsertEditor.SelectAll();
		}

		private void BtnInsert_Click(object sender, RoutedEventArgs e)
		{
			// Moves the insert editor's selected text into the main editor through the clipboard.
			// It replaces any selection in the main editor and leaves that text on the clipboard.
			tbxInsertEditor.Copy();
			tbxEditor.Focus();
			tbxEditor.Paste();
		}

		private void Close_InsertEditor_Click(object sender, RoutedEventArgs e)
		{
			_a4MEditor_VM.ResetInsertEditor();
		}

		private void Delete_Click(object sender, RoutedEventArgs e)
		{
			// Cutting and then clearing the clipboard removes the selection without leaving it on
			// the clipboard, and whatever the clipboard held before is gone as well.
			tbxEditor.Cut();
			Clipboard.Clear();
		}

		private void TbxEditor_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F1)
			{
				ShowHelp();
			}
			else if (e.Key == Key.F2)
			{
				// The insertion is queued on the dispatcher, so it runs after the key event has
				// been processed. Example: with text "abc" and the caret at 1, the text becomes
				// "a|bc" and the caret moves to 2, just after the bar.
				tbxEditor.Dispatcher.BeginInvoke(new Action(() =>
				{
					int idxCp = tbxEditor.CaretIndex;
					tbxEditor.Text = tbxEditor.Text.Insert(idxCp, "|");
					tbxEditor.CaretIndex = idxCp + 1;
				}));
			}
		}

		private void InsertEditor_SelectionChanged(object sender, RoutedEventArgs e)
		{
			btnInsert.IsEnabled = tbxInsertEditor.SelectionLength > 0;
		}

		private void Help_Click(object sender, RoutedEventArgs e)
		{
			ShowHelp();
		}

		private void ShowHelp()
		{
			// Picks the help topic from the type of the open file, and any other type falls back
			// to the general editor topic.
			A4MFileManager.A4MFileType t = _a4MEditor_VM.File_VM.A4MFileType;

			if (t == A4MFileManager.A4MFileType.SearchListFile)
				HelpProvider.ShowHelpTopicId("242"); // Search list
			else if (t == A4MFileManager.A4MFileType.TokenizationFile)
				HelpProvider.ShowHelpTopicId("249"); // Tokenization file
			else if (t == A4MFileManager.A4MFileType.ModifierScript)
				HelpProvider.ShowHelpTopicId("167"); // Modifier script
			else if (t == A4MFileManager.A4MFileType.FilterScript)
				HelpProvider.ShowHelpTopicId("166"); // Filter script
			else
				HelpProvider.ShowHelpTopicId("119"); // Script Editor
		}

		private void Edit_SubmenuOpened(object sender, RoutedEventArgs e)
		{
			// The Undo and Redo items are re-evaluated each time the Edit menu opens, because the
			// text box history changes with every edit.
			mnuUndo.IsEnabled = tbxEditor.CanUndo;
			mnuRedo.IsEnabled = tbxEditor.CanRedo;
		}

		private void TbxEditor_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (_isInitialized)
			{
				// Only the first change after an unmodified state updates the title. Later
				// keystrokes skip the update while the flag stays true.
				if (!_a4MEditor_VM.IsTextModified)
				{
					_a4MEditor_VM.IsTextModified = true;
					_a4MEditor_VM.UpdateTitle();
				}
			}
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The prompt offers only Yes and No, so closing cannot be cancelled here, and
			// answering No closes without saving.
			if (_a4MEditor_VM.IsTextModified)
			{
				string msg = "Do you want to save changes to " + _a4MEditor_VM.Document.FileName + "?";
				MessageBoxDlgResult mbDlgRes = _mainWindow_VM.MainWindow.ShowMessage(msg, _a4MEditor_VM.EditorName, MessageBoxDlgButtons.YesNo);
				if (mbDlgRes == MessageBoxDlgResult.Yes)
				{
					_a4MEditor_VM.File_VM.SaveFile();
				}
			}

			// Save position & size
			_a4MEditor_VM.Left = this.Left;
			_a4MEditor_VM.Top = this.Top;
			_a4MEditor_VM.Width = this.Width;
			_a4MEditor_VM.Height = this.Height;
		}
	}
}
