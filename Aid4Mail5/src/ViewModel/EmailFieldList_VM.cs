/*
 * View model for an editor that chooses and orders the email fields written for an output format.
 * LeftEmailFields holds the fields on offer and RightEmailFields the chosen ones in output order;
 * the add and remove methods move a field between the lists, and the move methods reorder only the
 * chosen list. Editor name and help topic are picked from the mail format at construction.
 * SaveEmailFieldList writes a given list to an INI-style file whose extension comes from the main
 * window's file manager for the selected session's target format. The main window's zoom is copied
 * once and not tracked afterwards.
 */
using System;
using System.Collections.Generic;

namespace Aid4Mail5.ViewModel
{
    public class EmailFieldList_VM : MVVM.Base_VM
    {
        MainWindow_VM _mainWindow_VM;
        string _configurationName;
        string _configurationDescription;

        public EmailFieldList_VM(MainWindow_VM mainWindow_VM, MailFormat mailFormat, string filePath = null)
        {
            _mainWindow_VM = mainWindow_VM;
            Zoom = _mainWindow_VM.Zoom;

            LeftEmailFields = new List<string>();
            RightEmailFields = new List<string>();

            // With isLabel false this gives the editor heading, for example CSV gives "Column
            // Configuration Editor"; a format not listed in the switch gives an empty name and
            // therefore an empty title.
            EditorName = GetEmailFieldsTitle(mailFormat, false);
            HelpTopicId = GetHelpTopicId(mailFormat);

            UpdateTitle();
        }

        string _filePath;
        public string FilePath
        {
            get { return _filePath; }
            private set
            {
                if (_filePath != value)
                {
                    _filePath = value;
                    NotifyPropertyChanged("FilePath");
                }
            }
        }

        public string EditorName { get; set; }

        string _title;
        public string Title
        {
            get { return _title; }
            private set
            {
                if (_title != value)
                {
                    _title = value;
                    NotifyPropertyChanged("Title");
                }
            }
        }

        public List<string> LeftEmailFields { get; private set; }
        public List<string> RightEmailFields { get; private set; }
        public string EmailFieldListFilePath { get; set; }
        public string HelpTopicId { get; set; }

        /// <summary>
        /// Title is only rewritten here, so a later change to EditorName shows only after this is
        /// called again.
        /// </summary>
        public void UpdateTitle()
        {
            Title = EditorName;
        }

        /// <summary>
        /// isLabel picks the short lower-case label over the editor heading; every unlisted format
        /// returns an empty string.
        /// </summary>
        public static string GetEmailFieldsTitle(MailFormat mailFormat, bool isLabel)
        {
            string result = "";

            switch (mailFormat)
            {
                case MailFormat.CSV:
                case MailFormat.CsvExcel:
                case MailFormat.TSV:
                case MailFormat.TsvExcel:
                    result = isLabel ? "Column configuration" : "Column Configuration Editor"; break;

                case MailFormat.JSON:
                case MailFormat.XML:
                    result = isLabel ? "Content configuration" : "Content Configuration Editor"; break;

                case MailFormat.FreeForm:
                case MailFormat.HTML:
                case MailFormat.PDF:
                case MailFormat.PlainText:
                    result = isLabel ? "Email header configuration" : "Email Header Configuration Editor"; break;
            }

            return result;
        }

        public static string GetHelpTopicId(MailFormat mailFormat)
        {
            // Any format not matched below keeps this default topic.
            string result = "139"; // Email Fields Editor

            switch (mailFormat)
            {
                case MailFormat.CSV:
                case MailFormat.CsvExcel:
                case MailFormat.TSV:
                case MailFormat.TsvExcel:
                    result = "261"; break; // Columns Configuration Editor

                case MailFormat.JSON:
                case MailFormat.XML:
                    result = "261"; break; // Column Configuration Editor

                case MailFormat.FreeForm:
                case MailFormat.HTML:
                case MailFormat.PDF:
                case MailFormat.PlainText:
                    result = "260"; break; // Email Header Configuration Editor
            }

            return result;
        }

        public void LeftEmailFieldsAdd(string emailField) { LeftEmailFields.Add(emailField); }
        /// <summary>
        /// List.Remove drops only the first matching entry and silently does nothing if the field
        /// is not in the left list, so a duplicate entry leaves one copy behind.
        /// </summary>
        public void RightEmailFieldsAdd(string emailField)
        {
            RightEmailFields.Add(emailField);
            LeftEmailFields.Remove(emailField);
        }

