/*
 * Holds the settings of the open project in one shared object that the settings page binds to. Get
 * creates it on first use and returns that same instance afterwards, so every caller reads and
 * edits the same values. Three kinds of member do not mark the project modified: Name,
 * ProjectFolderPath and the five licence flags at the end. Every other setter acts only on a real
 * change, raises the change notification, and then marks the linked project modified if SetProject
 * has linked one. Session builds every session folder path from ProjectFolderPath.
 */
using System.Collections.Generic;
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
        /// <summary>
        /// The one shared instance. The first Get creates it, and nothing in this class clears or
        /// replaces it, so values set for one project stay until they are overwritten.
        /// </summary>
        private static ProjectSettings_VM _projectSettings_VM;

        /// <summary>
        /// Creates the instance lazily on the first call. Every later call returns the same object,
        /// so code that kept an earlier reference still sees current values.
        /// </summary>
        public static ProjectSettings_VM Get()
        {
            if (_projectSettings_VM == null)
            {
                _projectSettings_VM = new ProjectSettings_VM();
            }
            return _projectSettings_VM;
        }

        /// <summary>
        /// Private, so Get is the only way to obtain an instance. The fields then start at their
        /// initializers: empty strings, StartNumber 1, Stemming and TokenizationFile "(None)", and
        /// the first three permissions allowed.
        /// </summary>
        private ProjectSettings_VM()
        {
        }

        /// <summary>
        /// Stays null until SetProject is called. While it is null, edits are stored and notified
        /// but mark no project modified.
        /// </summary>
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
            // There is no equality check, so linking the same project again still notifies.
            // Linking copies no values into or out of the project, and passing null detaches it so
            // that later edits mark nothing.
            _project = project;
            NotifyPropertyChanged(nameof(Project));
        }

        string _name = "", _projectFolderPath = "";
        /// <summary>
        /// Neither this setter nor the ProjectFolderPath setter marks the project modified, so
        /// changing the name or folder alone does not make the project need saving.
        /// </summary>
        public string Name { get { return _name; } set { if (_name != value) { _name = value; NotifyPropertyChanged("Name"); } } }
        /// <summary>
        /// Session.UpdateSessionPaths combines this folder with each session's folder name. A
        /// change here reaches a session's paths only when that method runs again for that session.
        /// </summary>
        public string ProjectFolderPath { get { return _projectFolderPath; } set { if (_projectFolderPath != value) { _projectFolderPath = value; NotifyPropertyChanged("ProjectFolderPath"); } } }

        /// <summary>
        /// The installed stemming and tokenization files the page offers.
        /// </summary>
        public A4MFileManager A4MFileManager { get { return A4MFileManager.Get(); } }

        string _description = "", _keywords = "";
        /// <summary>
        /// Worked example of the shared setter pattern: with Description at "a", setting "a" does
        /// nothing, while setting "b" stores it, notifies Description, then sets IsModified on the
        /// linked project. The comparison is ordinal and case-sensitive, so "A" counts as a change.
        /// </summary>
        public string Description { get { return _description; } set { if (_description != value) { _description = value; NotifyPropertyChanged("Description"); if (_project != null) _project.IsModified = true; } } }
        public string Keywords { get { return _keywords; } set { if (_keywords != value) { _keywords = value; NotifyPropertyChanged("Keywords"); if (_project != null) _project.IsModified = true; } } }

        // The Case tab, saved in the [Case] section of Project.ini.
        string _caseName = "", _caseId = "", _evidenceId = "", _caseDate = "", _caseLocation = "", _caseDescription = "", _custodianName = "",
            _custodianInitials = "", _custodianContact = "", _investigatorName = "", _labId = "", _investigatorContact = "", _notes = "";
        /// <summary>
        /// Every Case property repeats that pattern. A null assigned to any of them differs from
        /// the empty initial value, so it is stored as null and marks the project modified.
        /// </summary>
        public string CaseName { get { return _caseName; } set { if (_caseName != value) { _caseName = value; NotifyPropertyChanged("CaseName"); if (_project != null) _project.IsModified = true; } } }
        public string CaseId { get { return _caseId; } set { if (_caseId != value) { _caseId = value; NotifyPropertyChanged("CaseId"); if (_project != null) _project.IsModified = true; } } }
        public string EvidenceId { get { return _evidenceId; } set { if (_evidenceId != value) { _evidenceId = value; NotifyPropertyChanged("EvidenceId"); if (_project != null) _project.IsModified = true; } } }
        public string CaseDate { get { return _caseDate; } set { if (_caseDate != value) { _caseDate = value; NotifyPropertyChanged("CaseDate"); if (_project != null) _project.IsModified = true; } } }
        public string CaseLocation { get { return _caseLocation; } set { if (_caseLocation != value) { _caseLocation = value; NotifyPropertyChanged("CaseLocation"); if (_project != null) _project.IsModified = true; } } }
        public string CaseDescription { get { return _caseDescription; } set { if (_caseDescription != value) { _caseDescription = value; NotifyPropertyChanged("CaseDescription"); if (_project != null) _project.IsModified = true; } } }
        public string CustodianName { get { return _custodianName; } set { if (_custodianName != value) { _custodianName = value; NotifyPropertyChanged("CustodianName"); if (_project != null) _project.IsModified = true; } } }
        public string CustodianInitials { get { return _custodianInitials; } set { if (_custodianInitials != value) { _custodianInitials = value; NotifyPropertyChanged("CustodianInitials"); if (_project != null) _project.IsModified = true; } } }
        public string CustodianContact { get { return _custodianContact; } set { if (_custodianContact != value) { _custodianContact = value; NotifyPropertyChanged("CustodianContact"); if (_project != null) _project.IsModified = true; } } }
        public string InvestigatorName { get { return _investigatorName; } set { if (_investigatorName != value) { _investigatorName = value; NotifyPropertyChanged("InvestigatorName"); if (_project != null) _project.IsModified = true; } } }
        public string LabId { get { return _labId; } set { if (_labId != value) { _labId = value; NotifyPropertyChanged("LabId"); if (_project != null) _project.IsModified = true; } } }
        public string InvestigatorContact { get { return _investigatorContact; } set { if (_investigatorContact != value) { _investigatorContact = value; NotifyPropertyChanged("InvestigatorContact"); if (_project != null) _project.IsModified = true; } } }
        public string Notes { get { return _notes; } set { if (_notes != value) { _notes = value; NotifyPropertyChanged("Notes"); if (_project != null) _project.IsModified = true; } } }

        /// <summary>
        /// Starts at 1. The setter applies no range check, so zero or negative numbers are stored
        /// as given.
        /// </summary>
        int _startNumber = 1;
        public int StartNumber { get { return _startNumber; } set { if (_startNumber != value) { _startNumber = value; NotifyPropertyChanged("StartNumber"); if (_project != null) _project.IsModified = true; } } }

        string _numberOfDigits = "", _prefix = "", _suffix = "";
        /// <summary>
        /// Held as text rather than a number. Nothing here parses it or checks its digits, so any
        /// string is accepted and the empty default stays as it is.
        /// </summary>
        public string NumberOfDigits { get { return _numberOfDigits; } set { if (_numberOfDigits != value) { _numberOfDigits = value; NotifyPropertyChanged("NumberOfDigits"); if (_project != null) _project.IsModified = true; } } }
        public string Prefix { get { return _prefix; } set { if (_prefix != value) { _prefix = value; NotifyPropertyChanged("Prefix"); if (_project != null) _project.IsModified = true; } } }
        public string Suffix { get { return _suffix; } set { if (_suffix != value) { _suffix = value; NotifyPropertyChanged("Suffix"); if (_project != null) _project.IsModified = true; } } }

        /// <summary>
        /// Both start at the text "(None)" rather than an empty string. Setting either one back to
        /// "(None)" is a change like any other and marks the project modified.
        /// </summary>
        string _stemming = "(None)", _tokenizationFile = "(None)";
        public string Stemming { get { return _stemming; } set { if (_stemming != value) { _stemming = value; NotifyPropertyChanged("Stemming"); if (_project != null) _project.IsModified = true; } } }
        public string TokenizationFile { get { return _tokenizationFile; } set { if (_tokenizationFile != value) { _tokenizationFile = value; NotifyPropertyChanged("TokenizationFile"); if (_project != null) _project.IsModified = true; } } }

        string _pdfAuthor = "", _pdfTitle = "", _pdfSubject = "", _pdfKeywords = "";
        /// <summary>
        /// The four PDF properties start empty, and an empty value stays empty text rather than
        /// becoming null.
        /// </summary>
        public string PdfAuthor { get { return _pdfAuthor; } set { if (_pdfAuthor != value) { _pdfAuthor = value; NotifyPropertyChanged("PdfAuthor"); if (_project != null) _project.IsModified = true; } } }
        public string PdfTitle { get { return _pdfTitle; } set { if (_pdfTitle != value) { _pdfTitle = value; NotifyPropertyChanged("PdfTitle"); if (_project != null) _project.IsModified = true; } } }
        public string PdfSubject { get { return _pdfSubject; } set { if (_pdfSubject != value) { _pdfSubject = value; NotifyPropertyChanged("PdfSubject"); if (_project != null) _project.IsModified = true; } } }
        public string PdfKeywords { get { return _pdfKeywords; } set { if (_pdfKeywords != value) { _pdfKeywords = value; NotifyPropertyChanged("PdfKeywords"); if (_project != null) _project.IsModified = true; } } }

        string _headerTextLeft = "", _headerTextRight = "", _footerTextLeft = "", _footerTextRight = "";
        /// <summary>
        /// Left and right header and footer texts, each an independent setting with its own
        /// notification name.
        /// </summary>
        public string HeaderTextLeft { get { return _headerTextLeft; } set { if (_headerTextLeft != value) { _headerTextLeft = value; NotifyPropertyChanged("HeaderTextLeft"); if (_project != null) _project.IsModified = true; } } }
        public string HeaderTextRight { get { return _headerTextRight; } set { if (_headerTextRight != value) { _headerTextRight = value; NotifyPropertyChanged("HeaderTextRight"); if (_project != null) _project.IsModified = true; } } }
        public string FooterTextLeft { get { return _footerTextLeft; } set { if (_footerTextLeft != value) { _footerTextLeft = value; NotifyPropertyChanged("FooterTextLeft"); if (_project != null) _project.IsModified = true; } } }
        public string FooterTextRight { get { return _footerTextRight; } set { if (_footerTextRight != value) { _footerTextRight = value; NotifyPropertyChanged("FooterTextRight"); if (_project != null) _project.IsModified = true; } } }

        // Without a password no permission can be withheld (ProjectSettingsPage.Unload), so all
        // three start allowed.
        bool _allowCopying = true, _allowEditing = true, _allowPrinting = true, _allowRemoteContent;
        public bool AllowCopying { get { return _allowCopying; } set { if (_allowCopying != value) { _allowCopying = value; NotifyPropertyChanged("AllowCopying"); if (_project != null) _project.IsModified = true; } } }
        public bool AllowEditing { get { return _allowEditing; } set { if (_allowEditing != value) { _allowEditing = value; NotifyPropertyChanged("AllowEditing"); if (_project != null) _project.IsModified = true; } } }
        public bool AllowPrinting { get { return _allowPrinting; } set { if (_allowPrinting != value) { _allowPrinting = value; NotifyPropertyChanged("AllowPrinting"); if (_project != null) _project.IsModified = true; } } }
        /// <summary>
        /// AllowRemoteContent has no initializer, so unlike the other three permissions it starts
        /// false.
        /// </summary>
        public bool AllowRemoteContent { get { return _allowRemoteContent; } set { if (_allowRemoteContent != value) { _allowRemoteContent = value; NotifyPropertyChanged("AllowRemoteContent"); if (_project != null) _project.IsModified = true; } } }

        string _passwordOwner = "", _passwordUser = "";
        /// <summary>
        /// Both passwords start empty and are stored exactly as entered. Changing either one marks
        /// the project modified, like the other settings.
        /// </summary>
        public string PasswordOwner { get { return _passwordOwner; } set { if (_passwordOwner != value) { _passwordOwner = value; NotifyPropertyChanged("PasswordOwner"); if (_project != null) _project.IsModified = true; } } }
        public string PasswordUser { get { return _passwordUser; } set { if (_passwordUser != value) { _passwordUser = value; NotifyPropertyChanged("PasswordUser"); if (_project != null) _project.IsModified = true; } } }

        /// <summary>
        /// All five licence flags start false, so every gated feature reads as unavailable until
        /// the licence sets them.
        /// </summary>
        bool _canUseTokenization, _canUseBatesNumbering, _canUsePdfFormat, _showProjectSettingsForensicInfo, _showContinueButton;
        /// <summary>
        /// These setters notify but never touch IsModified, so applying licence values does not
        /// make the project look edited.
        /// </summary>
        public bool CanUseTokenization { get { return _canUseTokenization; } set { if (_canUseTokenization != value) { _canUseTokenization = value; NotifyPropertyChanged("CanUseTokenization"); } } }
        public bool CanUseBatesNumbering { get { return _canUseBatesNumbering; } set { if (_canUseBatesNumbering != value) { _canUseBatesNumbering = value; NotifyPropertyChanged("CanUseBatesNumbering"); } } }
        public bool CanUsePdfFormat { get { return _canUsePdfFormat; } set { if (_canUsePdfFormat != value) { _canUsePdfFormat = value; NotifyPropertyChanged("CanUsePdfFormat"); } } }
        public bool ShowProjectSettingsForensicInfo { get { return _showProjectSettingsForensicInfo; } set { if (_showProjectSettingsForensicInfo != value) { _showProjectSettingsForensicInfo = value; NotifyPropertyChanged("ShowProjectSettingsForensicInfo"); } } }
        public bool ShowContinueButton { get { return _showContinueButton; } set { if (_showContinueButton != value) { _showContinueButton = value; NotifyPropertyChanged("ShowContinueButton"); } } }
    }
}
