using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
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
        private Session _session;
        private bool _isModified;
        private string _folderSearchCriteriaErrorDescription = "";
        private string _itemSearchCriteriaErrorDescription = "";
        private string _sourceMailLocation;
        private string _sourceZipPassword;
        private string _sourcePstPassword;
        private string _sourceImapFullFileName;
        private string _sourceOAuthTokenFullFileName;
        private string _sourceNamespace;
        private string _sourceDelegateAddress;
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
        private string _targetMapiProfile;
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
        private bool _sourceHasOutlookOption;
        private bool _sourceMimecastDownload;
        private bool _sourceHasNamespace;
        private bool _sourceHasDelegateAddress;
        private bool _targetHasOutlookOption;
        private bool _targetHasExcelOption;
        private bool _targetHasNamespace;
        private bool _targetHasDelegateAddress;
        private bool _exportAllToASingleFile;
        private bool _allowEmbeddedAttachments;
        private bool _createIndex;
        private bool _appendMail;
        private bool _addMetadataToHeader;
        private bool _mapiOpenRemoteStore;
        private bool _removeJournalingEnvelope;
        private bool _includeHiddenFolders;
        private bool _isChecked_ProcessAllFolders;
        private bool _isChecked_SelectInFolderTree;
        private bool _isChecked_FolderSearchQuery;
        private bool _isChecked_ProcessAll;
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
        private MailFormat _targetMailFormat;
        private TargetFolderPathFormat _targetFolderPathFormat;
        private TargetFileNameFormat _targetFileNameFormat;
        private LimitPstFileSize _limitPstFileSize;
        private PdfFileStandard _pdfFileStandard;
        private string _sourceMailShortFormat;
        private string _targetMailShortFormat;
        private string _targetMailLocationLink;
        private string _tokenizationLabel;
        private string _caseDetectionLabel;
        private string _delayedSourceMapiProfile;
        private string _delayedSourceMapiStore;
        private string _delayedSourceNamespace;
        private string _delayedTargetMapiProfile;
        private string _delayedTargetMapiStore;
        private string _delayedTargetNamespace;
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
        private bool _showAllowEmbeddedAttachments;
        private bool _canShowAddMetadataToHeader;
        private bool _showMapiOpenRemoteStore;
        private bool _showRemoveJournalingEnvelope;
        private bool _canShowModifierScriptSection;
        private bool _canShowItemSearchSection;
        private bool _showIncludeHiddenFolders;
        private bool _showTargetFolderPathFormat;
        private bool _showProcessAllFolders;
        private bool _showSelectInFolderTree;
        private bool _showFolderSearchQuery;
        private bool _showNativeSearchQuery;
        private bool _showNativeFilterSection;
        private bool _canShowPythonScriptSection;
        private bool _enableAppendMail;
        private bool _isSourceFolderTreeModified;
        private Dictionary<TargetFileNameFormat, string> _targetFileNameFormatDictionary;

        public SessionSettings(Session session)
        {
            _session = session;
            FilterFolderList = new Stack();
            TargetFileNameFormatDictionary = new Dictionary<TargetFileNameFormat, string>();
        }

        public bool CanChange_IsModified_Flag { get; set; } = true;
        public bool CanChange_IsSourceFolderTreeModified_Flag { get; set; } = true;

        public bool IsModified
        {
            get { return _isModified; }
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

        public string FolderSearchCriteriaErrorDescription { get { return _folderSearchCriteriaErrorDescription; } set { _SetProperty(ref _folderSearchCriteriaErrorDescription, value); } }
        public string ItemSearchCriteriaErrorDescription { get { return _itemSearchCriteriaErrorDescription; } set { _SetProperty(ref _itemSearchCriteriaErrorDescription, value); } }

        public string SourceMailLocation { get { return _sourceMailLocation; } set { _SetSetting(ref _sourceMailLocation, value); } }
        public string SourceZipPassword { get { return _sourceZipPassword; } set { _SetSetting(ref _sourceZipPassword, value); } }
        public string SourcePstPassword { get { return _sourcePstPassword; } set { _SetSetting(ref _sourcePstPassword, value); } }
        public string SourceImapFullFileName { get { return _sourceImapFullFileName; } set { _SetSetting(ref _sourceImapFullFileName, value); } }
        public string SourceOAuthTokenFullFileName { get { return _sourceOAuthTokenFullFileName; } set { _SetSetting(ref _sourceOAuthTokenFullFileName, value); } }
        public string SourceNamespace { get { return _sourceNamespace; } set { _SetSetting(ref _sourceNamespace, value); } }
        public string SourceDelegateAddress { get { return _sourceDelegateAddress; } set { _SetSetting(ref _sourceDelegateAddress, value); } }
        public string SourceMapiProfile { get { return _sourceMapiProfile; } set { _SetSetting(ref _sourceMapiProfile, value); } }
        public string SourceMapiStore { get { return _sourceMapiStore; } set { _SetSetting(ref _sourceMapiStore, value); } }
        public string TargetMailLocation { get { return _targetMailLocation; } set { _SetSetting(ref _targetMailLocation, value); } }
        public string TargetCloudAttachmentLocation { get { return _targetCloudAttachmentLocation; } set { _SetSetting(ref _targetCloudAttachmentLocation, value); } }
        public string TargetPstFile { get { return _targetPstFile; } set { _SetSetting(ref _targetPstFile, value); } }
        public string TargetPstPassword { get { return _targetPstPassword; } set { _SetSetting(ref _targetPstPassword, value); } }
        public string TargetImapFullFileName { get { return _targetImapFullFileName; } set { _SetSetting(ref _targetImapFullFileName, value); } }
        public string TargetOAuthTokenFullFileName { get { return _targetOAuthTokenFullFileName; } set { _SetSetting(ref _targetOAuthTokenFullFileName, value); } }
        public string TargetNamespace { get { return _targetNamespace; } set { _SetSetting(ref _targetNamespace, value); } }
        public string TargetDelegateAddress { get { return _targetDelegateAddress; } set { _SetSetting(ref _targetDelegateAddress, value); } }
        public string TargetMapiProfile { get { return _targetMapiProfile; } set { _SetSetting(ref _targetMapiProfile, value); } }
        public string TargetMapiStore { get { return _targetMapiStore; } set { _SetSetting(ref _targetMapiStore, value); } }
        public string TargetFolderPathTemplate { get { return _targetFolderPathTemplate; } set { _SetSetting(ref _targetFolderPathTemplate, value); } }
        public string FileNameTemplate { get { return _fileNameTemplate; } set { _SetSetting(ref _fileNameTemplate, value); } }
        public string ModifierScriptFullName { get { return _modifierScriptFullName; } set { _SetSetting(ref _modifierScriptFullName, value); } }
        public string ScriptFileFullName { get { return _scriptFileFullName; } set { _SetSetting(ref _scriptFileFullName, value); } }
        public string FieldsFileFullName { get { return _fieldsFileFullName; } set { _SetSetting(ref _fieldsFileFullName, value); } }
        public string FolderList { get { return _folderList; } set { _SetSetting(ref _folderList, value); } }
        public string FolderSearch { get { return _folderSearch; } set { _SetSetting(ref _folderSearch, value); } }
        public string FolderSearchCriteria { get { return _folderSearchCriteria; } set { _SetSetting(ref _folderSearchCriteria, value); } }
        public string NativeSearch { get { return _nativeSearch; } set { _SetSetting(ref _nativeSearch, value); } }
        public string NativeSearchCriteria { get { return _nativeSearchCriteria; } set { _SetSetting(ref _nativeSearchCriteria, value); } }
        public string ItemSearch { get { return _itemSearch; } set { _SetSetting(ref _itemSearch, value); } }
        public string ItemSearchCriteria { get { return _itemSearchCriteria; } set { _SetSetting(ref _itemSearchCriteria, value); } }
        public string NativeDate { get { return _nativeDate; } set { _SetSetting(ref _nativeDate, value); } }
        public string NativeDateFrom { get { return _nativeDateFrom; } set { _SetSetting(ref _nativeDateFrom, value); } }
        public string NativeDateTo { get { return _nativeDateTo; } set { _SetSetting(ref _nativeDateTo, value); } }
        public string SearchListFile { get { return _searchListFile; } set { _SetSetting(ref _searchListFile, value); } }
        public string Date { get { return _date; } set { _SetSetting(ref _date, value); } }
        public string DateFrom { get { return _dateFrom; } set { _SetSetting(ref _dateFrom, value); } }
        public string DateTo { get { return _dateTo; } set { _SetSetting(ref _dateTo, value); } }
        public bool SourceHasOutlookOption { get { return _sourceHasOutlookOption; } set { _SetSetting(ref _sourceHasOutlookOption, value); } }
        public bool SourceMimecastDownload { get { return _sourceMimecastDownload; } set { _SetSetting(ref _sourceMimecastDownload, value); } }
        public bool SourceHasNamespace { get { return _sourceHasNamespace; } set { _SetSetting(ref _sourceHasNamespace, value); } }
        public bool SourceHasDelegateAddress { get { return _sourceHasDelegateAddress; } set { _SetSetting(ref _sourceHasDelegateAddress, value); } }
        public bool TargetHasOutlookOption { get { return _targetHasOutlookOption; } set { _SetSetting(ref _targetHasOutlookOption, value); } }
        public bool TargetHasExcelOption { get { return _targetHasExcelOption; } set { _SetSetting(ref _targetHasExcelOption, value); } }
        public bool TargetHasNamespace { get { return _targetHasNamespace; } set { _SetSetting(ref _targetHasNamespace, value); } }
        public bool TargetHasDelegateAddress { get { return _targetHasDelegateAddress; } set { _SetSetting(ref _targetHasDelegateAddress, value); } }
        public bool ExportAllToASingleFile { get { return _exportAllToASingleFile; } set { _SetSetting(ref _exportAllToASingleFile, value); } }
        public bool AllowEmbeddedAttachments { get { return _allowEmbeddedAttachments; } set { _SetSetting(ref _allowEmbeddedAttachments, value); } }
        public bool CreateIndex { get { return _createIndex; } set { _SetSetting(ref _createIndex, value); } }
        public bool AppendMail { get { return _appendMail; } set { _SetSetting(ref _appendMail, value); } }
        public bool AddMetadataToHeader { get { return _addMetadataToHeader; } set { _SetSetting(ref _addMetadataToHeader, value); } }
        public bool MapiOpenRemoteStore { get { return _mapiOpenRemoteStore; } set { _SetSetting(ref _mapiOpenRemoteStore, value); } }
        public bool RemoveJournalingEnvelope { get { return _removeJournalingEnvelope; } set { _SetSetting(ref _removeJournalingEnvelope, value); } }
        public bool IncludeHiddenFolders { get { return _includeHiddenFolders; } set { _SetSetting(ref _includeHiddenFolders, value); } }
        public bool IsChecked_ProcessAllFolders { get { return _isChecked_ProcessAllFolders; } set { _SetSetting(ref _isChecked_ProcessAllFolders, value); } }
        public bool IsChecked_SelectInFolderTree { get { return _isChecked_SelectInFolderTree; } set { _SetSetting(ref _isChecked_SelectInFolderTree, value); } }
        public bool IsChecked_FolderSearchQuery { get { return _isChecked_FolderSearchQuery; } set { _SetSetting(ref _isChecked_FolderSearchQuery, value); } }
        public bool IsChecked_ProcessAll { get { return _isChecked_ProcessAll; } set { _SetSetting(ref _isChecked_ProcessAll, value); } }
        public bool IsChecked_NativeDateFilter { get { return _isChecked_NativeDateFilter; } set { _SetSetting(ref _isChecked_NativeDateFilter, value); } }
        public bool IsChecked_NativeSearchQuery { get { return _isChecked_NativeSearchQuery; } set { _SetSetting(ref _isChecked_NativeSearchQuery, value); } }
        public bool IsChecked_NativeAnyDate { get { return _isChecked_NativeAnyDate; } set { _SetSetting(ref _isChecked_NativeAnyDate, value); } }
        public bool IsChecked_NativeSpecificDate { get { return _isChecked_NativeSpecificDate; } set { _SetSetting(ref _isChecked_NativeSpecificDate, value); } }
        public bool IsChecked_NativeDateRange { get { return _isChecked_NativeDateRange; } set { _SetSetting(ref _isChecked_NativeDateRange, value); } }
        public bool IsChecked_ProcessAllItems { get { return _isChecked_ProcessAllItems; } set { _SetSetting(ref _isChecked_ProcessAllItems, value); } }
        public bool IsChecked_BasicSearch { get { return _isChecked_BasicSearch; } set { _SetSetting(ref _isChecked_BasicSearch, value); } }
        public bool IsChecked_ItemSearchQuery { get { return _isChecked_ItemSearchQuery; } set { _SetSetting(ref _isChecked_ItemSearchQuery, value); } }
        public bool IsChecked_AnyDate { get { return _isChecked_AnyDate; } set { _SetSetting(ref _isChecked_AnyDate, value); } }
        public bool IsChecked_SpecificDate { get { return _isChecked_SpecificDate; } set { _SetSetting(ref _isChecked_SpecificDate, value); } }
        public bool IsChecked_DateRange { get { return _isChecked_DateRange; } set { _SetSetting(ref _isChecked_DateRange, value); } }
        public bool SkipDuplicates { get { return _skipDuplicates; } set { _SetSetting(ref _skipDuplicates, value); } }
        public bool SkipUnpurged { get { return _skipUnpurged; } set { _SetSetting(ref _skipUnpurged, value); } }
        public bool SaveIncrementalData { get { return _saveIncrementalData; } set { _SetSetting(ref _saveIncrementalData, value); } }
        public bool IncrementalProcessing { get { return _incrementalProcessing; } set { _SetSetting(ref _incrementalProcessing, value); } }
        public bool SearchAttachments { get { return _searchAttachments; } set { _SetSetting(ref _searchAttachments, value); } }
        public bool SearchInContainers { get { return _searchInContainers; } set { _SetSetting(ref _searchInContainers, value); } }
        public bool SearchFileMetadata { get { return _searchFileMetadata; } set { _SetSetting(ref _searchFileMetadata, value); } }
        public bool Tokenization { get { return _tokenization; } set { _SetSetting(ref _tokenization, value); } }
        public bool SmartCaseDetection { get { return _smartCaseDetection; } set { _SetSetting(ref _smartCaseDetection, value); } }
        public MailFormat SourceMailFormat { get { return _sourceMailFormat; } set { _SetSetting(ref _sourceMailFormat, value); } }
        public MailFormat TargetMailFormat { get { return _targetMailFormat; } set { _SetSetting(ref _targetMailFormat, value); } }
        public TargetFolderPathFormat TargetFolderPathFormat { get { return _targetFolderPathFormat; } set { _SetSetting(ref _targetFolderPathFormat, value); } }
        public TargetFileNameFormat TargetFileNameFormat { get { return _targetFileNameFormat; } set { _SetSetting(ref _targetFileNameFormat, value); } }
        public LimitPstFileSize LimitPstFileSize { get { return _limitPstFileSize; } set { _SetSetting(ref _limitPstFileSize, value); } }
        public PdfFileStandard PdfFileStandard { get { return _pdfFileStandard; } set { _SetSetting(ref _pdfFileStandard, value); } }
        public string SourceMailShortFormat { get { return _sourceMailShortFormat; } set { _SetProperty(ref _sourceMailShortFormat, value); } }
        public string TargetMailShortFormat { get { return _targetMailShortFormat; } set { _SetProperty(ref _targetMailShortFormat, value); } }
        public string TargetMailLocationLink { get { return _targetMailLocationLink; } set { _SetProperty(ref _targetMailLocationLink, value); } }
        public string TokenizationLabel { get { return _tokenizationLabel; } set { _SetProperty(ref _tokenizationLabel, value); } }
        public string CaseDetectionLabel { get { return _caseDetectionLabel; } set { _SetProperty(ref _caseDetectionLabel, value); } }
        public string DelayedSourceMapiProfile { get { return _delayedSourceMapiProfile; } set { _SetProperty(ref _delayedSourceMapiProfile, value); } }
        public string DelayedSourceMapiStore { get { return _delayedSourceMapiStore; } set { _SetProperty(ref _delayedSourceMapiStore, value); } }
        public string DelayedSourceNamespace { get { return _delayedSourceNamespace; } set { _SetProperty(ref _delayedSourceNamespace, value); } }
        public string DelayedTargetMapiProfile { get { return _delayedTargetMapiProfile; } set { _SetProperty(ref _delayedTargetMapiProfile, value); } }
        public string DelayedTargetMapiStore { get { return _delayedTargetMapiStore; } set { _SetProperty(ref _delayedTargetMapiStore, value); } }
        public string DelayedTargetNamespace { get { return _delayedTargetNamespace; } set { _SetProperty(ref _delayedTargetNamespace, value); } }
        public string LastSourceMailLocation_DBX { get { return _lastSourceMailLocation_DBX; } set { _SetProperty(ref _lastSourceMailLocation_DBX, value); } }
        public string LastSourceMailLocation_DiskImage { get { return _lastSourceMailLocation_DiskImage; } set { _SetProperty(ref _lastSourceMailLocation_DiskImage, value); } }
        public string LastSourceMailLocation_EML { get { return _lastSourceMailLocation_EML; } set { _SetProperty(ref _lastSourceMailLocation_EML, value); } }
        public string LastSourceMailLocation_EMLX { get { return _lastSourceMailLocation_EMLX; } set { _SetProperty(ref _lastSourceMailLocation_EMLX, value); } }
        public string LastSourceMailLocation_GoogleVault { get { return _lastSourceMailLocation_GoogleVault; } set { _SetProperty(ref _lastSourceMailLocation_GoogleVault, value); } }
        public string LastSourceMailLocation_Maildir { get { return _lastSourceMailLocation_Maildir; } set { _SetProperty(ref _lastSourceMailLocation_Maildir, value); } }
        public string LastSourceMailLocation_Mbox { get { return _lastSourceMailLocation_Mbox; } set { _SetProperty(ref _lastSourceMailLocation_Mbox, value); } }
        public string LastSourceMailLocation_Mimecast { get { return _lastSourceMailLocation_Mimecast; } set { _SetProperty(ref _lastSourceMailLocation_Mimecast, value); } }
        public string LastSourceMailLocation_Msg { get { return _lastSourceMailLocation_Msg; } set { _SetProperty(ref _lastSourceMailLocation_Msg, value); } }
        public string LastSourceMailLocation_OLM { get { return _lastSourceMailLocation_OLM; } set { _SetProperty(ref _lastSourceMailLocation_OLM, value); } }
        public string LastSourceMailLocation_OST { get { return _lastSourceMailLocation_OST; } set { _SetProperty(ref _lastSourceMailLocation_OST, value); } }
        public string LastSourceMailLocation_OtherFormat { get { return _lastSourceMailLocation_OtherFormat; } set { _SetProperty(ref _lastSourceMailLocation_OtherFormat, value); } }
        public string LastSourceMailLocation_Proofpoint { get { return _lastSourceMailLocation_Proofpoint; } set { _SetProperty(ref _lastSourceMailLocation_Proofpoint, value); } }
        public string LastSourceMailLocation_PST { get { return _lastSourceMailLocation_PST; } set { _SetProperty(ref _lastSourceMailLocation_PST, value); } }
        public string LastSourceMailLocation_SeaMonkey { get { return _lastSourceMailLocation_SeaMonkey; } set { _SetProperty(ref _lastSourceMailLocation_SeaMonkey, value); } }
        public string LastSourceMailLocation_Takeout { get { return _lastSourceMailLocation_Takeout; } set { _SetProperty(ref _lastSourceMailLocation_Takeout, value); } }
        public string LastSourceMailLocation_Thunderbird { get { return _lastSourceMailLocation_Thunderbird; } set { _SetProperty(ref _lastSourceMailLocation_Thunderbird, value); } }
        public string LastTargetMailLocation_CSV { get { return _lastTargetMailLocation_CSV; } set { _SetProperty(ref _lastTargetMailLocation_CSV, value); } }
        public string LastTargetMailLocation_EML { get { return _lastTargetMailLocation_EML; } set { _SetProperty(ref _lastTargetMailLocation_EML, value); } }
        public string LastTargetMailLocation_FreeForm { get { return _lastTargetMailLocation_FreeForm; } set { _SetProperty(ref _lastTargetMailLocation_FreeForm, value); } }
        public string LastTargetMailLocation_HTML { get { return _lastTargetMailLocation_HTML; } set { _SetProperty(ref _lastTargetMailLocation_HTML, value); } }
        public string LastTargetMailLocation_IMAP { get { return _lastTargetMailLocation_IMAP; } set { _SetProperty(ref _lastTargetMailLocation_IMAP, value); } }
        public string LastTargetMailLocation_MAPI { get { return _lastTargetMailLocation_MAPI; } set { _SetProperty(ref _lastTargetMailLocation_MAPI, value); } }
        public string LastTargetMailLocation_Mbox { get { return _lastTargetMailLocation_Mbox; } set { _SetProperty(ref _lastTargetMailLocation_Mbox, value); } }
        public string LastTargetMailLocation_Msg { get { return _lastTargetMailLocation_Msg; } set { _SetProperty(ref _lastTargetMailLocation_Msg, value); } }
        public string LastTargetMailLocation_PDF { get { return _lastTargetMailLocation_PDF; } set { _SetProperty(ref _lastTargetMailLocation_PDF, value); } }
        public string LastTargetMailLocation_PlainText { get { return _lastTargetMailLocation_PlainText; } set { _SetProperty(ref _lastTargetMailLocation_PlainText, value); } }
        public string LastTargetMailLocation_PST { get { return _lastTargetMailLocation_PST; } set { _SetProperty(ref _lastTargetMailLocation_PST, value); } }
        public string LastTargetMailLocation_SeaMonkey { get { return _lastTargetMailLocation_SeaMonkey; } set { _SetProperty(ref _lastTargetMailLocation_SeaMonkey, value); } }
        public string LastTargetMailLocation_TSV { get { return _lastTargetMailLocation_TSV; } set { _SetProperty(ref _lastTargetMailLocation_TSV, value); } }
        public string LastTargetMailLocation_Thunderbird { get { return _lastTargetMailLocation_Thunderbird; } set { _SetProperty(ref _lastTargetMailLocation_Thunderbird, value); } }
        public string LastTargetMailLocation_XML { get { return _lastTargetMailLocation_XML; } set { _SetProperty(ref _lastTargetMailLocation_XML, value); } }
        public bool ShowAllowEmbeddedAttachments { get { return _showAllowEmbeddedAttachments; } set { _SetProperty(ref _showAllowEmbeddedAttachments, value); } }
        public bool CanShowAddMetadataToHeader { get { return _canShowAddMetadataToHeader; } set { _SetProperty(ref _canShowAddMetadataToHeader, value); } }
        public bool ShowMapiOpenRemoteStore { get { return _showMapiOpenRemoteStore; } set { _SetProperty(ref _showMapiOpenRemoteStore, value); } }
        public bool ShowRemoveJournalingEnvelope { get { return _showRemoveJournalingEnvelope; } set { _SetProperty(ref _showRemoveJournalingEnvelope, value); } }
        public bool CanShowModifierScriptSection { get { return _canShowModifierScriptSection; } set { _SetProperty(ref _canShowModifierScriptSection, value); } }
        public bool CanShowItemSearchSection { get { return _canShowItemSearchSection; } set { _SetProperty(ref _canShowItemSearchSection, value); } }
        public bool ShowIncludeHiddenFolders { get { return _showIncludeHiddenFolders; } set { _SetProperty(ref _showIncludeHiddenFolders, value); } }
        public bool ShowTargetFolderPathFormat { get { return _showTargetFolderPathFormat; } set { _SetProperty(ref _showTargetFolderPathFormat, value); } }
        public bool ShowProcessAllFolders { get { return _showProcessAllFolders; } set { _SetProperty(ref _showProcessAllFolders, value); } }
        public bool ShowSelectInFolderTree { get { return _showSelectInFolderTree; } set { _SetProperty(ref _showSelectInFolderTree, value); } }
        public bool ShowFolderSearchQuery { get { return _showFolderSearchQuery; } set { _SetProperty(ref _showFolderSearchQuery, value); } }
        public bool ShowNativeSearchQuery { get { return _showNativeSearchQuery; } set { _SetProperty(ref _showNativeSearchQuery, value); } }
        public bool ShowNativeFilterSection { get { return _showNativeFilterSection; } set { _SetProperty(ref _showNativeFilterSection, value); } }
        public bool CanShowPythonScriptSection { get { return _canShowPythonScriptSection; } set { _SetProperty(ref _canShowPythonScriptSection, value); } }
        public bool EnableAppendMail { get { return _enableAppendMail; } set { _SetProperty(ref _enableAppendMail, value); } }
        public bool IsSourceFolderTreeModified { get { return _isSourceFolderTreeModified; } set { _SetProperty(ref _isSourceFolderTreeModified, value); } }
        public Dictionary<TargetFileNameFormat, string> TargetFileNameFormatDictionary { get { return _targetFileNameFormatDictionary; } set { _SetProperty(ref _targetFileNameFormatDictionary, value); } }


        private void _SetSetting<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            if (CanChange_IsModified_Flag)
                IsModified = true;
            NotifyPropertyChanged(propertyName);
        }

        private void _SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            NotifyPropertyChanged(propertyName);
        }

        #region Notify
        // Lists filled in the background assign the selection through the backing field's owner
        // first; the combobox is told afterwards, once its list holds the value.
        public void Notify_SourceMapiProfile() { NotifyPropertyChanged(nameof(SourceMapiProfile)); }
        public void Notify_SourceMapiStore() { NotifyPropertyChanged(nameof(SourceMapiStore)); }
        public void Notify_SourceNamespace() { NotifyPropertyChanged(nameof(SourceNamespace)); }
        public void Notify_SourceImapFullFileName() { NotifyPropertyChanged(nameof(SourceImapFullFileName)); }
        public void Notify_TargetImapFullFileName() { NotifyPropertyChanged(nameof(TargetImapFullFileName)); }
        public void Notify_FilterIsOnText() { NotifyPropertyChanged("FilterIsOnText"); }
        #endregion

        #region Update
        public void Update_Popups()
        {
            _session.ShowSourceFolderOrFilePopup = MailFormatHelper.AcceptsPathOrFileName(SourceMailFormat, true);
            _session.ShowTargetFolderOrFilePopup = MailFormatHelper.AcceptsPathOrFileName(TargetMailFormat, false);
        }

        public void Update_ShowTargetFolderPathFormat()
        {
            // Writing everything to a single file leaves no folder structure to choose.
            ShowTargetFolderPathFormat = MailFormatHelper.AcceptsTargetFolderOption(TargetMailFormat)
                && !(ExportAllToASingleFile && MailFormatHelper.AcceptsExportToASingleFileOption(TargetMailFormat));
        }

        public void UpdateEnableAppendMail()
        {
            EnableAppendMail = MailFormatHelper.CanAppendMail(TargetMailFormat) && !ExportAllToASingleFile;
        }

        /// <summary>
        /// Warns that a native filter left checked is ignored by a source that has no native filter
        /// section.
        /// </summary>
        public void Update_ShowWarningNativeFilterSection()
        {
            bool show = !MailFormatHelper.AcceptsNativeFilterSection(SourceMailFormat, SourceHasOutlookOption)
                && (IsChecked_NativeDateFilter || IsChecked_NativeSearchQuery);
            try
            {
                System.Windows.Application.Current?.Dispatcher.Invoke(new Action(() =>
                {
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
            if (TargetMailFormat != MailFormat.None)
                return;
            TargetMailFormat = MailFormat.PST;
            TargetHasOutlookOption = false;
            TargetPstFile = GetLastTargetMailLocationFromFormat(MailFormat.PST) ?? "";
        }
        #endregion

        #region Search criteria validation
        public void ValidateFolderSearchCriteria()
        {
            FolderSearchCriteriaErrorDescription = _ValidateSearchCriteria("FolderScript", FolderSearchCriteria);
        }

        public void ValidateItemSearchCriteria()
        {
            ItemSearchCriteriaErrorDescription = _ValidateSearchCriteria("ItemScript", ItemSearchCriteria);
        }

        public void TurnOffFolderSearchCriteriaValidation()
        {
            FolderSearchCriteriaErrorDescription = "";
        }

        public void TurnOffItemSearchCriteriaValidation()
        {
            ItemSearchCriteriaErrorDescription = "";
        }

        /// <summary>
        /// Asks the query console to check the criteria; returns the console's error text, or ""
        /// when the criteria are valid, empty, or the console cannot be started.
        /// </summary>
        private string _ValidateSearchCriteria(string filterType, string criteria)
        {
            if (string.IsNullOrWhiteSpace(criteria))
                return "";
            A4MQueryConsoleModel queryConsole = A4MQueryConsoleModel.Get(false);
            if (!queryConsole.Run())
                return "";
            FilterScriptArgs args = queryConsole.ValidateFilter(filterType, criteria);
            if (args == null || args.ErrorCode == (int)ErrorCode.Ok)
                return "";
            return args.ErrorMsg ?? "";
        }
        #endregion
    }
}