        /// <summary>
        /// The field is appended to the end of the left list, so its earlier position there is not
        /// restored.
        /// </summary>
        public void RightEmailFieldsRemove(string emailField)
        {
            LeftEmailFields.Add(emailField);
            RightEmailFields.Remove(emailField);
        }

        /// <summary>
        /// Index 0 is ignored; an index at or past Count throws. Example: [A,B,C] with MoveUp(2)
        /// gives [A,C,B].
        /// </summary>
        public void MoveUp(int srcIndex)
        {
            if (srcIndex > 0)
            {
                string emailField = RightEmailFields[srcIndex];
                RightEmailFields.RemoveAt(srcIndex);
                RightEmailFields.Insert(srcIndex - 1, emailField);
            }
        }

        /// <summary>
        /// The last index is ignored, while a negative index passes the guard and throws on the
        /// read. Example: [A,B,C] with MoveDown(0) gives [B,A,C].
        /// </summary>
        public void MoveDown(int srcIndex)
        {
            if (srcIndex + 1 < RightEmailFields.Count)
            {
                string emailField = RightEmailFields[srcIndex];
                RightEmailFields.RemoveAt(srcIndex);
                RightEmailFields.Insert(srcIndex + 1, emailField);
            }
        }

        /// <summary>
        /// No bounds checks. dstIndex counts positions after the removal: [A,B,C,D] with
        /// MoveTo(0,2) removes A to give [B,C,D], then inserts at 2 to give [B,C,A,D]; dstIndex may
        /// range from 0 to the original Count minus 1.
        /// </summary>
        public void MoveTo(int srcIndex, int dstIndex)
        {
            string emailField = RightEmailFields[srcIndex];
            RightEmailFields.RemoveAt(srcIndex);
            RightEmailFields.Insert(dstIndex, emailField);
        }

        public int RightEmailFieldsCount() { return RightEmailFields.Count; }

        /// <summary>
        /// Writes [Info] with the description, then [Fields] with one line per field in list order.
        /// The file goes to the user templates fields folder, named after name plus the extension
        /// for the session's target format. A failure to create or write the file is thrown to the
        /// caller.
        /// </summary>
        public void SaveEmailFieldList(string name, string description, ref List<string> selectedEmailFields)
        {
            string ext = _mainWindow_VM.A4MFileManager.GetA4MFieldsFileExt(_mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat);

            // The name is joined in unchanged as the file name; the path is stored before writing,
            // so it stays set even when the write fails.
            EmailFieldListFilePath = App.UserTemplatesFolderPath + System.IO.Path.DirectorySeparatorChar + App.FieldsFolderName + System.IO.Path.DirectorySeparatorChar + name + ext;

            IniFileWriter iniFileWriter = new IniFileWriter(EmailFieldListFilePath);

            iniFileWriter.AddSectionWithoutNewLine("Info");
            iniFileWriter.AddLine("Description", description);

            iniFileWriter.AddSection("Fields");

            for (int i = 0; i < selectedEmailFields.Count; ++i)
            {
                // The single-argument form writes the field name on its own line, with no key and
                // value pair.
                iniFileWriter.AddLine(selectedEmailFields[i]);
            }

            // Any nonzero return is treated as a failure, and the exception is thrown without a
            // message.
            if (iniFileWriter.WriteFile() != 0)
            {
                throw new System.IO.IOException();
            }
        }

        public string ConfigurationName
        {
            get { return _configurationName; }
            set
            {
                if (_configurationName != value)
                {
                    _configurationName = value;
                    NotifyPropertyChanged("ConfigurationName");
                }
            }
        }

        public string ConfigurationDescription
        {
            get { return _configurationDescription; }
            set
            {
                if (_configurationDescription != value)
                {
                    _configurationDescription = value;
                    NotifyPropertyChanged("ConfigurationDescription");
                }
            }
        }

        double _zoom;
        public double Zoom
        {
            get { return _zoom; }
            private set
            {
                if (_zoom != value)
                {
                    _zoom = value;
                    NotifyPropertyChanged("Zoom");
                }
            }
        }
    }
}
