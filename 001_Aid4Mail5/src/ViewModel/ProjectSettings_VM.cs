using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MVVM;

namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// Settings of the open project, shown by ProjectSettingsPage and written into each session's
    /// settings file when it is saved. Reached through Get(); the CanUse and Show flags come from
    /// the licence (A4MLicense.LoadSettingsFromConfigInfo).
    /// </summary>
    public class ProjectSettings_VM : Base_VM
    {
        private static ProjectSettings_VM _projectSettings_VM;

        public static ProjectSettings_VM Get()
        {
            if (_projectSettings_VM == null)
            {
                _projectSettings_VM = new ProjectSettings_VM();
            }
            return _projectSettings_VM;
        }

        private ProjectSettings_VM()
        {
        }

        private Project _project;

        /// <summary>
        /// The open project, which the settings are saved with: a change marks it modified.
        /// </summary>
        public Project Project { get { return _project; } }

        /// <summary>
        /// Links the settings to the project they are saved with.
        /// </summary>
        public void SetProject(Project project)
        {
            _project = project;
            NotifyPropertyChanged(nameof(Project));
        }

        // Sets the field and notifies only when the value differs; the settings saved with the
        // project also mark it modified.
        private void _Set<T>(ref T field, T value, bool isSaved = true, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            NotifyPropertyChanged(propertyName);
            if (isSaved && _project != null)
                _project.IsModified = true;
        }

        string _name = "", _projectFolderPath = "";
        public string Name { get { return _name; } set { _Set(ref _name, value, false); } }
        public string ProjectFolderPath { get { return _projectFolderPath; } set { _Set(ref _projectFolderPath, value, false); } }

        /// <summary>
        /// The installed stemming and tokenization files the page offers.
        /// </summary>
        public A4MFileManager A4MFileManager { get { return A4MFileManager.Get(); } }

        string _description = "", _keywords = "";
        public string Description { get { return _description; } set { _Set(ref _description, value); } }
        public string Keywords { get { return _keywords; } set { _Set(ref _keywords, value); } }

        // The Case tab, saved in the [Case] section of Project.ini.
        string _caseName = "", _caseId = "", _evidenceId = "", _caseDate = "", _caseLocation = "", _caseDescription = "", _custodianName = "",
            _custodianInitials = "", _custodianContact = "", _investigatorName = "", _labId = "", _investigatorContact = "", _notes = "";
        public string CaseName { get { return _caseName; } set { _Set(ref _caseName, value); } }
        public string CaseId { get { return _caseId; } set { _Set(ref _caseId, value); } }
        public string EvidenceId { get { return _evidenceId; } set { _Set(ref _evidenceId, value); } }
        public string CaseDate { get { return _caseDate; } set { _Set(ref _caseDate, value); } }
        public string CaseLocation { get { return _caseLocation; } set { _Set(ref _caseLocation, value); } }
        public string CaseDescription { get { return _caseDescription; } set { _Set(ref _caseDescription, value); } }
        public string CustodianName { get { return _custodianName; } set { _Set(ref _custodianName, value); } }
        public string CustodianInitials { get { return _custodianInitials; } set { _Set(ref _custodianInitials, value); } }
        public string CustodianContact { get { return _custodianContact; } set { _Set(ref _custodianContact, value); } }
        public string InvestigatorName { get { return _investigatorName; } set { _Set(ref _investigatorName, value); } }
        public string LabId { get { return _labId; } set { _Set(ref _labId, value); } }
        public string InvestigatorContact { get { return _investigatorContact; } set { _Set(ref _investigatorContact, value); } }
        public string Notes { get { return _notes; } set { _Set(ref _notes, value); } }

        int _startNumber = 1;
        public int StartNumber { get { return _startNumber; } set { _Set(ref _startNumber, value); } }

        string _numberOfDigits = "", _prefix = "", _suffix = "";
        public string NumberOfDigits { get { return _numberOfDigits; } set { _Set(ref _numberOfDigits, value); } }
        public string Prefix { get { return _prefix; } set { _Set(ref _prefix, value); } }
        public string Suffix { get { return _suffix; } set { _Set(ref _suffix, value); } }

        string _stemming = "(None)", _tokenizationFile = "(None)";
        public string Stemming { get { return _stemming; } set { _Set(ref _stemming, value); } }
        public string TokenizationFile { get { return _tokenizationFile; } set { _Set(ref _tokenizationFile, value); } }

        string _pdfAuthor = "", _pdfTitle = "", _pdfSubject = "", _pdfKeywords = "";
        public string PdfAuthor { get { return _pdfAuthor; } set { _Set(ref _pdfAuthor, value); } }
        public string PdfTitle { get { return _pdfTitle; } set { _Set(ref _pdfTitle, value); } }
        public string PdfSubject { get { return _pdfSubject; } set { _Set(ref _pdfSubject, value); } }
        public string PdfKeywords { get { return _pdfKeywords; } set { _Set(ref _pdfKeywords, value); } }

        string _headerTextLeft = "", _headerTextRight = "", _footerTextLeft = "", _footerTextRight = "";
        public string HeaderTextLeft { get { return _headerTextLeft; } set { _Set(ref _headerTextLeft, value); } }
        public string HeaderTextRight { get { return _headerTextRight; } set { _Set(ref _headerTextRight, value); } }
        public string FooterTextLeft { get { return _footerTextLeft; } set { _Set(ref _footerTextLeft, value); } }
        public string FooterTextRight { get { return _footerTextRight; } set { _Set(ref _footerTextRight, value); } }

        // Without a password no permission can be withheld (ProjectSettingsPage.Unload), so all
        // three start allowed.
        bool _allowCopying = true, _allowEditing = true, _allowPrinting = true, _allowRemoteContent;
        public bool AllowCopying { get { return _allowCopying; } set { _Set(ref _allowCopying, value); } }
        public bool AllowEditing { get { return _allowEditing; } set { _Set(ref _allowEditing, value); } }
        public bool AllowPrinting { get { return _allowPrinting; } set { _Set(ref _allowPrinting, value); } }
        public bool AllowRemoteContent { get { return _allowRemoteContent; } set { _Set(ref _allowRemoteContent, value); } }

        string _passwordOwner = "", _passwordUser = "";
        public string PasswordOwner { get { return _passwordOwner; } set { _Set(ref _passwordOwner, value); } }
        public string PasswordUser { get { return _passwordUser; } set { _Set(ref _passwordUser, value); } }

        bool _canUseTokenization, _canUseBatesNumbering, _canUsePdfFormat, _showProjectSettingsForensicInfo, _showContinueButton;
        public bool CanUseTokenization { get { return _canUseTokenization; } set { _Set(ref _canUseTokenization, value, false); } }
        public bool CanUseBatesNumbering { get { return _canUseBatesNumbering; } set { _Set(ref _canUseBatesNumbering, value, false); } }
        public bool CanUsePdfFormat { get { return _canUsePdfFormat; } set { _Set(ref _canUsePdfFormat, value, false); } }
        public bool ShowProjectSettingsForensicInfo { get { return _showProjectSettingsForensicInfo; } set { _Set(ref _showProjectSettingsForensicInfo, value, false); } }
        public bool ShowContinueButton { get { return _showContinueButton; } set { _Set(ref _showContinueButton, value, false); } }
    }
}
