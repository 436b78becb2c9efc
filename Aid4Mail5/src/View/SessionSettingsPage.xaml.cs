/*
 * Code-behind for the page that edits the selected session's source, target and filter settings,
 * with the MainWindow_VM as its data context. Most handlers pass a click or selection to
 * MainWindow_VM or its SelectedSession, often with a text box's current text. Loaded and Unloaded
 * switch the session list navigation buttons on and off. SaveSelectedSessionName stores the
 * session's name and source location in private fields. FirstSessionSettingsPageLoading makes sure
 * only the first Loaded event moves focus to the session name box.
 */
using Aid4Mail5.Controls;
using Aid4Mail5.Tools;
using Aid4Mail5.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Aid4Mail5.View
{
    public partial class SessionSettingsPage : Page
    {
        MainWindow_VM _mainWindow_VM;
        /// <summary>
        /// Set to true in the constructor and cleared by the first Loaded event, so the session
        /// name box gets focus only once per page instance.
        /// </summary>
        public bool FirstSessionSettingsPageLoading { get; set; }
        private string _invalidCharPattern = @"[\\/:?""<>|]";
        private string _invalidCharPatternExtended = @"[\\/:?""<>|\n\t\r]";
        string _savSessionName;
        string _savSourceMailLocation;
        bool _folderStructureTokens_IsActive;
        bool _fileNameTokens_IsActive;

        /// <summary>
        /// Both timers are created in the constructor with a 750 ms interval on the constructing
        /// thread's dispatcher but are not started there; ContextIdle priority lets input and
        /// rendering work run before their ticks.
        /// </summary>
        public MainWindow_VM.DispatcherTimer _exDispatcherTimer_SourceMailLocationChanged;
        public MainWindow_VM.DispatcherTimer _exDispatcherTimer_SourceDelegateAddressChanged;

        public SessionSettingsPage(MainWindow_VM mainWindow_VM)
        {
            InitializeComponent();

            _mainWindow_VM = mainWindow_VM;
            // Bindings in the page's XAML resolve against the view model, not the page.
            this.DataContext = _mainWindow_VM;

            // Fills both token popups before the page is first shown.
            UpdateTokenPopupMenus();

            // Routes every paste into the session name box through PasteHandler, which also sees
            // pasted text that key handlers would not.
            DataObject.AddPastingHandler(tbxSessionName, this.PasteHandler);

            this.FirstSessionSettingsPageLoading = true;

            _exDispatcherTimer_SourceMailLocationChanged = new MainWindow_VM.DispatcherTimer(DispatcherPriority.ContextIdle, Dispatcher.CurrentDispatcher);
            _exDispatcherTimer_SourceMailLocationChanged.Interval = new TimeSpan(0, 0, 0, 0, 750);
            
            _exDispatcherTimer_SourceDelegateAddressChanged = new MainWindow_VM.DispatcherTimer(DispatcherPriority.ContextIdle, Dispatcher.CurrentDispatcher);
            _exDispatcherTimer_SourceDelegateAddressChanged.Interval = new TimeSpan(0, 0, 0, 0, 750);

            // The `?? ""` keeps the placeholder empty rather than null when the localized lookup
            // returns nothing.
            tbxTargetCloudAttachmentLocation_placeholder.Text = App.Localized["lblEnterRelativeOrFullPathName"] ?? "";
        }

        /// <summary>
        /// Public so the token lists can be bound again after A4MTokens changes.
        /// </summary>
        public void UpdateTokenPopupMenus()
        {
            Popup_FolderStructureTokens.ItemsSource = A4MTokens.FolderStructureTokens;
            Popup_FileNameTokens.ItemsSource = A4MTokens.FileNameTokens;
        }

        public void EnablePage(bool enable)
        {
            stpMain.IsEnabled = enable;
        }

        /// <summary>
        /// Stores the session's name and source mail location in _savSessionName and
        /// _savSourceMailLocation. Nothing is stored when no session is selected.
        /// </summary>
        public void SaveSelectedSessionName(string? mailLocation = null)
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                _savSessionName = _mainWindow_VM.SelectedSession.Name;
                // A null or empty mailLocation falls back to the session's stored value. For
                // example, SaveSelectedSessionName("") stores SessionSettings.SourceMailLocation,
                // while SaveSelectedSessionName(@"C:\mail") stores @"C:\mail".
                _savSourceMailLocation = !string.IsNullOrEmpty(mailLocation) ?
                    mailLocation :
                    _mainWindow_VM.SelectedSession.SessionSettings.SourceMailLocation;
            }
        }

        void SessionSettingsPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs first, so the stored name and location match the session at the moment the page
            // appears.
            SaveSelectedSessionName();

            _mainWindow_VM.SetSelectedPage("SessionSettingsPage");
            _mainWindow_VM.LastSettingsPageTabs = SettingsPageTabs.Settings;

            if (_mainWindow_VM.SelectedSession != null)
            {
                // Registration with the navigator and the OAuth token refreshes need a session, so
                // they are skipped when none is selected.
                ViewModel.Navigator.Get().Add(this, _mainWindow_VM.SelectedSession);
                _mainWindow_VM.RefreshSourceOAuthTokens();
                _mainWindow_VM.RefreshTargetOAuthTokens();
            }

            _mainWindow_VM.MainPage.UpdateSettingsPageTabs(SettingsPageTabs.Settings);
            // The Unloaded handler sets this back to false, so these buttons are enabled only
            // while this page is loaded.
            _mainWindow_VM.AreSessionListNavButtonsEnabled = true;
            
            // On the first display of the UI, this starts the loader timer and scrolls the page
            // back to its top.
            if (_mainWindow_VM.IsFirstDisplayUI)
            {
                _mainWindow_VM.DispatcherTimer_LoaderUIProperties_Start();
                svSessionSettingsPage.ScrollToTop();
            }

            if (this.FirstSessionSettingsPageLoading)
            {
                this.FirstSessionSettingsPageLoading = false;
                tbxSessionName.Focus();
            }
        }

        void SessionSettingsPage_Unloaded(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.AreSessionListNavButtonsEnabled = false;
        }

        void ReloadSourceMapiProfile_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SelectedSession.ReloadSourceMapiProfiles();
        }

        void ReloadSourceMapiStore_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SelectedSession.ReloadSourceMapiStores();
        }

        void ExportFolderTree_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SelectExportSourceFolderTreeLocation("");
        }

        void ReloadSourceFolderTree_Click(object sender, RoutedEventArgs e)
        {
            // This handler and the ones below use `?.`, so they do nothing when no session is
            // selected.
            _mainWindow_VM.SelectedSession?.ReloadSourceFolderTree();
        }

        void SourceHasOutlookOption_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SelectedSession?.UpdateVisibleSections();
            _mainWindow_VM.SelectedSession?.Update_PasswordSourcePstFileLink();
            // After the Outlook option changes, this updates section visibility, updates the PST
            // password link and reloads the source folder tree, in that order.
            _mainWindow_VM.SelectedSession?.ReloadSourceFolderTree(false);
        }

        void TargetHasOutlookOption_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SelectedSession?.Update_PasswordTargetPstFileLink();
        }

        void ReloadTargetMapiProfile_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SelectedSession.ReloadTargetMapiProfiles();
        }

        void ReloadTargetMapiStore_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SelectedSession.ReloadTargetMapiStores();
        }

        void ShowHideEmptyFolders_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SelectedSession?.ShowHideEmptyFolders();
        }

        public void ScrollToVerticalOffset(double verticalOffset)
        {
            // Finds the first ScrollViewer inside the folder tree grid's visual tree. If there is
            // none, `?.` skips the scroll.
            VisualTreeUtilities.GetVisualChild<ScrollViewer>(gridFolderTree)?.ScrollToVerticalOffset(verticalOffset);
        }

        void SelectSourceMailLocation_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SelectSourceMailLocation(tbxSourceMailLocation.Text);
        }

        void SelectTargetLocationButton_Click(object sender, RoutedEventArgs e)
        {
            // Picks one of three pickers from the target format. A format with a logical location
            // is chosen in the target folder tree. A single-file format, or
            // ExportAllToASingleFile, opens a file picker. Any other format opens a folder picker.
            // Each picker gets the box's current text as its starting value.
            if (MailFormatHelper.HasLogicalLocation(_mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat))
            {
                _mainWindow_VM.SelectTargetMailLocationInTargetFolderTree();
            }
            else if (MailFormatHelper.AcceptsExportOnlyToASingleFile(_mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat) || _mainWindow_VM.SelectedSession.SessionSettings.ExportAllToASingleFile)
            {
                var targetMailLocation = tbxTargetMailLocation.Text;
 
                _mainWindow_VM.SelectTargetMailFileLocation(targetMailLocation);
            }
            else
            {
                var targetMailLocation = tbxTargetMailLocation.Text;
               
                _mainWindow_VM.SelectTargetMailLocation(targetMailLocation);
            }
        }

        void SelectTargetCloudAttachmentButton_Click(object sender, RoutedEventArgs e)
        {
            var attachLocation = tbxTargetCloudAttachmentLocation.Text;
            _mainWindow_VM.SelectTargetCloudAttachmentLocation(attachLocation);
        }

        void SelectTargetPstFileButton_Click(object sender, RoutedEventArgs e)
        {
            var targetMailLocation = tbxTargetPstFile.Text;
            _mainWindow_VM.SelectTargetMailFileLocation(targetMailLocation);
        }

        public void OpenSourceExpander(bool focus = false)
        {
            // The expander is opened before focus is requested, because a control inside a
            // collapsed expander is not visible and cannot take focus.
            expanderSourceSettings.IsExpanded = true;
            expanderSourceSettings.BringIntoView();
            App.DoEvents();
            if (focus)
                cbxSourceFormat.Focus();
        }

        /// <summary>
        /// Works like OpenSourceExpander, but for the target section and its format combo box.
        /// </summary>
        public void OpenTargetExpander(bool focus = false)
        {
            expanderTargetSettings.IsExpanded = true;
            expanderTargetSettings.BringIntoView();
            App.DoEvents();
            if (focus)
                cbxTargetFormat.Focus();
        }

        /// <summary>
        /// Works like OpenSourceExpander, but for the filter section and its "process all folders"
        /// option.
        /// </summary>
        public void OpenFilterExpander(bool focus = false)
        {
            expanderFilterSettings.IsExpanded = true;
            expanderFilterSettings.BringIntoView();
            App.DoEvents();
            if (focus)
                rbtnProcessAllFolders.Focus();
        }

        void ChbxSourceHasNamespace_Click(object sender, RoutedEventArgs e)
        {
            if (_mainWindow_VM.SelectedSession is not null)
            {
                // Namespaces are rebuilt only when the box becomes checked. Unchecking leaves the
                // session's namespace list as it is.
                if (chbxSourceHasNamespace.IsChecked == true)
                {
                    _mainWindow_VM.SelectedSession.BuildSourceNamespaces();
                }
            }
            // This check runs even when no session is selected. The tree reloads only when the
            // namespace combo box is not on index 0; at index 0 nothing reloads.
            if (cbxSourceIMAPNamespace.SelectedIndex != 0)
            {
                _ReloadSourceFolderTree();
            }
        }

        void ChbxTargetNamespace_Click(object sender, RoutedEventArgs e)
        {
            // Works like the source version, but it never reloads a folder tree.
            if (_mainWindow_VM.SelectedSession is not null)
            {
                if (chbxTargetHasNamespace.IsChecked == true)
                {
                    _mainWindow_VM.SelectedSession.BuildTargetNamespaces();
                }
            }
        }

        /// <summary>
        /// A click on the folder criteria image turns off validation of the folder search criteria.
        /// The item criteria image below does the same for item criteria.
        /// </summary>
        void FolderSearchCriteriaImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                _mainWindow_VM.SelectedSession.SessionSettings.TurnOffFolderSearchCriteriaValidation();
            }
        }

        void ItemSearchCriteriaImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                _mainWindow_VM.SelectedSession.SessionSettings.TurnOffItemSearchCriteriaValidation();
            }
        }

        void EditSourceIMAPTokenFile_Click(object sender, RoutedEventArgs e)
        {
            // The button handler only passes the click on to EditSourceIMAPTokenFile.
            EditSourceIMAPTokenFile();
        }
    }
}
