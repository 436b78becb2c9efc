/*
 * Handles the session settings page's event wiring for mail locations, IMAP and OAuth token files,
 * delegate addresses and the folder, native and item filters, forwarding each to the main window
 * view model and its SelectedSession. Most handlers first check that a session is selected, then
 * update SessionSettings flags or push a control's binding to its source, and then ask the session
 * to refresh dependent links, namespaces or the source folder tree. Source mail location and
 * source delegate address edits are debounced with two dispatcher timers: each key press restarts
 * the timer, and its Tick stops it and applies the change once. Target locations are applied on
 * lost focus instead. Public methods let other code flush the location boxes into the model or
 * read their current text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Aid4Mail5.ViewModel;
using Aid4Mail5.Tools;
using System.Diagnostics;
using Microsoft.Win32;

namespace Aid4Mail5.View
{
    public partial class SessionSettingsPage : Page
    {
        #region Event Handlers - Selection Changed

        /// <summary>
        /// Reacts to a new target IMAP file choice only when a session is selected and its target
        /// format is IMAP. It pushes the IMAP address combo to the model in every branch, but
        /// resets and rebuilds the target namespaces only when the chosen path differs from the
        /// stored TargetImapFullFileName.
        /// </summary>
        private void CbxTargetImapFile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                if (_mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.IMAP)
                {
                    // The old IMAP file error text is cleared only while Into_SelectedSessionIndex
                    // is false.
                    if (!_mainWindow_VM.Into_SelectedSessionIndex)
                    {
                        _mainWindow_VM.SelectedSession.RemoveTargetImapFileErrorDescription();
                    }

                    if ((sender as ComboBox).SelectedItem != null)
                    {
                        // Items are key/value pairs whose Key holds the IMAP file path; the
                        // "(None)" entry is compared by that literal key.
                        KeyValuePair<string, string> kv = (KeyValuePair<string, string>)(sender as ComboBox).SelectedItem;
                        string imapFilePath = kv.Key;

                        if (imapFilePath == "(None)")
                        {
                            // For the "(None)" entry only the address binding is pushed; the
                            // namespaces are left as they are.
                            BindingOperations.GetBindingExpression(cbxTargetImapAddress, ComboBox.SelectedValueProperty).UpdateSource();
                        }
                        else if (imapFilePath != _mainWindow_VM.SelectedSession.SessionSettings.TargetImapFullFileName)
                        {
                            BindingOperations.GetBindingExpression(cbxTargetImapAddress, ComboBox.SelectedValueProperty).UpdateSource();

                            // Marking the namespaces unloaded before resetting them lets a later
                            // build reload them for the new file.
                            _mainWindow_VM.SelectedSession.IsTargetNamespacesLoaded = false;
                            _mainWindow_VM.SelectedSession.ResetTargetNamespaces(true);

                            // Namespaces are rebuilt right away only when the target "has
                            // namespace" checkbox is ticked; otherwise they stay reset.
                            if (chbxTargetHasNamespace.IsChecked.GetValueOrDefault())
                            {
                                _mainWindow_VM.SelectedSession.BuildTargetNamespaces();
                            }
                        }
                        else
                        {
                            BindingOperations.GetBindingExpression(cbxTargetImapAddress, ComboBox.SelectedValueProperty).UpdateSource();
                        }

                        // Token file link and log path are refreshed for every non-null selection,
                        // including "(None)" and an unchanged path.
                        _mainWindow_VM.SelectedSession.Update_EditTargetImapTokenFileLink();
                        _mainWindow_VM.SelectedSession.UpdateTargetImapLogFilePath();
                    }
                }

                // These two refreshes run for any target format once a session is selected, not
                // only for IMAP.
                _mainWindow_VM.SelectedSession.Update_SelectTargetMailLocationLink();
                _mainWindow_VM.Notify_ShowTargetNamespaceSection();
            }
            else
            {
                // With no session selected, only the source mail address combo's selection is
                // pushed to its binding.
                BindingOperations.GetBindingExpression(cbxSourceMailAddress, ComboBox.SelectedValueProperty).UpdateSource();
            }
        }

        #endregion


        #region Event Handlers - Text Changed

        /// <summary>
        /// Checks the delegate address text when the box loses focus. An invalid address marks the
        /// routed event handled, which stops it from reaching later handlers; a valid one lets it
        /// continue.
        /// </summary>
        private void TbxDelegateAddress_LostFocus(object sender, RoutedEventArgs e)
        {
            var addr = tbxSourceDelegateAddress.Text;

            if (!Validator.IsValidEmailAddress(addr))
            {
                e.Handled = true;
                return;
            }
        }

        #endregion


        #region Event Handlers - Combobox Layout Updated

        /// <summary>
        /// LayoutUpdated fires on every layout pass, so this re-applies the format combo layout
        /// each time; the null check skips passes that arrive while _mainWindow_VM is unset.
        /// </summary>
        private void CbxSourceFormat_LayoutUpdated(object sender, EventArgs e)
        {
            if (_mainWindow_VM != null)
            {
                _mainWindow_VM.UpdateLayoutMailFormatCombobox(_mainWindow_VM.SessionSettingsPage.cbxSourceFormat);
            }
        }


        private void CbxTargetFormat_LayoutUpdated(object sender, EventArgs e)
        {
            if (_mainWindow_VM != null)
            {
                _mainWindow_VM.UpdateLayoutMailFormatCombobox(_mainWindow_VM.SessionSettingsPage.cbxTargetFormat);
            }
        }

        #endregion


        #region Event Handlers - IMAP Settings

        //Source

        private void DeleteSourceImapFile_Click(object sender, RoutedEventArgs e)
        {
            // The true argument selects the source side of the shared delete helper.
            DeleteImapFile(true);
        }

        //Target

        private void DeleteTargetImapFile_Click(object sender, RoutedEventArgs e)
        {
            // The false argument selects the target side of the shared delete helper.
            DeleteImapFile(false);
        }

        //Both directions

        private void DeleteImapFile(bool isSource)
        {
            // Both IMAP delete buttons funnel here so the view model call and its second argument
            // stay the same for source and target.
            _mainWindow_VM.DeleteIMAPTokenFile(isSource, true);
        }

        #endregion

        #region Event Handlers - Post Gmail Settings

        //Source

        private void DeleteSourceOAuthTokenFile_Click(object sender, RoutedEventArgs e)
        {
            // The true argument selects the source OAuth token file.
            DeleteOAuthTokenFile(true);
        }

        //Target

        private void DeleteTargetOAuthTokenFile_Click(object sender, RoutedEventArgs e)
        {
            // The false argument selects the target OAuth token file.
            DeleteOAuthTokenFile(false);
        }

        //Both directions

        private void DeleteOAuthTokenFile(bool isSource)
        {
            // Both OAuth delete buttons funnel through this helper with only the direction
            // differing.
            _mainWindow_VM.DeleteOAuthTokenFile(isSource);
        }

        #endregion

        #region Event Handlers - Filters

        /// <summary>
        /// The three folder filter radios are told apart by control name; each case sets exactly
        /// one of the three folder flags to true so the settings never hold two folder modes at
        /// once.
        /// </summary>
        private void RBtnFolderFilter_Click(object sender, RoutedEventArgs e)
        {
            switch ((sender as ToggleButton).Name)
            {
                // "Process all folders" turns the other two modes off, then calls
                // OpenSearchBoxFolderAssistant(false, true) and focuses the radio itself.
                case "rbtnProcessAllFolders":
                    if (_mainWindow_VM.SelectedSession != null)
                    {
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_ProcessAllFolders = true;
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_SelectInFolderTree = false;
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_FolderSearchQuery = false;
                    }
                    _mainWindow_VM.OpenSearchBoxFolderAssistant(false, true);
                    rbtnProcessAllFolders.Focus();
                    break;

                // Switching to folder tree mode also builds the source tree, but only when a
                // source format other than None is chosen, since no tree can be listed without
                // one.
                case "rbtnSelectInFolderTree":
                    if (_mainWindow_VM.SelectedSession != null)
                    {
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_ProcessAllFolders = false;
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_SelectInFolderTree = true;
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_FolderSearchQuery = false;

                        if (_mainWindow_VM.SelectedSession.SessionSettings.SourceMailFormat != MailFormat.None)
                        {
                            _mainWindow_VM.SelectedSession.BuildSourceFolderTree();
                        }
                    }
                    // OpenSearchBoxFolderAssistant(false, true) is called in the two non-query
                    // cases; the search query case skips it and focuses the folder search box
                    // instead.
                    _mainWindow_VM.OpenSearchBoxFolderAssistant(false, true);
                    tvSourceFolderTreeView.Focus();
                    break;

                // Folder search query mode only sets the flags and moves focus to the folder
                // search box.
                case "rbtnFolderSearchQuery":
                    if (_mainWindow_VM.SelectedSession != null)
                    {
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_ProcessAllFolders = false;
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_SelectInFolderTree = false;
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_FolderSearchQuery = true;
                    }

                    _mainWindow_VM.SessionSettingsPage.SearchBoxFolder.Focus();
                    break;
            }
        }


        /// <summary>
        /// Native filter radios follow the same pattern as the folder radios: the sender's name
        /// picks the case, and each case sets one of the three native flags true and the others
        /// false.
        /// </summary>
        private void RBtnNativeFilter_Click(object sender, RoutedEventArgs e)
        {
            switch ((sender as ToggleButton).Name)
            {
                case "rbtnProcessAll":
                    if (_mainWindow_VM.SelectedSession != null)
                    {
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_ProcessAll = true;
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_NativeDateFilter = false;
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_NativeSearchQuery = false;
                    }
                    rbtnProcessAll.Focus();
                    break;

                case "rbtnNativeDateFilter":
                    if (_mainWindow_VM.SelectedSession != null)
                    {
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_ProcessAll = false;
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_NativeDateFilter = true;
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_NativeSearchQuery = false;
                    }
                    rbtnNativeDateFilter.Focus();
                    break;

                // Native search query mode may prefill the criteria box with a date range script
                // built from the native date settings.
                case "rbtnNativeSearchQuery":
                    if (_mainWindow_VM.SelectedSession != null)
                    {
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_ProcessAll = false;
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_NativeDateFilter = false;
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_NativeSearchQuery = true;

                        string script;
                        // The prefill happens only when a date limit other than "any date" is set
                        // and the criteria box is empty or whitespace, so text the user already
                        // typed is never overwritten.
                        if (!_mainWindow_VM.SelectedSession.SessionSettings.IsChecked_NativeAnyDate && String.IsNullOrWhiteSpace(tbxNativeSearchCriteria.Text))
                        {
                            // GetDateRangeScript is called with true for the native filter; its
                            // result is used only when it returns true.
                            if (_mainWindow_VM.SelectedSession.SessionSettings.GetDateRangeScript(true, out script))
                            {
                                tbxNativeSearchCriteria.Text = script;
                            }
                        }
                        // Focus moves to the criteria box only when a session exists, since the
                        // whole case body sits inside the null check.
                        _mainWindow_VM.SessionSettingsPage.tbxNativeSearchCriteria.Focus();
                    }
                    break;
            }
        }


        /// <summary>
        /// Item filter radios use the same one-flag-true scheme for process all, basic search and
        /// item search query.
        /// </summary>
        private void RBtnItemFilter_Click(object sender, RoutedEventArgs e)
        {
            switch ((sender as ToggleButton).Name)
            {
                case "rbtnProcessAllItems":
                    if (_mainWindow_VM.SelectedSession != null)
                    {
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_ProcessAllItems = true;
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_BasicSearch = false;
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_ItemSearchQuery = false;
                    }
                    // OpenSearchBoxItemAssistant(false, true) runs in the two non-query cases,
                    // mirroring the folder filter handler.
                    _mainWindow_VM.OpenSearchBoxItemAssistant(false, true);
                    rbtnProcessAllItems.Focus();
                    break;

                case "rbtnBasicSearch":
                    if (_mainWindow_VM.SelectedSession != null)
                    {
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_ProcessAllItems = false;
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_BasicSearch = true;
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_ItemSearchQuery = false;
                    }
                    _mainWindow_VM.OpenSearchBoxItemAssistant(false, true);
                    rbtnBasicSearch.Focus();
                    break;

                case "rbtnItemSearchQuery":
                    if (_mainWindow_VM.SelectedSession != null)
                    {
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_ProcessAllItems = false;
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_BasicSearch = false;
                        _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_ItemSearchQuery = true;

                        string script;
                        // Prefill rule for item queries: IsChecked_AnyDate must be false and
                        // tbxItemSearchCriteria blank; the script comes from
                        // GetDateRangeScript(false, ...), the item side.
                        if (!_mainWindow_VM.SelectedSession.SessionSettings.IsChecked_AnyDate && String.IsNullOrWhiteSpace(tbxItemSearchCriteria.Text))
                        {
                            if (_mainWindow_VM.SelectedSession.SessionSettings.GetDateRangeScript(false, out script))
                            {
                                tbxItemSearchCriteria.Text = script;
                            }
                        }
                        _mainWindow_VM.SessionSettingsPage.SearchBoxItem.Focus();
                    }
                    break;
            }
        }

        /// <summary>
        /// The date radios of both groups set their group's three flags together, as the filter
        /// radios do, since their bindings only read the flags.
        /// </summary>
        private void RBtnDate_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing without a selected session.
            if (_mainWindow_VM.SelectedSession != null)
            {
                SessionSettings settings = _mainWindow_VM.SelectedSession.SessionSettings;
                // GroupName "NativeDate" selects the native date flags; any other group name
                // writes the item date flags. For example, clicking rbtnNativeDateRange sets
                // NativeAnyDate false, NativeSpecificDate false and NativeDateRange true.
                if ((sender as RadioButton).GroupName == "NativeDate")
                {
                    // Each flag is the result of an identity comparison with the sender, so
                    // exactly one of the three is true when the sender is one of the three radios.
                    settings.IsChecked_NativeAnyDate = sender == rbtnNativeAnyDate;
                    settings.IsChecked_NativeSpecificDate = sender == rbtnNativeSpecificDate;
                    settings.IsChecked_NativeDateRange = sender == rbtnNativeDateRange;
                }
                else
                {
                    settings.IsChecked_AnyDate = sender == rbtnAnyDate;
                    settings.IsChecked_SpecificDate = sender == rbtnSpecificDate;
                    settings.IsChecked_DateRange = sender == rbtnDateRange;
                }
            }
        }

        #endregion


        #region Event Handlers - Combobox with Drop Down

        //Target

        private void CbxTargetMailAddress_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A new target mail address clears the old OAuth token file error, unless
            // Into_SelectedSessionIndex is set, and then refreshes the delegate section and the
            // target location link.
            if (_mainWindow_VM.SelectedSession != null)
            {
                if (!_mainWindow_VM.Into_SelectedSessionIndex)
                {
                    _mainWindow_VM.SelectedSession.RemoveTargetOAuthTokenFileErrorDescription();
                }

                _mainWindow_VM.Notify_ShowTargetDelegateSection();
                _mainWindow_VM.SelectedSession.Update_SelectTargetMailLocationLink();
            }
        }

        #endregion


        #region Event Handlers - Folder Expander

        /// <summary>
        /// Expanding the source section rebuilds the source namespaces, and for MAPI sources also
        /// the profile and store lists. All of this is skipped while IsFirstDisplayUI is true.
        /// </summary>
        private void ExpanderSourceSettings_Expanded(object sender, RoutedEventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null && !_mainWindow_VM.IsFirstDisplayUI)
            {
                _mainWindow_VM.SelectedSession.BuildSourceNamespaces();
                if (_mainWindow_VM.SelectedSession.SessionSettings.SourceMailFormat == MailFormat.MAPI)
                {
                    // Profiles are built before stores; both calls pass false.
                    _mainWindow_VM.SelectedSession.BuildSourceMapiProfiles(false);
                    _mainWindow_VM.SelectedSession.BuildSourceMapiStores(false);
                }
            }
        }

        /// <summary>
        /// The folder tree is built on expand only when the filter is in folder tree mode; other
        /// modes do not need it.
        /// </summary>
        private void ExpanderFilterSettings_Expanded(object sender, RoutedEventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null && _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_SelectInFolderTree)
            {
                _mainWindow_VM.SelectedSession.BuildSourceFolderTree();
            }
        }


        /// <summary>
        /// Unlike the source expander, the target side has no IsFirstDisplayUI check, so it
        /// rebuilds namespaces on every expand once a session is selected.
        /// </summary>
        private void ExpanderTargetSettings_Expanded(object sender, RoutedEventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                _mainWindow_VM.SelectedSession.BuildTargetNamespaces();
                if (_mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat == MailFormat.MAPI)
                {
                    _mainWindow_VM.SelectedSession.BuildTargetMapiProfiles(false);
                    _mainWindow_VM.SelectedSession.BuildTargetMapiStores(false);
                }
            }
        }

        #endregion


        #region Event Handlers - Combobox Search Box new behavior (without SearchBox)

        /// <summary>
        /// Search box validation requests are forwarded to SessionSettings; with no selected
        /// session they are ignored.
        /// </summary>
        private void FolderSearchBox_RequestValidation(object sender, EventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                _mainWindow_VM.SelectedSession.SessionSettings.ValidateFolderSearchCriteria();
            }
        }


        /// <summary>
        /// Reset requests turn validation off for the folder criteria rather than re-running it.
        /// </summary>
        private void FolderSearchBox_RequestValidationReset(object sender, EventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                _mainWindow_VM.SelectedSession.SessionSettings.TurnOffFolderSearchCriteriaValidation();
            }
        }


        /// <summary>
        /// Item criteria validation follows the same pattern as the folder criteria.
        /// </summary>
        private void ItemSearchBox_RequestValidation(object sender, EventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                _mainWindow_VM.SelectedSession.SessionSettings.ValidateItemSearchCriteria();
            }
        }


        /// <summary>
        /// Turns off item criteria validation for the selected session.
        /// </summary>
        private void ItemSearchBox_RequestValidationReset(object sender, EventArgs e)
        {
            if (_mainWindow_VM.SelectedSession != null)
            {
                _mainWindow_VM.SelectedSession.SessionSettings.TurnOffItemSearchCriteriaValidation();
            }
        }

        #endregion


        #region GUI Events

        /// <summary>
        /// Ticking the delegate checkbox focuses the address box and restores its default caret; a
        /// null CaretBrush means the default caret brush is used.
        /// </summary>
        private void ChbxSourceDelegateAddress_Click(object sender, RoutedEventArgs e)
        {
            tbxSourceDelegateAddress.Focus();
            tbxSourceDelegateAddress.CaretBrush = null;

            // Trims the stored delegate address before the empty check, so an address of only
            // spaces counts as empty and starts no reload.
            var address = _mainWindow_VM.SelectedSession.SessionSettings.SourceDelegateAddress.Trim();

            if (!String.IsNullOrEmpty(address))
            {
                // Stop before Start removes the Tick handler before re-adding it, so the handler
                // is never attached twice, and it restarts the timer's interval.
                _DispatcherTimer_SourceDelegateAddressChanged_Stop();
                _DispatcherTimer_SourceDelegateAddressChanged_Start();
            }
        }


        #region Source Delegate Address

        /// <summary>
        /// Attaches the Tick handler and starts the delegate debounce timer; it does nothing if the
        /// timer field is null.
        /// </summary>
        private void _DispatcherTimer_SourceDelegateAddressChanged_Start()
        {
            if (_exDispatcherTimer_SourceDelegateAddressChanged != null)
            {
                _exDispatcherTimer_SourceDelegateAddressChanged.Tick += _DispatcherTimer_SourceDelegateAddressChanged_Tick;
                _exDispatcherTimer_SourceDelegateAddressChanged.Start();
            }
        }


        /// <summary>
        /// Stops the timer and detaches the Tick handler, the counterpart of the Start method;
        /// calling it when already stopped only removes a handler that is not attached.
        /// </summary>
        private void _DispatcherTimer_SourceDelegateAddressChanged_Stop()
        {
            if (_exDispatcherTimer_SourceDelegateAddressChanged != null)
            {
                _exDispatcherTimer_SourceDelegateAddressChanged.Stop();
                _exDispatcherTimer_SourceDelegateAddressChanged.Tick -= _DispatcherTimer_SourceDelegateAddressChanged_Tick;
            }
        }


        /// <summary>
        /// Stopping first makes each Start produce at most one reload. For example, three quick key
        /// presses restart the timer three times, and the source folder tree reloads once, one
        /// interval after the last key.
        /// </summary>
        private void _DispatcherTimer_SourceDelegateAddressChanged_Tick(object sender, EventArgs e)
        {
            _DispatcherTimer_SourceDelegateAddressChanged_Stop();
            _ReloadSourceFolderTree();
        }


        /// <summary>
        /// Clears both the delegate flag and the address text on the selected session's settings.
        /// </summary>
        private void _ResetDelegateAddress()
        {
            _mainWindow_VM.SelectedSession.SessionSettings.SourceHasDelegateAddress = false;
            _mainWindow_VM.SelectedSession.SessionSettings.SourceDelegateAddress = "";
        }


        /// <summary>
        /// Reloads the source folder tree from scratch. It clears the tree with its expanded list
        /// and cached folder list, marks it unloaded and resets it, so a later build fetches the
        /// folders again.
        /// </summary>
        private void _ReloadSourceFolderTree()
        {
            _mainWindow_VM.SelectedSession.ClearSourceFolderTree(/*includeExpandedList:*/true, /*includeCachedFolderList:*/true);
            _mainWindow_VM.SelectedSession.IsSourceFolderTreeLoaded = false;
            _mainWindow_VM.SelectedSession.ResetSourceFolderTree(false);

            // Only folder tree mode rebuilds right away; in other modes the tree stays empty until
            // it is next built.
            if (_mainWindow_VM.SelectedSession.SessionSettings.IsChecked_SelectInFolderTree)
            {
                _mainWindow_VM.SelectedSession.BuildSourceFolderTree();
            }

            // The export and reload links are refreshed in every mode, after the tree's state has
            // changed.
            _mainWindow_VM.SelectedSession.Update_ExportSourceFolderTreeLink();
            _mainWindow_VM.SelectedSession.Update_ReloadSourceFolderTreeLink();
        }

        #endregion

        /// <summary>
        /// Every key press in the delegate box restarts the debounce, as long as the stored address
        /// trims to a non-empty string.
        /// </summary>
        private void TbxSourceDelegateAddress_KeyUp(object sender, KeyEventArgs e)
        {
            var address = _mainWindow_VM.SelectedSession.SessionSettings.SourceDelegateAddress.Trim();

            if (!String.IsNullOrEmpty(address))
            {
                _DispatcherTimer_SourceDelegateAddressChanged_Stop();
                _DispatcherTimer_SourceDelegateAddressChanged_Start();
            }
        }


        private void TbxSourceDelegateAddress_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // A fully transparent caret brush hides the caret while the box does not have keyboard
            // focus; GotKeyboardFocus sets it back to the default.
            tbxSourceDelegateAddress.CaretBrush = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        }


        private void TbxSourceDelegateAddress_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            tbxSourceDelegateAddress.CaretBrush = null;
        }

        #endregion


        #region Storage Location

        #region Source Mail Location

        /// <summary>
        /// Fills the source location box from the view model's store path for "Source" and applies
        /// it right away instead of waiting for the debounce timer.
        /// </summary>
        private void _HlkLocalizeSourceMailLocation_Click(object sender, RoutedEventArgs e)
        {
            tbxSourceMailLocation.Text = _mainWindow_VM.GetStorePath("Source");
            ChangeSourceMailLocation(tbxSourceMailLocation.Text);
        }


        /// <summary>
        /// Losing focus only pushes the text into the model; the folder tree side effects come from
        /// ChangeSourceMailLocation, called by the debounce tick or the locate link.
        /// </summary>
        private void TbxSourceMailLocation_LostFocus(object sender, RoutedEventArgs e)
        {
            BindingOperations.GetBindingExpression(tbxSourceMailLocation, TextBox.TextProperty).UpdateSource();
        }


        /// <summary>
        /// Applies a new source mail location. It does nothing unless a session is selected and the
        /// source format needs a location. A changed location, or force set to true, resets the
        /// source folder tree state. The last location for the format and the tree links are saved
        /// and refreshed in either case.
        /// </summary>
        public void ChangeSourceMailLocation(string newSourceMailLocation, bool force = false)
        {
            if (_mainWindow_VM.SelectedSession != null && MailFormatHelper.NeedsLocation(_mainWindow_VM.SelectedSession.SessionSettings.SourceMailFormat, true))
            {
                if (newSourceMailLocation != _mainWindow_VM.SelectedSession.SessionSettings.SourceMailLocation || force)
                {
                    //Update model from GUI, because the DispatcherTimer does not update the model immediately.
                    //So we do it now, either from the _HlkLocalizeSourceMailLocation_Click or from the source location timer.
                    BindingOperations.GetBindingExpression(tbxSourceMailLocation, TextBox.TextProperty).UpdateSource();

                    // For PST formats the stored source PST password is cleared, so a password
                    // entered for the previous location is not kept for the new one.
                    if (MailFormatHelper.IsPstFormat(_mainWindow_VM.SelectedSession.SessionSettings.SourceMailFormat))
                    {
                        _mainWindow_VM.SelectedSession.SessionSettings.SourcePstPassword = "";
                    }

                    // Old tree contents, expanded nodes and cached folders are all cleared, since
                    // they describe the previous location.
                    _mainWindow_VM.SelectedSession.ClearSourceFolderTree(/*includeExpandedList:*/true, /*includeCachedFolderList:*/true);

                    _mainWindow_VM.SelectedSession.EnableReloadSourceFolderTreeLink = true;
                    // Any folder tree console still running is closed with ClosingMode.Kill before
                    // the tree is marked unloaded and reset.
                    _mainWindow_VM.SelectedSession.CloseSourceFolderTreeConsole(ClosingMode.Kill);
                    _mainWindow_VM.SelectedSession.IsSourceFolderTreeLoaded = false;
                    _mainWindow_VM.SelectedSession.ResetSourceFolderTree(false);

                    // A bare C drive, "c:" or "c:\" in any letter case after ToLower, never
                    // triggers a tree build; any other location builds one only in folder tree
                    // mode.
                    if (newSourceMailLocation.ToLower() != "c:" && newSourceMailLocation.ToLower() != @"c:\" && _mainWindow_VM.SelectedSession.SessionSettings.IsChecked_SelectInFolderTree)
                    {
                        _mainWindow_VM.SelectedSession.BuildSourceFolderTree();
                    }
                }
                else
                {
                    BindingOperations.GetBindingExpression(tbxSourceMailLocation, TextBox.TextProperty).UpdateSource(); //Used when starting the process to make sure the model is updated.
                }

                // Runs for changed and unchanged locations alike, so the location remembered for
                // the current format always matches the text passed in.
                _mainWindow_VM.SelectedSession.SessionSettings.SaveLastSourceMailLocationFromFormat(newSourceMailLocation);
                _mainWindow_VM.SelectedSession.Update_ExportSourceFolderTreeLink();
                _mainWindow_VM.SelectedSession.Update_ReloadSourceFolderTreeLink();
            }
        }

        #endregion


        #region Target Mail Location

        /// <summary>
        /// Fills the target location box from the view model's store path for "Target" and applies
        /// it at once.
        /// </summary>
        private void HlkLocalizeTargetMailLocation_Click(object sender, RoutedEventArgs e)
        {
            tbxTargetMailLocation.Text = _mainWindow_VM.GetStorePath("Target");
            ChangeTargetMailLocation(tbxTargetMailLocation.Text);
        }


        /// <summary>
        /// Target locations have no debounce timer; they are applied when the box loses focus.
        /// </summary>
        private void TbxTargetMailLocation_LostFocus(object sender, RoutedEventArgs e)
        {
            ChangeTargetMailLocation(tbxTargetMailLocation.Text);
        }


        /// <summary>
        /// Clears the target location error text and collapses its display together, so the two
        /// never disagree.
        /// </summary>
        private void RemoveTargetMailLocationErrorDescription()
        {
            _mainWindow_VM.SelectedSession.TargetMailLocationErrorDescription = "";
            _mainWindow_VM.SelectedSession.TargetMailLocationErrorVisibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Applies a new target mail location when a session is selected and the target format
        /// accepts a location. The binding is pushed in both branches; only a changed location also
        /// clears the target PST password for PST formats.
        /// </summary>
        public void ChangeTargetMailLocation(string newTargetMailLocation)
        {
            if (_mainWindow_VM.SelectedSession != null && MailFormatHelper.AcceptsLocation(_mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat, true))
            {
                // Compared with the model before UpdateSource, because after the push the model
                // would always equal the text.
                if (newTargetMailLocation != _mainWindow_VM.SelectedSession.SessionSettings.TargetMailLocation)
                {
                    //Update model from GUI, because the DispatcherTimer does not update the model immediately.
                    //So we do it now, either from the HlkLocalizeTargetMailLocation_Click or from TbxTargetMailLocation_LostFocus.
                    //The unfocus event ocurs upon hitting enter. We are good for now.
                    BindingOperations.GetBindingExpression(tbxTargetMailLocation, TextBox.TextProperty).UpdateSource();

                    if (MailFormatHelper.IsPstFormat(_mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat))
                    {
                        _mainWindow_VM.SelectedSession.SessionSettings.TargetPstPassword = "";
                    }
                }
                else
                {
                    BindingOperations.GetBindingExpression(tbxTargetMailLocation, TextBox.TextProperty).UpdateSource(); //Used when starting the process to make sure the model is updated.
                }

                // The "open target location" action is enabled only when Validator accepts the
                // text as a full path; it is re-evaluated on every call, changed or not.
                _mainWindow_VM.SelectedSession.EnableOpenTargetLocation = Validator.IsValidFullPath(newTargetMailLocation, false);
                _mainWindow_VM.SelectedSession.SessionSettings.SaveLastTargetMailLocationFromFormat(newTargetMailLocation);
            }
        }

        #endregion


        #region Target Cloud Attachment Location

        /// <summary>
        /// Ctrl on its own and Ctrl+C return early, since they do not change the text. While a
        /// console is running, Ctrl+X and Ctrl+V also return early. Any other key clears the cloud
        /// attachment error and re-checks whether the session is ready to start.
        /// </summary>
        private void TbxTargetCloudAttachmentLocation_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                return;
            }
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (e.Key == Key.C)
                {
                    return;
                }
            }
            if (_mainWindow_VM.SelectedSession.IsConsoleRunning)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (e.Key == Key.X)
                    {
                        return;
                    }
                }
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (e.Key == Key.V)
                    {
                        return;
                    }
                }
            }

            RemoveTargetCloudAttachmentLocationErrorDescription();
            // The cloud attachment location is passed as the second argument, with null in the
            // first, the reverse of the source location KeyUp call.
            _mainWindow_VM.SelectedSession.CheckIfReadyToStart(null, tbxTargetCloudAttachmentLocation.Text);
        }


        /// <summary>
        /// Like the target mail location, the cloud attachment location is applied only on lost
        /// focus.
        /// </summary>
        private void TbxTargetCloudAttachmentLocation_LostFocus(object sender, RoutedEventArgs e)
        {
            ChangeTargetCloudAttachmentLocation(tbxTargetCloudAttachmentLocation.Text);
        }


        /// <summary>
        /// Clears the cloud attachment error text and hides its display.
        /// </summary>
        private void RemoveTargetCloudAttachmentLocationErrorDescription()
        {
            _mainWindow_VM.SelectedSession.TargetCloudAttachmentLocationErrorDescription = "";
            _mainWindow_VM.SelectedSession.TargetCloudAttachmentLocationErrorVisibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Uses the same guard as the target mail location, AcceptsLocation on the target format,
        /// but compares against TargetCloudAttachmentLocation.
        /// </summary>
        public void ChangeTargetCloudAttachmentLocation(string newTargetCloudAttachmentLocation)
        {
            if (_mainWindow_VM.SelectedSession != null && MailFormatHelper.AcceptsLocation(_mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat, true))
            {
                if (newTargetCloudAttachmentLocation != _mainWindow_VM.SelectedSession.SessionSettings.TargetCloudAttachmentLocation)
                {
                    //Update model from GUI, because the DispatcherTimer does not update the model immediately.
                    //So we do it now, from TbxTargetCloudAttachmentLocation_LostFocus.
                    //The unfocus event ocurs upon hitting enter. We are good for now.
                    BindingOperations.GetBindingExpression(tbxTargetCloudAttachmentLocation, TextBox.TextProperty).UpdateSource();

                    // The target PST password is cleared here as well when the cloud attachment
                    // location changes and the target format is PST.
                    if (MailFormatHelper.IsPstFormat(_mainWindow_VM.SelectedSession.SessionSettings.TargetMailFormat))
                    {
                        _mainWindow_VM.SelectedSession.SessionSettings.TargetPstPassword = "";
                    }
                }
                else
                {
                    BindingOperations.GetBindingExpression(tbxTargetCloudAttachmentLocation, TextBox.TextProperty).UpdateSource(); //Used when starting the process to make sure the model is updated.
                }
            }
        }

        #endregion


        #endregion


        #region SaveAllLocationFields for FileDialog

        /// <summary>
        /// Runs both change methods on the current text box contents so the model matches the GUI,
        /// including any source text the debounce timer has not applied yet.
        /// </summary>
        public void SaveAllFields()
        {
            ChangeSourceMailLocation(tbxSourceMailLocation.Text);
            ChangeTargetMailLocation(tbxTargetMailLocation.Text);
        }

        #endregion


        #region FolderTree

        /// <summary>
        /// Space toggles the check state of the selected folder node; other keys, and a tree with
        /// no selection, do nothing.
        /// </summary>
        private void TvSourceFolderTreeView_KeyUp(object sender, KeyEventArgs e)
        {
            if (tvSourceFolderTreeView.SelectedItem != null)
            {
                if (e.Key == Key.Space)
                {
                    // The tree's selected items are expected to be FolderTree_VM instances; the
                    // cast throws for any other type.
                    FolderTree_VM ftvm = (FolderTree_VM)tvSourceFolderTreeView.SelectedItem;
                    ftvm.IsChecked = !ftvm.IsChecked;
                }
            }
        }

        #endregion


        #region Password PST File

        /// <summary>
        /// Both password links go straight to the view model; the text boxes are not read here.
        /// </summary>
        private void HlkPasswordSourcePstFile_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SetPasswordSourcePstFile();
        }


        private void HlkPasswordTargetPstFile_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.SetPasswordTargetPstFile();
        }

        #endregion


        #region Textbox Live Text

        /// <summary>
        /// These getters return what is typed right now, which can differ from the model until a
        /// binding push or a debounce tick runs.
        /// </summary>
        public string GetLiveText_SourceMailLocation()
        {
            return tbxSourceMailLocation.Text;
        }


        public string GetLiveText_TargetMailLocation()
        {
            return tbxTargetMailLocation.Text;
        }


        public string GetLiveText_TargetPstFile()
        {
            return tbxTargetPstFile.Text;
        }

        #endregion


        #region Events

        #region SourceMailLocationChanged

        /// <summary>
        /// Attaches the Tick handler and starts the source location debounce timer, if the timer
        /// field is not null.
        /// </summary>
        private void _DispatcherTimer_SourceMailLocationChanged_Start()
        {
            if (_exDispatcherTimer_SourceMailLocationChanged != null)
            {
                _exDispatcherTimer_SourceMailLocationChanged.Tick += _DispatcherTimer_SourceMailLocationChanged_Tick;
                _exDispatcherTimer_SourceMailLocationChanged.Start();
            }
        }


        /// <summary>
        /// Stops the timer and detaches its handler so a later Start attaches it exactly once.
        /// </summary>
        private void _DispatcherTimer_SourceMailLocationChanged_Stop()
        {
            if (_exDispatcherTimer_SourceMailLocationChanged != null)
            {
                _exDispatcherTimer_SourceMailLocationChanged.Stop();
                _exDispatcherTimer_SourceMailLocationChanged.Tick -= _DispatcherTimer_SourceMailLocationChanged_Tick;
            }
        }


        /// <summary>
        /// One-shot tick: the timer stops itself, then applies the location currently in the text
        /// box.
        /// </summary>
        private void _DispatcherTimer_SourceMailLocationChanged_Tick(object sender, EventArgs e)
        {
            _DispatcherTimer_SourceMailLocationChanged_Stop();
            Run_ChangeSourceMailLocation();
        }


        /// <summary>
        /// Reads the text box at tick time, so the last value typed before the interval ran out is
        /// the one applied.
        /// </summary>
        private void Run_ChangeSourceMailLocation()
        {
            ChangeSourceMailLocation(tbxSourceMailLocation.Text);
        }

        #endregion


        #region SourceMailLocation dispatcher

        private void TbxSourceMailLocation_KeyUp(object sender, KeyEventArgs e)
        {
            //Need to check because when the GUI is in Formats with only the file data (sqliteX or pstX), and you hit Paste it will become interactive for a short time and KeyUp will be triggered.
            if (_savSourceMailLocation != tbxSourceMailLocation.Text)
            {
                // A real text change clears the old location error, re-checks readiness with the
                // source location first and null second, and remembers the text for the next
                // comparison.
                RemoveSourceMailLocationErrorDescription();
                _mainWindow_VM.SelectedSession.CheckIfReadyToStart(tbxSourceMailLocation.Text, null);
                _savSourceMailLocation = tbxSourceMailLocation.Text;
                // The PST password link is refreshed on each real change, before the debounce
                // timer runs.
                _mainWindow_VM.SelectedSession.Update_PasswordSourcePstFileLink(false);

                // The debounce timer is not started while the format is None, so no location
                // change is applied for no format.
                if (_mainWindow_VM.SelectedSession.SessionSettings.SourceMailFormat != MailFormat.None)
                {
                    _DispatcherTimer_SourceMailLocationChanged_Stop();
                    _DispatcherTimer_SourceMailLocationChanged_Start();
                }
            }
        }

        /// <summary>
        /// The null-conditional call skips the refresh when no session is selected, for example
        /// when text is set while the page loads.
        /// </summary>
        private void TbxSourceMailLocation_TextChanged(object sender, TextChangedEventArgs e)
        {
            _mainWindow_VM.SelectedSession?.Update_PasswordSourcePstFileLink(false);
        }

        #endregion


        #region SourceMailLocation CheckIfValid

        /// <summary>
        /// Validates the current text box contents rather than the model value; with no selected
        /// session nothing is checked.
        /// </summary>
        private void CheckIfSourceMailLocationIsValidAndShowErrors()
        {
            _mainWindow_VM.SelectedSession?.CheckIfSourceMailLocationIsValidAndShowErrors(tbxSourceMailLocation.Text);
        }


        private void RemoveSourceMailLocationErrorDescription()
        {
            _mainWindow_VM.SelectedSession.RemoveSourceMailLocationErrorDescription();
        }

        #endregion


        #region Target Email Field List

        private void HlkEditTargetEmailFieldList_Click(object sender, RoutedEventArgs e)
        {
            EditTargetEmailFieldList();
        }


        /// <summary>
        /// Holding left Ctrl opens the fields file in Notepad instead of the editor. Otherwise the
        /// view model's editor is used, and only when a session is selected.
        /// </summary>
        private void EditTargetEmailFieldList()
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                // The user templates folder is tried first; if no file exists there, the path
                // falls back to the application templates folder without checking that one exists.
                var fileName = App.UserTemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName + Path.DirectorySeparatorChar + _mainWindow_VM.SelectedSession.SessionSettings.FieldsFileFullName;
                if (!File.Exists(fileName))
                {
                    fileName = App.TemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName + Path.DirectorySeparatorChar + _mainWindow_VM.SelectedSession.SessionSettings.FieldsFileFullName;
                }
                Process.Start("notepad.exe", fileName);
            }
            else
            {
                if (_mainWindow_VM.SelectedSession != null)
                {
                    _mainWindow_VM.EditTargetEmailFieldList();
                }
            }
        }


        /// <summary>
        /// Adding a field list goes straight to the view model with no session check here.
        /// </summary>
        private void HlkAddTargetEmailFieldList_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.AddTargetEmailFieldList();
        }

        #endregion

        #endregion
    }
}
