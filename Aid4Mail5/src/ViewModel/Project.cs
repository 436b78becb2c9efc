using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Aid4Mail5.Model;
using MVVM;

namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// A project is a folder holding Project.ini and one folder per session. Project.ini keeps the
    /// project settings and, in its [SessionList] section, the session folders in display order.
    /// </summary>
    public class Project : Base_VM
    {
        private MainWindow_VM _mainWindow_VM;
        private bool _isModified;
        private string _projectNameErrorDescription = "";
        private LogCollection _progressLogLines = new LogCollection();
        private LogCollection _errorLogLines = new LogCollection();

        public Project(MainWindow_VM viewModel)
        {
            _mainWindow_VM = viewModel;
        }

        public ObservableCollection<Session> Sessions { get; } = new ObservableCollection<Session>();

        public bool IsModified
        {
            get { return _isModified; }
            set { if (_isModified != value) { _isModified = value; NotifyPropertyChanged(nameof(IsModified)); } }
        }

        public string ProjectNameErrorDescription
        {
            get { return _projectNameErrorDescription; }
            set { if (_projectNameErrorDescription != value) { _projectNameErrorDescription = value; NotifyPropertyChanged(nameof(ProjectNameErrorDescription)); } }
        }

        public string FolderPath { get { return ProjectSettings_VM.Get().ProjectFolderPath ?? ""; } }
        public string Name { get { return ProjectSettings_VM.Get().Name ?? ""; } }
        public string IniFilePath { get { return Path.Combine(FolderPath, App.A4MProjectIniName); } }

        public LogCollection ProgressLogLines() { return _progressLogLines; }
        public LogCollection ErrorLogLines() { return _errorLogLines; }

        public bool HasTwoOrMoreSessionsRunning() { return Sessions.Count(s => s.IsRunning) >= 2; }
        public bool HasSessionActive() { return Sessions.Any(s => s.IsRunning || s.IsWaiting); }

        public bool IsSessionNameAlreadyExists(int displayIndex, string name)
        {
            return Sessions.Any(s => s.DisplayIndex != displayIndex && string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        #region Project files
        public static string ReadProjectDescription(string projectIniFilePath)
        {
            try
            {
                IniFileReader iniFileReader = new IniFileReader(projectIniFilePath);
                iniFileReader.ReadProjectIniFile();
                if (iniFileReader.Read("Project", "Description", out string description))
                    return IniFileIOBase.RemoveQuotes(description);
            }
            catch (Exception) { }
            return "";
        }

        /// <summary>
        /// Makes the project folder with one new session and saves both. The settings start from
        /// their defaults, read from the new, empty Project.ini.
        /// </summary>
        public bool Create(string projectFolderPath)
        {
            try
            {
                Directory.CreateDirectory(projectFolderPath);
                _SetFolder(projectFolderPath);
                File.Create(IniFilePath).Close();
                _ReadProjectSettings(new IniFileReader(IniFilePath));
                Sessions.Clear();
                NewSession();
                return SaveProjectIniFile(true);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the project settings and its sessions, in the order of the session list (the
        /// session folders, by name, when the list is missing). False when the folder holds no
        /// project.
        /// </summary>
        public bool Open(string projectFolderPath)
        {
            string iniFilePath = Path.Combine(projectFolderPath, App.A4MProjectIniName);
            if (!File.Exists(iniFilePath))
                return false;
            _SetFolder(projectFolderPath);
            Sessions.Clear();
            List<string> names = new List<string>();
            try
            {
                IniFileReader ini = new IniFileReader(iniFilePath);
                ini.ReadProjectIniFile();
                _ReadProjectSettings(ini);
                if (ini.Read("UI", "ShowSessionList", out bool showSessionList))
                {
                    // Also the state a page that hides the list (the home page) restores on leaving.
                    _mainWindow_VM.SavSessionListIsOpen = showSessionList;
                    _mainWindow_VM.ShowSessionList(showSessionList, false);
                }
                int start = ini.Lines.FindIndex(l => l.Trim().Equals("[SessionList]", StringComparison.OrdinalIgnoreCase));
                for (int i = start + 1; start >= 0 && i < ini.Lines.Count && ini.Lines[i].Trim() != "" && !ini.Lines[i].StartsWith("["); i++)
                    names.Add(IniFileIOBase.RemoveQuotes(ini.Lines[i].Trim()));
            }
            catch (Exception) { }
            if (names.Count == 0)
                names = Directory.GetDirectories(projectFolderPath).Select(Path.GetFileName)
                    .Where(n => File.Exists(Path.Combine(projectFolderPath, n, n + App.SettingsIniExt))).OrderBy(n => n).ToList();
            foreach (string name in names)
            {
                // A duplicated name's "*" is kept in the folder name as App.SpecialDuplicateChar.
                Session session = new Session(_mainWindow_VM, name.Replace(App.SpecialDuplicateChar, "*"), Sessions.Count + 1);
                session.SessionSettings.Reset();
                bool resave = session.SessionSettings.ReadSessionIniFile();
                // The section flags decide which search criteria a save keeps, so they are set first.
                session.UpdateVisibleSections();
                session.UpdateTargetFileNameFormatDictionary();
                if (resave)
                    session.SaveSessionIniFile(true, false);
                session.SessionSettings.IsModified = false;
                session.ReadProgress();
                session.Update_StatusLinks(true, true);
                session.CheckIfReadyToStart();
                Sessions.Add(session);
            }
            IsModified = false;
            return true;
        }

        /// <summary>
        /// Saves Project.ini: the project settings, the session list state, the Bates counter
        /// (when given, i.e. not -1) and the session list.
        /// </summary>
        public bool SaveProjectIniFile(bool force = false, long batesCounter = -1L)
        {
            if (FolderPath == "")
                return false;
            try
            {
                Directory.CreateDirectory(FolderPath);
                if (!File.Exists(IniFilePath))
                    File.Create(IniFilePath).Close();
                IniFileReaderWriter ini = new IniFileReaderWriter(IniFilePath);
                ini.ReadProjectIniFile();
                ProjectSettings_VM ps = ProjectSettings_VM.Get();
                _SetValue(ini, "Project", "FileVersion", "1.0");
                _SetValue(ini, "Project", "Description", IniFileIOBase.AddQuotes(ps.Description ?? ""));
                _SetValue(ini, "Project", "Keywords", IniFileIOBase.AddQuotes(ps.Keywords ?? ""));
                _SetValue(ini, "Project", "Stemming", IniFileIOBase.AddQuotes(ps.Stemming ?? ""));
                _SetValue(ini, "Project", "TokenizationFile", IniFileIOBase.AddQuotes(ps.TokenizationFile ?? ""));
                _SetValue(ini, "UI", "ShowSessionList", _mainWindow_VM.SessionListIsOpen ? "Yes" : "No");
                _SetValue(ini, "Case", "CaseName", IniFileIOBase.AddQuotes(ps.CaseName ?? ""));
                _SetValue(ini, "Case", "CaseId", IniFileIOBase.AddQuotes(ps.CaseId ?? ""));
                _SetValue(ini, "Case", "EvidenceId", IniFileIOBase.AddQuotes(ps.EvidenceId ?? ""));
                _SetValue(ini, "Case", "CaseDate", IniFileIOBase.AddQuotes(ps.CaseDate ?? ""));
                _SetValue(ini, "Case", "CaseLocation", IniFileIOBase.AddQuotes(ps.CaseLocation ?? ""));
                _SetValue(ini, "Case", "CaseDescription", IniFileIOBase.AddQuotes(ps.CaseDescription ?? ""));
                _SetValue(ini, "Case", "CustodianName", IniFileIOBase.AddQuotes(ps.CustodianName ?? ""));
                _SetValue(ini, "Case", "CustodianInitials", IniFileIOBase.AddQuotes(ps.CustodianInitials ?? ""));
                _SetValue(ini, "Case", "CustodianContact", IniFileIOBase.AddQuotes(ps.CustodianContact ?? ""));
                _SetValue(ini, "Case", "InvestigatorName", IniFileIOBase.AddQuotes(ps.InvestigatorName ?? ""));
                _SetValue(ini, "Case", "LabId", IniFileIOBase.AddQuotes(ps.LabId ?? ""));
                _SetValue(ini, "Case", "InvestigatorContact", IniFileIOBase.AddQuotes(ps.InvestigatorContact ?? ""));
                _SetValue(ini, "Case", "Notes", IniFileIOBase.AddQuotes(ps.Notes ?? ""));
                _SetValue(ini, "Bates", "StartNumber", ps.StartNumber.ToString());
                _SetValue(ini, "Bates", "NumberOfDigits", ps.NumberOfDigits ?? "");
                _SetValue(ini, "Bates", "Prefix", IniFileIOBase.AddQuotes(ps.Prefix ?? ""));
                _SetValue(ini, "Bates", "Suffix", IniFileIOBase.AddQuotes(ps.Suffix ?? ""));
                if (batesCounter != -1L)
                    _SetValue(ini, "Bates", "BatesCounter", batesCounter.ToString());
                _SetValue(ini, "PDF", "PdfAuthor", IniFileIOBase.AddQuotes(ps.PdfAuthor ?? ""));
                _SetValue(ini, "PDF", "PdfTitle", IniFileIOBase.AddQuotes(ps.PdfTitle ?? ""));
                _SetValue(ini, "PDF", "PdfSubject", IniFileIOBase.AddQuotes(ps.PdfSubject ?? ""));
                _SetValue(ini, "PDF", "PdfKeywords", IniFileIOBase.AddQuotes(ps.PdfKeywords ?? ""));
                _SetValue(ini, "PDF", "HeaderTextLeft", IniFileIOBase.AddQuotes(ps.HeaderTextLeft ?? ""));
                _SetValue(ini, "PDF", "HeaderTextRight", IniFileIOBase.AddQuotes(ps.HeaderTextRight ?? ""));
                _SetValue(ini, "PDF", "FooterTextLeft", IniFileIOBase.AddQuotes(ps.FooterTextLeft ?? ""));
                _SetValue(ini, "PDF", "FooterTextRight", IniFileIOBase.AddQuotes(ps.FooterTextRight ?? ""));
                _SetValue(ini, "PDF", "AllowCopying", ps.AllowCopying ? "Yes" : "No");
                _SetValue(ini, "PDF", "AllowEditing", ps.AllowEditing ? "Yes" : "No");
                _SetValue(ini, "PDF", "AllowPrinting", ps.AllowPrinting ? "Yes" : "No");
                _SetValue(ini, "PDF", "AllowRemoteContent", ps.AllowRemoteContent ? "Yes" : "No");
                // The passwords are stored encrypted by the engine, as in the session settings file.
                _SetValue(ini, "PDF", "PasswordOwner", IniFileIOBase.AddQuotes(_Encrypted(ps.PasswordOwner)));
                _SetValue(ini, "PDF", "PasswordUser", IniFileIOBase.AddQuotes(_Encrypted(ps.PasswordUser)));
                // The reader keeps the [SessionList] header but not its lines, so the list is
                // written afresh after it. It names the session folders.
                int index = _FindOrAddSection(ini, "SessionList");
                foreach (Session session in Sessions)
                    ini.InsertValueLine(++index, IniFileIOBase.AddQuotesInList(Path.GetFileName(session.SessionFolderPath)));
                bool written = ini.WriteFile(force);
                if (written)
                    IsModified = false;
                return written;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Renames the project folder (or makes it, for a project not saved yet) and moves every
        /// session path along. Refused while a session runs or when the folder exists. The renamed
        /// folder takes the old one's place in the recent projects, whose first entry is the
        /// project reopened on start.
        /// </summary>
        public bool CreateOrUpdateProjectName(string newName)
        {
            if (HasSessionActive())
                return false;
            try
            {
                string oldFolderPath = FolderPath;
                string newFolderPath = Path.Combine(Aid4MailSettings_VM.Get().ProjectsFolderPath, newName);
                if (Directory.Exists(newFolderPath))
                    return false;
                if (FolderPath != "" && Directory.Exists(FolderPath))
                    Directory.Move(FolderPath, newFolderPath);
                else
                    Directory.CreateDirectory(newFolderPath);
                _SetFolder(newFolderPath);
                foreach (Session session in Sessions)
                    session.UpdateSessionPaths(Path.GetFileName(session.SessionFolderPath));
                List<string> recentProjectPaths = _mainWindow_VM.MenuItem_RecentProjects?.RecentProjectPaths ?? new List<string>();
                recentProjectPaths.RemoveAll(p => string.Equals(p, oldFolderPath, StringComparison.OrdinalIgnoreCase));
                recentProjectPaths.Insert(0, newFolderPath);
                _mainWindow_VM.LastProjectPath = newFolderPath;
                _mainWindow_VM.SaveAppIniFile(recentProjectPaths);
                return SaveProjectIniFile(true);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void _SetFolder(string projectFolderPath)
        {
            ProjectSettings_VM.Get().ProjectFolderPath = projectFolderPath;
            ProjectSettings_VM.Get().Name = Path.GetFileName(projectFolderPath.TrimEnd(Path.DirectorySeparatorChar));
            NotifyPropertyChanged(nameof(FolderPath));
            NotifyPropertyChanged(nameof(Name));
        }

        /// <summary>
        /// A missing key gives the setting's default.
        /// </summary>
        private static void _ReadProjectSettings(IniFileReader ini)
        {
            ProjectSettings_VM ps = ProjectSettings_VM.Get();
            ps.Description = _Text(ini, "Project", "Description");
            ps.Keywords = _Text(ini, "Project", "Keywords");
            ps.Stemming = _Text(ini, "Project", "Stemming", "(None)");
            ps.TokenizationFile = _Text(ini, "Project", "TokenizationFile", "(None)");
            ps.CaseName = _Text(ini, "Case", "CaseName");
            ps.CaseId = _Text(ini, "Case", "CaseId");
            ps.EvidenceId = _Text(ini, "Case", "EvidenceId");
            ps.CaseDate = _Text(ini, "Case", "CaseDate");
            ps.CaseLocation = _Text(ini, "Case", "CaseLocation");
            ps.CaseDescription = _Text(ini, "Case", "CaseDescription");
            ps.CustodianName = _Text(ini, "Case", "CustodianName");
            ps.CustodianInitials = _Text(ini, "Case", "CustodianInitials");
            ps.CustodianContact = _Text(ini, "Case", "CustodianContact");
            ps.InvestigatorName = _Text(ini, "Case", "InvestigatorName");
            ps.LabId = _Text(ini, "Case", "LabId");
            ps.InvestigatorContact = _Text(ini, "Case", "InvestigatorContact");
            ps.Notes = _Text(ini, "Case", "Notes");
            ps.StartNumber = ini.Read("Bates", "StartNumber", out int startNumber) ? startNumber : 1;
            ps.NumberOfDigits = _Text(ini, "Bates", "NumberOfDigits");
            ps.Prefix = _Text(ini, "Bates", "Prefix");
            ps.Suffix = _Text(ini, "Bates", "Suffix");
            ps.PdfAuthor = _Text(ini, "PDF", "PdfAuthor");
            ps.PdfTitle = _Text(ini, "PDF", "PdfTitle");
            ps.PdfSubject = _Text(ini, "PDF", "PdfSubject");
            ps.PdfKeywords = _Text(ini, "PDF", "PdfKeywords");
            ps.HeaderTextLeft = _Text(ini, "PDF", "HeaderTextLeft");
            ps.HeaderTextRight = _Text(ini, "PDF", "HeaderTextRight");
            ps.FooterTextLeft = _Text(ini, "PDF", "FooterTextLeft");
            ps.FooterTextRight = _Text(ini, "PDF", "FooterTextRight");
            ps.AllowCopying = _Flag(ini, "PDF", "AllowCopying", true);
            ps.AllowEditing = _Flag(ini, "PDF", "AllowEditing", true);
            ps.AllowPrinting = _Flag(ini, "PDF", "AllowPrinting", true);
            ps.AllowRemoteContent = _Flag(ini, "PDF", "AllowRemoteContent");
            ps.PasswordOwner = _Decrypted(ini, "PasswordOwner");
            ps.PasswordUser = _Decrypted(ini, "PasswordUser");
        }

        private static string _Text(IniFileReader ini, string section, string key, string defaultValue = "")
        {
            return ini.Read(section, key, out string value) ? IniFileIOBase.RemoveQuotes(value) : defaultValue;
        }

        private static bool _Flag(IniFileReader ini, string section, string key, bool defaultValue = false)
        {
            return ini.Read(section, key, out bool value) ? value : defaultValue;
        }

        /// <summary>
        /// The engine's encryption of the password; "" when the engine gives no answer.
        /// </summary>
        private static string _Encrypted(string password)
        {
            StringEncryptDecryptArgs args = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(true, password ?? "", "");
            return args?.ErrorCode == (int)ErrorCode.Ok ? args.Result : "";
        }

        private static string _Decrypted(IniFileReader ini, string key)
        {
            StringEncryptDecryptArgs args = A4MQueryConsoleModel.Get(false).StringEncryptDecrypt(false, _Text(ini, "PDF", key), "");
            return args?.ErrorCode == (int)ErrorCode.Ok ? args.Result : "";
        }

        private static void _SetValue(IniFileReaderWriter ini, string section, string key, string value)
        {
            int index = ini.FindFullKey((section + "." + key).ToLower());
            if (index >= 0)
                ini.ModifyValue(index, value, true);
            else
                ini.InsertLine(_FindOrAddSection(ini, section) + 1, (section + "." + key).ToLower(), key, value);
        }

        /// <summary>
        /// The index of the section's header line; a missing section is added before the end.
        /// </summary>
        private static int _FindOrAddSection(IniFileReaderWriter ini, string section)
        {
            int index = ini.FindFullKey(section.ToLower());
            if (index >= 0)
                return index;
            index = ini.Lines.FindLastIndex(l => l.lineType == LINE_TYPE.END);
            if (index < 0)
                index = ini.Lines.Count;
            ini.InsertBlankLine(index);
            ini.InsertSectionLine(index + 1, section);
            return index + 1;
        }
        #endregion

        #region Sessions
        /// <summary>
        /// Appends a session with default settings, named from the session name template with the
        /// first free number from the session counter. Unless the counter is reset for each
        /// project, it runs on across projects: it moves past the number taken.
        /// </summary>
        public Session NewSession()
        {
            string template = Aid4MailSettings_VM.Get().SessionNameTemplate;
            if (string.IsNullOrWhiteSpace(template))
                template = "Session";
            int number = Aid4MailSettings_VM.Get().SessionCounterStart;
            while (_IsNameTaken(NameFromTemplate(template, number)))
                number++;
            if (!Aid4MailSettings_VM.Get().ResetSessionCounter)
            {
                Aid4MailSettings_VM.Get().SessionCounterStart = number + 1;
                _mainWindow_VM.IsAppSettingsModified = true;
            }
            Session session = new Session(_mainWindow_VM, NameFromTemplate(template, number), Sessions.Count + 1);
            session.SessionSettings.CanChange_IsModified_Flag = false;
            session.SessionSettings.Reset();
            session.SessionSettings.CanChange_IsModified_Flag = true;
            session.UpdateVisibleSections();
            session.UpdateTargetFileNameFormatDictionary();
            session.CheckIfReadyToStart();
            session.UID = _NewSessionUID();
            Sessions.Add(session);
            session.SaveSessionIniFile(true, false);
            IsModified = true;
            return session;
        }

        /// <summary>
        /// A new session's UID comes from the engine, as an opened session's does when none is
        /// saved; "" when the engine gives none.
        /// </summary>
        private static string _NewSessionUID()
        {
            A4MQueryConsoleModel m = A4MQueryConsoleModel.Get(false);
            SessionUIDArgs response = m != null && m.Run() ? m.GetSessionUID() : null;
            return response != null && response.ErrorCode == (int)ErrorCode.Ok ? response.Result : "";
        }

        /// <summary>
        /// A project or session name from its template in the settings: the "*" in the template
        /// becomes the number; a template without one gets the number after a space.
        /// </summary>
        public static string NameFromTemplate(string template, int number)
        {
            return template.Contains('*') ? template.Replace("*", number.ToString()) : template + " " + number;
        }

        /// <summary>
        /// Inserts a copy of the session after it. The copy's name is the original's with "*"
        /// added until it is unique.
        /// </summary>
        public Session DuplicateSession(Session session)
        {
            string name = session.Name + "*";
            while (_IsNameTaken(name))
                name += "*";
            Session copy = new Session(_mainWindow_VM, name, 0);
            copy.SessionSettings = session.SessionSettings.Duplicate(copy);
            copy.UpdateTargetFileNameFormatDictionary();
            copy.CheckIfReadyToStart();
            copy.UID = _NewSessionUID();
            Sessions.Insert(Sessions.IndexOf(session) + 1, copy);
            Renumber();
            copy.SaveSessionIniFile(true, false);
            IsModified = true;
            return copy;
        }

        /// <summary>
        /// Removes a session that is not running, with its folder.
        /// </summary>
        public void DeleteSession(Session session)
        {
            if (session.IsRunning || session.IsConsoleRunning || !Sessions.Remove(session))
                return;
            session.StopProcess();
            try
            {
                if (Directory.Exists(session.SessionFolderPath))
                    Directory.Delete(session.SessionFolderPath, true);
            }
            catch (Exception) { }
            Renumber();
            IsModified = true;
        }

        /// <summary>
        /// Resets the session's last run; its settings stay.
        /// </summary>
        public void ResetSession(Session session)
        {
            session.ResetProgress();
            IsModified = true;
        }

        public void MoveSession(int oldIndex, int newIndex)
        {
            if (oldIndex < 0 || oldIndex >= Sessions.Count || newIndex < 0 || newIndex >= Sessions.Count || oldIndex == newIndex)
                return;
            Sessions.Move(oldIndex, newIndex);
            Renumber();
            IsModified = true;
        }

        /// <summary>
        /// A new name may be neither a session's name nor a folder of the project.
        /// </summary>
        private bool _IsNameTaken(string name)
        {
            return IsSessionNameAlreadyExists(-1, name)
                || (FolderPath != "" && Directory.Exists(Path.Combine(FolderPath, name.Replace("*", App.SpecialDuplicateChar))));
        }

        public void Renumber()
        {
            for (int i = 0; i < Sessions.Count; i++)
                Sessions[i].DisplayIndex = i + 1;
        }

        /// <summary>
        /// After a change of the MAPI settings, MAPI source trees are built again: the selected
        /// session's now, the others when they are next shown.
        /// </summary>
        public void ReloadMapiSourceFolderTrees()
        {
            foreach (Session session in Sessions.Where(s => s.SessionSettings.SourceMailFormat == MailFormat.MAPI))
            {
                if (session == _mainWindow_VM.SelectedSession && session.SessionSettings.IsChecked_SelectInFolderTree)
                    session.ReloadSourceFolderTree(true);
                else
                {
                    session.ResetSourceFolderTree(true);
                    session.IsSourceFolderTreeLoaded = false;
                }
            }
        }

        public void UpdateTargetFolderPathFormatInSessions()
        {
            foreach (Session session in Sessions)
                session.UpdateTargetFolderPathFormat();
        }

        public void UpdateTargetFileNameFormatDictionaryInSessions()
        {
            foreach (Session session in Sessions)
                session.UpdateTargetFileNameFormatDictionary();
        }

        public void UpdateTargetFileNameFormatInSessions()
        {
            foreach (Session session in Sessions)
                session.UpdateTargetFileNameFormat();
        }
        #endregion
    }
}
