/*
 * Writes a plain-text log file that is created only when the first entry is added while logging is
 * on. Until then the app name, title, directory, file name and legend can be changed; afterwards
 * their setters silently ignore new values. The first entry writes a header and replaces any
 * existing file, while later entries and on/off markers append lines. Defaults come from the
 * executing assembly and the temp directory, and a missing title or file name is stamped with the
 * first entry's time.
 */
using System;
using System.IO;
using System.Reflection;

namespace BelsaRel.Tools
{
    /// <summary>
    /// Logs progress to a text file
    /// </summary>
    public class Log
    {
        private string _appName;
        private string _title;
        private string _directoryPath;
        private string _fileName;
        private string _legend;
        /// <summary>
        /// True if the log is on
        /// </summary>
        public bool IsOn { get; private set; }
        /// <summary>
        /// Set after the first write, which freezes the guarded setters.
        /// </summary>
        public bool HasEntries { get; private set; }
        public DateTime FirstEntryDateTime { get; private set; }
        public string AppName
        {
            get { return _appName; }
            set { if (!HasEntries) _appName = value; }
        }
        public string AppVersion { get; private set; }
        public string AppFilePath { get; private set; }
        public string Title
        {
            get { return _title; }
            set { if (!HasEntries) _title = value; }
        }
        public string DirectoryPath
        {
            get { return _directoryPath; }
            set { if (!HasEntries) _directoryPath = value; }
        }
        public string FileName
        {
            get { return _fileName; }
            set { if (!HasEntries) _fileName = value; }
        }
        public string FilePath
        {
            // Plain concatenation, so DirectoryPath must end with a separator; the default from
            // Path.GetTempPath does.
            get { return DirectoryPath + FileName; }
        }
        public string Legend
        {
            get { return _legend; }
            set { if (!HasEntries) _legend = value; }
        }

        #region Constructors

        public Log()
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            AssemblyName assemblyName = executingAssembly.GetName();

            AppName = assemblyName.Name;
            AppVersion = assemblyName.Version.ToString();
            AppFilePath = executingAssembly.Location;
            DirectoryPath = Path.GetTempPath();
            // Nulls here let AddEntry fill in the title and file name at the first entry.
            Title = null;
            Legend = null;
            FileName = null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Turns the log file on or off
        /// </summary>
        public void TurnOn(bool value)
        {
            IsOn = value;
            // Markers are written only once the file exists. A marker is also written when turning
            // the log off, because WriteSubsequentEntry does not check IsOn.
            if (HasEntries)
            {
                string text = "*** LOG TURNED " + (IsOn ? "ON" : "OFF") + " ***";
                WriteSubsequentEntry(text);
            }
        }
            /// <summary>
            /// Turns the log file on
            /// </summary>
        public void TurnOn() { TurnOn(true); }
        /// <summary>
        /// Turns the log file off
        /// </summary>
        public void TurnOff() { TurnOn(false); }
        /// <summary>
        /// Adds an entry
        /// </summary>
        public void AddEntry(string text)
        {
            if (IsOn)
            {
                // The timestamp is set first because the title and file name are derived from it.
                if (!HasEntries)
                {
                    FirstEntryDateTime = DateTime.Now;
                    SetTitleIfNull();
                    SetFileNameIfNull();
                    WriteFirstEntry(text);
                }
                else WriteSubsequentEntry(text);
                // Entries added while the log is off are dropped entirely.
                HasEntries = true;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Writes the first entry to the log file
        /// </summary> 
        private void WriteFirstEntry(string text)
        {
            text = CreateIntroduction() + text + "\n";
            // WriteAllText replaces any existing file at FilePath.
            System.IO.File.WriteAllText(FilePath, text);
        }
        /// <summary>
        /// Appends an entry to the log file
        /// </summary> 
        private void WriteSubsequentEntry(string text)
        {
            // The file is opened and closed for each entry. WriteLine ends lines with the platform
            // newline, while the header uses "\n".
            using (StreamWriter sw = new StreamWriter(FilePath, true))
                sw.WriteLine(text);
        }
        private void SetTitleIfNull()
        {
            if (Title == null)
            {
                string dateTimeFormat = "yyyy-MM-dd HH:mm:ss.ffff";
                Title = AppName + " log " + FirstEntryDateTime.ToString(dateTimeFormat);
            }
        }
        private void SetFileNameIfNull()
        {
            if (FileName == null)
            {
                string dateTimeFormat = "yyyyMMdd-HHmmss-ffff";
                // Ten-thousandths of a second in the name make two logs started in the same second
                // unlikely to share a file.
                FileName = AppName + "Log-" + FirstEntryDateTime.ToString(dateTimeFormat) + ".txt";
            }
        }
        private string CreateIntroduction()
        {
            string separator = "*****************************************";
            string introduction = separator + "\n";
            introduction += Title + "\n";
            introduction += separator + "\n\n";
            introduction += AppName + " version " + AppVersion + "\n";
            introduction += AppFilePath + "\n\n";
            // The legend block is omitted when the legend is null or empty.
            introduction += string.IsNullOrEmpty(Legend) ? "" : Legend + "\n\n";
            introduction += separator + "\n\n";
            return introduction;
        }
        
        #endregion
    }
}
