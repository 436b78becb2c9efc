/*
 * Keeps every setting of one session as a notifying property and turns edits into the session's
 * Unsaved state. Settings that go into the session ini file mark the object modified when their
 * value changes while CanChange_IsModified_Flag is true. Display text, the Delayed* MAPI and
 * namespace choices, the last location per format and the Show/CanShow flags only notify. Each
 * setter compares first, so rewriting the current value does nothing. A change of IsModified
 * re-checks the owning session's readiness, and the Update and validation methods recompute page
 * flags or ask the query console about search criteria.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Aid4Mail5.Model;

namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// The fields, properties and constructor of the session settings. A change to a setting that
    /// is saved in the session ini file marks the settings modified while CanChange_IsModified_Flag
    /// is set; display-only state changes notify without marking.
    /// </summary>
    public partial class SessionSettings : MVVM.Base_VM
    {
        /// <summary>
        /// The owning session. IsModified calls back into it, Update_Popups writes its popup flags,
        /// and the native-filter warning reaches the settings page through its MainWindow_VM.
        /// </summary>
        private Session _session;
        /// <summary>
        /// Every saved-setting setter below raises this to true. Nothing here lowers it again, so
        /// it stays true across further edits until other code sets it to false.
        /// </summary>
        private bool _isModified;
        /// <summary>
        /// An empty string means no error is shown. ValidateFolderSearchCriteria fills it with the
        /// query console's message, and TurnOffFolderSearchCriteriaValidation empties it again
        /// without asking the console.
        /// </summary>
        private string _folderSearchCriteriaErrorDescription = "";
        /// <summary>
        /// The item-criteria counterpart of the field above, filled by ValidateItemSearchCriteria
        /// and emptied by TurnOffItemSearchCriteriaValidation.
        /// </summary>
        private string _itemSearchCriteriaErrorDescription = "";
        private string _sourceMailLocation;
        private string _sourceZipPassword;
        private string _sourcePstPassword;
        private string _sourceImapFullFileName;
        private string _sourceOAuthTokenFullFileName;
        /// <summary>
        /// The live namespace choice. While the namespace list has not loaded, the value read from
        /// the file waits in _delayedSourceNamespace instead.
        /// </summary>
        private string _sourceNamespace;
        private string _sourceDelegateAddress;
        /// <summary>
        /// The live source profile choice. Notify_SourceMapiProfile can raise its change again
        /// without touching IsModified.
        /// </summary>
        private string _sourceMapiProfile;
        private string _sourceMapiStore;
        private string _targetMailLocation;
        private string _targetCloudAttachmentLocation;
        private string _targetPstFile;
        private string _targetPstPassword;
        private string _targetImapFullFileName;
        private string _targetOAuthTokenFullFileName;
        private string _targetNamespace;
        private string _targetDelegateAddress;
        /// <summary>
        /// The selected target profile. Until the Session partial's profile list is built it may
        /// still be null, and the list code then uses the delayed value (TargetMapiProfile ??
        /// DelayedTargetMapiProfile) to ask for stores.
        /// </summary>
        private string _targetMapiProfile;
        /// <summary>
        /// Set by the Session partial's store list build to DelayedTargetMapiStore when the new
        /// list contains it, otherwise to the default entry. For example, a list [default,
        /// "Archive"] with delayed "Archive" selects "Archive", and with delayed "Old" it selects
        /// the default.
        /// </summary>
        private string _targetMapiStore;
        private string _targetFolderPathTemplate;
        private string _fileNameTemplate;
        private string _modifierScriptFullName;
        private string _scriptFileFullName;
        private string _fieldsFileFullName;
        private string _folderList;
        private string _folderSearch;
        private string _folderSearchCriteria;
        private string _nativeSearch;
        private string _nativeSearchCriteria;
        private string _itemSearch;
        private string _itemSearchCriteria;
        private string _nativeDate;
        private string _nativeDateFrom;
        private string _nativeDateTo;
        private string _searchListFile;
        private string _date;
        private string _dateFrom;
        private string _dateTo;
        /// <summary>
        /// Together with the source format, MailFormatHelper.IsMapiFormat reads this flag. In
        /// Session.Run, a MAPI source or target combined with App.IsOutlook64Installed starts the
        /// 64-bit engine; otherwise the 32-bit one starts.
        /// </summary>
        private bool _sourceHasOutlookOption;
        private bool _sourceMimecastDownload;
        private bool _sourceHasNamespace;
        private bool _sourceHasDelegateAddress;
        /// <summary>
        /// The target counterpart. _BuildTargetMapiList uses it alone, with the target format, to
        /// choose the 64-bit console for the profile and store lists.
        /// </summary>
        private bool _targetHasOutlookOption;
        private bool _targetHasExcelOption;
        private bool _targetHasNamespace;
        private bool _targetHasDelegateAddress;
        /// <summary>
        /// Read by Update_ShowTargetFolderPathFormat and UpdateEnableAppendMail. Those methods must
        /// run after it changes, because its setter does not refresh either flag.
        /// </summary>
        private bool _exportAllToASingleFile;
        private bool _allowEmbeddedAttachments;
        private bool _createIndex;
        private bool _appendMail;
        private bool _addMetadataToHeader;
        private bool _mapiOpenRemoteStore;
        private bool _removeJournalingEnvelope;
        private bool _includeHiddenFolders;
        /// <summary>
        /// Each option of these choice groups is saved as its own bool. Setting one here does not
        /// clear the others in its group.
        /// </summary>
        private bool _isChecked_ProcessAllFolders;
        private bool _isChecked_SelectInFolderTree;
        private bool _isChecked_FolderSearchQuery;
        private bool _isChecked_ProcessAll;
        /// <summary>
        /// This flag and _isChecked_NativeSearchQuery feed Update_ShowWarningNativeFilterSection,
        /// which warns when the source has no native filter section.
        /// </summary>
        private bool _isChecked_NativeDateFilter;
        private bool _isChecked_NativeSearchQuery;
        private bool _isChecked_NativeAnyDate;
        private bool _isChecked_NativeSpecificDate;
        private bool _isChecked_NativeDateRange;
        private bool _isChecked_ProcessAllItems;
        private bool _isChecked_BasicSearch;
        private bool _isChecked_ItemSearchQuery;
        private bool _isChecked_AnyDate;
        private bool _isChecked_SpecificDate;
        private bool _isChecked_DateRange;
        private bool _skipDuplicates;
        private bool _skipUnpurged;
        private bool _saveIncrementalData;
        private bool _incrementalProcessing;
        private bool _searchAttachments;
        private bool _searchInContainers;
        private bool _searchFileMetadata;
        private bool _tokenization;
        private bool _smartCaseDetection;
        private MailFormat _sourceMailFormat;
        /// <summary>
        /// PreFillTargetSection treats MailFormat.None as no target chosen yet. The target MAPI
        /// list builds in the Session partial act only when this is MailFormat.MAPI.
        /// </summary>
        private MailFormat _targetMailFormat;
        private TargetFolderPathFormat _targetFolderPathFormat;
        private TargetFileNameFormat _targetFileNameFormat;
        private LimitPstFileSize _limitPstFileSize;
        private PdfFileStandard _pdfFileStandard;
        /// <summary>
        /// Short format names are display text only, so changing them never marks the settings
        /// modified.
        /// </summary>
        private string _sourceMailShortFormat;
        private string _targetMailShortFormat;
        private string _targetMailLocationLink;
        private string _tokenizationLabel;
        private string _caseDetectionLabel;
        /// <summary>
        /// Each Delayed* value holds a profile, store or namespace choice while its list is not
        /// loaded. Their setters only notify, so moving a choice in or out of them never marks the
        /// settings modified. Session.Run saves without forcing, so these values are not
        /// overwritten.
        /// </summary>
        private string _delayedSourceMapiProfile;
        private string _delayedSourceMapiStore;
        private string _delayedSourceNamespace;
        /// <summary>
        /// BuildTargetMapiProfiles seeds the list from this value. For example, "Work" gives
        /// [default, "Work"] with "Work" selected. A value equal to the default entry's text is not
        /// added twice.
        /// </summary>
        private string _delayedTargetMapiProfile;
        /// <summary>
        /// ReloadTargetMapiStores overwrites this whenever it is given a store name, so the reload
        /// tries to select that store again.
        /// </summary>
        private string _delayedTargetMapiStore;
        private string _delayedTargetNamespace;
        /// <summary>
        /// One remembered location per source format. Like the target set below, these are kept
        /// outside the IsModified tracking.
        /// </summary>
        private string _lastSourceMailLocation_DBX;
        private string _lastSourceMailLocation_DiskImage;
        private string _lastSourceMailLocation_EML;
        private string _lastSourceMailLocation_EMLX;
        private string _lastSourceMailLocation_GoogleVault;
        private string _lastSourceMailLocation_Maildir;
        private string _lastSourceMailLocation_Mbox;
        private string _lastSourceMailLocation_Mimecast;
        private string _lastSourceMailLocation_Msg;
        private string _lastSourceMailLocation_OLM;
        private string _lastSourceMailLocation_OST;
        private string _lastSourceMailLocation_OtherFormat;
        private string _lastSourceMailLocation_Proofpoint;
        private string _lastSourceMailLocation_PST;
        private string _lastSourceMailLocation_SeaMonkey;
        private string _lastSourceMailLocation_Takeout;
        private string _lastSourceMailLocation_Thunderbird;
        /// <summary>
        /// Target counterparts of the remembered locations. PreFillTargetSection asks
        /// GetLastTargetMailLocationFromFormat for the PST one.
        /// </summary>
        private string _lastTargetMailLocation_CSV;
        private string _lastTargetMailLocation_EML;
        private string _lastTargetMailLocation_FreeForm;
        private string _lastTargetMailLocation_HTML;
        private string _lastTargetMailLocation_IMAP;
        private string _lastTargetMailLocation_MAPI;
        private string _lastTargetMailLocation_Mbox;
        private string _lastTargetMailLocation_Msg;
        private string _lastTargetMailLocation_PDF;
        private string _lastTargetMailLocation_PlainText;
        private string _lastTargetMailLocation_PST;
        private string _lastTargetMailLocation_SeaMonkey;
        private string _lastTargetMailLocation_TSV;
        private string _lastTargetMailLocation_Thunderbird;
        private string _lastTargetMailLocation_XML;
        /// <summary>
        /// Visibility and enable flags the settings page binds to. They are recomputed from the
        /// formats and options by the Update methods, never by the saved-setting setters.
        /// </summary>
        private bool _showAllowEmbeddedAttachments;
        private bool _canShowAddMetadataToHeader;
        private bool _showMapiOpenRemoteStore;
        private bool _showRemoveJournalingEnvelope;
        private bool _canShowModifierScriptSection;
        private bool _canShowItemSearchSection;
        private bool _showIncludeHiddenFolders;
        /// <summary>
        /// True only when the target format accepts a folder option and no active single-file
        /// export replaces the folder structure. See Update_ShowTargetFolderPathFormat.
        /// </summary>
        private bool _showTargetFolderPathFormat;
        private bool _showProcessAllFolders;
        private bool _showSelectInFolderTree;
        private bool _showFolderSearchQuery;
        private bool _showNativeSearchQuery;
        private bool _showNativeFilterSection;
        private bool _canShowPythonScriptSection;
        /// <summary>
        /// Whether the page lets the user tick AppendMail. It is kept apart from _appendMail, whose
        /// setter ignores it.
        /// </summary>
        private bool _enableAppendMail;
        /// <summary>
        /// A changed source folder tree is tracked here, separate from IsModified. Its setter only
        /// notifies.
        /// </summary>
        private bool _isSourceFolderTreeModified;
        /// <summary>
        /// Starts as an empty dictionary in the constructor, so the property is not null on a new
        /// object.
        /// </summary>
        private Dictionary<TargetFileNameFormat, string> _targetFileNameFormatDictionary;

        /// <summary>
        /// Only the owner and the two collections are set here. Every other string field starts
        /// null except the two error descriptions, which start empty, and every bool starts false.
        /// </summary>
        public SessionSettings(Session session)
        {
            // Stored first because IsModified, Update_Popups and the native-filter warning all
            // dereference the session.
            _session = session;
            // Created here so the folder filter list starts empty rather than null.
            FilterFolderList = new Stack();
            // Assigned through the property, so a change notification is raised already during
            // construction.
            TargetFileNameFormatDictionary = new Dictionary<TargetFileNameFormat, string>();
        }

        /// <summary>
        /// While this is true, any saved-setting setter that changes its value raises IsModified. A
        /// loader that sets it to false can fill fields and update the page without the session
        /// showing Unsaved. It must set the flag back to true, or later user edits go untracked.
        /// </summary>
        public bool CanChange_IsModified_Flag { get; set; } = true;
        public bool CanChange_IsSourceFolderTreeModified_Flag { get; set; } = true;

        public bool IsModified
        {
            get { return _isModified; }
            // The readiness re-check runs on both edges, false to true and true to false, and only
            // on a real change. After the first edit raises it, a second or third edit finds
            // IsModified already true and causes no further re-check.
            set
            {
                if (_isModified != value)
                {
                    _isModified = value;
                    NotifyPropertyChanged(nameof(IsModified));
                    // A session not run yet shows Unsaved until its settings are saved.
                    if (_session.SessionSettings == this)
                        _session.CheckIfReadyToStart();
                }
            }
        }

        /// <summary>
        /// The != comparison means assigning "" again after a validation that found nothing raises
        /// no notification.
        /// </summary>
        public string FolderSearchCriteriaErrorDescription { get { return _folderSearchCriteriaErrorDescription; } set { if (_folderSearchCriteriaErrorDescription != value) { _folderSearchCriteriaErrorDescription = value; NotifyPropertyChanged("FolderSearchCriteriaErrorDescription"); } } }
        public string ItemSearchCriteriaErrorDescription { get { return _itemSearchCriteriaErrorDescription; } set { if (_itemSearchCriteriaErrorDescription != value) { _itemSearchCriteriaErrorDescription = value; NotifyPropertyChanged("ItemSearchCriteriaErrorDescription"); } } }

        /// <summary>
        /// Every saved setting down to PdfFileStandard follows this order: compare, store, mark
        /// modified, then notify. For example, changing from "X" to "Y" with the flag on stores
        /// "Y", flips IsModified from false to true (re-checking readiness before the page hears of
        /// "Y"), and then notifies. Writing "Y" again does nothing. The string comparison is
        /// ordinal, so "y" counts as a change, and so does null to "".
        /// </summary>
        public string SourceMailLocation { get { return _sourceMailLocation; } set { if (_sourceMailLocation != value) { _sourceMailLocation = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SourceMailLocation"); } } }
        public string SourceZipPassword { get { return _sourceZipPassword; } set { if (_sourceZipPassword != value) { _sourceZipPassword = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SourceZipPassword"); } } }
        public string SourcePstPassword { get { return _sourcePstPassword; } set { if (_sourcePstPassword != value) { _sourcePstPassword = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SourcePstPassword"); } } }
        public string SourceImapFullFileName { get { return _sourceImapFullFileName; } set { if (_sourceImapFullFileName != value) { _sourceImapFullFileName = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SourceImapFullFileName"); } } }
        public string SourceOAuthTokenFullFileName { get { return _sourceOAuthTokenFullFileName; } set { if (_sourceOAuthTokenFullFileName != value) { _sourceOAuthTokenFullFileName = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SourceOAuthTokenFullFileName"); } } }
        /// <summary>
        /// The live namespace. Until its list loads, the file's value is held in
        /// DelayedSourceNamespace.
        /// </summary>
        public string SourceNamespace { get { return _sourceNamespace; } set { if (_sourceNamespace != value) { _sourceNamespace = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SourceNamespace"); } } }
        public string SourceDelegateAddress { get { return _sourceDelegateAddress; } set { if (_sourceDelegateAddress != value) { _sourceDelegateAddress = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SourceDelegateAddress"); } } }
        public string SourceMapiProfile { get { return _sourceMapiProfile; } set { if (_sourceMapiProfile != value) { _sourceMapiProfile = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SourceMapiProfile"); } } }
        public string SourceMapiStore { get { return _sourceMapiStore; } set { if (_sourceMapiStore != value) { _sourceMapiStore = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SourceMapiStore"); } } }
        public string TargetMailLocation { get { return _targetMailLocation; } set { if (_targetMailLocation != value) { _targetMailLocation = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("TargetMailLocation"); } } }
        public string TargetCloudAttachmentLocation { get { return _targetCloudAttachmentLocation; } set { if (_targetCloudAttachmentLocation != value) { _targetCloudAttachmentLocation = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("TargetCloudAttachmentLocation"); } } }
        public string TargetPstFile { get { return _targetPstFile; } set { if (_targetPstFile != value) { _targetPstFile = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("TargetPstFile"); } } }
        public string TargetPstPassword { get { return _targetPstPassword; } set { if (_targetPstPassword != value) { _targetPstPassword = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("TargetPstPassword"); } } }
        public string TargetImapFullFileName { get { return _targetImapFullFileName; } set { if (_targetImapFullFileName != value) { _targetImapFullFileName = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("TargetImapFullFileName"); } } }
        public string TargetOAuthTokenFullFileName { get { return _targetOAuthTokenFullFileName; } set { if (_targetOAuthTokenFullFileName != value) { _targetOAuthTokenFullFileName = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("TargetOAuthTokenFullFileName"); } } }
        public string TargetNamespace { get { return _targetNamespace; } set { if (_targetNamespace != value) { _targetNamespace = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("TargetNamespace"); } } }
        public string TargetDelegateAddress { get { return _targetDelegateAddress; } set { if (_targetDelegateAddress != value) { _targetDelegateAddress = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("TargetDelegateAddress"); } } }
        /// <summary>
        /// The Session partial's profile build writes this twice: first to DelayedTargetMapiProfile
        /// when seeding the list, then to the delayed value or the default entry once the console
        /// answers. With the flag on, either write marks the settings modified if it changes the
        /// value, for example from "Old" to the default when "Old" is no longer listed.
        /// </summary>
        public string TargetMapiProfile { get { return _targetMapiProfile; } set { if (_targetMapiProfile != value) { _targetMapiProfile = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("TargetMapiProfile"); } } }
        /// <summary>
        /// With resetList, ReloadTargetMapiStores sets this at once to the given store or the
        /// default entry. The console's list then replaces it, and the delayed store is selected
        /// again if the list still holds it.
        /// </summary>
        public string TargetMapiStore { get { return _targetMapiStore; } set { if (_targetMapiStore != value) { _targetMapiStore = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("TargetMapiStore"); } } }
        public string TargetFolderPathTemplate { get { return _targetFolderPathTemplate; } set { if (_targetFolderPathTemplate != value) { _targetFolderPathTemplate = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("TargetFolderPathTemplate"); } } }
        public string FileNameTemplate { get { return _fileNameTemplate; } set { if (_fileNameTemplate != value) { _fileNameTemplate = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("FileNameTemplate"); } } }
        public string ModifierScriptFullName { get { return _modifierScriptFullName; } set { if (_modifierScriptFullName != value) { _modifierScriptFullName = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("ModifierScriptFullName"); } } }
        public string ScriptFileFullName { get { return _scriptFileFullName; } set { if (_scriptFileFullName != value) { _scriptFileFullName = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("ScriptFileFullName"); } } }
        public string FieldsFileFullName { get { return _fieldsFileFullName; } set { if (_fieldsFileFullName != value) { _fieldsFileFullName = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("FieldsFileFullName"); } } }
        public string FolderList { get { return _folderList; } set { if (_folderList != value) { _folderList = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("FolderList"); } } }
        public string FolderSearch { get { return _folderSearch; } set { if (_folderSearch != value) { _folderSearch = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("FolderSearch"); } } }
        /// <summary>
        /// Setting the criteria does not validate them. ValidateFolderSearchCriteria must be called
        /// to refresh the error text.
        /// </summary>
        public string FolderSearchCriteria { get { return _folderSearchCriteria; } set { if (_folderSearchCriteria != value) { _folderSearchCriteria = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("FolderSearchCriteria"); } } }
        public string NativeSearch { get { return _nativeSearch; } set { if (_nativeSearch != value) { _nativeSearch = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("NativeSearch"); } } }
        public string NativeSearchCriteria { get { return _nativeSearchCriteria; } set { if (_nativeSearchCriteria != value) { _nativeSearchCriteria = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("NativeSearchCriteria"); } } }
        public string ItemSearch { get { return _itemSearch; } set { if (_itemSearch != value) { _itemSearch = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("ItemSearch"); } } }
        /// <summary>
        /// Like the folder criteria, a change here is checked only when ValidateItemSearchCriteria
        /// runs.
        /// </summary>
        public string ItemSearchCriteria { get { return _itemSearchCriteria; } set { if (_itemSearchCriteria != value) { _itemSearchCriteria = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("ItemSearchCriteria"); } } }
        /// <summary>
        /// The dates are kept as strings. Nothing here parses or checks them, so any text is stored
        /// and saved as given.
        /// </summary>
        public string NativeDate { get { return _nativeDate; } set { if (_nativeDate != value) { _nativeDate = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("NativeDate"); } } }
        public string NativeDateFrom { get { return _nativeDateFrom; } set { if (_nativeDateFrom != value) { _nativeDateFrom = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("NativeDateFrom"); } } }
        public string NativeDateTo { get { return _nativeDateTo; } set { if (_nativeDateTo != value) { _nativeDateTo = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("NativeDateTo"); } } }
        public string SearchListFile { get { return _searchListFile; } set { if (_searchListFile != value) { _searchListFile = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SearchListFile"); } } }
        public string Date { get { return _date; } set { if (_date != value) { _date = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("Date"); } } }
        public string DateFrom { get { return _dateFrom; } set { if (_dateFrom != value) { _dateFrom = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("DateFrom"); } } }
        public string DateTo { get { return _dateTo; } set { if (_dateTo != value) { _dateTo = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("DateTo"); } } }
        /// <summary>
        /// Besides choosing the engine in Session.Run, this flag goes with the source format to
        /// AcceptsNativeFilterSection in the native-filter warning.
        /// </summary>
        public bool SourceHasOutlookOption { get { return _sourceHasOutlookOption; } set { if (_sourceHasOutlookOption != value) { _sourceHasOutlookOption = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SourceHasOutlookOption"); } } }
        public bool SourceMimecastDownload { get { return _sourceMimecastDownload; } set { if (_sourceMimecastDownload != value) { _sourceMimecastDownload = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SourceMimecastDownload"); } } }
        public bool SourceHasNamespace { get { return _sourceHasNamespace; } set { if (_sourceHasNamespace != value) { _sourceHasNamespace = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SourceHasNamespace"); } } }
        public bool SourceHasDelegateAddress { get { return _sourceHasDelegateAddress; } set { if (_sourceHasDelegateAddress != value) { _sourceHasDelegateAddress = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SourceHasDelegateAddress"); } } }
        public bool TargetHasOutlookOption { get { return _targetHasOutlookOption; } set { if (_targetHasOutlookOption != value) { _targetHasOutlookOption = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("TargetHasOutlookOption"); } } }
        public bool TargetHasExcelOption { get { return _targetHasExcelOption; } set { if (_targetHasExcelOption != value) { _targetHasExcelOption = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("TargetHasExcelOption"); } } }
        public bool TargetHasNamespace { get { return _targetHasNamespace; } set { if (_targetHasNamespace != value) { _targetHasNamespace = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("TargetHasNamespace"); } } }
        public bool TargetHasDelegateAddress { get { return _targetHasDelegateAddress; } set { if (_targetHasDelegateAddress != value) { _targetHasDelegateAddress = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("TargetHasDelegateAddress"); } } }
        /// <summary>
        /// Changing this does not refresh ShowTargetFolderPathFormat or EnableAppendMail. Call
        /// Update_ShowTargetFolderPathFormat and UpdateEnableAppendMail after it.
        /// </summary>
        public bool ExportAllToASingleFile { get { return _exportAllToASingleFile; } set { if (_exportAllToASingleFile != value) { _exportAllToASingleFile = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("ExportAllToASingleFile"); } } }
        public bool AllowEmbeddedAttachments { get { return _allowEmbeddedAttachments; } set { if (_allowEmbeddedAttachments != value) { _allowEmbeddedAttachments = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("AllowEmbeddedAttachments"); } } }
        public bool CreateIndex { get { return _createIndex; } set { if (_createIndex != value) { _createIndex = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("CreateIndex"); } } }
        /// <summary>
        /// The setter accepts true even when EnableAppendMail is false. The page binding is what
        /// keeps the box from being ticked then.
        /// </summary>
        public bool AppendMail { get { return _appendMail; } set { if (_appendMail != value) { _appendMail = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("AppendMail"); } } }
        public bool AddMetadataToHeader { get { return _addMetadataToHeader; } set { if (_addMetadataToHeader != value) { _addMetadataToHeader = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("AddMetadataToHeader"); } } }
        public bool MapiOpenRemoteStore { get { return _mapiOpenRemoteStore; } set { if (_mapiOpenRemoteStore != value) { _mapiOpenRemoteStore = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("MapiOpenRemoteStore"); } } }
        public bool RemoveJournalingEnvelope { get { return _removeJournalingEnvelope; } set { if (_removeJournalingEnvelope != value) { _removeJournalingEnvelope = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("RemoveJournalingEnvelope"); } } }
        public bool IncludeHiddenFolders { get { return _includeHiddenFolders; } set { if (_includeHiddenFolders != value) { _includeHiddenFolders = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("IncludeHiddenFolders"); } } }
        public bool IsChecked_ProcessAllFolders { get { return _isChecked_ProcessAllFolders; } set { if (_isChecked_ProcessAllFolders != value) { _isChecked_ProcessAllFolders = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("IsChecked_ProcessAllFolders"); } } }
        public bool IsChecked_SelectInFolderTree { get { return _isChecked_SelectInFolderTree; } set { if (_isChecked_SelectInFolderTree != value) { _isChecked_SelectInFolderTree = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("IsChecked_SelectInFolderTree"); } } }
        public bool IsChecked_FolderSearchQuery { get { return _isChecked_FolderSearchQuery; } set { if (_isChecked_FolderSearchQuery != value) { _isChecked_FolderSearchQuery = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("IsChecked_FolderSearchQuery"); } } }
        public bool IsChecked_ProcessAll { get { return _isChecked_ProcessAll; } set { if (_isChecked_ProcessAll != value) { _isChecked_ProcessAll = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("IsChecked_ProcessAll"); } } }
        /// <summary>
        /// This and IsChecked_NativeSearchQuery do not update the warning themselves;
        /// Update_ShowWarningNativeFilterSection has to run after a change.
        /// </summary>
        public bool IsChecked_NativeDateFilter { get { return _isChecked_NativeDateFilter; } set { if (_isChecked_NativeDateFilter != value) { _isChecked_NativeDateFilter = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("IsChecked_NativeDateFilter"); } } }
        public bool IsChecked_NativeSearchQuery { get { return _isChecked_NativeSearchQuery; } set { if (_isChecked_NativeSearchQuery != value) { _isChecked_NativeSearchQuery = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("IsChecked_NativeSearchQuery"); } } }
        public bool IsChecked_NativeAnyDate { get { return _isChecked_NativeAnyDate; } set { if (_isChecked_NativeAnyDate != value) { _isChecked_NativeAnyDate = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("IsChecked_NativeAnyDate"); } } }
        public bool IsChecked_NativeSpecificDate { get { return _isChecked_NativeSpecificDate; } set { if (_isChecked_NativeSpecificDate != value) { _isChecked_NativeSpecificDate = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("IsChecked_NativeSpecificDate"); } } }
        public bool IsChecked_NativeDateRange { get { return _isChecked_NativeDateRange; } set { if (_isChecked_NativeDateRange != value) { _isChecked_NativeDateRange = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("IsChecked_NativeDateRange"); } } }
        public bool IsChecked_ProcessAllItems { get { return _isChecked_ProcessAllItems; } set { if (_isChecked_ProcessAllItems != value) { _isChecked_ProcessAllItems = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("IsChecked_ProcessAllItems"); } } }
        public bool IsChecked_BasicSearch { get { return _isChecked_BasicSearch; } set { if (_isChecked_BasicSearch != value) { _isChecked_BasicSearch = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("IsChecked_BasicSearch"); } } }
        public bool IsChecked_ItemSearchQuery { get { return _isChecked_ItemSearchQuery; } set { if (_isChecked_ItemSearchQuery != value) { _isChecked_ItemSearchQuery = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("IsChecked_ItemSearchQuery"); } } }
        public bool IsChecked_AnyDate { get { return _isChecked_AnyDate; } set { if (_isChecked_AnyDate != value) { _isChecked_AnyDate = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("IsChecked_AnyDate"); } } }
        public bool IsChecked_SpecificDate { get { return _isChecked_SpecificDate; } set { if (_isChecked_SpecificDate != value) { _isChecked_SpecificDate = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("IsChecked_SpecificDate"); } } }
        public bool IsChecked_DateRange { get { return _isChecked_DateRange; } set { if (_isChecked_DateRange != value) { _isChecked_DateRange = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("IsChecked_DateRange"); } } }
        public bool SkipDuplicates { get { return _skipDuplicates; } set { if (_skipDuplicates != value) { _skipDuplicates = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SkipDuplicates"); } } }
        public bool SkipUnpurged { get { return _skipUnpurged; } set { if (_skipUnpurged != value) { _skipUnpurged = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SkipUnpurged"); } } }
        public bool SaveIncrementalData { get { return _saveIncrementalData; } set { if (_saveIncrementalData != value) { _saveIncrementalData = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SaveIncrementalData"); } } }
        public bool IncrementalProcessing { get { return _incrementalProcessing; } set { if (_incrementalProcessing != value) { _incrementalProcessing = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("IncrementalProcessing"); } } }
        public bool SearchAttachments { get { return _searchAttachments; } set { if (_searchAttachments != value) { _searchAttachments = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SearchAttachments"); } } }
        public bool SearchInContainers { get { return _searchInContainers; } set { if (_searchInContainers != value) { _searchInContainers = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SearchInContainers"); } } }
        public bool SearchFileMetadata { get { return _searchFileMetadata; } set { if (_searchFileMetadata != value) { _searchFileMetadata = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SearchFileMetadata"); } } }
        public bool Tokenization { get { return _tokenization; } set { if (_tokenization != value) { _tokenization = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("Tokenization"); } } }
        public bool SmartCaseDetection { get { return _smartCaseDetection; } set { if (_smartCaseDetection != value) { _smartCaseDetection = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SmartCaseDetection"); } } }
        /// <summary>
        /// Changing the format does not recompute the popups or Show flags. Update_Popups and the
        /// other Update methods read it when called.
        /// </summary>
        public MailFormat SourceMailFormat { get { return _sourceMailFormat; } set { if (_sourceMailFormat != value) { _sourceMailFormat = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("SourceMailFormat"); } } }
        /// <summary>
        /// PreFillTargetSection writes this only when it is MailFormat.None. Both target MAPI list
        /// builds return at once unless it is MailFormat.MAPI.
        /// </summary>
        public MailFormat TargetMailFormat { get { return _targetMailFormat; } set { if (_targetMailFormat != value) { _targetMailFormat = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("TargetMailFormat"); } } }
        public TargetFolderPathFormat TargetFolderPathFormat { get { return _targetFolderPathFormat; } set { if (_targetFolderPathFormat != value) { _targetFolderPathFormat = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("TargetFolderPathFormat"); } } }
        public TargetFileNameFormat TargetFileNameFormat { get { return _targetFileNameFormat; } set { if (_targetFileNameFormat != value) { _targetFileNameFormat = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("TargetFileNameFormat"); } } }
        public LimitPstFileSize LimitPstFileSize { get { return _limitPstFileSize; } set { if (_limitPstFileSize != value) { _limitPstFileSize = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("LimitPstFileSize"); } } }
        public PdfFileStandard PdfFileStandard { get { return _pdfFileStandard; } set { if (_pdfFileStandard != value) { _pdfFileStandard = value; if (CanChange_IsModified_Flag) IsModified = true; NotifyPropertyChanged("PdfFileStandard"); } } }
        /// <summary>
        /// From here down the setters only notify. The labels, Delayed* choices, last locations and
        /// Show/CanShow flags never change IsModified, whatever CanChange_IsModified_Flag holds.
        /// </summary>
        public string SourceMailShortFormat { get { return _sourceMailShortFormat; } set { if (_sourceMailShortFormat != value) { _sourceMailShortFormat = value; NotifyPropertyChanged("SourceMailShortFormat"); } } }
        public string TargetMailShortFormat { get { return _targetMailShortFormat; } set { if (_targetMailShortFormat != value) { _targetMailShortFormat = value; NotifyPropertyChanged("TargetMailShortFormat"); } } }
        public string TargetMailLocationLink { get { return _targetMailLocationLink; } set { if (_targetMailLocationLink != value) { _targetMailLocationLink = value; NotifyPropertyChanged("TargetMailLocationLink"); } } }
        public string TokenizationLabel { get { return _tokenizationLabel; } set { if (_tokenizationLabel != value) { _tokenizationLabel = value; NotifyPropertyChanged("TokenizationLabel"); } } }
        public string CaseDetectionLabel { get { return _caseDetectionLabel; } set { if (_caseDetectionLabel != value) { _caseDetectionLabel = value; NotifyPropertyChanged("CaseDetectionLabel"); } } }
        /// <summary>
        /// Holds the file's source profile until the source profile list is built. It is moved in
        /// and out without marking the settings modified.
        /// </summary>
        public string DelayedSourceMapiProfile { get { return _delayedSourceMapiProfile; } set { if (_delayedSourceMapiProfile != value) { _delayedSourceMapiProfile = value; NotifyPropertyChanged("DelayedSourceMapiProfile"); } } }
        public string DelayedSourceMapiStore { get { return _delayedSourceMapiStore; } set { if (_delayedSourceMapiStore != value) { _delayedSourceMapiStore = value; NotifyPropertyChanged("DelayedSourceMapiStore"); } } }
        public string DelayedSourceNamespace { get { return _delayedSourceNamespace; } set { if (_delayedSourceNamespace != value) { _delayedSourceNamespace = value; NotifyPropertyChanged("DelayedSourceNamespace"); } } }
        /// <summary>
        /// ReloadTargetMapiProfiles copies TargetMapiProfile into this value, unless it is null,
        /// before the list is rebuilt, so the current choice survives the reload.
        /// </summary>
        public string DelayedTargetMapiProfile { get { return _delayedTargetMapiProfile; } set { if (_delayedTargetMapiProfile != value) { _delayedTargetMapiProfile = value; NotifyPropertyChanged("DelayedTargetMapiProfile"); } } }
        public string DelayedTargetMapiStore { get { return _delayedTargetMapiStore; } set { if (_delayedTargetMapiStore != value) { _delayedTargetMapiStore = value; NotifyPropertyChanged("DelayedTargetMapiStore"); } } }
        public string DelayedTargetNamespace { get { return _delayedTargetNamespace; } set { if (_delayedTargetNamespace != value) { _delayedTargetNamespace = value; NotifyPropertyChanged("DelayedTargetNamespace"); } } }
        /// <summary>
        /// Writing any last location stores and notifies only; the session stays as saved.
        /// </summary>
        public string LastSourceMailLocation_DBX { get { return _lastSourceMailLocation_DBX; } set { if (_lastSourceMailLocation_DBX != value) { _lastSourceMailLocation_DBX = value; NotifyPropertyChanged("LastSourceMailLocation_DBX"); } } }
        public string LastSourceMailLocation_DiskImage { get { return _lastSourceMailLocation_DiskImage; } set { if (_lastSourceMailLocation_DiskImage != value) { _lastSourceMailLocation_DiskImage = value; NotifyPropertyChanged("LastSourceMailLocation_DiskImage"); } } }
        public string LastSourceMailLocation_EML { get { return _lastSourceMailLocation_EML; } set { if (_lastSourceMailLocation_EML != value) { _lastSourceMailLocation_EML = value; NotifyPropertyChanged("LastSourceMailLocation_EML"); } } }
        public string LastSourceMailLocation_EMLX { get { return _lastSourceMailLocation_EMLX; } set { if (_lastSourceMailLocation_EMLX != value) { _lastSourceMailLocation_EMLX = value; NotifyPropertyChanged("LastSourceMailLocation_EMLX"); } } }
        public string LastSourceMailLocation_GoogleVault { get { return _lastSourceMailLocation_GoogleVault; } set { if (_lastSourceMailLocation_GoogleVault != value) { _lastSourceMailLocation_GoogleVault = value; NotifyPropertyChanged("LastSourceMailLocation_GoogleVault"); } } }
        public string LastSourceMailLocation_Maildir { get { return _lastSourceMailLocation_Maildir; } set { if (_lastSourceMailLocation_Maildir != value) { _lastSourceMailLocation_Maildir = value; NotifyPropertyChanged("LastSourceMailLocation_Maildir"); } } }
        public string LastSourceMailLocation_Mbox { get { return _lastSourceMailLocation_Mbox; } set { if (_lastSourceMailLocation_Mbox != value) { _lastSourceMailLocation_Mbox = value; NotifyPropertyChanged("LastSourceMailLocation_Mbox"); } } }
        public string LastSourceMailLocation_Mimecast { get { return _lastSourceMailLocation_Mimecast; } set { if (_lastSourceMailLocation_Mimecast != value) { _lastSourceMailLocation_Mimecast = value; NotifyPropertyChanged("LastSourceMailLocation_Mimecast"); } } }
        public string LastSourceMailLocation_Msg { get { return _lastSourceMailLocation_Msg; } set { if (_lastSourceMailLocation_Msg != value) { _lastSourceMailLocation_Msg = value; NotifyPropertyChanged("LastSourceMailLocation_Msg"); } } }
        public string LastSourceMailLocation_OLM { get { return _lastSourceMailLocation_OLM; } set { if (_lastSourceMailLocation_OLM != value) { _lastSourceMailLocation_OLM = value; NotifyPropertyChanged("LastSourceMailLocation_OLM"); } } }
        public string LastSourceMailLocation_OST { get { return _lastSourceMailLocation_OST; } set { if (_lastSourceMailLocation_OST != value) { _lastSourceMailLocation_OST = value; NotifyPropertyChanged("LastSourceMailLocation_OST"); } } }
        public string LastSourceMailLocation_OtherFormat { get { return _lastSourceMailLocation_OtherFormat; } set { if (_lastSourceMailLocation_OtherFormat != value) { _lastSourceMailLocation_OtherFormat = value; NotifyPropertyChanged("LastSourceMailLocation_OtherFormat"); } } }
        public string LastSourceMailLocation_Proofpoint { get { return _lastSourceMailLocation_Proofpoint; } set { if (_lastSourceMailLocation_Proofpoint != value) { _lastSourceMailLocation_Proofpoint = value; NotifyPropertyChanged("LastSourceMailLocation_Proofpoint"); } } }
        public string LastSourceMailLocation_PST { get { return _lastSourceMailLocation_PST; } set { if (_lastSourceMailLocation_PST != value) { _lastSourceMailLocation_PST = value; NotifyPropertyChanged("LastSourceMailLocation_PST"); } } }
        public string LastSourceMailLocation_SeaMonkey { get { return _lastSourceMailLocation_SeaMonkey; } set { if (_lastSourceMailLocation_SeaMonkey != value) { _lastSourceMailLocation_SeaMonkey = value; NotifyPropertyChanged("LastSourceMailLocation_SeaMonkey"); } } }
        public string LastSourceMailLocation_Takeout { get { return _lastSourceMailLocation_Takeout; } set { if (_lastSourceMailLocation_Takeout != value) { _lastSourceMailLocation_Takeout = value; NotifyPropertyChanged("LastSourceMailLocation_Takeout"); } } }
        public string LastSourceMailLocation_Thunderbird { get { return _lastSourceMailLocation_Thunderbird; } set { if (_lastSourceMailLocation_Thunderbird != value) { _lastSourceMailLocation_Thunderbird = value; NotifyPropertyChanged("LastSourceMailLocation_Thunderbird"); } } }
        public string LastTargetMailLocation_CSV { get { return _lastTargetMailLocation_CSV; } set { if (_lastTargetMailLocation_CSV != value) { _lastTargetMailLocation_CSV = value; NotifyPropertyChanged("LastTargetMailLocation_CSV"); } } }
        public string LastTargetMailLocation_EML { get { return _lastTargetMailLocation_EML; } set { if (_lastTargetMailLocation_EML != value) { _lastTargetMailLocation_EML = value; NotifyPropertyChanged("LastTargetMailLocation_EML"); } } }
        public string LastTargetMailLocation_FreeForm { get { return _lastTargetMailLocation_FreeForm; } set { if (_lastTargetMailLocation_FreeForm != value) { _lastTargetMailLocation_FreeForm = value; NotifyPropertyChanged("LastTargetMailLocation_FreeForm"); } } }
        public string LastTargetMailLocation_HTML { get { return _lastTargetMailLocation_HTML; } set { if (_lastTargetMailLocation_HTML != value) { _lastTargetMailLocation_HTML = value; NotifyPropertyChanged("LastTargetMailLocation_HTML"); } } }
        public string LastTargetMailLocation_IMAP { get { return _lastTargetMailLocation_IMAP; } set { if (_lastTargetMailLocation_IMAP != value) { _lastTargetMailLocation_IMAP = value; NotifyPropertyChanged("LastTargetMailLocation_IMAP"); } } }
        public string LastTargetMailLocation_MAPI { get { return _lastTargetMailLocation_MAPI; } set { if (_lastTargetMailLocation_MAPI != value) { _lastTargetMailLocation_MAPI = value; NotifyPropertyChanged("LastTargetMailLocation_MAPI"); } } }
        public string LastTargetMailLocation_Mbox { get { return _lastTargetMailLocation_Mbox; } set { if (_lastTargetMailLocation_Mbox != value) { _lastTargetMailLocation_Mbox = value; NotifyPropertyChanged("LastTargetMailLocation_Mbox"); } } }
        public string LastTargetMailLocation_Msg { get { return _lastTargetMailLocation_Msg; } set { if (_lastTargetMailLocation_Msg != value) { _lastTargetMailLocation_Msg = value; NotifyPropertyChanged("LastTargetMailLocation_Msg"); } } }
        public string LastTargetMailLocation_PDF { get { return _lastTargetMailLocation_PDF; } set { if (_lastTargetMailLocation_PDF != value) { _lastTargetMailLocation_PDF = value; NotifyPropertyChanged("LastTargetMailLocation_PDF"); } } }
        public string LastTargetMailLocation_PlainText { get { return _lastTargetMailLocation_PlainText; } set { if (_lastTargetMailLocation_PlainText != value) { _lastTargetMailLocation_PlainText = value; NotifyPropertyChanged("LastTargetMailLocation_PlainText"); } } }
        public string LastTargetMailLocation_PST { get { return _lastTargetMailLocation_PST; } set { if (_lastTargetMailLocation_PST != value) { _lastTargetMailLocation_PST = value; NotifyPropertyChanged("LastTargetMailLocation_PST"); } } }
        public string LastTargetMailLocation_SeaMonkey { get { return _lastTargetMailLocation_SeaMonkey; } set { if (_lastTargetMailLocation_SeaMonkey != value) { _lastTargetMailLocation_SeaMonkey = value; NotifyPropertyChanged("LastTargetMailLocation_SeaMonkey"); } } }
        public string LastTargetMailLocation_TSV { get { return _lastTargetMailLocation_TSV; } set { if (_lastTargetMailLocation_TSV != value) { _lastTargetMailLocation_TSV = value; NotifyPropertyChanged("LastTargetMailLocation_TSV"); } } }
        public string LastTargetMailLocation_Thunderbird { get { return _lastTargetMailLocation_Thunderbird; } set { if (_lastTargetMailLocation_Thunderbird != value) { _lastTargetMailLocation_Thunderbird = value; NotifyPropertyChanged("LastTargetMailLocation_Thunderbird"); } } }
        public string LastTargetMailLocation_XML { get { return _lastTargetMailLocation_XML; } set { if (_lastTargetMailLocation_XML != value) { _lastTargetMailLocation_XML = value; NotifyPropertyChanged("LastTargetMailLocation_XML"); } } }
        /// <summary>
        /// These flags are written by the Update methods and bound by the page; a value equal to
        /// the current one raises no notification.
        /// </summary>
        public bool ShowAllowEmbeddedAttachments { get { return _showAllowEmbeddedAttachments; } set { if (_showAllowEmbeddedAttachments != value) { _showAllowEmbeddedAttachments = value; NotifyPropertyChanged("ShowAllowEmbeddedAttachments"); } } }
        public bool CanShowAddMetadataToHeader { get { return _canShowAddMetadataToHeader; } set { if (_canShowAddMetadataToHeader != value) { _canShowAddMetadataToHeader = value; NotifyPropertyChanged("CanShowAddMetadataToHeader"); } } }
        public bool ShowMapiOpenRemoteStore { get { return _showMapiOpenRemoteStore; } set { if (_showMapiOpenRemoteStore != value) { _showMapiOpenRemoteStore = value; NotifyPropertyChanged("ShowMapiOpenRemoteStore"); } } }
        public bool ShowRemoveJournalingEnvelope { get { return _showRemoveJournalingEnvelope; } set { if (_showRemoveJournalingEnvelope != value) { _showRemoveJournalingEnvelope = value; NotifyPropertyChanged("ShowRemoveJournalingEnvelope"); } } }
        public bool CanShowModifierScriptSection { get { return _canShowModifierScriptSection; } set { if (_canShowModifierScriptSection != value) { _canShowModifierScriptSection = value; NotifyPropertyChanged("CanShowModifierScriptSection"); } } }
        public bool CanShowItemSearchSection { get { return _canShowItemSearchSection; } set { if (_canShowItemSearchSection != value) { _canShowItemSearchSection = value; NotifyPropertyChanged("CanShowItemSearchSection"); } } }
        public bool ShowIncludeHiddenFolders { get { return _showIncludeHiddenFolders; } set { if (_showIncludeHiddenFolders != value) { _showIncludeHiddenFolders = value; NotifyPropertyChanged("ShowIncludeHiddenFolders"); } } }
        public bool ShowTargetFolderPathFormat { get { return _showTargetFolderPathFormat; } set { if (_showTargetFolderPathFormat != value) { _showTargetFolderPathFormat = value; NotifyPropertyChanged("ShowTargetFolderPathFormat"); } } }
        public bool ShowProcessAllFolders { get { return _showProcessAllFolders; } set { if (_showProcessAllFolders != value) { _showProcessAllFolders = value; NotifyPropertyChanged("ShowProcessAllFolders"); } } }
        public bool ShowSelectInFolderTree { get { return _showSelectInFolderTree; } set { if (_showSelectInFolderTree != value) { _showSelectInFolderTree = value; NotifyPropertyChanged("ShowSelectInFolderTree"); } } }
        public bool ShowFolderSearchQuery { get { return _showFolderSearchQuery; } set { if (_showFolderSearchQuery != value) { _showFolderSearchQuery = value; NotifyPropertyChanged("ShowFolderSearchQuery"); } } }
        public bool ShowNativeSearchQuery { get { return _showNativeSearchQuery; } set { if (_showNativeSearchQuery != value) { _showNativeSearchQuery = value; NotifyPropertyChanged("ShowNativeSearchQuery"); } } }
        public bool ShowNativeFilterSection { get { return _showNativeFilterSection; } set { if (_showNativeFilterSection != value) { _showNativeFilterSection = value; NotifyPropertyChanged("ShowNativeFilterSection"); } } }
        public bool CanShowPythonScriptSection { get { return _canShowPythonScriptSection; } set { if (_canShowPythonScriptSection != value) { _canShowPythonScriptSection = value; NotifyPropertyChanged("CanShowPythonScriptSection"); } } }
        public bool EnableAppendMail { get { return _enableAppendMail; } set { if (_enableAppendMail != value) { _enableAppendMail = value; NotifyPropertyChanged("EnableAppendMail"); } } }
        /// <summary>
        /// Notifies without marking IsModified, so a changed folder tree alone does not make the
        /// session show Unsaved through this setter.
        /// </summary>
        public bool IsSourceFolderTreeModified { get { return _isSourceFolderTreeModified; } set { if (_isSourceFolderTreeModified != value) { _isSourceFolderTreeModified = value; NotifyPropertyChanged("IsSourceFolderTreeModified"); } } }
        /// <summary>
        /// The comparison is by reference. Assigning a different dictionary with the same entries
        /// still notifies, while adding entries to the existing one raises nothing.
        /// </summary>
        public Dictionary<TargetFileNameFormat, string> TargetFileNameFormatDictionary { get { return _targetFileNameFormatDictionary; } set { if (_targetFileNameFormatDictionary != value) { _targetFileNameFormatDictionary = value; NotifyPropertyChanged("TargetFileNameFormatDictionary"); } } }

        #region Notify
        // Lists filled in the background assign the selection through the backing field's owner
        // first; the combobox is told afterwards, once its list holds the value.
        public void Notify_SourceMapiProfile() { NotifyPropertyChanged(nameof(SourceMapiProfile)); }
        /// <summary>
        /// Raises the store's change again without storing or marking modified, for a list that now
        /// holds the selected value.
        /// </summary>
        public void Notify_SourceMapiStore() { NotifyPropertyChanged(nameof(SourceMapiStore)); }
        public void Notify_SourceNamespace() { NotifyPropertyChanged(nameof(SourceNamespace)); }
        /// <summary>
        /// Lets the page refresh the IMAP file binding without a write, so IsModified is left as it
        /// is.
        /// </summary>
        public void Notify_SourceImapFullFileName() { NotifyPropertyChanged(nameof(SourceImapFullFileName)); }
        public void Notify_TargetImapFullFileName() { NotifyPropertyChanged(nameof(TargetImapFullFileName)); }
        /// <summary>
        /// Raises the change by a literal name rather than nameof, so renaming FilterIsOnText would
        /// silently stop this refresh.
        /// </summary>
        public void Notify_FilterIsOnText() { NotifyPropertyChanged("FilterIsOnText"); }
        #endregion

        #region Update
        /// <summary>
        /// Recomputes the session's two popup flags from the current formats. The second argument
        /// to AcceptsPathOrFileName is true for the source and false for the target. The flags
        /// change only when this is called, not when a format changes.
        /// </summary>
        public void Update_Popups()
        {
            _session.ShowSourceFolderOrFilePopup = MailFormatHelper.AcceptsPathOrFileName(SourceMailFormat, true);
            _session.ShowTargetFolderOrFilePopup = MailFormatHelper.AcceptsPathOrFileName(TargetMailFormat, false);
        }

        /// <summary>
        /// For example, a format that accepts both the folder option and the single-file option
        /// shows the folder format only while ExportAllToASingleFile is false. For a format that
        /// does not accept the single-file option, the flag is ignored and the folder format shows
        /// whenever the format accepts it.
        /// </summary>
        public void Update_ShowTargetFolderPathFormat()
        {
            // Writing everything to a single file leaves no folder structure to choose.
            ShowTargetFolderPathFormat = MailFormatHelper.AcceptsTargetFolderOption(TargetMailFormat)
                && !(ExportAllToASingleFile && MailFormatHelper.AcceptsExportToASingleFileOption(TargetMailFormat));
        }

        public void UpdateEnableAppendMail()
        {
            // For example, a target that can append mail gives true with ExportAllToASingleFile
            // off and false with it on. A target that cannot append gives false either way.
            EnableAppendMail = MailFormatHelper.CanAppendMail(TargetMailFormat) && !ExportAllToASingleFile;
        }

        /// <summary>
        /// Warns that a native filter left checked is ignored by a source that has no native filter
        /// section.
        /// </summary>
        public void Update_ShowWarningNativeFilterSection()
        {
            // Computed on the calling thread before dispatching, so the UI-thread lambda only
            // captures the finished bool.
            bool show = !MailFormatHelper.AcceptsNativeFilterSection(SourceMailFormat, SourceHasOutlookOption)
                && (IsChecked_NativeDateFilter || IsChecked_NativeSearchQuery);
            // Any exception from the dispatch is dropped, and the warning keeps its previous
            // visibility.
            try
            {
                // Dispatcher.Invoke runs the lambda synchronously on the UI thread. With no
                // Application.Current, the ?. skips it and nothing changes.
                System.Windows.Application.Current?.Dispatcher.Invoke(new Action(() =>
                {
                    // When the settings page does not exist, no visibility is set. The next call
                    // after the page exists applies the warning.
                    if (_session.MainWindow_VM.SessionSettingsPage != null)
                        _session.MainWindow_VM.SessionSettingsPage.stpWarningNativeFilterSection.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                }));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// A source that is downloaded as an archive (Mimecast, Proofpoint) is converted into a PST
        /// by default: with no target chosen yet, the target section starts as PST at its last
        /// location.
        /// </summary>
        public void PreFillTargetSection()
        {
            // Any target already chosen is left alone, so this only fills a target section that is
            // still MailFormat.None.
            if (TargetMailFormat != MailFormat.None)
                return;
            // With CanChange_IsModified_Flag on, each of these three writes can mark the settings
            // modified, and the first one that changes its value triggers the readiness re-check.
            TargetMailFormat = MailFormat.PST;
            TargetHasOutlookOption = false;
            // A missing remembered PST location leaves an empty path rather than null.
            TargetPstFile = GetLastTargetMailLocationFromFormat(MailFormat.PST) ?? "";
        }
        #endregion

        #region Search criteria validation
        /// <summary>
        /// Runs on request, not on each edit. "FolderScript" tells the console which kind of filter
        /// the criteria are.
        /// </summary>
        public void ValidateFolderSearchCriteria()
        {
            // The returned text replaces any earlier error; "" clears it.
            FolderSearchCriteriaErrorDescription = _ValidateSearchCriteria("FolderScript", FolderSearchCriteria);
        }

        /// <summary>
        /// Same as the folder check with "ItemScript" as the filter type, writing
        /// ItemSearchCriteriaErrorDescription.
        /// </summary>
        public void ValidateItemSearchCriteria()
        {
            ItemSearchCriteriaErrorDescription = _ValidateSearchCriteria("ItemScript", ItemSearchCriteria);
        }

        public void TurnOffFolderSearchCriteriaValidation()
        {
            // Clears the shown error without contacting the console. A later
            // ValidateFolderSearchCriteria can bring it back.
            FolderSearchCriteriaErrorDescription = "";
        }

        public void TurnOffItemSearchCriteriaValidation()
        {
            // Clears only the item error; the folder error is left as it is.
            ItemSearchCriteriaErrorDescription = "";
        }

        /// <summary>
        /// Asks the query console to check the criteria; returns the console's error text, or ""
        /// when the criteria are valid, empty, or the console cannot be started.
        /// </summary>
        private string _ValidateSearchCriteria(string filterType, string criteria)
        {
            // Null, empty or whitespace criteria return "" before any console is started, so an
            // empty query never shows an error.
            if (string.IsNullOrWhiteSpace(criteria))
                return "";
            // Takes the console model from A4MQueryConsoleModel.Get(false), as the session's exit
            // handler does for exit-code text.
            A4MQueryConsoleModel queryConsole = A4MQueryConsoleModel.Get(false);
            // A console that fails to start is treated like valid criteria: "" is returned and no
            // error appears.
            if (!queryConsole.Run())
                return "";
            FilterScriptArgs args = queryConsole.ValidateFilter(filterType, criteria);
            // A null reply or ErrorCode.Ok both count as valid. For example, a reply with
            // ErrorCode Ok and a message still returns "".
            if (args == null || args.ErrorCode == (int)ErrorCode.Ok)
                return "";
            // An error reply with a null message returns "", so the page shows no error text even
            // though the console rejected the criteria.
            return args.ErrorMsg ?? "";
        }
        #endregion
    }
}
