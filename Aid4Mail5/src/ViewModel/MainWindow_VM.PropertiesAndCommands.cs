/*
 * Holds MainWindow_VM's bindable flags and the commands behind the menus, pages and session list.
 * _ShowIntroPage swaps intro pages inside the intro page's own frame. _LoadOverviewPage fills
 * MainPage's overview frame and records the page, with the selected session, in Navigator unless
 * LoadMainSubPageState is replaying a recorded state. Licence answers from the query console pass
 * through _LoadLicenseAnswer and _PrepareUIAccordingToLicense, which choose between the intro
 * pages and the main page. Project and session commands change Project and then call
 * UpdateMainSessionFlags, which recomputes the Has… flags and, through UpdateUI_SessionsItems,
 * whether each session menu is shown and enabled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Aid4Mail5.Interfaces;
using Aid4Mail5.Model;
using Aid4Mail5.Tools;
using Aid4Mail5.View;
using MVVM;

namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// The part of MainWindow_VM that holds its bindable properties, navigation between pages, the
    /// project and session commands and the licence activation.
    /// </summary>
    public partial class MainWindow_VM : Base_VM, INavigatorObserver
    {
        private static MainWindow_VM _MainWindow_VM;

        private readonly object _lockProgressLog = new object();
        private readonly object _lockErrorLog = new object();

        /// <summary>
        /// Backing fields of the home page message flags below. OpenProject and CreateProject set
        /// these flags in some cases instead of showing a message box.
        /// </summary>
        private bool _showMsgInvalidLastProject;
        private bool _showMsgLastProjectNotFound;
        private bool _showMsgActivationSuccessful;
        private bool _showMsgTestEdition;
        private bool _showMsgNewProjectCreated;

        /// <summary>
        /// A dispatcher timer that carries the session its tick works on.
        /// </summary>
        public class DispatcherTimer : System.Windows.Threading.DispatcherTimer
        {
            /// <summary>
            /// Inside MainWindow_VM the name DispatcherTimer refers to this nested type, so the WPF
            /// timer has to be named in full. The constructor only passes the priority and
            /// dispatcher on.
            /// </summary>
            public DispatcherTimer(DispatcherPriority priority, Dispatcher dispatcher) : base(priority, dispatcher)
            {
            }

            /// <summary>
            /// A plain property. The timer does nothing with it by itself.
            /// </summary>
            public Session Session { get; set; }
        }

        #region Properties
        public bool KeyFoundOnStartup { get; private set; }
        public bool FreshInstall { get; private set; }
        public bool DefaultProjectFoundOnStartup { get; private set; }
        /// <summary>
        /// True only while Project.Open runs inside OpenProject.
        /// </summary>
        public bool IsLoadingProject { get; private set; }
        public Palette Palette { get; private set; }

        /// <summary>
        /// False when no project is open. DeleteSelectedSession uses it as a guard, so that method
        /// never removes the last session.
        /// </summary>
        public bool HasTwoOrMoreSessions
        {
            get { return Project != null && Project.Sessions.Count >= 2; }
        }

        /// <summary>
        /// Like the other flag properties below, the setter raises PropertyChanged only when the
        /// value actually changes. The repeated assignments made by UpdateUI_SessionsItems
        /// therefore cause no needless binding refresh.
        /// </summary>
        public bool ShowMsgInvalidLastProject
        {
            get { return _showMsgInvalidLastProject; }
            set { if (_showMsgInvalidLastProject != value) { _showMsgInvalidLastProject = value; NotifyPropertyChanged("ShowMsgInvalidLastProject"); } }
        }

        /// <summary>
        /// OpenProject sets this when the folder of the last project is gone.
        /// </summary>
        public bool ShowMsgLastProjectNotFound
        {
            get { return _showMsgLastProjectNotFound; }
            set { if (_showMsgLastProjectNotFound != value) { _showMsgLastProjectNotFound = value; NotifyPropertyChanged("ShowMsgLastProjectNotFound"); } }
        }

        /// <summary>
        /// LoadMainPage sets this from its argument, and _LoadLicenseAnswer sets it after an
        /// activation made outside the intro pages.
        /// </summary>
        public bool ShowMsgActivationSuccessful
        {
            get { return _showMsgActivationSuccessful; }
            set { if (_showMsgActivationSuccessful != value) { _showMsgActivationSuccessful = value; NotifyPropertyChanged("ShowMsgActivationSuccessful"); } }
        }

        public bool ShowMsgTestEdition
        {
            get { return _showMsgTestEdition; }
            set { if (_showMsgTestEdition != value) { _showMsgTestEdition = value; NotifyPropertyChanged("ShowMsgTestEdition"); } }
        }

        /// <summary>
        /// CreateProject sets this only when it actually created a folder.
        /// </summary>
        public bool ShowMsgNewProjectCreated
        {
            get { return _showMsgNewProjectCreated; }
            set { if (_showMsgNewProjectCreated != value) { _showMsgNewProjectCreated = value; NotifyPropertyChanged("ShowMsgNewProjectCreated"); } }
        }

        /// <summary>
        /// Unlike the properties around it, this one raises no change notification.
        /// </summary>
        public bool Is64BitOS
        {
            get { return _is64BitOS; }
            set { _is64BitOS = value; }
        }

        /// <summary>
        /// The setter notifies only when a different collection instance is assigned.
        /// </summary>
        public LogCollection ProgressLogLines
        {
            get { return _progressLogLines; }
            set { if (_progressLogLines != value) { _progressLogLines = value; NotifyPropertyChanged("ProgressLogLines"); } }
        }

        public LogCollection ErrorLogLines
        {
            get { return _errorLogLines; }
            set { if (_errorLogLines != value) { _errorLogLines = value; NotifyPropertyChanged("ErrorLogLines"); } }
        }

        public bool ShowProcessingProgressBar
        {
            get { return _showProcessingProgressBar; }
            set { if (_showProcessingProgressBar != value) { _showProcessingProgressBar = value; NotifyPropertyChanged("ShowProcessingProgressBar"); } }
        }

        public int ProcessingProgress
        {
            get { return _processingProgress; }
            set { if (_processingProgress != value) { _processingProgress = value; NotifyPropertyChanged("ProcessingProgress"); } }
        }

        public double ProcessingProgressPanelOpacity
        {
            get { return _processingProgressPanelOpacity; }
            set { if (_processingProgressPanelOpacity != value) { _processingProgressPanelOpacity = value; NotifyPropertyChanged("ProcessingProgressPanelOpacity"); } }
        }

        public int ProcessingProgressPanelBorderThickness
        {
            get { return _processingProgressPanelBorderThickness; }
            set { if (_processingProgressPanelBorderThickness != value) { _processingProgressPanelBorderThickness = value; NotifyPropertyChanged("ProcessingProgressPanelBorderThickness"); } }
        }

        /// <summary>
        /// ShowSessionList sets this to the same text as the session list menu item.
        /// </summary>
        public string Btn_ShowSessionList_Caption
        {
            get { return _btn_ShowSessionList_Caption; }
            set { if (_btn_ShowSessionList_Caption != value) { _btn_ShowSessionList_Caption = value; NotifyPropertyChanged("Btn_ShowSessionList_Caption"); } }
        }

        public string OpenCloseSearchBoxFolderAssistantText
        {
            get { return _openCloseSearchBoxFolderAssistantText; }
            set { if (_openCloseSearchBoxFolderAssistantText != value) { _openCloseSearchBoxFolderAssistantText = value; NotifyPropertyChanged("OpenCloseSearchBoxFolderAssistantText"); } }
        }

        public string OpenCloseSearchBoxItemAssistantText
        {
            get { return _openCloseSearchBoxItemAssistantText; }
            set { if (_openCloseSearchBoxItemAssistantText != value) { _openCloseSearchBoxItemAssistantText = value; NotifyPropertyChanged("OpenCloseSearchBoxItemAssistantText"); } }
        }

        public bool ShowStartMenu
        {
            get { return _showStartMenu; }
            set { if (_showStartMenu != value) { _showStartMenu = value; NotifyPropertyChanged("ShowStartMenu"); } }
        }

        public bool ShowStandardMenu
        {
            get { return _showStandardMenu; }
            set { if (_showStandardMenu != value) { _showStandardMenu = value; NotifyPropertyChanged("ShowStandardMenu"); } }
        }

        /// <summary>
        /// _PrepareUIAccordingToLicense sets this to true whatever the licence answer is.
        /// </summary>
        public bool ShowCreateLicenseSignatureMenuItem
        {
            get { return _showCreateLicenseSignatureMenuItem; }
            set { if (_showCreateLicenseSignatureMenuItem != value) { _showCreateLicenseSignatureMenuItem = value; NotifyPropertyChanged("ShowCreateLicenseSignatureMenuItem"); } }
        }

        /// <summary>
        /// Mirrors isLicensed in _PrepareUIAccordingToLicense. _LoadLicenseAnswer reads it back to
        /// decide whether to leave the intro pages.
        /// </summary>
        public bool ShowSkipButton
        {
            get { return _showSkipButton; }
            set { if (_showSkipButton != value) { _showSkipButton = value; NotifyPropertyChanged("ShowSkipButton"); } }
        }

        public bool ShowStatusSessionColumn
        {
            get { return _showStatusSessionColumn; }
            set { if (_showStatusSessionColumn != value) { _showStatusSessionColumn = value; NotifyPropertyChanged("ShowStatusSessionColumn"); } }
        }

        /// <summary>
        /// _PrepareUIAccordingToLicense always sets ShowProxySettings to true, while
        /// ShowMSOutlookInfo follows App.IsOutlookInstalled.
        /// </summary>
        public bool ShowProxySettings
        {
            get { return _showProxySettings; }
            set { if (_showProxySettings != value) { _showProxySettings = value; NotifyPropertyChanged("ShowProxySettings"); } }
        }

        public bool ShowMSOutlookInfo
        {
            get { return _showMSOutlookInfo; }
            set { if (_showMSOutlookInfo != value) { _showMSOutlookInfo = value; NotifyPropertyChanged("ShowMSOutlookInfo"); } }
        }

        /// <summary>
        /// UpdateUI_SessionsItems sets EnableNewProjectMenu, EnableOpenProjectMenu and
        /// EnableRecentProjectsMenu together, and all three go off while any session is active.
        /// </summary>
        public bool EnableNewProjectMenu
        {
            get { return _enableNewProjectMenu; }
            set { if (_enableNewProjectMenu != value) { _enableNewProjectMenu = value; NotifyPropertyChanged("EnableNewProjectMenu"); } }
        }

        public bool EnableOpenProjectMenu
        {
            get { return _enableOpenProjectMenu; }
            set { if (_enableOpenProjectMenu != value) { _enableOpenProjectMenu = value; NotifyPropertyChanged("EnableOpenProjectMenu"); } }
        }

        /// <summary>
        /// In UpdateUI_SessionsItems the save, session settings and project settings menus follow
        /// HasProjectOpened.
        /// </summary>
        public bool ShowSaveProjectMenu
        {
            get { return _showSaveProjectMenu; }
            set { if (_showSaveProjectMenu != value) { _showSaveProjectMenu = value; NotifyPropertyChanged("ShowSaveProjectMenu"); } }
        }

        public bool EnableSaveProjectMenu
        {
            get { return _enableSaveProjectMenu; }
            set { if (_enableSaveProjectMenu != value) { _enableSaveProjectMenu = value; NotifyPropertyChanged("EnableSaveProjectMenu"); } }
        }

        public bool EnableRecentProjectsMenu
        {
            get { return _enableRecentProjectsMenu; }
            set { if (_enableRecentProjectsMenu != value) { _enableRecentProjectsMenu = value; NotifyPropertyChanged("EnableRecentProjectsMenu"); } }
        }

        public bool EnableSessionSettingsMenu
        {
            get { return _enableSessionSettingsMenu; }
            set { if (_enableSessionSettingsMenu != value) { _enableSessionSettingsMenu = value; NotifyPropertyChanged("EnableSessionSettingsMenu"); } }
        }

        public bool EnableProjectSettingsMenu
        {
            get { return _enableProjectSettingsMenu; }
            set { if (_enableProjectSettingsMenu != value) { _enableProjectSettingsMenu = value; NotifyPropertyChanged("EnableProjectSettingsMenu"); } }
        }

        public bool EnableAid4MailSettingsMenu
        {
            get { return _enableAid4MailSettingsMenu; }
            set { if (_enableAid4MailSettingsMenu != value) { _enableAid4MailSettingsMenu = value; NotifyPropertyChanged("EnableAid4MailSettingsMenu"); } }
        }

        public bool EnableProxySettingsMenu
        {
            get { return _enableProxySettingsMenu; }
            set { if (_enableProxySettingsMenu != value) { _enableProxySettingsMenu = value; NotifyPropertyChanged("EnableProxySettingsMenu"); } }
        }

        /// <summary>
        /// Each Show* flag decides whether a session command appears at all, and each Enable* flag
        /// whether it can be used. UpdateUI_SessionsItems recomputes both kinds.
        /// </summary>
        public bool ShowAddMenu
        {
            get { return _showAddMenu; }
            set { if (_showAddMenu != value) { _showAddMenu = value; NotifyPropertyChanged("ShowAddMenu"); } }
        }

        public bool EnableAddMenu
        {
            get { return _enableAddMenu; }
            set { if (_enableAddMenu != value) { _enableAddMenu = value; NotifyPropertyChanged("EnableAddMenu"); } }
        }

        public bool ShowDuplicateMenu
        {
            get { return _showDuplicateMenu; }
            set { if (_showDuplicateMenu != value) { _showDuplicateMenu = value; NotifyPropertyChanged("ShowDuplicateMenu"); } }
        }

        public bool EnableDuplicateMenu
        {
            get { return _enableDuplicateMenu; }
            set { if (_enableDuplicateMenu != value) { _enableDuplicateMenu = value; NotifyPropertyChanged("EnableDuplicateMenu"); } }
        }

        public bool ShowDeleteMenu
        {
            get { return _showDeleteMenu; }
            set { if (_showDeleteMenu != value) { _showDeleteMenu = value; NotifyPropertyChanged("ShowDeleteMenu"); } }
        }

        public bool EnableDeleteMenu
        {
            get { return _enableDeleteMenu; }
            set { if (_enableDeleteMenu != value) { _enableDeleteMenu = value; NotifyPropertyChanged("EnableDeleteMenu"); } }
        }

        public bool ShowResetMenu
        {
            get { return _showResetMenu; }
            set { if (_showResetMenu != value) { _showResetMenu = value; NotifyPropertyChanged("ShowResetMenu"); } }
        }

        public bool EnableResetMenu
        {
            get { return _enableResetMenu; }
            set { if (_enableResetMenu != value) { _enableResetMenu = value; NotifyPropertyChanged("EnableResetMenu"); } }
        }

        /// <summary>
        /// Resume all and Pause all have no Enable flags. They are simply shown only when there is
        /// something to resume or pause.
        /// </summary>
        public bool ShowRunAllMenu
        {
            get { return _showRunAllMenu; }
            set { if (_showRunAllMenu != value) { _showRunAllMenu = value; NotifyPropertyChanged("ShowRunAllMenu"); } }
        }

        public bool EnableRunAllMenu
        {
            get { return _enableRunAllMenu; }
            set { if (_enableRunAllMenu != value) { _enableRunAllMenu = value; NotifyPropertyChanged("EnableRunAllMenu"); } }
        }

        public bool ShowResumeAllMenu
        {
            get { return _showResumeAllMenu; }
            set { if (_showResumeAllMenu != value) { _showResumeAllMenu = value; NotifyPropertyChanged("ShowResumeAllMenu"); } }
        }

        public bool ShowPauseAllMenu
        {
            get { return _showPauseAllMenu; }
            set { if (_showPauseAllMenu != value) { _showPauseAllMenu = value; NotifyPropertyChanged("ShowPauseAllMenu"); } }
        }

        public bool ShowStopAllMenu
        {
            get { return _showStopAllMenu; }
            set { if (_showStopAllMenu != value) { _showStopAllMenu = value; NotifyPropertyChanged("ShowStopAllMenu"); } }
        }

        public bool EnableStopAllMenu
        {
            get { return _enableStopAllMenu; }
            set { if (_enableStopAllMenu != value) { _enableStopAllMenu = value; NotifyPropertyChanged("EnableStopAllMenu"); } }
        }

        public bool ShowSelectSessionMenu
        {
            get { return _showSelectSessionMenu; }
            set { if (_showSelectSessionMenu != value) { _showSelectSessionMenu = value; NotifyPropertyChanged("ShowSelectSessionMenu"); } }
        }

        public bool ShowSessionMoveMenu
        {
            get { return _showSessionMoveMenu; }
            set { if (_showSessionMoveMenu != value) { _showSessionMoveMenu = value; NotifyPropertyChanged("ShowSessionMoveMenu"); } }
        }

        public bool IsZoomOutEnabled
        {
            get { return _isZoomOutEnabled; }
            set { if (_isZoomOutEnabled != value) { _isZoomOutEnabled = value; NotifyPropertyChanged("IsZoomOutEnabled"); } }
        }

        public bool IsZoomInEnabled
        {
            get { return _isZoomInEnabled; }
            set { if (_isZoomInEnabled != value) { _isZoomInEnabled = value; NotifyPropertyChanged("IsZoomInEnabled"); } }
        }

        /// <summary>
        /// The INavigatorObserver callbacks below set these two flags.
        /// </summary>
        public bool IsBackwardNavEnabled
        {
            get { return _isBackwardNavEnabled; }
            set { if (_isBackwardNavEnabled != value) { _isBackwardNavEnabled = value; NotifyPropertyChanged("IsBackwardNavEnabled"); } }
        }

        public bool IsForwardNavEnabled
        {
            get { return _isForwardNavEnabled; }
            set { if (_isForwardNavEnabled != value) { _isForwardNavEnabled = value; NotifyPropertyChanged("IsForwardNavEnabled"); } }
        }

        public bool AreSessionListNavButtonsEnabled
        {
            get { return _areSessionListNavButtonsEnabled; }
            set { if (_areSessionListNavButtonsEnabled != value) { _areSessionListNavButtonsEnabled = value; NotifyPropertyChanged("AreSessionListNavButtonsEnabled"); } }
        }

        /// <summary>
        /// SelectPreviousSession and SelectNextSession read these as guards.
        /// </summary>
        public bool IsNavToPreviousSessionEnabled
        {
            get { return _isNavToPreviousSessionEnabled; }
            set { if (_isNavToPreviousSessionEnabled != value) { _isNavToPreviousSessionEnabled = value; NotifyPropertyChanged("IsNavToPreviousSessionEnabled"); } }
        }

        public bool IsNavToNextSessionEnabled
        {
            get { return _isNavToNextSessionEnabled; }
            set { if (_isNavToNextSessionEnabled != value) { _isNavToNextSessionEnabled = value; NotifyPropertyChanged("IsNavToNextSessionEnabled"); } }
        }

        public int CleaningUpPanelZIndex
        {
            get { return _cleaningUpPanelZIndex; }
            set { if (_cleaningUpPanelZIndex != value) { _cleaningUpPanelZIndex = value; NotifyPropertyChanged("CleaningUpPanelZIndex"); } }
        }

        public bool CleaningUpEnable
        {
            get { return _cleaningUpEnable; }
            set { if (_cleaningUpEnable != value) { _cleaningUpEnable = value; NotifyPropertyChanged("CleaningUpEnable"); } }
        }

        /// <summary>
        /// Page-selected flags. ApplyAppAndProjectSettings reads the Aid4Mail and project ones to
        /// know which settings page is being left.
        /// </summary>
        public bool IsActivationLicense_IntroPageSelected
        {
            get { return _isActivationLicense_IntroPageSelected; }
            set { if (_isActivationLicense_IntroPageSelected != value) { _isActivationLicense_IntroPageSelected = value; NotifyPropertyChanged("IsActivationLicense_IntroPageSelected"); } }
        }

        public bool IsActivationLicensePage_Selected
        {
            get { return _isActivationLicensePage_Selected; }
            set { if (_isActivationLicensePage_Selected != value) { _isActivationLicensePage_Selected = value; NotifyPropertyChanged("IsActivationLicensePage_Selected"); } }
        }

        public bool IsProxySettingsPageSelected
        {
            get { return _isProxySettingsPageSelected; }
            set { if (_isProxySettingsPageSelected != value) { _isProxySettingsPageSelected = value; NotifyPropertyChanged("IsProxySettingsPageSelected"); } }
        }

        public bool IsProxySettingsHttpPage_Selected
        {
            get { return _isProxySettingsHttpPage_Selected; }
            set { if (_isProxySettingsHttpPage_Selected != value) { _isProxySettingsHttpPage_Selected = value; NotifyPropertyChanged("IsProxySettingsHttpPage_Selected"); } }
        }

        public bool IsProxySettingsImapPage_Selected
        {
            get { return _isProxySettingsImapPage_Selected; }
            set { if (_isProxySettingsImapPage_Selected != value) { _isProxySettingsImapPage_Selected = value; NotifyPropertyChanged("IsProxySettingsImapPage_Selected"); } }
        }

        public bool IsAid4MailSettingsPageSelected
        {
            get { return _isAid4MailSettingsPageSelected; }
            set { if (_isAid4MailSettingsPageSelected != value) { _isAid4MailSettingsPageSelected = value; NotifyPropertyChanged("IsAid4MailSettingsPageSelected"); } }
        }

        public bool IsProjectSettingsPageSelected
        {
            get { return _isProjectSettingsPageSelected; }
            set { if (_isProjectSettingsPageSelected != value) { _isProjectSettingsPageSelected = value; NotifyPropertyChanged("IsProjectSettingsPageSelected"); } }
        }

        public bool IsSessionSettingsPageSelected
        {
            get { return _isSessionSettingsPageSelected; }
            set { if (_isSessionSettingsPageSelected != value) { _isSessionSettingsPageSelected = value; NotifyPropertyChanged("IsSessionSettingsPageSelected"); } }
        }

        public bool IsSessionProgressPageSelected
        {
            get { return _isSessionProgressPageSelected; }
            set { if (_isSessionProgressPageSelected != value) { _isSessionProgressPageSelected = value; NotifyPropertyChanged("IsSessionProgressPageSelected"); } }
        }

        public bool IsSessionProgressLogPageSelected
        {
            get { return _isSessionProgressLogPageSelected; }
            set { if (_isSessionProgressLogPageSelected != value) { _isSessionProgressLogPageSelected = value; NotifyPropertyChanged("IsSessionProgressLogPageSelected"); } }
        }

        public bool IsSessionErrorLogPageSelected
        {
            get { return _isSessionErrorLogPageSelected; }
            set { if (_isSessionErrorLogPageSelected != value) { _isSessionErrorLogPageSelected = value; NotifyPropertyChanged("IsSessionErrorLogPageSelected"); } }
        }

        public bool IsHomePageSelected
        {
            get { return _isHomePageSelected; }
            set { if (_isHomePageSelected != value) { _isHomePageSelected = value; NotifyPropertyChanged("IsHomePageSelected"); } }
        }

        public bool IsNewsPageSelected
        {
            get { return _isNewsPageSelected; }
            set { if (_isNewsPageSelected != value) { _isNewsPageSelected = value; NotifyPropertyChanged("IsNewsPageSelected"); } }
        }

        #endregion

        #region INavigatorObserver
        /// <summary>
        /// Observer callbacks. Each one only copies its argument into the bound flag that enables
        /// the back or forward button.
        /// </summary>
        public void EnableBackwardNav(bool isBackwardNavEnabled)
        {
            IsBackwardNavEnabled = isBackwardNavEnabled;
        }

        public void EnableForwardNav(bool isForwardNavEnabled)
        {
            IsForwardNavEnabled = isForwardNavEnabled;
        }
        #endregion

        #region Licence
        /// <summary>
        /// The UI follows only what the engine answered: with no answer, an error or an INVALID
        /// result the program stays unlicensed and the intro pages are shown.
        /// </summary>
        private void _PrepareUIAccordingToLicense(LicenseArgs licenseArgs, bool onlyTabs, bool initMainWindow)
        {
            // The edition is read from A4MLicense, not from licenseArgs. For example, an answer
            // with error code 0 but an INVALID result still leaves the program unlicensed.
            bool isLicensed = licenseArgs != null && licenseArgs.ErrorCode == 0 && licenseArgs.Result != LicenseResult.INVALID
                && A4MLicense.Edition != Edition.None;

            // These are set whatever the answer. Only the skip button and the texts depend on it.
            ShowCreateLicenseSignatureMenuItem = true;
            ShowProxySettings = true;
            ShowMSOutlookInfo = App.IsOutlookInstalled;
            ShowSkipButton = isLicensed;
            EnableProxySettingsMenu = true;
            ButtonContinueTrialLabel = A4MLicense.IsTrialVersion ? "Continue trial" : "Continue";
            // A licensed trial gives App.Aid4Mail, then the edition name, then " Trial". Without a
            // licence the title is App.Aid4Mail alone.
            IntroQuickLicenseSelectionPageTitle = App.Aid4Mail + (isLicensed ? " " + A4MLicense.EditionName + (A4MLicense.IsTrialVersion ? " Trial" : "") : "");
            // A licence with no end date shows no text at all.
            IntroQuickLicenseSelectionPageText = isLicensed ? (A4MLicense.DateEnd != null ? "Licence valid until " + A4MLicense.DateEnd + "." : "")
                : "No valid licence was found. Please activate your licence.";

            // The title and the session flags are refreshed in every mode, before the onlyTabs
            // early return.
            UpdateMainWindowTitle();
            UpdateMainSessionFlags();

            // With onlyTabs the method stops here and the current page stays, as
            // _LoadLicenseAnswer requires.
            if (onlyTabs)
            {
                return;
            }

            // When both onlyTabs and initMainWindow are false, only the labels and flags change
            // and nothing navigates.
            if (initMainWindow)
            {
                // A bought licence goes straight to the main page; a trial or no licence starts on
                // the intro pages, where a licence can be activated.
                if (isLicensed && !A4MLicense.IsTrialVersion)
                {
                    LoadMainPage(false);
                }
                else
                {
                    _ShowIntroPage(IntroQuickLicenseSelectionPage);
                }
            }
        }

        /// <summary>
        /// Activates a licence through the engine. Only an answer with no error and a valid result
        /// is loaded; any other answer is shown and the current licence is kept.
        /// </summary>
        public void SetLicense(A4MEdition a4MEdition, string activationCode, string activationPassword)
        {
            // Kept before the engine is asked, so the edition is remembered even when the
            // activation fails.
            _currentA4MEdition = a4MEdition;

            LicenseArgs licenseArgs = null;
            // With no console model, or one that does not run, licenseArgs stays null and
            // _LoadLicenseAnswer shows the no-description error.
            A4MQueryConsoleModel a4MQueryConsoleModel = A4MQueryConsoleModel.Get(false);
            if (a4MQueryConsoleModel != null && a4MQueryConsoleModel.Run())
            {
                // The key files are kept aside while the engine activates, and put back if it fails.
                _Save_A4MKeys();
                licenseArgs = a4MQueryConsoleModel.SetLicense(activationCode, activationPassword);
                // Uses the same three-part test as _LoadLicenseAnswer, so the kept key files are
                // dropped exactly when the answer is loaded.
                if (licenseArgs != null && licenseArgs.ErrorCode == 0 && licenseArgs.Result != LicenseResult.INVALID)
                    _Delete_A4MKeys();
                else
                    _Restore_A4MKeys();
            }
            _LoadLicenseAnswer(licenseArgs, a4MQueryConsoleModel, "Activation license");
        }

        /// <summary>
        /// The engine's answer to an activation or a key import: a valid licence is loaded and the
        /// main page (when it has an edition) or the success message shown; any other answer is shown under the caption.
        /// </summary>
        private void _LoadLicenseAnswer(LicenseArgs licenseArgs, A4MQueryConsoleModel a4MQueryConsoleModel, string caption)
        {
            if (licenseArgs != null && licenseArgs.ErrorCode == 0 && licenseArgs.Result != LicenseResult.INVALID)
            {
                // The order matters. The licence info is loaded first. The config is then asked
                // for under A4MLicense.EditionContractedName as it stands after that load. The
                // dictionaries and settings are built last.
                A4MLicense.LoadLicenseInfo(licenseArgs);
                A4MLicense.LoadConfigDictionary(a4MQueryConsoleModel.GetConfigInfo(A4MLicense.EditionContractedName));
                _LoadAllDictionaries();
                A4MLicense.LoadSettingsFromConfigInfo();
                // Refreshes only the labels and flags. Which page to show is decided just below.
                _PrepareUIAccordingToLicense(licenseArgs, onlyTabs: true, initMainWindow: false);

                if (_isInIntroPage)
                {
                    // The same rule as at start: with no edition the user stays on the intro page.
                    if (ShowSkipButton)
                        LoadMainPage(true);
                }
                else
                {
                    // Outside the intro pages nothing navigates, and only the success message is
                    // raised.
                    ShowMsgActivationSuccessful = true;
                }
            }
            else
            {
                // Falls back to the localized no-description text when the engine gave no answer
                // or no message. If that key is missing too, the text is empty.
                string msg = (licenseArgs == null || String.IsNullOrEmpty(licenseArgs.ErrorMsg)) ? App.Localized["msgNoDescriptionError"] ?? "" : licenseArgs.ErrorMsg;
                MainWindow.ShowMessage(msg, caption, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1, false);
            }
        }

        public void CheckHttpProxy()
        {
            // Asks the Proxy_VM behind the HTTP proxy page. A missing page or a different
            // DataContext gives null, which is reported as a failure with no engine message.
            ProxyArgs proxyArgs = (_proxySettingsHttpPage?.DataContext as Proxy_VM)?.CheckProxySettings();
            string caption = App.Localized["strProxySettingsHttp"] ?? "";

            if (proxyArgs != null && proxyArgs.ErrorCode == (int)ErrorCode.Ok)
            {
                MainWindow.ShowMessage("The proxy server answered.", caption, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Information, MessageBoxDefaultButton.Button1, false);
            }
            else
            {
                // The failure text is the localized connection error followed by the engine's
                // message, if there is one.
                MainWindow.ShowMessage(App.Localized["msgServerConnexionError_1"] + (proxyArgs?.ErrorMsg ?? ""), caption, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1, false);
            }
        }

        #endregion

        #region Navigation
        private void _ShowIntroPage(Page page)
        {
            // Set before navigating. Until LoadMainPage clears it, it blocks _LoadOverviewPage and
            // hides the session menus. The outer frame navigates only when it shows something
            // else, so moving between intro pages changes only the intro page's own frame.
            _isInIntroPage = true;
            if (MainWindow.MainFrame.Content != _introPage)
            {
                MainWindow.MainFrame.Navigate(_introPage);
            }
            _introPage.IntroFrame.Navigate(page);
            UpdateMainWindowTitle();
        }

        /// <summary>
        /// Shows a page in MainPage's overview frame and records it for back and forward.
        /// </summary>
        private void _LoadOverviewPage(Page page)
        {
            // Nothing is shown or recorded before MainPage exists or while the intro pages are up.
            if (MainPage == null || _isInIntroPage)
            {
                return;
            }

            MainPage.OverviewFrame.Navigate(page);
            // Turned off while LoadMainSubPageState replays a recorded state, so going back or
            // forward adds no new entries.
            if (Navigator.Get().AllowAddingPage)
            {
                Navigator.Get().Add(page, SelectedSession);
            }
        }

        /// <summary>
        /// Leaves the intro pages for the main page; licenseActivated shows the activation
        /// message on the home page.
        /// </summary>
        public void LoadMainPage(bool licenseActivated)
        {
            // Cleared first, so the home or session page shown below through _LoadOverviewPage is
            // no longer blocked.
            _isInIntroPage = false;
            ShowMsgActivationSuccessful = licenseActivated;

            MainWindow.MainFrame.Navigate(MainPage);
            // From here on, pages shown in the overview frame are recorded in Navigator.
            Navigator.Get().AllowAddingPage = true;

            // A project with a selected session reopens the tab last used. Otherwise the home page
            // is shown.
            if (HasProjectOpened && SelectedSession != null)
            {
                OpenLastSessionSettingsTab();
            }
            else
            {
                LoadHomePage();
            }

            UpdateMainWindowTitle();
            // Leaving the intro pages shows the session commands even if the shown page stays.
            UpdateUI_SessionsItems();
        }

        public void LoadHomePage()
        {
            _LoadOverviewPage(HomePage);
        }

        public void LoadNewsPage()
        {
            // The news is fetched again only when the console runs. Otherwise the previous reply,
            // or none, stays in _getAppNewsArgs for FillNewsInserts.
            A4MQueryConsoleModel a4MQueryConsoleModel = A4MQueryConsoleModel.Get(false);
            if (a4MQueryConsoleModel != null && a4MQueryConsoleModel.Run())
            {
                _getAppNewsArgs = a4MQueryConsoleModel.GetAppNews();
            }
            _LoadOverviewPage(NewsPage);
        }

        /// <summary>
        /// Asks the engine what it knows of the installed Microsoft Outlook and shows it; an error
        /// is shown as a message.
        /// </summary>
        public void ShowMSOutlookInfo_Click()
        {
            A4MQueryConsoleModel a4MQueryConsoleModel = A4MQueryConsoleModel.Get(false);
            GetOutlookInfoArgs getOutlookInfoArgs = a4MQueryConsoleModel.Run() ? a4MQueryConsoleModel.GetOutlookInfo() : null;
            // No answer, a non-zero error code or an empty result all end with the engine's
            // message or the localized fallback.
            if (getOutlookInfoArgs == null || getOutlookInfoArgs.ErrorCode != (int)ErrorCode.Ok || getOutlookInfoArgs.Result == null)
            {
                MainWindow.ShowMessage(getOutlookInfoArgs?.ErrorMsg ?? App.Localized["msgNoDescriptionError"] ?? "", "Microsoft Outlook",
                    MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning);
                return;
            }
            MSOutlookInfoDlg_VM msOutlookInfoDlg_VM = new MSOutlookInfoDlg_VM(this)
            {
                Location = getOutlookInfoArgs.Result.Location,
                Version = getOutlookInfoArgs.Result.Version,
                Bitness = getOutlookInfoArgs.Result.Bitness,
                PstMaxSize = getOutlookInfoArgs.Result.PstMaxSize
            };
            // The main window is dimmed to half opacity while the modal dialog is up, and restored
            // after ShowDialog returns.
            MainWindow.Opacity = 0.5;
            new MSOutlookInfoDlg(MainWindow, msOutlookInfoDlg_VM).ShowDialog();
            MainWindow.Opacity = 1;
        }

        /// <summary>
        /// Fills the news and blog inserts from the last GetAppNews reply: Blog items go to the
        /// blog insert, the others to the news insert; an error or no reply is shown on both.
        /// </summary>
        public void FillNewsInserts(NewsInsertPage_VM newsInsertPage_VM, NewsInsertPage_VM blogInsertPage_VM)
        {
            // Both inserts get the same error text and no items.
            if (_getAppNewsArgs == null || _getAppNewsArgs.ErrorCode != (int)ErrorCode.Ok || _getAppNewsArgs.Result == null)
            {
                string error = (App.Localized["msgServerConnexionError_1"] ?? "") + (_getAppNewsArgs?.ErrorMsg ?? "");
                foreach (NewsInsertPage_VM insert in new[] { newsInsertPage_VM, blogInsertPage_VM })
                {
                    insert.NewsErrorDescription = error;
                    insert.NewsErrorVisibility = Visibility.Visible;
                    insert.IsNewsErrorVisible = true;
                }
                return;
            }
            // Type is compared exactly. "Blog" goes to the blog insert, while "blog" or any other
            // type, such as "News", goes to the news insert.
            foreach (NewsItem newsItem in _getAppNewsArgs.Result)
            {
                (newsItem.Type == "Blog" ? blogInsertPage_VM : newsInsertPage_VM).AddNews(newsItem);
            }
        }

        public void LoadIntroLicenseSelectionPage()
        {
            _ShowIntroPage(IntroLicenseSelectionPage);
        }

        public void LoadIntroActivationLicensePage()
        {
            _ShowIntroPage(_activationLicense_IntroPage);
        }

        public void LoadProxySettings_IntroPage()
        {
            _ShowIntroPage(_proxySettings_IntroPage);
        }

        /// <summary>
        /// These settings pages go through _LoadOverviewPage, so like any other page they are
        /// recorded, and they are blocked while the intro pages are up.
        /// </summary>
        public void LoadActivationLicensePage()
        {
            _LoadOverviewPage(_activationLicensePage);
        }

        public void LoadProxySettingsHttpPage()
        {
            _LoadOverviewPage(_proxySettingsHttpPage);
        }

        public void LoadProxySettingsImapPage()
        {
            _LoadOverviewPage(_proxySettingsImapPage);
        }

        public void LoadSessionSettingsPage()
        {
            // With no selected session there is nothing to show, so the home page appears instead.
            // The three session pages below share this fallback.
            if (SelectedSession == null)
            {
                LoadHomePage();
                return;
            }
            _LoadOverviewPage(SessionSettingsPage);
        }

        public void LoadSessionProgressPage()
        {
            if (SelectedSession == null)
            {
                LoadHomePage();
                return;
            }
            _LoadOverviewPage(SessionProgressPage);
        }

        public void LoadSessionProgressLogPage()
        {
            if (SelectedSession == null)
            {
                LoadHomePage();
                return;
            }
            // The log is rebuilt from the selected session before the page appears.
            SetProgressLog();
            _LoadOverviewPage(SessionProgressLogPage);
        }

        public void LoadSessionErrorLogPage()
        {
            if (SelectedSession == null)
            {
                LoadHomePage();
                return;
            }
            // The error log is rebuilt the same way as the progress log above.
            SetErrorLog();
            _LoadOverviewPage(SessionErrorLogPage);
        }

        /// <summary>
        /// Shows a state taken from the navigator without recording it again: its session is
        /// selected first, then its page is shown.
        /// </summary>
        public void LoadMainSubPageState(PageState pageState)
        {
            Navigator.Get().AllowAddingPage = false;
            try
            {
                if (pageState.session != null)
                {
                    int index = Project.Sessions.IndexOf(pageState.session);
                    // A session no longer in the project gives -1 and leaves the selection as it
                    // is. An index that is already selected needs no change.
                    if (index >= 0 && index != SelectedSessionIndex)
                    {
                        SelectedSessionIndex = index;
                        // Keeps the list box in step with the new index.
                        MainPage.SetListBoxSelectedIndex();
                    }
                }
                if (pageState.page != null)
                {
                    MainPage.OverviewFrame.Navigate(pageState.page);
                }
            }
            finally
            {
                // Restored in finally, so an exception while navigating cannot leave recording
                // turned off.
                Navigator.Get().AllowAddingPage = true;
            }
        }

        public void OpenLastSessionSettingsTab()
        {
            if (!HasProjectOpened || SelectedSession == null)
            {
                LoadHomePage();
                return;
            }

            // Any value other than the three progress and log tabs, the settings tab included,
            // opens the settings page.
            switch (LastSettingsPageTabs)
            {
                case SettingsPageTabs.Progress:
                    LoadSessionProgressPage();
                    break;
                case SettingsPageTabs.ProgressLog:
                    LoadSessionProgressLogPage();
                    break;
                case SettingsPageTabs.ErrorLog:
                    LoadSessionErrorLogPage();
                    break;
                default:
                    LoadSessionSettingsPage();
                    break;
            }
        }

        public void Options_Click()
        {
            _LoadOverviewPage(Aid4MailSettingsPage);
        }

        public void ProjectSettings_Click()
        {
            // Without an open project the click does nothing.
            if (HasProjectOpened)
            {
                _LoadOverviewPage(ProjectSettingsPage);
            }
        }

        /// <summary>
        /// Saves what the settings page being left has changed: the app ini for the Aid4Mail
        /// settings, the project ini for the project settings. A menu click takes no focus from
        /// the page, so the edit still being typed is pushed to its setting first.
        /// </summary>
        public void ApplyAppAndProjectSettings()
        {
            if (IsAid4MailSettingsPageSelected)
                Aid4MailSettingsPage.UpdateBoundSources();
            if (IsProjectSettingsPageSelected)
                ProjectSettingsPage.UpdateBoundSources();

            // The app ini is saved when its page is left or when other code marked the settings
            // modified, for example a folder picker. The flag is cleared before the save.
            if (IsAid4MailSettingsPageSelected || IsAppSettingsModified)
            {
                IsAppSettingsModified = false;
                SaveAppIniFile();
            }

            // Saving project settings needs both the project settings page shown and an open
            // project.
            if (IsProjectSettingsPageSelected && HasProjectOpened)
            {
                Project.SaveProjectIniFile(true);
            }
        }

        public void OpenSourceSettings(bool focus)
        {
            // With no selected session LoadSessionSettingsPage has shown the home page, so the
            // session is checked again before an expander is opened.
            LoadSessionSettingsPage();
            App.DoEvents();
            if (SelectedSession != null)
                SessionSettingsPage.OpenSourceExpander(focus);
        }

        public void OpenTargetSettings()
        {
            // Follows the same sequence as OpenSourceSettings, for the target expander.
            LoadSessionSettingsPage();
            App.DoEvents();
            if (SelectedSession != null)
                SessionSettingsPage.OpenTargetExpander();
        }

        public void OpenFilterSettings()
        {
            LoadSessionSettingsPage();
            App.DoEvents();
            if (SelectedSession != null)
                SessionSettingsPage.OpenFilterExpander();
        }

        /// <summary>
        /// Opens or closes the session column. Closing with saveState keeps its width in the
        /// memento, so opening restores it.
        /// </summary>
        public void ShowSessionList(bool open, bool saveState = true, bool sessionSwapIfNeeded = false)
        {
            // Before MainPage exists only the flag is stored.
            if (MainPage == null)
            {
                SessionListIsOpen = open;
                return;
            }

            // The width is kept while the column still has it, before it is set to zero below.
            if (!open && SessionListIsOpen && saveState)
            {
                UpdateMementoSplitterState();
            }

            SessionListIsOpen = open;
            if (open)
            {
                // Opening restores the kept width.
                RestaureGUIFromMementoSplitterState();
            }
            else
            {
                MainPage.mainPageSessions.Width = new GridLength(0);
            }
            MainPage.gridPageSeparator.Visibility = open ? Visibility.Visible : Visibility.Collapsed;

            ShowHideSessionListMenu = open ? "Hide session list" : "Show session list";
            Btn_ShowSessionList_Caption = ShowHideSessionListMenu;

            // With sessionSwapIfNeeded, the first session is selected when the list opens with
            // none selected.
            if (open && sessionSwapIfNeeded && SelectedSession == null && Project.Sessions.Count > 0)
            {
                SelectSession(0);
            }
        }
        #endregion

        #region Logs
        public void RefreshProgressLog(Session session)
        {
            // Logs of other sessions are not redrawn here. They are built when that session's log
            // page is loaded.
            if (session != null && session == SelectedSession)
            {
                SetProgressLog();
            }
        }

        public void RefreshErrorLog(Session session)
        {
            if (session != null && session == SelectedSession)
            {
                SetErrorLog();
            }
        }
        #endregion

        #region Folders
        private string _PickFolder(string initialPath)
        {
            // Dims the main window during the modal picker, and finally restores full opacity even
            // if the dialog throws. A cancel returns null.
            MainWindow.Opacity = 0.5;
            try
            {
                FolderPicker folderPicker = new FolderPicker { InputPath = initialPath };
                return folderPicker.ShowDialog(null, false).GetValueOrDefault() ? folderPicker.ResultPath : null;
            }
            finally
            {
                MainWindow.Opacity = 1;
            }
        }

        public void SelectDefaultProjectFolder()
        {
            string path = _PickFolder(Aid4MailSettings_VM.Get().ProjectsFolderPath);
            // A cancelled picker changes nothing and marks nothing modified.
            if (path != null)
            {
                Aid4MailSettings_VM.Get().ProjectsFolderPath = path;
                IsAppSettingsModified = true;
            }
        }

        public void SelectCacheTempFolder(bool isCacheFolder)
        {
            string path = _PickFolder(isCacheFolder ? Aid4MailSettings_VM.Get().CacheFolder : Aid4MailSettings_VM.Get().TempFolder);
            if (path != null)
            {
                if (isCacheFolder)
                {
                    Aid4MailSettings_VM.Get().CacheFolder = path;
                }
                else
                {
                    Aid4MailSettings_VM.Get().TempFolder = path;
                }
                IsAppSettingsModified = true;
                // If a console model exists, the engine is told both roots at once, the unchanged
                // one included.
                A4MQueryConsoleModel.Get(false)?.SetCacheTempRoot(Aid4MailSettings_VM.Get().CacheFolder, Aid4MailSettings_VM.Get().TempFolder);
            }
        }

        public void SelectPythonDLLFolder(string folderPath, bool is64Bit)
        {
            string path = _PickFolder(folderPath);
            if (path != null)
            {
                if (is64Bit)
                {
                    Aid4MailSettings_VM.Get().Python64DllFolderPath = path;
                }
                else
                {
                    Aid4MailSettings_VM.Get().Python32DllFolderPath = path;
                }
                IsAppSettingsModified = true;
            }
        }

        /// <summary>
        /// The engine's default store location for the selected session's source or target
        /// format; empty when there is none or no engine answers.
        /// </summary>
        public string GetStorePath(string sourceOrTarget)
        {
            if (SelectedSession == null)
            {
                return "";
            }

            // Any value other than "Source" is taken as the target.
            bool isSource = sourceOrTarget == "Source";
            MailFormat mailFormat = isSource ? SelectedSession.SessionSettings.SourceMailFormat : SelectedSession.SessionSettings.TargetMailFormat;
            string location = isSource ? SelectedSession.SessionSettings.SourceMailLocation : SelectedSession.SessionSettings.TargetMailLocation;

            A4MQueryConsoleModel a4MQueryConsoleModel = A4MQueryConsoleModel.Get(false);
            if (a4MQueryConsoleModel == null || !a4MQueryConsoleModel.Run())
            {
                return "";
            }
            GetStorePathArgs getStorePathArgs = a4MQueryConsoleModel.GetStorePath(mailFormat.ToString(), location);
            // Returns empty on an error code or a null result, the same as for no session or no
            // engine.
            return (getStorePathArgs != null && getStorePathArgs.ErrorCode == (int)ErrorCode.Ok) ? getStorePathArgs.Result ?? "" : "";
        }

        private FontSize _ConvertStringToFontSize(string fontSize)
        {
            // Enum.TryParse also accepts numeric strings, so "3" yields the value 3 even if no
            // member has it. Text that does not parse falls back to FontSize._9.
            return Enum.TryParse(fontSize, out FontSize value) ? value : FontSize._9;
        }

        public void ResetCursor()
        {
            // Invoked on the UI dispatcher so it can be called from worker threads. With no
            // Application.Current nothing happens.
            Application.Current?.Dispatcher.Invoke(() => Mouse.OverrideCursor = null);
        }
        #endregion

        #region Ini file
        /// <summary>
        /// Merges the settings into the app ini file. The reader drops the RecentProjects section,
        /// so the current list is written back when no new one is given.
        /// </summary>
        public void SaveAppIniFile(List<string> recentProjectPaths = null, long startNumber = -1)
        {
            // Serializes callers, so two saves cannot interleave their read, merge and write.
            lock (LockSaveAppIniFile)
            {
                try
                {
                    if (recentProjectPaths == null)
                    {
                        recentProjectPaths = MenuItem_RecentProjects?.RecentProjectPaths ?? new List<string>();
                    }

                    IniFileReaderWriter iniFileReaderWriter = new IniFileReaderWriter(App.A4MIniPath);
                    iniFileReaderWriter.ReadAppIniFile();
                    _MergeAppIniFileLines(ref iniFileReaderWriter, recentProjectPaths, startNumber);
                    iniFileReaderWriter.WriteFile(false);
                }
                catch (Exception)
                {
                }
            }
        }

        private void _AddRecentProject(string projectFolderPath)
        {
            List<string> recentProjectPaths = MenuItem_RecentProjects?.RecentProjectPaths ?? new List<string>();
            // Example with a limit of 3: the list [B, A, C] and opening "a" give [a, B, C], after
            // the removal that ignores case and the insert at the top. A fourth distinct path
            // later pushes C out.
            recentProjectPaths.RemoveAll(p => String.Equals(p, projectFolderPath, StringComparison.OrdinalIgnoreCase));
            recentProjectPaths.Insert(0, projectFolderPath);
            if (recentProjectPaths.Count > App.MaxRecentProjects)
            {
                recentProjectPaths.RemoveRange(App.MaxRecentProjects, recentProjectPaths.Count - App.MaxRecentProjects);
            }
            SaveAppIniFile(recentProjectPaths);
        }
        #endregion

        #region Project commands
        /// <summary>
        /// Creates a project in the projects folder of the settings, where a project is also
        /// renamed, and opens it. useDefaultName reopens the default project when it is already
        /// there; otherwise the name comes from the project name template with the first free
        /// number from the project counter.
        /// </summary>
        public void CreateProject(bool useDefaultName, bool showMsgNewProjectCreated)
        {
            // The default name is the starting point. With useDefaultName it is kept, so an
            // existing default project is simply opened.
            string projectFolderPath = Path.Combine(Aid4MailSettings_VM.Get().ProjectsFolderPath, App.A4MDefaultProjectName);
            if (!useDefaultName)
            {
                // The body runs once for the counter start, then again while the name it just
                // built already exists. Example: with counter start 1, where the name for 1 exists
                // and the name for 2 is free, the loop ends on the name for 2.
                for (int i = Aid4MailSettings_VM.Get().ProjectCounterStart; i == Aid4MailSettings_VM.Get().ProjectCounterStart || Directory.Exists(projectFolderPath); i++)
                {
                    projectFolderPath = Path.Combine(Aid4MailSettings_VM.Get().ProjectsFolderPath, Project.NameFromTemplate(Aid4MailSettings_VM.Get().ProjectNameTemplate, i));
                }
            }

            if (!Directory.Exists(projectFolderPath))
            {
                // The open project is saved before the new one replaces it. If creation then
                // fails, the open project stays open.
                if (HasProjectOpened)
                {
                    SaveProject_Click();
                }
                if (!Project.Create(projectFolderPath))
                {
                    MainWindow.ShowMessage("The project could not be created:" + Environment.NewLine + projectFolderPath, App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1, false);
                    return;
                }
                // Only a folder created here raises the message. Reopening an existing default
                // project does not.
                ShowMsgNewProjectCreated = showMsgNewProjectCreated;
            }

            // Opened without saving again, because the save was done above.
            OpenProject(projectFolderPath, false, false);
        }

        /// <summary>
        /// Opens a project folder. isLastProject reports a missing or invalid folder through the
        /// home page messages instead of a message box; saveCurrentProject saves the open project
        /// first.
        /// </summary>
        public void OpenProject(string projectFolderPath, bool isLastProject, bool saveCurrentProject)
        {
            if (String.IsNullOrEmpty(projectFolderPath))
            {
                return;
            }

            if (!Directory.Exists(projectFolderPath))
            {
                if (isLastProject)
                {
                    ShowMsgLastProjectNotFound = true;
                }
                else
                {
                    MainWindow.ShowMessage("The project folder was not found:" + Environment.NewLine + projectFolderPath, App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1, false);
                }
                return;
            }

            // The current project is saved only after the new folder is known to exist, so a wrong
            // path costs no save.
            if (saveCurrentProject && HasProjectOpened)
            {
                SaveProject_Click();
            }

            // Project.Open changes nothing when the folder holds no project: the open project stays.
            IsLoadingProject = true;
            bool isOpened = Project.Open(projectFolderPath);
            IsLoadingProject = false;

            if (!isOpened)
            {
                if (isLastProject)
                {
                    ShowMsgInvalidLastProject = true;
                }
                else
                {
                    MainWindow.ShowMessage("This folder is not a valid project:" + Environment.NewLine + projectFolderPath, App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1, false);
                }
                return;
            }

            // State changes only after a successful open. The history is cleared because its
            // entries hold the old project's pages and sessions, then the paths and the recent
            // list are updated.
            Navigator.Get().Clear();
            HasProjectOpened = true;
            LastProjectPath = projectFolderPath;
            HasLastProjectPath = true;
            // The parent folder becomes the starting folder of the next Open dialog. A root folder
            // has no parent, so the previous value is kept.
            App.CurrentProjectsFolderPath = Directory.GetParent(projectFolderPath)?.FullName ?? App.CurrentProjectsFolderPath;
            _AddRecentProject(projectFolderPath);

            // Selects the first session, or -1 for a project without sessions.
            SelectedSessionIndex = Project.Sessions.Count > 0 ? 0 : -1;
            MainPage?.SetListBoxSelectedIndex();
            UpdateMainSessionFlags();
            UpdateMainWindowTitle();

            // On the intro pages the page is left as it is.
            if (!_isInIntroPage && MainPage != null)
            {
                OpenLastSessionSettingsTab();
            }
        }

        public void NewProject_Click()
        {
            CreateProject(false, true);
        }

        public void OpenProject_Click()
        {
            // Starts from the current projects folder, and saves the open project before
            // switching.
            string path = _PickFolder(App.CurrentProjectsFolderPath);
            if (path != null)
            {
                OpenProject(path, false, true);
            }
        }

        /// <summary>
        /// Saves Project.ini and every session whose settings are modified, with the edits still
        /// being typed on the session settings page.
        /// </summary>
        public void SaveProject_Click()
        {
            if (HasProjectOpened)
            {
                // Pushes the text still being typed on the session page into its settings before
                // any file is written.
                SessionSettingsPage?.UpdateBoundSources();
                foreach (Session session in Project.Sessions)
                    session.SaveSessionIniFile(false, false);
                Project.SaveProjectIniFile(true);
            }
        }

        public void RecentProjects_MenuItemClick(object sender, string projectFolderPath)
        {
            OpenProject(projectFolderPath, false, true);
        }
        #endregion

        #region Session commands
        /// <summary>
        /// Selects a session; with no index the selected one keeps its place and the list gets
        /// the focus.
        /// </summary>
        public void SelectSession(int index = -1)
        {
            if (Project == null || MainPage == null)
            {
                return;
            }
            // An index outside the list, including the default -1, keeps the current selection.
            // The list box is synced in every case.
            if (index >= 0 && index < Project.Sessions.Count)
            {
                SelectedSessionIndex = index;
            }
            MainPage.SetListBoxSelectedIndex();
        }

        public void SelectNextSession()
        {
            // The flag is the first guard. SelectSession's range check is the second, so an index
            // past the end is ignored.
            if (IsNavToNextSessionEnabled)
            {
                SelectSession(SelectedSessionIndex + 1);
            }
        }

        public void SelectPreviousSession()
        {
            if (IsNavToPreviousSessionEnabled)
            {
                SelectSession(SelectedSessionIndex - 1);
            }
        }

        public void EnsureSelectedSessionVisible()
        {
            if (SelectedSession != null && MainPage != null)
            {
                MainPage.SessionListBox.ScrollIntoView(SelectedSession);
            }
        }

        private void _SelectAfterChange(Session session)
        {
            // Set before the selection changes, so it is already in place when the change happens.
            // Then the flags are recomputed and Project.ini is saved.
            _selectSessionSettingsPage = true;
            SelectSession(Project.Sessions.IndexOf(session));
            UpdateMainSessionFlags();
            Project.SaveProjectIniFile(true);
        }

        public void NewSession()
        {
            // No new session is added while a duplication is under way.
            if (!HasProjectOpened || _isDuplicatingProcessRunning)
            {
                return;
            }
            _SelectAfterChange(Project.NewSession());
        }

        public void DuplicateSession()
        {
            if (SelectedSession == null || _isDuplicatingProcessRunning)
            {
                return;
            }

            // Keeps a second duplication from starting while this one runs. The finally block
            // clears the flag even if Project.DuplicateSession throws.
            _isDuplicatingProcessRunning = true;
            try
            {
                Session session = Project.DuplicateSession(SelectedSession);
                _isDuplicatingProcessRunning = false;
                _SelectAfterChange(session);
            }
            finally
            {
                _isDuplicatingProcessRunning = false;
            }
        }

        /// <summary>
        /// The last session is kept, and no session is deleted while a console runs, as in the menus.
        /// </summary>
        public void DeleteSelectedSession(string sourceType)
        {
            if (SelectedSession == null || !HasTwoOrMoreSessions || HasConsoleRunning)
            {
                return;
            }

            // The default button is No.
            if (MainWindow.ShowMessage("Do you want to delete the session \"" + SelectedSession.Name + "\"?", App.Aid4Mail, MessageBoxDlgButtons.YesNo,
                System.Drawing.SystemIcons.Question, MessageBoxDefaultButton.Button2) != MessageBoxDlgResult.Yes)
            {
                return;
            }

            Session session = SelectedSession;
            int index = SelectedSessionIndex;
            // The navigator drops the session before the project deletes it. Example: with three
            // sessions, deleting index 2 leaves two and Math.Min(2, 1) selects index 1. Deleting
            // index 0 selects the new index 0.
            Navigator.Get().RemoveSession(session);
            Project.DeleteSession(session);
            SelectSession(Math.Min(index, Project.Sessions.Count - 1));
            UpdateMainSessionFlags();
            Project.SaveProjectIniFile(true);
        }

        public void ResetSelectedSession()
        {
            // Only an idle session can be reset.
            if (SelectedSession == null || SelectedSession.IsRunning || SelectedSession.IsPaused || SelectedSession.IsWaiting)
            {
                return;
            }

            if (MainWindow.ShowMessage("Do you want to reset the progress and logs of the session \"" + SelectedSession.Name + "\"?", App.Aid4Mail, MessageBoxDlgButtons.YesNo,
                System.Drawing.SystemIcons.Question, MessageBoxDefaultButton.Button2) == MessageBoxDlgResult.Yes)
            {
                Project.ResetSession(SelectedSession);
                // Both logs are redrawn from the reset session.
                SetProgressLog();
                SetErrorLog();
                UpdateMainSessionFlags();
            }
        }

        private void _MoveSelectedSession(int newIndex)
        {
            int index = SelectedSessionIndex;
            // Refused while any session runs, for an out-of-range target and for no move at all.
            // Example: moving up from index 0 asks for -1 and is ignored. Moving to the bottom
            // with four sessions targets index 3.
            if (SelectedSession == null || HasSessionRunning || newIndex < 0 || newIndex >= Project.Sessions.Count || newIndex == index)
            {
                return;
            }
            Project.MoveSession(index, newIndex);
            SelectSession(newIndex);
            Project.SaveProjectIniFile(true);
        }

        public void MoveSelectedSessionUp()
        {
            _MoveSelectedSession(SelectedSessionIndex - 1);
        }

        public void MoveSelectedSessionDown()
        {
            _MoveSelectedSession(SelectedSessionIndex + 1);
        }

        public void MoveSelectedSessionToTop()
        {
            _MoveSelectedSession(0);
        }

        public void MoveSelectedSessionToBottom()
        {
            _MoveSelectedSession(Project.Sessions.Count - 1);
        }

        /// <summary>
        /// A session may start alongside running ones only when the licence accepts concurrent
        /// sessions, and then up to the set maximum.
        /// </summary>
        private bool _CanStartAnotherSession()
        {
            // Example: with concurrency allowed and a maximum of 3, two running sessions give true
            // and three give false. A maximum of 0 or less counts as 1, so a session can then
            // start only when none is running. Without concurrency, only zero running sessions
            // allow a start.
            int runningCount = Project.Sessions.Count(s => s.IsRunning);
            return runningCount == 0 || (A4MLicense.AcceptConcurrentSessions && runningCount < Math.Max(1, Aid4MailSettings_VM.Get().MaxConcurrentSessions));
        }

        private bool _StartSession(Session session)
        {
            // A paused session is resumed without the limit or readiness checks.
            if (session.IsPaused)
            {
                session.Resume();
                return true;
            }
            // Returns false when the session is busy, the limit is reached or the session reports
            // it is not ready.
            if (session.IsRunning || session.IsWaiting || session.IsStopping || !_CanStartAnotherSession() || !session.CheckIfReadyToStart())
            {
                return false;
            }
            session.Run();
            return true;
        }

        private void _AfterSessionCommand()
        {
            UpdateMainSessionFlags();
            ResetTaskbarItemInfo();
        }

        public void RunSelectedSession()
        {
            if (SelectedSession == null)
            {
                return;
            }
            // The limit message is shown only for a ready session that would otherwise start.
            // _StartSession refuses any other case without a message.
            if (!SelectedSession.IsPaused && SelectedSession.IsNotReady == false && !SelectedSession.IsRunning && !_CanStartAnotherSession())
            {
                MainWindow.ShowMessage(A4MLicense.AcceptConcurrentSessions ? "The maximum number of concurrent sessions is running." : "Your edition runs one session at a time.",
                    App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Information, MessageBoxDefaultButton.Button1, false);
                return;
            }
            _StartSession(SelectedSession);
            _AfterSessionCommand();
        }

        public void PauseSelectedSession()
        {
            if (SelectedSession != null && SelectedSession.IsRunning && !SelectedSession.IsPaused)
            {
                SelectedSession.Pause();
                _AfterSessionCommand();
            }
        }

        public void StopSelectedSession()
        {
            if (SelectedSession != null && (SelectedSession.IsRunning || SelectedSession.IsWaiting))
            {
                SelectedSession.Stop(StopMode.Orderly);
                _AfterSessionCommand();
            }
        }

        public void ForceStopSelectedSession()
        {
            if (SelectedSession != null && (SelectedSession.IsRunning || SelectedSession.IsStopping))
            {
                SelectedSession.ForceStop();
                _AfterSessionCommand();
            }
        }

        public void RunAllSessions()
        {
            // Clears the pause-all mark that PauseAllSessions sets.
            HasQueryPauseAll = false;
            // A copy of the list is walked. Example with a limit of 2 and four ready sessions: the
            // first two run, and the last two are marked Waiting and queued in that order.
            foreach (Session session in Project.Sessions.ToList())
            {
                // Past the concurrency limit, a ready session waits its turn; StartWaitingSessions
                // starts it when a running one ends.
                if (!session.IsPaused && !_CanStartAnotherSession())
                {
                    if (!session.IsRunning && !session.IsWaiting && session.CheckIfReadyToStart())
                    {
                        session.Status = SessionStatus.Waiting;
                        _sessionsWaiting.Add(session);
                    }
                    continue;
                }
                _StartSession(session);
            }
            _AfterSessionCommand();
        }

        /// <summary>
        /// Starts the waiting sessions, first queued first, while the concurrency limit allows. A
        /// session no longer waiting (stopped) is dropped; one that cannot start is stopped, which
        /// gives it back its last status.
        /// </summary>
        public void StartWaitingSessions()
        {
            while (_sessionsWaiting.Count > 0 && _CanStartAnotherSession())
            {
                Session session = _sessionsWaiting[0];
                _sessionsWaiting.RemoveAt(0);
                // Run's result decides: a session that fails to start is stopped at once, and the
                // loop checks the limit again before trying the next one in the queue.
                if (session.IsWaiting && !session.Run())
                {
                    session.Stop();
                }
            }
        }

        public void PauseAllSessions()
        {
            HasQueryPauseAll = true;
            // Only running sessions that are not already paused are paused. HasQueryPauseAll stays
            // true until a run, resume or stop of all sessions.
            foreach (Session session in Project.Sessions.Where(s => s.IsRunning && !s.IsPaused).ToList())
            {
                session.Pause();
            }
            _AfterSessionCommand();
        }

        public void ResumeAllSessions()
        {
            HasQueryPauseAll = false;
            foreach (Session session in Project.Sessions.Where(s => s.IsPaused).ToList())
            {
                session.Resume();
            }
            _AfterSessionCommand();
        }

        public void StopAllSessions(StopMode stopMode)
        {
            HasQueryPauseAll = false;
            // Waiting sessions are stopped as well, so StartWaitingSessions later drops them from
            // its queue.
            foreach (Session session in Project.Sessions.Where(s => s.IsRunning || s.IsWaiting).ToList())
            {
                session.Stop(stopMode);
            }
            _AfterSessionCommand();
        }

        /// <summary>
        /// Recomputes the project-wide session flags from the state of each session.
        /// </summary>
        public void UpdateMainSessionFlags()
        {
            // With no project every flag becomes false.
            List<Session> sessions = Project?.Sessions.ToList() ?? new List<Session>();

            HasSessionReady = sessions.Any(s => !s.IsNotReady);
            HasSessionRunning = sessions.Any(s => s.IsRunning);
            HasSessionPaused = sessions.Any(s => s.IsPaused);
            // Example: two running sessions with one paused give false, both paused give true, and
            // none running gives false.
            HasAllSessionsPaused = HasSessionRunning && sessions.Where(s => s.IsRunning).All(s => s.IsPaused);
            HasSessionWaiting = sessions.Any(s => s.IsWaiting);
            HasSessionStopping = sessions.Any(s => s.IsStopping);
            HasConsoleRunning = sessions.Any(s => s.IsConsoleRunning);
            // Like HasConsoleRunning, except that a waiting session's console does not count.
            HasConsoleStrictRunning = sessions.Any(s => s.IsConsoleRunning && !s.IsWaiting);
            HasSessionActive = HasSessionRunning || HasSessionWaiting || HasSessionStopping;
            // Runnable means ready and neither running nor waiting. This flag enables Run all.
            HasSessionRunnable = sessions.Any(s => !s.IsNotReady && !s.IsRunning && !s.IsWaiting);

            // Raised by name, so its bindings read it again after the flags change.
            NotifyPropertyChanged("Enable_ShowHideSessionListMenu");
            UpdateUI_SessionsItems();
        }

        /// <summary>
        /// Shows and enables the session menus from the session flags and the page shown.
        /// </summary>
        public void UpdateUI_SessionsItems()
        {
            // The session menus appear only on the main page, with a project open and the buttons
            // bar shown.
            bool isSessionPage = ShowButtonsBar && HasProjectOpened && !_isInIntroPage;
            // Adding, duplicating and deleting wait until no console runs and no duplication is
            // under way.
            bool isIdle = !HasConsoleRunning && !_isDuplicatingProcessRunning;

            ShowAddMenu = isSessionPage;
            EnableAddMenu = isIdle;
            ShowDuplicateMenu = isSessionPage;
            EnableDuplicateMenu = isIdle && SelectedSession != null;
            ShowDeleteMenu = isSessionPage;
            EnableDeleteMenu = isIdle && HasTwoOrMoreSessions;
            ShowResetMenu = isSessionPage;
            // Reset is enabled from the selected session's own state, matching the guard in
            // ResetSelectedSession.
            EnableResetMenu = SelectedSession != null && !SelectedSession.IsRunning && !SelectedSession.IsPaused && !SelectedSession.IsWaiting;

            // Run all is hidden once every running session is paused. Resume all is then shown
            // instead.
            ShowRunAllMenu = isSessionPage && HasTwoOrMoreSessions && !HasAllSessionsPaused;
            EnableRunAllMenu = HasSessionRunnable;
            ShowPauseAllMenu = isSessionPage && HasSessionRunning && !HasAllSessionsPaused;
            ShowResumeAllMenu = isSessionPage && HasSessionPaused;
            ShowStopAllMenu = isSessionPage && HasTwoOrMoreSessions;
            EnableStopAllMenu = HasSessionActive;

            ShowSelectSessionMenu = isSessionPage && HasTwoOrMoreSessions;
            ShowSessionMoveMenu = isSessionPage && HasTwoOrMoreSessions;

            EnableSessionSettingsMenu = HasProjectOpened;
            EnableProjectSettingsMenu = HasProjectOpened;
            EnableAid4MailSettingsMenu = true;
            // Switching projects is disabled while any session is running, waiting or stopping.
            EnableNewProjectMenu = EnableOpenProjectMenu = EnableRecentProjectsMenu = !HasSessionActive;
            ShowSaveProjectMenu = HasProjectOpened;
            EnableSaveProjectMenu = HasProjectOpened;
        }
        #endregion

    }
}
