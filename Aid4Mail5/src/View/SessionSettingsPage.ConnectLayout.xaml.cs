/*
 * Wires the settings page to its markup. Once the page is initialized, ConnectLayout looks up each
 * named element with FindName, stores it in its field and attaches event handlers, going through
 * the session, source, target and filter sections in turn. A few elements have no name, so two
 * static helpers walk the logical tree to reach them: FindLogicalChild searches an element's
 * descendants, and FindSiblingAfter searches the elements that follow it under the same parent.
 * Handlers go on those elements only when a match is found. Every named lookup is cast directly,
 * so a retyped element throws InvalidCastException at once, and a missing one throws as soon as a
 * handler is attached to it. All subscriptions use += and none is removed here.
 */
using Aid4Mail5.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Aid4Mail5.View
{
    public partial class SessionSettingsPage : Page
    {
        /// <summary>
        /// WPF calls this once per instance, when initialization ends. For a page built from
        /// markup, that is after its content and named elements exist, so FindName can resolve them
        /// here.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            // The base call raises the Initialized event first. Any Initialized subscriber
            // therefore runs before the fields below are filled and must not read them.
            base.OnInitialized(e);
            // The named fields are filled by InitializeComponent; this call attaches their handlers.
            ConnectLayout();
        }

        /// <summary>
        /// Each step follows one pattern: cast the FindName result to the type declared in markup,
        /// store it, then subscribe the handlers that control needs. Some steps depend on order:
        /// the token labels, template boxes and search boxes must be fetched before the tree
        /// helpers use them as anchors. Calling this method a second time would subscribe every
        /// handler again, so each event would run its handler twice.
        /// </summary>
        private void ConnectLayout()
        {
            // Loaded and Unloaded can each fire several times if the page leaves and rejoins the
            // tree, while this subscription happens once per instance. Whatever those handlers do
            // therefore repeats on every pass.
            Loaded += SessionSettingsPage_Loaded;
            Unloaded += SessionSettingsPage_Unloaded;

            #region Session
            svSessionSettingsPage = (ScrollViewer)FindName("svSessionSettingsPage");
            // PreviewMouseWheel tunnels from the root downwards. The scroll viewer sees wheel
            // input before the combo boxes and text boxes nested inside it can handle it.
            svSessionSettingsPage.PreviewMouseWheel += svSessionSettingsPage_PreviewMouseWheel;
            stpMain = (StackPanel)FindName("stpMain");
            lblSessionName = (Label)FindName("lblSessionName");
            gridSessionName = (Grid)FindName("gridSessionName");
            tbxSessionName = (TextBox)FindName("tbxSessionName");
            // The Preview events here fire before the TextBox processes the key or character. A
            // handler that marks one handled stops that input from reaching the box, while
            // LostKeyboardFocus reacts after the user leaves it.
            tbxSessionName.LostKeyboardFocus += TbxSessionName_LostKeyboardFocus;
            tbxSessionName.PreviewKeyDown += TbxSessionName_PreviewKeyDown;
            tbxSessionName.PreviewKeyUp += TbxSessionName_PreviewKeyUp;
            tbxSessionName.PreviewTextInput += TbxSessionName_PreviewTextInput;
            // TextBox_PreviewMouseDown is shared with the path, template and search boxes further
            // down. It can only tell them apart by its sender, and a change to it affects all of
            // them.
            tbxSessionName.PreviewMouseDown += TextBox_PreviewMouseDown;
            // The error label and the message block get no handlers here; they are only cached.
            lblSessionNameErrorDescription = (Label)FindName("lblSessionNameErrorDescription");
            tbxIOMessage = (TextBlock)FindName("tbxIOMessage");
            #endregion

            #region Source
            expanderSourceSettings = (Expander)FindName("expanderSourceSettings");
            // Only Expanded is handled on this expander, and the same holds for the target and
            // filter expanders. Collapsing one raises Collapsed, which nothing here subscribes to.
            expanderSourceSettings.Expanded += ExpanderSourceSettings_Expanded;
            ContainerSettings = (StackPanel)FindName("ContainerSettings");
            lblSourceFormat = (Label)FindName("lblSourceFormat");
            cbxSourceFormat = (ComboBox)FindName("cbxSourceFormat");
            cbxSourceFormat.SelectionChanged += CbxSourceFormat_SelectionChanged;
            // LayoutUpdated is not tied to this combo box. WPF raises it for every subscriber
            // after any layout pass, so this handler runs often, including when unrelated parts of
            // the page resize.
            cbxSourceFormat.LayoutUpdated += CbxSourceFormat_LayoutUpdated;
            lblSourceMailFormatErrorDescription = (Label)FindName("lblSourceMailFormatErrorDescription");
            stpSourceHasOutlookOption = (StackPanel)FindName("stpSourceHasOutlookOption");
            chbxSourceHasOutlookOption = (CheckBox)FindName("chbxSourceHasOutlookOption");
            // Click, unlike Checked and Unchecked, comes from user interaction. Code that sets
            // IsChecked on this box does not run the handler.
            chbxSourceHasOutlookOption.Click += SourceHasOutlookOption_Click;
            txbSourceHasOutlookOption = (TextBlock)FindName("txbSourceHasOutlookOption");
            stpSourceMimecastDownload = (StackPanel)FindName("stpSourceMimecastDownload");
            chbxSourceMimecastDownload = (CheckBox)FindName("chbxSourceMimecastDownload");
            // Checked fires whenever IsChecked becomes true, whether from a click or from code.
            // Nothing here subscribes to the change back to false.
            chbxSourceMimecastDownload.Checked += ChbxSourceMimecastDownload_Checked;
            txbSourceMimecastDownload = (TextBlock)FindName("txbSourceMimecastDownload");
            stpSourceSettings = (StackPanel)FindName("stpSourceSettings");
            stpSourceMailLocation = (StackPanel)FindName("stpSourceMailLocation");
            lblSourceMailLocation = (Label)FindName("lblSourceMailLocation");
            wrpPasswordSourcePstFile = (WrapPanel)FindName("wrpPasswordSourcePstFile");
            hlkPasswordSourcePstFile = (Hyperlink)FindName("hlkPasswordSourcePstFile");
            // The password link of the source PST file only has a Click handler. The wrap panel
            // and text block around it are cached for showing or hiding.
            hlkPasswordSourcePstFile.Click += HlkPasswordSourcePstFile_Click;
            txblPasswordSourcePstFile = (TextBlock)FindName("txblPasswordSourcePstFile");
            wrpFindSourceMailLocation = (WrapPanel)FindName("wrpFindSourceMailLocation");
            hlkLocalizeSourceMailLocation = (Hyperlink)FindName("hlkLocalizeSourceMailLocation");
            hlkLocalizeSourceMailLocation.Click += _HlkLocalizeSourceMailLocation_Click;
            wrpSourceMailbox = (WrapPanel)FindName("wrpSourceMailbox");
            hlkSelectSourceMailLocation = (Hyperlink)FindName("hlkSelectSourceMailLocation");
            hlkSelectSourceMailLocation.Click += SelectSourceMailLocation_Click;
            // FSPopupMenu comes from Aid4Mail5.Controls and reports through its own
            // SelectionChanged event. That event is separate from the Click of the select link
            // above it, so each has its own handler.
            FSPopup_SelectSourceFolderOrFile = (FSPopupMenu)FindName("FSPopup_SelectSourceFolderOrFile");
            FSPopup_SelectSourceFolderOrFile.SelectionChanged += FSPopup_SelectSourceFolderOrFile_SelectionChanged;
            // The placeholder is a separate TextBlock cached next to the text box it belongs with;
            // the box's handlers do not reference it here.
            tbxSourceMailLocation_placeholder = (TextBlock)FindName("tbxSourceMailLocation_placeholder");
            tbxSourceMailLocation = (TextBox)FindName("tbxSourceMailLocation");
            tbxSourceMailLocation.PreviewMouseDown += TextBox_PreviewMouseDown;
            tbxSourceMailLocation.KeyUp += TbxSourceMailLocation_KeyUp;
            tbxSourceMailLocation.LostFocus += TbxSourceMailLocation_LostFocus;
            // This box handles KeyUp, LostFocus and TextChanged. TextChanged also fires when code
            // assigns Text, so setting the source path programmatically runs that handler, whereas
            // KeyUp runs only for typing.
            tbxSourceMailLocation.TextChanged += TbxSourceMailLocation_TextChanged;
            lblSourceMailLocationErrorDescription = (Label)FindName("lblSourceMailLocationErrorDescription");
            stpSourcePassword = (StackPanel)FindName("stpSourcePassword");
            lblSourcePassword = (Label)FindName("lblSourcePassword");
            tbxSourcePassword_placeholder = (TextBlock)FindName("tbxSourcePassword_placeholder");
            pwdSourcePassword = (PasswordBox)FindName("pwdSourcePassword");
            // This Loaded belongs to the password box itself and is separate from the page's
            // Loaded subscribed above.
            pwdSourcePassword.Loaded += PwdSourcePassword_Loaded;
            // PasswordChanged is raised when the user edits the password and also when code
            // assigns Password, so its handler runs for both.
            pwdSourcePassword.PasswordChanged += PwdSourcePassword_PasswordChanged;
            lblSourcePasswordErrorDescription = (Label)FindName("lblSourcePasswordErrorDescription");
            stpSourceMailAddress = (StackPanel)FindName("stpSourceMailAddress");
            lblSourceEmailAddress = (Label)FindName("lblSourceEmailAddress");
            wrpAddSourceEmailAddress = (WrapPanel)FindName("wrpAddSourceEmailAddress");
            hlkAddSourceEmailAddress = (Hyperlink)FindName("hlkAddSourceEmailAddress");
            // The add-address link and the popup below each get their own handler, and the address
            // combo has a third. All three concern the source address but are wired independently.
            hlkAddSourceEmailAddress.Click += AddSourceEmailAddress_Click;
            FSPopup_MoreSourceEmailAddress = (FSPopupMenu)FindName("FSPopup_MoreSourceEmailAddress");
            FSPopup_MoreSourceEmailAddress.SelectionChanged += FSPopup_MoreSourceEmailAddress_SelectionChanged;
            cbxSourceMailAddress = (ComboBox)FindName("cbxSourceMailAddress");
            cbxSourceMailAddress.SelectionChanged += CbxSourceMailAddress_SelectionChanged;
            lblSourceOAuthTokenFileErrorDescription = (Label)FindName("lblSourceOAuthTokenFileErrorDescription");
            stpSourceDelegateSection = (StackPanel)FindName("stpSourceDelegateSection");
            chbxSourceDelegateAddress = (CheckBox)FindName("chbxSourceDelegateAddress");
            // The delegate checkbox reacts through Click only, so setting IsChecked from code does
            // not run its handler.
            chbxSourceDelegateAddress.Click += ChbxSourceDelegateAddress_Click;
            tbxSourceDelegateAddress = (TextBox)FindName("tbxSourceDelegateAddress");
            tbxSourceDelegateAddress.KeyUp += TbxSourceDelegateAddress_KeyUp;
            tbxSourceDelegateAddress.GotKeyboardFocus += TbxSourceDelegateAddress_GotKeyboardFocus;
            // PreviewLostKeyboardFocus is raised before focus leaves the delegate box. If a
            // handler marks it handled, WPF keeps focus in the box. GotKeyboardFocus runs when
            // focus enters.
            tbxSourceDelegateAddress.PreviewLostKeyboardFocus += TbxSourceDelegateAddress_PreviewLostKeyboardFocus;
            stpSourceIMAP = (StackPanel)FindName("stpSourceIMAP");
            lblSourceImapAddress = (Label)FindName("lblSourceImapAddress");
            wrpEditSourceIMAPTokenFile = (WrapPanel)FindName("wrpEditSourceIMAPTokenFile");
            hlkEditSourceIMAPTokenFile = (Hyperlink)FindName("hlkEditSourceIMAPTokenFile");
            // Handler names do not always repeat the field names. The edit link calls
            // EditSourceIMAPTokenFile_Click, the add link calls AddSourceImapFile_Click, and the
            // address combo calls CbxSourceImapFile_SelectionChanged.
            hlkEditSourceIMAPTokenFile.Click += EditSourceIMAPTokenFile_Click;
            wrpAddSourceIMAPAddress = (WrapPanel)FindName("wrpAddSourceIMAPAddress");
            hlkAddSourceIMAPAddress = (Hyperlink)FindName("hlkAddSourceIMAPAddress");
            hlkAddSourceIMAPAddress.Click += AddSourceImapFile_Click;
            FSPopup_MoreSourceIMAPTokenFile = (FSPopupMenu)FindName("FSPopup_MoreSourceIMAPTokenFile");
            FSPopup_MoreSourceIMAPTokenFile.SelectionChanged += FSPopup_MoreSourceIMAPTokenFile_SelectionChanged;
            cbxSourceImapAddress = (ComboBox)FindName("cbxSourceImapAddress");
            cbxSourceImapAddress.SelectionChanged += CbxSourceImapFile_SelectionChanged;
            lblSourceIMAPFileErrorDescription = (Label)FindName("lblSourceIMAPFileErrorDescription");
            chbxSourceHasNamespace = (CheckBox)FindName("chbxSourceHasNamespace");
            // On the source side, both the namespace checkbox and the namespace combo have
            // handlers. The target namespace combo further down gets none.
            chbxSourceHasNamespace.Click += ChbxSourceHasNamespace_Click;
            cbxSourceIMAPNamespace = (ComboBox)FindName("cbxSourceIMAPNamespace");
            cbxSourceIMAPNamespace.SelectionChanged += CbxSourceIMAPNamespace_SelectionChanged;
            txblSourceNamespacesMessage = (TextBlock)FindName("txblSourceNamespacesMessage");
            stpSourceMapiProfile = (StackPanel)FindName("stpSourceMapiProfile");
            lblSourceMapiProfile = (Label)FindName("lblSourceMapiProfile");
            hlkReloadSourceMapiProfile = (Hyperlink)FindName("hlkReloadSourceMapiProfile");
            // The profile and store reload links each have a Click handler, and their combos
            // report through SelectionChanged. The two pairs are wired separately.
            hlkReloadSourceMapiProfile.Click += ReloadSourceMapiProfile_Click;
            cbxSourceMapiProfile = (ComboBox)FindName("cbxSourceMapiProfile");
            cbxSourceMapiProfile.SelectionChanged += CbxSourceMapiProfiles_SelectionChanged;
            lblSourceMapiStore = (Label)FindName("lblSourceMapiStore");
            hlkSourceMapiStore = (Hyperlink)FindName("hlkSourceMapiStore");
            hlkSourceMapiStore.Click += ReloadSourceMapiStore_Click;
            cbxSourceMapiStore = (ComboBox)FindName("cbxSourceMapiStore");
            cbxSourceMapiStore.SelectionChanged += CbxSourceMapiStores_SelectionChanged;
            chbxMapiOpenRemoteStore = (CheckBox)FindName("chbxMapiOpenRemoteStore");
            chbxMapiOpenRemoteStore.Click += ChbxMapiOpenRemoteStore_Click;
            // The journaling-envelope checkbox is only cached; no event is attached to it.
            chbxRemoveJournalingEnvelope = (CheckBox)FindName("chbxRemoveJournalingEnvelope");
            chbxSaveIncrementalData = (CheckBox)FindName("chbxSaveIncrementalData");
            // Only Unchecked is handled on the save-incremental box, and only Checked on the
            // incremental-processing box below. Each reacts in one direction, and both events also
            // fire when code changes IsChecked.
            chbxSaveIncrementalData.Unchecked += ChbxSaveIncrementalData_Unchecked;
            chxIncrementalProcessing = (CheckBox)FindName("chxIncrementalProcessing");
            chxIncrementalProcessing.Checked += ChxIncrementalProcessing_Checked;
            #endregion

            #region Target
            expanderTargetSettings = (Expander)FindName("expanderTargetSettings");
            expanderTargetSettings.Expanded += ExpanderTargetSettings_Expanded;
            ContainerTarget = (StackPanel)FindName("ContainerTarget");
            lblTargetFormat = (Label)FindName("lblTargetFormat");
            cbxTargetFormat = (ComboBox)FindName("cbxTargetFormat");
            cbxTargetFormat.SelectionChanged += CbxTargetFormat_SelectionChanged;
            // Same LayoutUpdated behaviour as the source format combo: this handler runs after
            // layout passes anywhere on the page.
            cbxTargetFormat.LayoutUpdated += CbxTargetFormat_LayoutUpdated;
            lblTargetMailFormatErrorDescription = (Label)FindName("lblTargetMailFormatErrorDescription");
            stpTargetHasOutlookOption = (StackPanel)FindName("stpTargetHasOutlookOption");
            chbxTargetHasOutlookOption = (CheckBox)FindName("chbxTargetHasOutlookOption");
            chbxTargetHasOutlookOption.Click += TargetHasOutlookOption_Click;
            txbTargetHasOutlookOption = (TextBlock)FindName("txbTargetHasOutlookOption");
            stpTargetHasExcelOption = (StackPanel)FindName("stpTargetHasExcelOption");
            chbxTargetHasExcelOption = (CheckBox)FindName("chbxTargetHasExcelOption");
            // The Excel option checkbox and the PDF standard combo below get no handlers; they are
            // only cached.
            txbTargetHasExcelOption = (TextBlock)FindName("txbTargetHasExcelOption");
            stpPdfFileStandard = (StackPanel)FindName("stpPdfFileStandard");
            lblPdfFileStandard = (Label)FindName("lblPdfFileStandard");
            comboboxPdfFileStandard = (ComboBox)FindName("comboboxPdfFileStandard");
            stpTargetSettings = (StackPanel)FindName("stpTargetSettings");
            stpTargetIMAP = (StackPanel)FindName("stpTargetIMAP");
            lblTargetImapAddress = (Label)FindName("lblTargetImapAddress");
            wrpEditTargetIMAPTokenFile = (WrapPanel)FindName("wrpEditTargetIMAPTokenFile");
            hlkEditTargetIMAPTokenFile = (Hyperlink)FindName("hlkEditTargetIMAPTokenFile");
            // The target edit link calls EditTargetFile_Click, a name that does not mention IMAP.
            hlkEditTargetIMAPTokenFile.Click += EditTargetFile_Click;
            wrpAddTargetIMAPAddress = (WrapPanel)FindName("wrpAddTargetIMAPAddress");
            hlkAddTargetIMAPAddress = (Hyperlink)FindName("hlkAddTargetIMAPAddress");
            hlkAddTargetIMAPAddress.Click += AddTargetImapFile_Click;
            FSPopup_MoreTargetIMAPTokenFile = (FSPopupMenu)FindName("FSPopup_MoreTargetIMAPTokenFile");
            FSPopup_MoreTargetIMAPTokenFile.SelectionChanged += FSPopup_MoreTargetIMAPTokenFile_SelectionChanged;
            cbxTargetImapAddress = (ComboBox)FindName("cbxTargetImapAddress");
            cbxTargetImapAddress.SelectionChanged += CbxTargetImapFile_SelectionChanged;
            lblTargetImapFileErrorDescription = (Label)FindName("lblTargetImapFileErrorDescription");
            chbxTargetHasNamespace = (CheckBox)FindName("chbxTargetHasNamespace");
            chbxTargetHasNamespace.Click += ChbxTargetNamespace_Click;
            // Unlike its source counterpart, this namespace combo has no SelectionChanged handler.
            cmbxTargetIMAPNamespace = (ComboBox)FindName("cmbxTargetIMAPNamespace");
            txblTargetNamespacesMessage = (TextBlock)FindName("txblTargetNamespacesMessage");
            stpTargetMapi = (StackPanel)FindName("stpTargetMapi");
            lblTargetMapiProfile = (Label)FindName("lblTargetMapiProfile");
            hlkReloadTargetMapiProfileLink = (Hyperlink)FindName("hlkReloadTargetMapiProfileLink");
            hlkReloadTargetMapiProfileLink.Click += ReloadTargetMapiProfile_Click;
            cbxTargetMapiProfile = (ComboBox)FindName("cbxTargetMapiProfile");
            cbxTargetMapiProfile.SelectionChanged += CbxTargetMapiProfiles_SelectionChanged;
            lblTargetMapiStore = (Label)FindName("lblTargetMapiStore");
            hlkTargetMapiStore = (Hyperlink)FindName("hlkTargetMapiStore");
            hlkTargetMapiStore.Click += ReloadTargetMapiStore_Click;
            cbxTargetMapiStore = (ComboBox)FindName("cbxTargetMapiStore");
            cbxTargetMapiStore.SelectionChanged += CbxTargetMapiStores_SelectionChanged;
            stpTargetMailAddress = (StackPanel)FindName("stpTargetMailAddress");
            lblTargetMailAddress = (Label)FindName("lblTargetMailAddress");
            wrpAddTargetEmailAddress = (WrapPanel)FindName("wrpAddTargetEmailAddress");
            hlkAddTargetEmailAddress = (Hyperlink)FindName("hlkAddTargetEmailAddress");
            hlkAddTargetEmailAddress.Click += AddTargetEmailAddress_Click;
            FSPopup_MoreTargetEmailAddress = (FSPopupMenu)FindName("FSPopup_MoreTargetEmailAddress");
            FSPopup_MoreTargetEmailAddress.SelectionChanged += FSPopup_MoreTargetEmailAddress_SelectionChanged;
            cbxTargetMailAddress = (ComboBox)FindName("cbxTargetMailAddress");
            cbxTargetMailAddress.SelectionChanged += CbxTargetMailAddress_SelectionChanged;
            lblTargetOAuthTokenFileErrorDescription = (Label)FindName("lblTargetOAuthTokenFileErrorDescription");
            stpTargetDelegateSection = (StackPanel)FindName("stpTargetDelegateSection");
            // The target delegate checkbox is only cached. Its text box handles LostFocus through
            // TbxDelegateAddress_LostFocus, a name without the Target prefix.
            chbxTargetDelegateAddress = (CheckBox)FindName("chbxTargetDelegateAddress");
            tbxTargetDelegateAddress = (TextBox)FindName("tbxTargetDelegateAddress");
            tbxTargetDelegateAddress.LostFocus += TbxDelegateAddress_LostFocus;
            stpTargetPstFile = (StackPanel)FindName("stpTargetPstFile");
            lblPstFile = (Label)FindName("lblPstFile");
            wrpPasswordTargetPstFile = (WrapPanel)FindName("wrpPasswordTargetPstFile");
            hlkPasswordTargetPstFile = (Hyperlink)FindName("hlkPasswordTargetPstFile");
            hlkPasswordTargetPstFile.Click += HlkPasswordTargetPstFile_Click;
            txblPasswordTargetPstFile = (TextBlock)FindName("txblPasswordTargetPstFile");
            wrpTargetPstFile = (WrapPanel)FindName("wrpTargetPstFile");
            hlkSelectFileTargetPstFile = (Hyperlink)FindName("hlkSelectFileTargetPstFile");
            // The handler is named as if for a button, but it is attached to the Click of this
            // hyperlink.
            hlkSelectFileTargetPstFile.Click += SelectTargetPstFileButton_Click;
            txblSelectTargetPstFile = (TextBlock)FindName("txblSelectTargetPstFile");
            tbxTargetPstFile_placeholder = (TextBlock)FindName("tbxTargetPstFile_placeholder");
            tbxTargetPstFile = (TextBox)FindName("tbxTargetPstFile");
            tbxTargetPstFile.KeyUp += TbxTargetPstFile_KeyUp;
            tbxTargetPstFile.PreviewMouseDown += TextBox_PreviewMouseDown;
            // TextChanged also fires when code assigns the PST path, unlike the KeyUp handler
            // above it.
            tbxTargetPstFile.TextChanged += TbxTargetPstFile_TextChanged;
            lblTargetPstFileErrorDescription = (Label)FindName("lblTargetPstFileErrorDescription");
            stpAllowEmbeddedAttachments = (StackPanel)FindName("stpAllowEmbeddedAttachments");
            chbxAllowEmbeddedAttachments = (CheckBox)FindName("chbxAllowEmbeddedAttachments");
            txbAllowEmbeddedAttachments = (TextBlock)FindName("txbAllowEmbeddedAttachments");
            stpExportAllToASingleFile = (StackPanel)FindName("stpExportAllToASingleFile");
            chbxExportAllToASingleFile = (CheckBox)FindName("chbxExportAllToASingleFile");
            // Only Click is handled, so code that sets IsChecked on this box does not run the
            // handler.
            chbxExportAllToASingleFile.Click += ChbxExportAllToASingleFile_Click;
            txbExportAllToASingleFile = (TextBlock)FindName("txbExportAllToASingleFile");
            stpTargetMailLocation = (StackPanel)FindName("stpTargetMailLocation");
            lblTargetMailLocation = (Label)FindName("lblTargetMailLocation");
            wrpFindTargetMailLocation = (WrapPanel)FindName("wrpFindTargetMailLocation");
            hlkLocalizeTargetMailLocation = (Hyperlink)FindName("hlkLocalizeTargetMailLocation");
            hlkLocalizeTargetMailLocation.Click += HlkLocalizeTargetMailLocation_Click;
            wrpTargetMailbox = (WrapPanel)FindName("wrpTargetMailbox");
            hlkSelectTargetMailLocation = (Hyperlink)FindName("hlkSelectTargetMailLocation");
            hlkSelectTargetMailLocation.Click += SelectTargetLocationButton_Click;
            FSPopup_SelectTargetFolderOrFile = (FSPopupMenu)FindName("FSPopup_SelectTargetFolderOrFile");
            FSPopup_SelectTargetFolderOrFile.SelectionChanged += FSPopup_SelectTargetFolderOrFile_SelectionChanged;
            tbxTargetMailLocation_placeholder = (TextBlock)FindName("tbxTargetMailLocation_placeholder");
            tbxTargetMailLocation = (TextBox)FindName("tbxTargetMailLocation");
            // The target location box handles KeyUp and LostFocus but not TextChanged. Its
            // handlers run on typing and focus loss, not when code sets its text.
            tbxTargetMailLocation.KeyUp += TbxTargetMailLocation_KeyUp;
            tbxTargetMailLocation.PreviewMouseDown += TextBox_PreviewMouseDown;
            tbxTargetMailLocation.LostFocus += TbxTargetMailLocation_LostFocus;
            lblTargetMailLocationErrorDescription = (Label)FindName("lblTargetMailLocationErrorDescription");
            stpTargetCloudAttachmentLocation = (StackPanel)FindName("stpTargetCloudAttachmentLocation");
            lblTargetCloudAttachmentLocation = (Label)FindName("lblTargetCloudAttachmentLocation");
            wrpTargetCloudAttachmentbox = (WrapPanel)FindName("wrpTargetCloudAttachmentbox");
            hlkSelectTargetCloudAttachmentLocation = (Hyperlink)FindName("hlkSelectTargetCloudAttachmentLocation");
            hlkSelectTargetCloudAttachmentLocation.Click += SelectTargetCloudAttachmentButton_Click;
            tbxTargetCloudAttachmentLocation_placeholder = (TextBlock)FindName("tbxTargetCloudAttachmentLocation_placeholder");
            tbxTargetCloudAttachmentLocation = (TextBox)FindName("tbxTargetCloudAttachmentLocation");
            // The cloud attachment box follows the same pattern as the target location box: KeyUp,
            // the shared mouse handler and LostFocus.
            tbxTargetCloudAttachmentLocation.KeyUp += TbxTargetCloudAttachmentLocation_KeyUp;
            tbxTargetCloudAttachmentLocation.PreviewMouseDown += TextBox_PreviewMouseDown;
            tbxTargetCloudAttachmentLocation.LostFocus += TbxTargetCloudAttachmentLocation_LostFocus;
            lblTargetCloudAttachmentLocationErrorDescription = (Label)FindName("lblTargetCloudAttachmentLocationErrorDescription");
            stpTargetFolderPathFormat = (StackPanel)FindName("stpTargetFolderPathFormat");
            lblTargetFolderPathFormat = (Label)FindName("lblTargetFolderPathFormat");
            cbxTargetFolderPathFormat = (ComboBox)FindName("cbxTargetFolderPathFormat");
            cbxTargetFolderPathFormat.SelectionChanged += CbxTargetFolderPathFormat_SelectionChanged;
            lblFolderStructureTemplate = (Label)FindName("lblFolderStructureTemplate");
            // The clickable part of the folder tokens label has no name, so the next statement
            // finds it by searching the logical tree.
            FolderStructureTokens = (Label)FindName("FolderStructureTokens");

            // Example: the label's Content is a TextBlock holding a Hyperlink. GetChildren on the
            // label yields the TextBlock, the recursion into it yields the Hyperlink inline, and
            // that is returned. If the content is plain text, the only child is a string and the
            // search returns null. The code then falls back to the first Hyperlink after the label
            // under the same logical parent.
            Hyperlink folderStructureTokensLink = FindLogicalChild<Hyperlink>(FolderStructureTokens)
                                                  ?? FindSiblingAfter<Hyperlink>(FolderStructureTokens);
            // If both searches miss, the page still loads, but the tokens link gets no handlers.
            if (folderStructureTokensLink is not null)
            {
                folderStructureTokensLink.Click += FolderStructureTokens_Click;
                // Click is not tied to a mouse press, so these two handlers cannot rely on each
                // other having run. For a mouse click, PreviewMouseDown arrives first.
                folderStructureTokensLink.PreviewMouseDown += FolderStructureTokens_PreviewMouseDown;
            }

            // TwoLevelPopup comes from Aid4Mail5.Controls; only its SelectionChanged event is
            // wired.
            Popup_FolderStructureTokens = (TwoLevelPopup)FindName("Popup_FolderStructureTokens");
            Popup_FolderStructureTokens.SelectionChanged += Popup_FolderStructureTokens_SelectionChanged;
            tbxTargetFolderPathTemplate = (TextBox)FindName("tbxTargetFolderPathTemplate");
            // The folder template box reacts to KeyUp, while the file name template box below
            // reacts to TextChanged. Text placed into this box by code does not run its KeyUp
            // handler.
            tbxTargetFolderPathTemplate.KeyUp += TbxTargetFolderPathTemplate_KeyUp;
            tbxTargetFolderPathTemplate.PreviewMouseDown += TextBox_PreviewMouseDown;

            // FindLogicalChild gets the box's ContextMenu. If there is none, the null fails the
            // DependencyObject cast and no handler is attached. Otherwise, the first MenuItem
            // found depth-first receives the clear handler. For a menu of Cut, Copy and Clear,
            // that would be Cut.
            MenuItem folderStructureTemplateClearItem = FindLogicalChild<MenuItem>(tbxTargetFolderPathTemplate.ContextMenu);
            if (folderStructureTemplateClearItem is not null)
                folderStructureTemplateClearItem.Click += FolderStructureTemplate_ClearClick;

            lblTargetFolderPathTemplateErrorDescription = (Label)FindName("lblTargetFolderPathTemplateErrorDescription");
            stpFileName = (StackPanel)FindName("stpFileName");
            lblTargetFileNameFormat = (Label)FindName("lblTargetFileNameFormat");
            cbxTargetFileNameFormat = (ComboBox)FindName("cbxTargetFileNameFormat");
            dkpFileNameTemplate = (DockPanel)FindName("dkpFileNameTemplate");
            lblFileNameTemplate = (Label)FindName("lblFileNameTemplate");
            FileNameTokens = (Label)FindName("FileNameTokens");

            // Same two-stage search as for the folder tokens: first inside the label, then among
            // the elements after it.
            Hyperlink fileNameTokensLink = FindLogicalChild<Hyperlink>(FileNameTokens)
                                           ?? FindSiblingAfter<Hyperlink>(FileNameTokens);
            if (fileNameTokensLink is not null)
            {
                fileNameTokensLink.Click += FileNameTokens_Click;
                fileNameTokensLink.PreviewMouseDown += FileNameTokens_PreviewMouseDown;
            }

            Popup_FileNameTokens = (TwoLevelPopup)FindName("Popup_FileNameTokens");
            Popup_FileNameTokens.SelectionChanged += Popup_FileNameTokens_SelectionChanged;
            tbxTargetFileNameTemplate = (TextBox)FindName("tbxTargetFileNameTemplate");
            // TextChanged runs for typing and for any text set by code, unlike the KeyUp used on
            // the folder template box.
            tbxTargetFileNameTemplate.TextChanged += TbxTargetFileNameTemplate_TextChanged;
            tbxTargetFileNameTemplate.PreviewMouseDown += TextBox_PreviewMouseDown;

            // The same first-MenuItem rule applies: the clear handler lands on the earliest
            // MenuItem in this box's context menu.
            MenuItem fileNameTemplateClearItem = FindLogicalChild<MenuItem>(tbxTargetFileNameTemplate.ContextMenu);
            if (fileNameTemplateClearItem is not null)
                fileNameTemplateClearItem.Click += FileNameTemplate_ClearClick;

            lblTargetFileNameTemplateErrorDescription = (Label)FindName("lblTargetFileNameTemplateErrorDescription");
            stpTargetFieldsFileName = (StackPanel)FindName("stpTargetFieldsFileName");
            lblTargetFileContentFields = (Label)FindName("lblTargetFileContentFields");
            wrpEditTargetEmailFieldList = (WrapPanel)FindName("wrpEditTargetEmailFieldList");
            hlkEditTargetEmailFieldList = (Hyperlink)FindName("hlkEditTargetEmailFieldList");
            // The field-list edit link, add link, popup and combo each have their own handler. The
            // wrap panels around the links are cached for showing or hiding.
            hlkEditTargetEmailFieldList.Click += HlkEditTargetEmailFieldList_Click;
            wrpAddTargetEmailFieldList = (WrapPanel)FindName("wrpAddTargetEmailFieldList");
            hlkAddTargetEmailFieldList = (Hyperlink)FindName("hlkAddTargetEmailFieldList");
            hlkAddTargetEmailFieldList.Click += HlkAddTargetEmailFieldList_Click;
            FSPopup_MoreTargetEmailFieldList = (FSPopupMenu)FindName("FSPopup_MoreTargetEmailFieldList");
            FSPopup_MoreTargetEmailFieldList.SelectionChanged += FSPopup_MoreTargetEmailFieldList_SelectionChanged;
            cmbxTargetFieldsFileName = (ComboBox)FindName("cmbxTargetFieldsFileName");
            cmbxTargetFieldsFileName.SelectionChanged += CmbxTargetFieldsFileName_SelectionChanged;
            lblTargetFieldsFileNameErrorDescription = (Label)FindName("lblTargetFieldsFileNameErrorDescription");
            lblTargetModifierScript = (Label)FindName("lblTargetModifierScript");
            wrpOpenModifierScript = (WrapPanel)FindName("wrpOpenModifierScript");
            hlkEditModifierScript = (Hyperlink)FindName("hlkEditModifierScript");
            // The modifier script controls follow the same edit/add/popup/combo layout as the
            // field list above.
            hlkEditModifierScript.Click += HlkEditModifierScript_Click;
            wrpAddModifierScript = (WrapPanel)FindName("wrpAddModifierScript");
            hlkAddModifierScript = (Hyperlink)FindName("hlkAddModifierScript");
            hlkAddModifierScript.Click += HlkAddModifierScript_Click;
            FSPopup_MoreModifierScript = (FSPopupMenu)FindName("FSPopup_MoreModifierScript");
            FSPopup_MoreModifierScript.SelectionChanged += FSPopup_MoreModifierScript_SelectionChanged;
            cmbxModifierScript = (ComboBox)FindName("cmbxModifierScript");
            cmbxModifierScript.SelectionChanged += cmbxModifierScript_SelectionChanged;
            stpLimitPstFileSize = (StackPanel)FindName("stpLimitPstFileSize");
            lblTargetLimitPstFileSize = (Label)FindName("lblTargetLimitPstFileSize");
            // The PST size-limit combo and the three checkboxes after it are only cached; no
            // events are attached to them.
            comboboxLimitPstFileSize = (ComboBox)FindName("comboboxLimitPstFileSize");
            chxTargetCreateIndex = (CheckBox)FindName("chxTargetCreateIndex");
            chxTargetCanAppendMail = (CheckBox)FindName("chxTargetCanAppendMail");
            chxAddMetadataToHeader = (CheckBox)FindName("chxAddMetadataToHeader");
            #endregion

            #region Filter
            expanderFilterSettings = (Expander)FindName("expanderFilterSettings");
            expanderFilterSettings.Expanded += ExpanderFilterSettings_Expanded;
            stpFilter = (StackPanel)FindName("stpFilter");
            ContainerFilter = (StackPanel)FindName("ContainerFilter");
            rbtnProcessAllFolders = (RadioButton)FindName("rbtnProcessAllFolders");
            // The three folder-filter radio buttons share RBtnFolderFilter_Click. Click is raised
            // on every user click, even on a button that is already checked, whereas Checked fires
            // only on a change of state.
            rbtnProcessAllFolders.Click += RBtnFolderFilter_Click;
            rbtnSelectInFolderTree = (RadioButton)FindName("rbtnSelectInFolderTree");
            rbtnSelectInFolderTree.Click += RBtnFolderFilter_Click;
            rbtnFolderSearchQuery = (RadioButton)FindName("rbtnFolderSearchQuery");
            rbtnFolderSearchQuery.Click += RBtnFolderFilter_Click;
            chbxIncludeHiddenFolders = (CheckBox)FindName("chbxIncludeHiddenFolders");
            // Only Click is handled on the hidden-folders checkbox.
            chbxIncludeHiddenFolders.Click += ChbxIncludeHiddenFolders_Click;
            wrpExportFolderTree = (WrapPanel)FindName("wrpExportFolderTree");
            hlkExportFolderTree = (Hyperlink)FindName("hlkExportFolderTree");
            hlkExportFolderTree.Click += ExportFolderTree_Click;
            hlkReloadSourceFolderTree = (Hyperlink)FindName("hlkReloadSourceFolderTree");
            hlkReloadSourceFolderTree.Click += ReloadSourceFolderTree_Click;
            gridFolderTree = (Grid)FindName("gridFolderTree");
            tbxSourceFolderTreeMessage = (TextBox)FindName("tbxSourceFolderTreeMessage");
            tvSourceFolderTreeView = (TreeView)FindName("tvSourceFolderTreeView");
            // KeyUp bubbles, so this handler also sees keys released while a tree item inside the
            // view has focus.
            tvSourceFolderTreeView.KeyUp += TvSourceFolderTreeView_KeyUp;
            stpDummySourceFolderTreeView = (StackPanel)FindName("stpDummySourceFolderTreeView");
            dplSelectedFoldersLabel = (DockPanel)FindName("dplSelectedFoldersLabel");
            lblSelectedFoldersLabel = (Label)FindName("lblSelectedFoldersLabel");
            hlkShowHideEmptyFolders = (Hyperlink)FindName("hlkShowHideEmptyFolders");
            hlkShowHideEmptyFolders.Click += ShowHideEmptyFolders_Click;
            hlkFolderSearchClear = (Hyperlink)FindName("hlkFolderSearchClear");
            // The clear and validate links of the folder search have separate Click handlers.
            hlkFolderSearchClear.Click += FolderSearchClear_Click;
            hlkFolderSearchValidate = (Hyperlink)FindName("hlkFolderSearchValidate");
            hlkFolderSearchValidate.Click += FolderSearchValidate_Click;
            tbxFolderSearchCriteria = (TextBox)FindName("tbxFolderSearchCriteria");
            // TextChanged on the folder search box fires on every edit, typed or set by code.
            tbxFolderSearchCriteria.TextChanged += tbxFolderSearchCriteria_TextChanged;
            tbxFolderSearchCriteria.PreviewMouseDown += TextBox_PreviewMouseDown;

            // FindSiblingAfter walks the logical children of the search box's parent and returns
            // the first TextBlock after the box. For children ordered TextBox, TextBlock, Image,
            // it returns that TextBlock, and a TextBlock placed before the box is ignored.
            TextBlock folderSearchCriteriaText = FindSiblingAfter<TextBlock>(tbxFolderSearchCriteria);
            if (folderSearchCriteriaText is not null)
                folderSearchCriteriaText.MouseLeftButtonDown += FolderSearchCriteriaImage_MouseLeftButtonDown;

            // The image found after the box gets the same handler as the text block, so clicking
            // either runs FolderSearchCriteriaImage_MouseLeftButtonDown.
            Image folderSearchCriteriaImage = FindSiblingAfter<Image>(tbxFolderSearchCriteria);
            if (folderSearchCriteriaImage is not null)
                folderSearchCriteriaImage.MouseLeftButtonDown += FolderSearchCriteriaImage_MouseLeftButtonDown;

            SearchBoxFolder = (SearchBox)FindName("SearchBoxFolder");
            // SearchBox comes from Aid4Mail5.Controls; its two validation events are wired to
            // folder-specific handlers.
            SearchBoxFolder.RequestValidation += FolderSearchBox_RequestValidation;
            SearchBoxFolder.RequestValidationReset += FolderSearchBox_RequestValidationReset;
            hlkOpenCloseSearchBoxFolderAssistant = (Hyperlink)FindName("hlkOpenCloseSearchBoxFolderAssistant");
            hlkOpenCloseSearchBoxFolderAssistant.Click += OpenCloseSearchBoxFolderAssistant_Click;
            stpNativeFilterSection = (StackPanel)FindName("stpNativeFilterSection");
            rbtnProcessAll = (RadioButton)FindName("rbtnProcessAll");
            // The three native-filter radio buttons share RBtnNative_Click, with the same Click
            // semantics as the folder-filter group.
            rbtnProcessAll.Click += RBtnNativeFilter_Click;
            rbtnNativeDateFilter = (RadioButton)FindName("rbtnNativeDateFilter");
            rbtnNativeDateFilter.Click += RBtnNativeFilter_Click;
            rbtnNativeSearchQuery = (RadioButton)FindName("rbtnNativeSearchQuery");
            rbtnNativeSearchQuery.Click += RBtnNativeFilter_Click;
            stpNativeSearch = (StackPanel)FindName("stpNativeSearch");
            stpWarningNativeFilterSection = (StackPanel)FindName("stpWarningNativeFilterSection");
            rbtnNativeAnyDate = (RadioButton)FindName("rbtnNativeAnyDate");
            // RBtnDate_Click also serves the three item date radio buttons further down. That
            // makes six buttons in two groups behind one handler, which can only tell them apart
            // by its sender.
            rbtnNativeAnyDate.Click += RBtnDate_Click;
            rbtnNativeSpecificDate = (RadioButton)FindName("rbtnNativeSpecificDate");
            rbtnNativeSpecificDate.Click += RBtnDate_Click;
            rbtnNativeDateRange = (RadioButton)FindName("rbtnNativeDateRange");
            rbtnNativeDateRange.Click += RBtnDate_Click;
            gridNativeDate = (Grid)FindName("gridNativeDate");
            tbxNativeDate = (TextBox)FindName("tbxNativeDate");
            // IsVisible depends on ancestors too, so this handler fires when the box itself or any
            // parent is shown or hidden. The single-date and From boxes share it; the To box has
            // none.
            tbxNativeDate.IsVisibleChanged += TbxNativeDate_IsVisibleChanged;
            tbxNativeDate.PreviewKeyUp += TbxNativeDate_PreviewKeyUp;
            // TbxDate_PreviewTextInput is shared by all six date boxes. It fires for typed
            // characters before they are inserted. Backspace and Delete raise no text input and
            // show up only in the PreviewKeyUp handlers.
            tbxNativeDate.PreviewTextInput += TbxDate_PreviewTextInput;
            gridNativeDateFrom = (Grid)FindName("gridNativeDateFrom");
            tbxNativeDateFrom = (TextBox)FindName("tbxNativeDateFrom");
            tbxNativeDateFrom.IsVisibleChanged += TbxNativeDate_IsVisibleChanged;
            // Each date box has its own PreviewKeyUp handler, even though all of them share the
            // text-input handler.
            tbxNativeDateFrom.PreviewKeyUp += TbxNativeDateFrom_PreviewKeyUp;
            tbxNativeDateFrom.PreviewTextInput += TbxDate_PreviewTextInput;
            lblNativeDateErrorDescription = (Label)FindName("lblNativeDateErrorDescription");
            lblNativeDateFromErrorDescription = (Label)FindName("lblNativeDateFromErrorDescription");
            gridNativeDateTo = (Grid)FindName("gridNativeDateTo");
            tbxNativeDateTo = (TextBox)FindName("tbxNativeDateTo");
            // The To box gets key and text-input handlers but no IsVisibleChanged handler.
            tbxNativeDateTo.PreviewKeyUp += TbxNativeDateTo_PreviewKeyUp;
            tbxNativeDateTo.PreviewTextInput += TbxDate_PreviewTextInput;
            lblNativeDateToErrorDescription = (Label)FindName("lblNativeDateToErrorDescription");
            // The native search criteria box is only cached; no events are attached to it.
            tbxNativeSearchCriteria = (TextBox)FindName("tbxNativeSearchCriteria");
            ContainerItemFilter = (StackPanel)FindName("ContainerItemFilter");
            rbtnProcessAllItems = (RadioButton)FindName("rbtnProcessAllItems");
            // The three item-filter radio buttons share RBtnItemFilter_Click.
            rbtnProcessAllItems.Click += RBtnItemFilter_Click;
            rbtnBasicSearch = (RadioButton)FindName("rbtnBasicSearch");
            rbtnBasicSearch.Click += RBtnItemFilter_Click;
            rbtnItemSearchQuery = (RadioButton)FindName("rbtnItemSearchQuery");
            rbtnItemSearchQuery.Click += RBtnItemFilter_Click;
            // The skip-duplicates and skip-unpurged checkboxes are only cached.
            chxSkipDuplicates = (CheckBox)FindName("chxSkipDuplicates");
            chxSkipUnpurged = (CheckBox)FindName("chxSkipUnpurged");
            rbtnAnyDate = (RadioButton)FindName("rbtnAnyDate");
            // The item date group uses the same RBtnDate_Click as the native date group above.
            rbtnAnyDate.Click += RBtnDate_Click;
            rbtnSpecificDate = (RadioButton)FindName("rbtnSpecificDate");
            rbtnSpecificDate.Click += RBtnDate_Click;
            rbtnDateRange = (RadioButton)FindName("rbtnDateRange");
            rbtnDateRange.Click += RBtnDate_Click;
            gridDate = (Grid)FindName("gridDate");
            tbxDate = (TextBox)FindName("tbxDate");
            // The item date boxes use TbxDate_IsVisibleChanged, a different handler from the
            // native boxes, with the same single-date and From pairing.
            tbxDate.IsVisibleChanged += TbxDate_IsVisibleChanged;
            tbxDate.PreviewKeyUp += TbxDate_PreviewKeyUp;
            tbxDate.PreviewTextInput += TbxDate_PreviewTextInput;
            gridDateFrom = (Grid)FindName("gridDateFrom");
            tbxDateFrom = (TextBox)FindName("tbxDateFrom");
            tbxDateFrom.IsVisibleChanged += TbxDate_IsVisibleChanged;
            tbxDateFrom.PreviewKeyUp += TbxDateFrom_PreviewKeyUp;
            tbxDateFrom.PreviewTextInput += TbxDate_PreviewTextInput;
            lblDateErrorDescription = (Label)FindName("lblDateErrorDescription");
            lblDateFromErrorDescription = (Label)FindName("lblDateFromErrorDescription");
            gridDateTo = (Grid)FindName("gridDateTo");
            tbxDateTo = (TextBox)FindName("tbxDateTo");
            tbxDateTo.PreviewKeyUp += TbxDateTo_PreviewKeyUp;
            tbxDateTo.PreviewTextInput += TbxDate_PreviewTextInput;
            lblDateToErrorDescription = (Label)FindName("lblDateToErrorDescription");
            wrpSearchListEdit = (WrapPanel)FindName("wrpSearchListEdit");
            hlkSearchListEdit = (Hyperlink)FindName("hlkSearchListEdit");
            // The search list links, popup and combo follow the same edit/add/popup/combo layout
            // as the script selectors.
            hlkSearchListEdit.Click += HlkSearchListEdit_Click;
            wrpSearchListAdd = (WrapPanel)FindName("wrpSearchListAdd");
            hlkSearchListAdd = (Hyperlink)FindName("hlkSearchListAdd");
            hlkSearchListAdd.Click += HlkSearchListAdd_Click;
            FSPopup_MoreSearchList = (FSPopupMenu)FindName("FSPopup_MoreSearchList");
            FSPopup_MoreSearchList.SelectionChanged += FSPopup_MoreSearchList_SelectionChanged;
            cmbxSearchList = (ComboBox)FindName("cmbxSearchList");
            cmbxSearchList.SelectionChanged += CmbxSearchList_SelectionChanged;
            FSPopup_SelectTokenization_BS = (FSPopupMenu)FindName("FSPopup_SelectTokenization_BS");
            // The two popups with the _BS suffix have handlers separate from the tokenization and
            // case-detection popups wired further down.
            FSPopup_SelectTokenization_BS.SelectionChanged += FSPopup_SelectTokenization_BS_SelectionChanged;
            FSPopup_CaseDetection_BS = (FSPopupMenu)FindName("FSPopup_CaseDetection_BS");
            FSPopup_CaseDetection_BS.SelectionChanged += FSPopup_CaseDetection_BS_SelectionChanged;
            hlkItemSearchClear = (Hyperlink)FindName("hlkItemSearchClear");
            hlkItemSearchClear.Click += ItemSearchClear_Click;
            hlkItemSearchValidate = (Hyperlink)FindName("hlkItemSearchValidate");
            hlkItemSearchValidate.Click += ItemSearchValidate_Click;
            tbxItemSearchCriteria = (TextBox)FindName("tbxItemSearchCriteria");
            tbxItemSearchCriteria.TextChanged += tbxItemSearchCriteria_TextChanged;
            tbxItemSearchCriteria.PreviewMouseDown += TextBox_PreviewMouseDown;

            // The same sibling search as for the folder search box, anchored on the item search
            // box.
            TextBlock itemSearchCriteriaText = FindSiblingAfter<TextBlock>(tbxItemSearchCriteria);
            if (itemSearchCriteriaText is not null)
                itemSearchCriteriaText.MouseLeftButtonDown += ItemSearchCriteriaImage_MouseLeftButtonDown;

            // The image next to the item search box gets the same item handler.
            Image itemSearchCriteriaImage = FindSiblingAfter<Image>(tbxItemSearchCriteria);
            if (itemSearchCriteriaImage is not null)
                itemSearchCriteriaImage.MouseLeftButtonDown += ItemSearchCriteriaImage_MouseLeftButtonDown;

            // The item SearchBox has its own pair of validation handlers, distinct from the folder
            // search box's pair.
            SearchBoxItem = (SearchBox)FindName("SearchBoxItem");
            SearchBoxItem.RequestValidation += ItemSearchBox_RequestValidation;
            SearchBoxItem.RequestValidationReset += ItemSearchBox_RequestValidationReset;
            FSPopup_SelectTokenization = (FSPopupMenu)FindName("FSPopup_SelectTokenization");
            FSPopup_SelectTokenization.SelectionChanged += FSPopup_SelectTokenization_SelectionChanged;
            FSPopup_CaseDetection = (FSPopupMenu)FindName("FSPopup_CaseDetection");
            FSPopup_CaseDetection.SelectionChanged += FSPopup_CaseDetection_SelectionChanged;
            // The assistant link toggles through Click only.
            hlkOpenCloseSearchBoxItemAssistant = (Hyperlink)FindName("hlkOpenCloseSearchBoxItemAssistant");
            hlkOpenCloseSearchBoxItemAssistant.Click += OpenCloseSearchBoxItemAssistant_Click;
            chxSearchAttachments = (CheckBox)FindName("chxSearchAttachments");
            // Only Unchecked is handled on the attachments box, and only Checked on the two boxes
            // after it. Each reacts in a single direction, and both events also fire when code
            // changes IsChecked.
            chxSearchAttachments.Unchecked += ChxSearchAttachments_Unchecked;
            chxSearchInContainers = (CheckBox)FindName("chxSearchInContainers");
            chxSearchInContainers.Checked += ChxSearchInContainers_Checked;
            chxSearchFileMetadata = (CheckBox)FindName("chxSearchFileMetadata");
            chxSearchFileMetadata.Checked += ChxSearchFileMetadata_Checked;
            ContainerPythonScript = (StackPanel)FindName("ContainerPythonScript");
            lblFilterScript = (Label)FindName("lblFilterScript");
            wrpOpenFilterScript = (WrapPanel)FindName("wrpOpenFilterScript");
            hlkEditFilterScript = (Hyperlink)FindName("hlkEditFilterScript");
            // The filter script controls follow the same edit/add/popup/combo layout as the
            // modifier script.
            hlkEditFilterScript.Click += HlkEditFilterScript_Click;
            wrpAddFilterScript = (WrapPanel)FindName("wrpAddFilterScript");
            hlkAddFilterScript = (Hyperlink)FindName("hlkAddFilterScript");
            hlkAddFilterScript.Click += HlkAddFilterScript_Click;
            FSPopup_MoreFilterScript = (FSPopupMenu)FindName("FSPopup_MoreFilterScript");
            FSPopup_MoreFilterScript.SelectionChanged += FSPopup_MoreFilterScript_SelectionChanged;
            cmbxFilterScript = (ComboBox)FindName("cmbxFilterScript");
            cmbxFilterScript.SelectionChanged += cmbxFilterScript_SelectionChanged;
            #endregion
        }

        #region Logical tree helpers
        /// <summary>
        /// Depth-first, pre-order search of the logical tree below parent. The parent itself is
        /// never tested, and the first descendant of type T in child order wins. Template parts
        /// live only in the visual tree, so they are not found. Recursion goes as deep as the tree.
        /// </summary>
        private static T FindLogicalChild<T>(object parent) where T : class
        {
            // Content such as a plain string, or a null argument, is not a DependencyObject. The
            // cast yields null and the search ends with nothing found.
            DependencyObject element = parent as DependencyObject;
            if (element is null)
                return null;

            // GetChildren returns the logical children in order. These include non-element objects
            // such as string content, which the recursive call turns away at the cast above.
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                // A child that matches is returned before its own children are searched, so an
                // outer match beats one nested inside it.
                if (child is T match)
                    return match;

                // This call descends into the child's subtree. The first non-null result ends the
                // whole search, so later siblings are not examined.
                T found = FindLogicalChild<T>(child);
                if (found is not null)
                    return found;
            }

            // Nothing of type T was found anywhere below parent.
            return null;
        }

        /// <summary>
        /// Returns the first logical sibling of type T that comes after element under the same
        /// parent. Siblings before element are skipped, and elements nested inside a sibling are
        /// not searched.
        /// </summary>
        private static T FindSiblingAfter<T>(FrameworkElement element) where T : class
        {
            if (element is null)
                return null;

            // Only a logical parent counts. An element that sits only in a visual tree, such as a
            // template part, has none, and the method returns null.
            DependencyObject parent = LogicalTreeHelper.GetParent(element);
            if (parent is null)
                return null;

            // This flag turns true when the loop reaches element itself. Only children after that
            // point can match.
            bool passedElement = false;
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                // The element itself is never returned, even if it is of type T, because this
                // branch catches it before the type test.
                if (ReferenceEquals(child, element))
                    passedElement = true;
                else if (passedElement && child is T match)
                    return match;
            }

            // Reached when element has no later sibling of type T, including when it is the last
            // child.
            return null;
        }
        #endregion
    }
}
