/*
 * Backs the editor window for helper files. A4MEditor_VM is one shared instance, and Reset is
 * called on it for each opening: it sets the zoom and file type, then has File_VM load the file or
 * start an untitled one. File_VM carries out the New, Open, Save, Save As and Insert commands
 * against the editor's Document. After each change it sets or clears IsTextModified and calls
 * UpdateTitle, because Title is computed and raises no notification of its own. The file type
 * chosen in Reset decides the folder, extension and dialog filter File_VM uses. Saving a file
 * outside its type's folder also installs a copy there.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using MVVM;

namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// The text editor of the helper files (search lists, tokenization files, filter and modifier
    /// scripts). One instance, reached through Get(), keeps the editor's format and bounds between
    /// openings; Reset prepares it for each file.
    /// </summary>
    public class A4MEditor_VM : Base_VM
    {
        /// <summary>
        /// The single shared editor model. It is created on the first Get and then kept, with its
        /// format, zoom and window bounds, for every later opening.
        /// </summary>
        private static A4MEditor_VM _a4MEditor_VM;

        public static A4MEditor_VM Get()
        {
            if (_a4MEditor_VM == null)
            {
                _a4MEditor_VM = new A4MEditor_VM();
            }
            return _a4MEditor_VM;
        }

        /// <summary>
        /// Private, so Get is the only way to reach the editor. File_VM receives this instance, so
        /// its commands act on this editor's Document and flags.
        /// </summary>
        private A4MEditor_VM()
        {
            File_VM = new File_VM(this);
        }

        public Editor_VM Editor_VM { get; } = new Editor_VM();
        public File_VM File_VM { get; }

        /// <summary>
        /// File_VM replaces the whole document on New and Open. The setter's notification lets
        /// bindings move to the new instance.
        /// </summary>
        A4MDocument _document = new A4MDocument();
        public A4MDocument Document { get { return _document; } set { _document = value; NotifyPropertyChanged("Document"); } }

        /// <summary>
        /// Only Reset sets this, and Reset raises the notification itself because the setter does
        /// not.
        /// </summary>
        public double Zoom { get; private set; } = 1.0;
        /// <summary>
        /// Window bounds kept between openings. Width and Height start at 800 by 600.
        /// </summary>
        public double Left { get; set; }
        public double Top { get; set; }
        public double Width { get; set; } = 800;
        public double Height { get; set; } = 600;

        /// <summary>
        /// Set once a file is saved: the setting the editor was opened for then takes its name.
        /// </summary>
        public bool IsFileAdded { get; set; }
        /// <summary>
        /// Raises no notification. Code that changes it calls UpdateTitle afterwards so the
        /// trailing " *" of Title follows.
        /// </summary>
        public bool IsTextModified { get; set; }

        /// <summary>
        /// Any file type other than the four named gets the generic name. File_VM drops " Editor"
        /// from this name to build its dialog filter and messages.
        /// </summary>
        public string EditorName
        {
            get
            {
                switch (File_VM.A4MFileType)
                {
                    case A4MFileManager.A4MFileType.SearchListFile: return "Search List Editor";
                    case A4MFileManager.A4MFileType.TokenizationFile: return "Tokenization File Editor";
                    case A4MFileManager.A4MFileType.FilterScript: return "Filter Script Editor";
                    case A4MFileManager.A4MFileType.ModifierScript: return "Modifier Script Editor";
                    default: return "Script Editor";
                }
            }
        }

        /// <summary>
        /// For example, a modified search list named Clients gives "Search List Editor - Clients
        /// *". Being computed, it refreshes only when UpdateTitle is called.
        /// </summary>
        public string Title => EditorName + " - " + Document.FileName + (IsTextModified ? " *" : "");

        /// <summary>
        /// Text and open state of the read-only pane that File_VM.InsertFileDlg fills.
        /// </summary>
        string _insertEditorText = "";
        public string InsertEditorText { get { return _insertEditorText; } set { _insertEditorText = value; NotifyPropertyChanged("InsertEditorText"); } }
        bool _isInsertEditorOpen;
        public bool IsInsertEditorOpen { get { return _isInsertEditorOpen; } set { _isInsertEditorOpen = value; NotifyPropertyChanged("IsInsertEditorOpen"); } }

        /// <summary>
        /// Prepares the editor for a file of the given type: the file at filePath, or a new one
        /// when filePath is null or missing.
        /// </summary>
        public void Reset(double zoom, A4MFileManager.A4MFileType a4MFileType, string filePath)
        {
            // The zoom and type are set before loading, because File_VM takes the folder,
            // extension and "Untitled" name from the type.
            Zoom = zoom;
            File_VM.A4MFileType = a4MFileType;
            // Cleared so that a save made during a previous opening does not count for this one.
            IsFileAdded = false;
            ResetInsertEditor();
            // A path to a file that no longer exists falls back to a new untitled document instead
            // of failing.
            if (filePath != null && File.Exists(filePath))
                File_VM.Load(filePath);
            else
                File_VM.NewDocument();
            // Zoom's setter is private and silent, and EditorName is computed from the type, so
            // both are announced here.
            NotifyPropertyChanged(nameof(Zoom));
            NotifyPropertyChanged(nameof(EditorName));
        }

        public void UpdateTitle()
        {
            NotifyPropertyChanged(nameof(Title));
        }

        /// <summary>
        /// Empties and closes the insert pane. Reset calls it so a pane left open for the previous
        /// file does not reappear.
        /// </summary>
        public void ResetInsertEditor()
        {
            InsertEditorText = "";
            IsInsertEditorOpen = false;
        }
    }

    /// <summary>
    /// The edited file: its path (null until first saved), name and text.
    /// </summary>
    public class A4MDocument : Base_VM
    {
        /// <summary>
        /// Has no notification. It is null for a document that was never saved, which sends
        /// SaveFile to Save As.
        /// </summary>
        public string FilePath { get; set; }

        string _fileName = "";
        public string FileName { get { return _fileName; } set { _fileName = value; NotifyPropertyChanged("FileName"); } }

        string _text = "";
        public string Text { get { return _text; } set { _text = value; NotifyPropertyChanged("Text"); } }
    }

    /// <summary>
    /// Holds the one TextFormat the editor binds to. Because the shared editor owns it, it lasts
    /// between openings.
    /// </summary>
    public class Editor_VM
    {
        public TextFormat Format { get; } = new TextFormat();
    }

    /// <summary>
    /// Font and wrapping of the editor, kept in the GUI settings (Gui.cs).
    /// </summary>
    public class TextFormat : Base_VM
    {
        /// <summary>
        /// Defaults are Consolas at size 12 with wrapping on.
        /// </summary>
        FontFamily _family = new FontFamily("Consolas");
        public FontFamily Family { get { return _family; } set { _family = value; NotifyPropertyChanged("Family"); } }

        double _size = 12.0;
        public double Size { get { return _size; } set { _size = value; NotifyPropertyChanged("Size"); } }

        TextWrapping _wrap = TextWrapping.Wrap;
        public TextWrapping Wrap { get { return _wrap; } set { _wrap = value; NotifyPropertyChanged("Wrap"); } }
    }

    /// <summary>
    /// File commands of the editor. Files are opened from and saved to the folder of their type;
    /// a file saved elsewhere is installed there through A4MFileManager.
    /// </summary>
    public class File_VM
    {
        private readonly A4MEditor_VM _editor;

        public File_VM(A4MEditor_VM editor)
        {
            _editor = editor;
        }

        public A4MFileManager.A4MFileType A4MFileType { get; set; }

        /// <summary>
        /// Filter scripts, modifier scripts and any other type share the user scripts folder.
        /// </summary>
        private string _FolderPath
        {
            get
            {
                switch (A4MFileType)
                {
                    case A4MFileManager.A4MFileType.SearchListFile: return App.SearchListsFolderPath;
                    case A4MFileManager.A4MFileType.TokenizationFile: return App.TokenizationFolderPath;
                    default: return App.UserScriptsFolderPath;
                }
            }
        }

        /// <summary>
        /// Filter scripts and any type not listed take the filter script extension.
        /// </summary>
        private string _Extension
        {
            get
            {
                switch (A4MFileType)
                {
                    case A4MFileManager.A4MFileType.SearchListFile: return A4MFileManager.SearchListFileExt;
                    case A4MFileManager.A4MFileType.TokenizationFile: return A4MFileManager.TokenizationFileExt;
                    case A4MFileManager.A4MFileType.ModifierScript: return A4MFileManager.ModifierScriptFileExt;
                    default: return A4MFileManager.FilterScriptFileExt;
                }
            }
        }

        /// <summary>
        /// Builds the dialog filter in "description|pattern" form. For a search list this is
        /// "Search List (*" plus the search list extension, then ")|*" plus the same extension.
        /// </summary>
        private string _Filter => _editor.EditorName.Replace(" Editor", "") + " (*" + _Extension + ")|*" + _Extension;

        /// <summary>
        /// FilePath stays null, so the first Save of this document opens Save As. The name takes
        /// the extension of the current type.
        /// </summary>
        internal void NewDocument()
        {
            _editor.Document = new A4MDocument { FileName = "Untitled" + _Extension };
            _editor.IsTextModified = false;
            _editor.UpdateTitle();
        }

        internal void Load(string filePath)
        {
            // Reads the whole file as text. A read error is not caught here and reaches the
            // caller.
            _editor.Document = new A4MDocument { FilePath = filePath, FileName = Path.GetFileName(filePath), Text = File.ReadAllText(filePath) };
            _editor.IsTextModified = false;
            _editor.UpdateTitle();
        }

        // Offers to save unsaved changes; false when the user cancels.
        private bool _ConfirmDiscard()
        {
            // An unmodified document can be replaced without asking.
            if (!_editor.IsTextModified)
                return true;
            MessageBoxDlgResult result = MainWindow_VM.Get().MainWindow.ShowMessage("Do you want to save changes to " + _editor.Document.FileName + "?",
                _editor.EditorName, MessageBoxDlgButtons.YesNoCancel);
            // Yes continues only if the save succeeds, so a cancelled Save As or a failed write
            // aborts the New or Open. No discards the changes and Cancel aborts.
            if (result == MessageBoxDlgResult.Yes)
                return SaveFile();
            return result == MessageBoxDlgResult.No;
        }

        /// <summary>
        /// Returns the chosen path. Returns null when the dialog is cancelled, or when the file
        /// does not match the editor's type, after telling the user.
        /// </summary>
        private string _PickFile()
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = _Filter, InitialDirectory = _FolderPath };
            if (dialog.ShowDialog() != true)
                return null;
            if (!A4MFileManager.Get().IsFileCompatibleWithA4MFileType(dialog.FileName, A4MFileType))
            {
                MainWindow_VM.Get().MainWindow.ShowMessage("This file is not a " + _editor.EditorName.Replace(" Editor", "").ToLower() + " file.",
                    _editor.EditorName, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning);
                return null;
            }
            return dialog.FileName;
        }

        public void NewFile()
        {
            if (_ConfirmDiscard())
                NewDocument();
        }

        public void OpenFileDlg()
        {
            if (!_ConfirmDiscard())
                return;
            string filePath = _PickFile();
            if (filePath != null)
                Load(filePath);
        }

        public bool SaveFile()
        {
            // A stock script (opened from the installation folder) is saved as the user's copy.
            if (_editor.Document.FilePath != null && Path.GetDirectoryName(_editor.Document.FilePath) == App.ScriptsFolderPath)
                _editor.Document.FilePath = Path.Combine(_FolderPath, _editor.Document.FileName);
            // A document that was never saved asks for a place. Any other is overwritten where it
            // is, or at the user's copy chosen just above.
            return _editor.Document.FilePath == null ? SaveFileAs() : _Save(_editor.Document.FilePath);
        }

        public bool SaveFileAs()
        {
            // Proposes the current name in the type's folder. Returns false when the dialog is
            // cancelled or the write fails.
            SaveFileDialog dialog = new SaveFileDialog { Filter = _Filter, InitialDirectory = _FolderPath, FileName = _editor.Document.FileName };
            return dialog.ShowDialog() == true && _Save(dialog.FileName);
        }

        private bool _Save(string filePath)
        {
            try
            {
                File.WriteAllText(filePath, _editor.Document.Text);
                string installedPath = Path.Combine(_FolderPath, Path.GetFileName(filePath));
                // Both paths are compared in full form and without regard to case. For example,
                // saving a filter script to C:\Work\rules differs from the user scripts folder, so
                // the file is also installed there.
                if (!string.Equals(Path.GetFullPath(filePath), Path.GetFullPath(installedPath), StringComparison.OrdinalIgnoreCase))
                    A4MFileManager.Get().InstallA4MFile(filePath, installedPath, A4MFileType);
                // The document keeps pointing at the path the user chose, not at the installed
                // copy.
                _editor.Document.FilePath = filePath;
                _editor.Document.FileName = Path.GetFileName(filePath);
                _editor.IsTextModified = false;
                // Set on every successful save. Only Reset clears it again.
                _editor.IsFileAdded = true;
                _editor.UpdateTitle();
                return true;
            }
            catch (Exception ex)
            {
                // Any failure while writing or installing is shown and returned as false. The
                // document's path, name and modified flag keep their previous values.
                MainWindow_VM.Get().MainWindow.ShowMessage(ex.Message, _editor.EditorName, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Error);
                return false;
            }
        }

        /// <summary>
        /// Shows a file beside the text, read only; the pane's Insert button pastes its selection
        /// at the caret (caretIndex, where the user asked for the insert).
        /// </summary>
        public void InsertFileDlg(int caretIndex)
        {
            // The file to insert goes through the same picker and type check as Open. The edited
            // document and its modified flag are left untouched.
            string filePath = _PickFile();
            if (filePath == null)
                return;
            _editor.InsertEditorText = File.ReadAllText(filePath);
            _editor.IsInsertEditorOpen = true;
        }
    }
}
