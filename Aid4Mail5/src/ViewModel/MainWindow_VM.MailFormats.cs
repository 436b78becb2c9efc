/*
 * Builds the choice lists and manages the files behind the main window's session settings page. It
 * filters the target OAuth account list by token file extension, and deletes OAuth token files by
 * renaming them to a backup. It fills the source and target mail format dictionaries from the
 * licence configuration, tags the header rows of a format combo box, and moves licence key files
 * around a key import. The format dictionaries are rebuilt from scratch on each load, with header
 * entries placed ahead of the formats they group, and a change notification is raised afterwards
 * so listeners see the new instance. Token deletion reloads both token dictionaries before
 * refreshing both account lists, and the key helpers work on fixed file names in the application
 * config folder, returning false on failure instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;

using System.IO;
using Microsoft.Win32;
using System.Linq;
using System.Drawing;
using Aid4Mail5.Model;
using Aid4Mail5.Interfaces;

using MVVM;
using System.ComponentModel;

namespace Aid4Mail5.ViewModel
{
    public partial class MainWindow_VM : Base_VM, INavigatorObserver
    {
        #region OAuth tokens

        /// <summary>
        /// Restricts the target account combo box to entries whose token file matches the current
        /// target mail format. Item keys are token file names. The filter is set on the default
        /// collection view of the combo box's ItemsSource, so anything else using that same default
        /// view sees the same filtering.
        /// </summary>
        public void RefreshTargetOAuthTokens()
        {
            // Stays empty for any format other than Gmail and Microsoft365; since every string
            // contains the empty string, the filter below then lets every entry through.
            string tokenExtension = "";

            if (SelectedSession.SessionSettings.TargetMailFormat == MailFormat.Gmail)
            {
                tokenExtension = A4MFileManager.GoogleOAuthTokenFileExt;
            }
            else if (SelectedSession.SessionSettings.TargetMailFormat == MailFormat.Microsoft365)
            {
                tokenExtension = A4MFileManager.MicrosoftOAuthTokenFileExt;
            }

            if (SessionSettingsPage != null)
            {
                // Nothing happens before the settings page exists, and the null check below skips
                // the case where no view could be obtained for the items source.
                ICollectionView Itemlist = CollectionViewSource.GetDefaultView(SessionSettingsPage.cbxTargetMailAddress.ItemsSource);
                if (Itemlist != null)
                {
                    // Each item is cast to KeyValuePair<string, string>, so the source must hold
                    // only such pairs or the cast throws. "(None)" is always kept; any other key
                    // stays only when it contains the extension as an ordinal, case-sensitive
                    // substring. For example, a key ending in the Google token extension is hidden
                    // while Microsoft365 is the target format.
                    Itemlist.Filter = o =>
                    {
                        var val = (KeyValuePair<string, string>)o;
                        string tokenFullFileName = val.Key;
                        return tokenFullFileName == "(None)" || tokenFullFileName.Contains(tokenExtension);
                    };
                    // Re-evaluates the filter against every item so the visible list matches the
                    // format read above.
                    Itemlist.Refresh();
                }
            }
        }

        /// <summary>
        /// Removes the source or target OAuth token file of the selected session after asking the
        /// user, then reloads the token lists and resets the affected account selections. The file
        /// is not destroyed but renamed to a .bak file beside it.
        /// </summary>
        public void DeleteOAuthTokenFile(bool isSource)
        {
            // The stored setting is a file name relative to the OAuth tokens folder; the full path
            // joins it to that folder with the platform separator.
            string tokenFileName = isSource ? SelectedSession.SessionSettings.SourceOAuthTokenFullFileName : SelectedSession.SessionSettings.TargetOAuthTokenFullFileName;
            string tokenFullFileName = App.OAuthTokensFolderPath + Path.DirectorySeparatorChar + tokenFileName;

            // If the token file is already gone, the method returns without prompting and without
            // touching any list or selection.
            if (File.Exists(tokenFullFileName))
            {
                // The confirmation text shows the token name without its extension, between two
                // localized halves.
                var tokenShortFileName = A4MFileManager.GetA4MFileNameWithoutExtension(tokenFileName);
                var confirmation = App.Localized["qstRemoveItem_Part_1"] + tokenShortFileName + App.Localized["qstRemoveItem_Part_2"];
                // Only an explicit No stops the deletion; any other dialog result lets it go
                // ahead.
                if (MainWindow.ShowMessage(confirmation, App.Aid4Mail, MessageBoxDlgButtons.YesNo, SystemIcons.Warning, MessageBoxDefaultButton.Button1) == MessageBoxDlgResult.No)
                {
                    return;
                }

                // Set before any file operation, so the flag stays set even if the rename below
                // throws.
                SelectedSession.StopBuildSourceTree = true;
                // Path.ChangeExtension swaps only the last extension, so "name.ext" becomes
                // "name.bak" in the same folder. An earlier backup of that name is deleted first
                // because File.Move fails when the destination exists; File.Delete does nothing
                // when no backup is present.
                string backupTokenFullFileName = Path.ChangeExtension(tokenFullFileName, ".bak");
                File.Delete(backupTokenFullFileName);
                File.Move(tokenFullFileName, backupTokenFullFileName);
                // A token file can appear in both the source and target lists, so both
                // dictionaries are reloaded and both lists refreshed whichever side was deleted.
                if (isSource)
                {
                    // The target's token name is captured before the reload and refresh, then
                    // compared with the deleted name to decide whether the target selection must
                    // be reset too.
                    string currentTargetTokenFullFileName = SelectedSession.SessionSettings.TargetOAuthTokenFullFileName;
                    A4MFileManager.LoadSourceOAuthTokenDictionary();
                    A4MFileManager.LoadTargetOAuthTokenDictionary();
                    RefreshSourceOAuthTokens();
                    RefreshTargetOAuthTokens();
                    // Moves the source combo box to its first entry so the deleted token is no
                    // longer selected.
                    SessionSettingsPage.cbxSourceMailAddress.SelectedIndex = 0;

                    // Example: if source and target both used the deleted token file, both combo
                    // boxes end on their first entry; if the target used a different token, its
                    // selection is left as it is.
                    if (currentTargetTokenFullFileName == tokenFileName)
                    {
                        SessionSettingsPage.cbxTargetMailAddress.SelectedIndex = 0;
                        return;
                    }
                }
                else
                {
                    // Mirror of the source case: the source selection is reset only when it used
                    // the deleted token, while the target selection, which owned it, is always
                    // reset.
                    string currentSourceTokenFullFileName = SelectedSession.SessionSettings.SourceOAuthTokenFullFileName;
                    A4MFileManager.LoadSourceOAuthTokenDictionary();
                    A4MFileManager.LoadTargetOAuthTokenDictionary();
                    RefreshSourceOAuthTokens();
                    RefreshTargetOAuthTokens();

                    if (currentSourceTokenFullFileName == tokenFileName)
                    {
                        SessionSettingsPage.cbxSourceMailAddress.SelectedIndex = 0;
                    }
                    SessionSettingsPage.cbxTargetMailAddress.SelectedIndex = 0;
                }
            }
        }
        #endregion


        #region Mail format dictionaries

        /// <summary>
        /// Rebuilds the list of source mail formats the licence offers, grouped under header
        /// entries. A format is listed when its "available" value in the licence configuration is
        /// the string "true". The groups, in order, are Outlook, cloud, local mailbox, archival and
        /// carving formats.
        /// </summary>
        public void LoadSourceMailFormatDictionary()
        {
            // A new dictionary replaces the old one on every call, so stale entries never carry
            // over; None with "Select…" is always the first entry.
            SourceMailFormatDictionary = new Dictionary<MailFormat, string>
                {
                    { MailFormat.None, "Select…" }
                };

            // With an empty licence configuration only the "Select…" entry remains, and the PST
            // and MSG Outlook option flags keep whatever values they had before.
            if (A4MLicense.ConfigDictionary.Count > 0)
            {
                try
                {
                    // Keys are written with dots and stripped of them before lookup, so
                    // "Result.sections.Source.settings.Format.values.PST.available" is looked up
                    // as "ResultsectionsSourcesettingsFormatvaluesPSTavailable". The header is
                    // added when any one of the group's formats is available. A lookup that throws
                    // in this test is caught by the outer catch, and the whole group, header
                    // included, is left out.
                    if ((A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.MAPI.available".Replace(".", "")] == "true") ||
                        (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.MapiMsg.available".Replace(".", "")] == "true") ||
                        (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.MapiPst.available".Replace(".", "")] == "true") ||
                        (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Msg.available".Replace(".", "")] == "true") ||
                        (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.OLM.available".Replace(".", "")] == "true") ||
                        (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.OST.available".Replace(".", "")] == "true") ||
                        (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.PST.available".Replace(".", "")] == "true")
                    )
                    {
                        // Header entries use the HEADER_n values of MailFormat and come before
                        // their formats; UpdateLayoutMailFormatCombobox later marks them by these
                        // keys.
                        SourceMailFormatDictionary.Add(MailFormat.HEADER_1, "Microsoft Outlook formats");

                        try
                        {
                            // PST is listed when either PST key is "true", while the Outlook
                            // option flag below needs both. Example: with MapiPst "true" and PST
                            // "false", the entry appears but IsPstSourceOutlookOptionAvailable is
                            // false. If a lookup throws, the flag is not touched and keeps its
                            // previous value.
                            if ((A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.MapiPst.available".Replace(".", "")] == "true") ||
                                (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.PST.available".Replace(".", "")] == "true"))
                            {
                                SourceMailFormatDictionary.Add(MailFormat.PST, "PST file");
                            }

                            if ((A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.MapiPst.available".Replace(".", "")] == "true") &&
                                (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.PST.available".Replace(".", "")] == "true"))
                            {
                                IsPstSourceOutlookOptionAvailable = true;
                            }
                            else
                            {
                                IsPstSourceOutlookOptionAvailable = false;
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            // Each format has its own try, so a lookup failure for one key skips
                            // just that format and the rest of the group is still filled.
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.OST.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.OST, "OST file");
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            // Same pattern as PST: MSG files are listed when either MSG key is
                            // "true", and IsMsgSourceOutlookOptionAvailable becomes true only when
                            // both are.
                            if ((A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.MapiMsg.available".Replace(".", "")] == "true") ||
                                (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Msg.available".Replace(".", "")] == "true"))
                            {
                                SourceMailFormatDictionary.Add(MailFormat.Msg, "MSG files");
                            }

                            if ((A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.MapiMsg.available".Replace(".", "")] == "true") &&
                                (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Msg.available".Replace(".", "")] == "true"))
                            {
                                IsMsgSourceOutlookOptionAvailable = true;
                            }
                            else
                            {
                                IsMsgSourceOutlookOptionAvailable = false;
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.MAPI.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.MAPI, "Outlook profile");
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.OLM.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.OLM, "OLM file (Mac edition)");
                            }
                        }
                        catch (Exception) { }
                    }
                }
                catch (Exception) { }

                try
                {
                    if ((A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Gmail.available".Replace(".", "")] == "true") ||
                        (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.IMAP.available".Replace(".", "")] == "true") ||
                        (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Microsoft365.available".Replace(".", "")] == "true")
                    )
                    {
                        // The cloud header is followed by IMAP, Gmail and Microsoft365 in that
                        // order, each only when its own key is "true".
                        SourceMailFormatDictionary.Add(MailFormat.HEADER_2, "Cloud-based formats");

                        try
                        {
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.IMAP.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.IMAP, "IMAP (including Gmail, Microsoft 365, Outlook.com, Yahoo! Mail, AOL …)");
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Gmail.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.Gmail, "Gmail and Google Workspace (via Google API)");
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Microsoft365.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.Microsoft365, "Microsoft 365, Outlook.com, Hotmail.com (via Graph API)");
                            }
                        }
                        catch (Exception) { }
                    }
                }
                catch (Exception) { }

                try
                {
                    // This group has its own outer try, so a failure here leaves out only this
                    // group; the groups above are already in the dictionary.
                    if ((A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.EML.available".Replace(".", "")] == "true") ||
                        (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.EMLX.available".Replace(".", "")] == "true") ||
                        (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Maildir.available".Replace(".", "")] == "true") ||
                        (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Mbox.available".Replace(".", "")] == "true") ||
                        (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.SeaMonkey.available".Replace(".", "")] == "true") ||
                        (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Takeout.available".Replace(".", "")] == "true") ||
                        (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Thunderbird.available".Replace(".", "")] == "true")
                    )
                    {
                        // In either light edition the "Local mailbox formats" header is omitted,
                        // but the formats themselves are still added and follow the previous
                        // group's entries without a header of their own.
                        if (!A4MLicense.IsConverterLightEdition && !A4MLicense.IsInvestigatorLightEdition)
                        {
                            SourceMailFormatDictionary.Add(MailFormat.HEADER_3, "Local mailbox formats");
                        }

                        try
                        {
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Thunderbird.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.Thunderbird, "Thunderbird");
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.EML.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.EML, "EML files");
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Maildir.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.Maildir, "Maildir");
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Mbox.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.Mbox, "Mbox files (generic mailbox)");
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.EMLX.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.EMLX, "Apple Mail (EMLX files)");
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Takeout.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.Takeout, "Google Takeout");
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.SeaMonkey.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.SeaMonkey, "SeaMonkey");
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            // DBX is not part of this group's test, so Outlook Express is listed
                            // only when at least one of the seven tested local formats is also
                            // available.
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.DBX.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.DBX, "Outlook Express (DBX files)");
                            }
                        }
                        catch (Exception) { }
                    }
                }
                catch (Exception) { }

                try
                {
                    // The archival and carving groups follow the same pattern: one test over all
                    // their keys for the header, then a separate guarded test per format.
                    if ((A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.GoogleVault.available".Replace(".", "")] == "true") ||
                        (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Mimecast.available".Replace(".", "")] == "true") ||
                        (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Proofpoint.available".Replace(".", "")] == "true")
                    )
                    {
                        SourceMailFormatDictionary.Add(MailFormat.HEADER_4, "Archival formats");

                        try
                        {
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.GoogleVault.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.GoogleVault, "Google Vault (zipped mbox files)");
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Mimecast.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.Mimecast, "Mimecast (zipped EML SJF/EJF files)");
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.Proofpoint.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.Proofpoint, "Proofpoint (zipped EML files)");
                            }
                        }
                        catch (Exception) { }
                    }
                }
                catch (Exception) { }

                try
                {
                    if ((A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.DiskImage.available".Replace(".", "")] == "true") ||
                        (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.OtherFormat.available".Replace(".", "")] == "true")
                    )
                    {
                        // Carving uses HEADER_5, which appears only in the source list.
                        SourceMailFormatDictionary.Add(MailFormat.HEADER_5, "Email file carving");

                        try
                        {
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.DiskImage.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.DiskImage, "Uncompressed disk images (DD, E01, AFF, …) and unallocated space");
                            }
                        }
                        catch (Exception) { }

                        try
                        {
                            if (A4MLicense.ConfigDictionary["Result.sections.Source.settings.Format.values.OtherFormat.available".Replace(".", "")] == "true")
                            {
                                SourceMailFormatDictionary.Add(MailFormat.OtherFormat, "Natively unsupported mailbox formats and unknown files");
                            }
                        }
                        catch (Exception) { }
                    }
                }
                catch (Exception) { }
            }

            // Raised on every call, even with an empty configuration, since the property always
            // holds a new dictionary by this point.
            NotifyPropertyChanged("SourceMailFormatDictionary");
        }



        /// <summary>
        /// Rebuilds the list of target mail formats from the licence configuration, using the same
        /// header-then-format pattern as the source list but a different set of formats. Cloud
        /// targets cover only IMAP and Gmail. There is no carving group, and the fourth group adds
        /// document and database outputs: HTML, PDF, plain text, CSV, TSV and XML.
        /// </summary>
        public void LoadTargetMailFormatDictionary()
        {
            TargetMailFormatDictionary = new Dictionary<MailFormat, string>
                {
                    { MailFormat.None, "Select…" }
                };

            // Here the four group tests are not inside a try. A lookup that throws in one of them
            // leaves the method with the exception, so the property keeps the new, partly filled
            // dictionary and no change notification is raised.
            if (A4MLicense.ConfigDictionary.Count > 0)
            {
                // OST is not among these five keys, so the OST entry further down appears only
                // when one of them is also "true".
                if ((A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.MapiMsg.available".Replace(".", "")] == "true") ||
                    (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.MapiPst.available".Replace(".", "")] == "true") ||
                    (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.MAPI.available".Replace(".", "")] == "true") ||
                    (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.Msg.available".Replace(".", "")] == "true") ||
                    (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.PST.available".Replace(".", "")] == "true")
                )
                {
                    TargetMailFormatDictionary.Add(MailFormat.HEADER_1, "Microsoft Outlook formats");

                    try
                    {
                        if ((A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.MapiPst.available".Replace(".", "")] == "true") ||
                            (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.PST.available".Replace(".", "")] == "true"))
                        {
                            TargetMailFormatDictionary.Add(MailFormat.PST, "PST file");
                        }

                        // As for sources, the PST Outlook option needs both PST keys to be "true",
                        // although either key alone lists the format.
                        if ((A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.MapiPst.available".Replace(".", "")] == "true") &&
                            (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.PST.available".Replace(".", "")] == "true"))
                        {
                            IsPstTargetOutlookOptionAvailable = true;
                        }
                        else
                        {
                            IsPstTargetOutlookOptionAvailable = false;
                        }
                    }
                    catch (Exception) { }

                    try
                    {
                        if (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.OST.available".Replace(".", "")] == "true")
                        {
                            TargetMailFormatDictionary.Add(MailFormat.OST, "OST file");
                        }
                    }
                    catch (Exception) { }

                    try
                    {
                        if ((A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.MapiMsg.available".Replace(".", "")] == "true") ||
                            (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.Msg.available".Replace(".", "")] == "true"))
                        {
                            TargetMailFormatDictionary.Add(MailFormat.Msg, "MSG files");
                        }

                        // The MSG Outlook option likewise needs both MSG keys, while either one
                        // lists MSG files.
                        if ((A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.MapiMsg.available".Replace(".", "")] == "true") &&
                            (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.Msg.available".Replace(".", "")] == "true"))
                        {
                            IsMsgTargetOutlookOptionAvailable = true;
                        }
                        else
                        {
                            IsMsgTargetOutlookOptionAvailable = false;
                        }
                    }
                    catch (Exception) { }

                    try
                    {
                        if (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.MAPI.available".Replace(".", "")] == "true")
                        {
                            TargetMailFormatDictionary.Add(MailFormat.MAPI, "Outlook profile");
                        }
                    }
                    catch (Exception) { }
                }

                // Only Gmail and IMAP are tested; this list has no Microsoft365 entry.
                if ((A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.Gmail.available".Replace(".", "")] == "true") ||
                    (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.IMAP.available".Replace(".", "")] == "true")
                )
                {
                    TargetMailFormatDictionary.Add(MailFormat.HEADER_2, "Cloud-based formats");

                    try
                    {
                        if (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.IMAP.available".Replace(".", "")] == "true")
                        {
                            TargetMailFormatDictionary.Add(MailFormat.IMAP, "IMAP (including Gmail, Microsoft 365, Outlook.com, Yahoo! Mail, AOL …)");
                        }
                    }
                    catch (Exception) { }

                    try
                    {
                        if (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.Gmail.available".Replace(".", "")] == "true")
                        {
                            TargetMailFormatDictionary.Add(MailFormat.Gmail, "Gmail and Google Workspace (via Google API)");
                        }
                    }
                    catch (Exception) { }
                }

                if ((A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.EML.available".Replace(".", "")] == "true") ||
                    (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.Mbox.available".Replace(".", "")] == "true") ||
                    (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.Thunderbird.available".Replace(".", "")] == "true")
                )
                {
                    // As in the source list, the light editions get the local formats without
                    // their header.
                    if (!A4MLicense.IsConverterLightEdition && !A4MLicense.IsInvestigatorLightEdition)
                    {
                        TargetMailFormatDictionary.Add(MailFormat.HEADER_3, "Local mailbox formats");
                    }

                    try
                    {
                        if (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.Thunderbird.available".Replace(".", "")] == "true")
                        {
                            TargetMailFormatDictionary.Add(MailFormat.Thunderbird, "Thunderbird");
                        }
                    }
                    catch (Exception) { }

                    try
                    {
                        if (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.EML.available".Replace(".", "")] == "true")
                        {
                            TargetMailFormatDictionary.Add(MailFormat.EML, "EML files");
                        }
                    }
                    catch (Exception) { }

                    try
                    {
                        if (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.Mbox.available".Replace(".", "")] == "true")
                        {
                            TargetMailFormatDictionary.Add(MailFormat.Mbox, "Mbox files (generic mailbox)");
                        }
                    }
                    catch (Exception) { }

                    try
                    {
                        // SeaMonkey is not in this group's test, so it is listed only when
                        // Thunderbird, EML or Mbox is also available.
                        if (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.SeaMonkey.available".Replace(".", "")] == "true")
                        {
                            TargetMailFormatDictionary.Add(MailFormat.SeaMonkey, "SeaMonkey");
                        }
                    }
                    catch (Exception) { }
                }

                // Eight keys feed six entries: CSV and CsvExcel both map to the single CSV entry,
                // and TSV and TsvExcel both map to TSV.
                if ((A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.CSV.available".Replace(".", "")] == "true") ||
                    (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.CsvExcel.available".Replace(".", "")] == "true") ||
                    (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.HTML.available".Replace(".", "")] == "true") ||
                    (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.PDF.available".Replace(".", "")] == "true") ||
                    (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.PlainText.available".Replace(".", "")] == "true") ||
                    (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.TSV.available".Replace(".", "")] == "true") ||
                    (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.TsvExcel.available".Replace(".", "")] == "true") ||
                    (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.XML.available".Replace(".", "")] == "true")
                )
                {
                    // The target list uses HEADER_4 for this group and has no HEADER_5 entry.
                    TargetMailFormatDictionary.Add(MailFormat.HEADER_4, "Archival and database formats");

                    try
                    {
                        if (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.HTML.available".Replace(".", "")] == "true")
                        {
                            TargetMailFormatDictionary.Add(MailFormat.HTML, "HTML");
                        }
                    }
                    catch (Exception) { }

                    try
                    {
                        if (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.PDF.available".Replace(".", "")] == "true")
                        {
                            TargetMailFormatDictionary.Add(MailFormat.PDF, "PDF");
                        }
                    }
                    catch (Exception) { }

                    try
                    {
                        if (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.PlainText.available".Replace(".", "")] == "true")
                        {
                            TargetMailFormatDictionary.Add(MailFormat.PlainText, "Plain text");
                        }
                    }
                    catch (Exception) { }

                    try
                    {
                        // Example: CSV "false" and CsvExcel "true" still lists CSV.
                        if ((A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.CSV.available".Replace(".", "")] == "true") ||
                            (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.CsvExcel.available".Replace(".", "")] == "true"))
                        {
                            TargetMailFormatDictionary.Add(MailFormat.CSV, "CSV");
                        }
                    }
                    catch (Exception) { }

                    try
                    {
                        if ((A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.TSV.available".Replace(".", "")] == "true") ||
                            (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.TsvExcel.available".Replace(".", "")] == "true"))
                        {
                            TargetMailFormatDictionary.Add(MailFormat.TSV, "TSV");
                        }
                    }
                    catch (Exception) { }

                    try
                    {
                        if (A4MLicense.ConfigDictionary["Result.sections.Target.settings.Format.values.XML.available".Replace(".", "")] == "true")
                        {
                            TargetMailFormatDictionary.Add(MailFormat.XML, "XML");
                        }
                    }
                    catch (Exception) { }
                }

            }

            // Raised on every call that reaches this point, including when the configuration is
            // empty.
            NotifyPropertyChanged("TargetMailFormatDictionary");
        }

        /// <summary>
        /// Marks the containers of a mail format combo box's header rows by setting their Tag to
        /// "HEADER", leaving ordinary format rows untouched. Every item must be a
        /// KeyValuePair&lt;MailFormat, string&gt;, as the format dictionaries supply, or the cast
        /// throws.
        /// </summary>
        public void UpdateLayoutMailFormatCombobox(ComboBox comboBox)
        {
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                var item = (KeyValuePair<MailFormat, string>)comboBox.Items[i];
                // All five header values are checked, which covers both the source list (five
                // groups) and the target list (four).
                if ((item.Key == MailFormat.HEADER_1) ||
                    (item.Key == MailFormat.HEADER_2) ||
                    (item.Key == MailFormat.HEADER_3) ||
                    (item.Key == MailFormat.HEADER_4) ||
                    (item.Key == MailFormat.HEADER_5))
                {
                    // ContainerFromIndex returns null for rows whose containers have not been
                    // generated, for example before the drop-down is first opened. Those rows are
                    // skipped and stay unmarked until the method runs again after generation.
                    ComboBoxItem comboBoxItem = (ComboBoxItem)comboBox.ItemContainerGenerator.ContainerFromIndex(i);
                    if (comboBoxItem != null)
                    {
                        comboBoxItem.Tag = "HEADER";
                    }
                }
            }
        }


        #endregion

        #region A4M key management
        /// <summary>
        /// Imports a licence key file picked by the user through the engine. The current key is set
        /// aside as the full key while the engine imports: on success its edition is read as the
        /// previous one and it is deleted, on failure it is put back. Only an answer with no error
        /// and a valid result is loaded, as in SetLicense.
        /// </summary>
        public void ImportLicenseKey()
        {
            // Only existing files in existing folders can be chosen, and the dialog opens in the
            // folder remembered from the last import.
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                CheckFileExists = true,
                CheckPathExists = true,
                Filter = "Licence key (*.key)|*.key|All files (*.*)|*.*",
                InitialDirectory = _initialDirectory_SelectImportKeyFile
            };
            // Cancelling or closing the dialog returns before any key file is touched and before
            // any answer is loaded.
            if (openFileDialog.ShowDialog() != true)
            {
                return;
            }
            // The folder is remembered only after a file has actually been chosen.
            _initialDirectory_SelectImportKeyFile = Path.GetDirectoryName(openFileDialog.FileName);

            LicenseArgs licenseArgs = null;
            // If no query console model is returned, or Run reports false, no key file is moved
            // and licenseArgs stays null; _LoadLicenseAnswer is still called with that null.
            A4MQueryConsoleModel a4MQueryConsoleModel = A4MQueryConsoleModel.Get(false);
            if (a4MQueryConsoleModel != null && a4MQueryConsoleModel.Run())
            {
                // The return value of the move is not checked, so the import runs even when
                // setting the current key aside failed.
                _Move_A4MKey_To_A4MKeyFull();
                licenseArgs = a4MQueryConsoleModel.ImportKey(openFileDialog.FileName);
                // Success needs all three: a non-null answer, error code 0 and a result other than
                // INVALID. Example: ErrorCode 0 with Result INVALID counts as failure, and the
                // set-aside key is moved back.
                if (licenseArgs != null && licenseArgs.ErrorCode == 0 && licenseArgs.Result != LicenseResult.INVALID)
                {
                    A4MLicense.ReadPreviousKeyFile();
                    _Delete_A4MKeyFull();
                }
                else
                {
                    // On failure the set-aside key returns to its normal name, replacing whatever
                    // file is at that name by then.
                    _Move_A4MKeyFull_To_A4MKey();
                }
            }

            // Reached on every path past the file dialog, including when the engine could not be
            // run.
            _LoadLicenseAnswer(licenseArgs, a4MQueryConsoleModel, "Import licence key");
        }

        /// <summary>
        /// Copies the key and the full key to their temporary names, so they can later be put back
        /// by _Restore_A4MKeys or discarded by _Delete_A4MKeys. Returns false on the first failure;
        /// in that case the key copy may exist while the full key copy does not.
        /// </summary>
        private bool _Save_A4MKeys()
        {
            bool result = true;
            try
            {
                string a4mKeyFullFilename = App.AppConfigFolderPath + Path.DirectorySeparatorChar + App.A4MKey;
                string a4MKeyTrueFullFilename = App.AppConfigFolderPath + Path.DirectorySeparatorChar + App.A4MKeyFull;
                string a4mTmpKeyFullFilename = App.AppConfigFolderPath + Path.DirectorySeparatorChar + App.A4MTmpKey;
                string a4MTmpKeyTrueFullFilename = App.AppConfigFolderPath + Path.DirectorySeparatorChar + App.A4MTmpKeyFull;

                // File.Copy without the overwrite argument throws when the destination exists,
                // hence the delete first, here and for the full key below. A missing key or full
                // key makes its copy throw, and the method returns false.
                if (File.Exists(a4mTmpKeyFullFilename))
                {
                    File.Delete(a4mTmpKeyFullFilename);
                }
                File.Copy(a4mKeyFullFilename, a4mTmpKeyFullFilename);

                if (File.Exists(a4MTmpKeyTrueFullFilename))
                {
                    File.Delete(a4MTmpKeyTrueFullFilename);
                }
                File.Copy(a4MKeyTrueFullFilename, a4MTmpKeyTrueFullFilename);
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Moves the two temporary copies back over the key and the full key; after success the
        /// temporary files no longer exist. A missing temporary file makes its move throw after the
        /// matching current file has already been deleted. In that case the method returns false,
        /// possibly with the key restored but not the full key.
        /// </summary>
        private bool _Restore_A4MKeys()
        {
            bool result = true;
            try
            {
                string a4mKeyFullFilename = App.AppConfigFolderPath + Path.DirectorySeparatorChar + App.A4MKey;
                string a4MKeyTrueFullFilename = App.AppConfigFolderPath + Path.DirectorySeparatorChar + App.A4MKeyFull;
                string a4mTmpKeyFullFilename = App.AppConfigFolderPath + Path.DirectorySeparatorChar + App.A4MTmpKey;
                string a4MTmpKeyTrueFullFilename = App.AppConfigFolderPath + Path.DirectorySeparatorChar + App.A4MTmpKeyFull;

                // File.Move fails when the destination exists, so the current file is deleted
                // before each move.
                if (File.Exists(a4mKeyFullFilename))
                {
                    File.Delete(a4mKeyFullFilename);
                }
                File.Move(a4mTmpKeyFullFilename, a4mKeyFullFilename);

                if (File.Exists(a4MKeyTrueFullFilename))
                {
                    File.Delete(a4MKeyTrueFullFilename);
                }
                File.Move(a4MTmpKeyTrueFullFilename, a4MKeyTrueFullFilename);
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Discards the temporary copies made by _Save_A4MKeys. File.Delete does not fail on a
        /// missing file, so false comes only from errors such as denied access or a missing folder.
        /// </summary>
        private bool _Delete_A4MKeys()
        {
            bool result = true;
            try
            {
                string a4mTmpKeyFilename = App.AppConfigFolderPath + Path.DirectorySeparatorChar + App.A4MTmpKey;
                string a4mTmpKeyTrueFilename = App.AppConfigFolderPath + Path.DirectorySeparatorChar + App.A4MTmpKeyFull;

                File.Delete(a4mTmpKeyFilename);
                File.Delete(a4mTmpKeyTrueFilename);
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Renames the key file to the full key name, replacing any full key already present. If
        /// the key file is missing, the move throws after the old full key has been deleted, and
        /// the method returns false.
        /// </summary>
        private bool _Move_A4MKey_To_A4MKeyFull()
        {
            bool result = true;
            try
            {
                string a4mKeyFullFilename = App.AppConfigFolderPath + Path.DirectorySeparatorChar + App.A4MKey;
                string a4MKeyTrueFullFilename = App.AppConfigFolderPath + Path.DirectorySeparatorChar + App.A4MKeyFull;

                if (File.Exists(a4MKeyTrueFullFilename))
                {
                    File.Delete(a4MKeyTrueFullFilename);
                }
                File.Move(a4mKeyFullFilename, a4MKeyTrueFullFilename);
                File.Delete(a4mKeyFullFilename);
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Reverse of _Move_A4MKey_To_A4MKeyFull: the full key goes back to the key name, replacing
        /// the current key. If no full key exists, the current key has already been deleted when
        /// the move throws, and false is returned.
        /// </summary>
        private bool _Move_A4MKeyFull_To_A4MKey()
        {
            bool result = true;
            try
            {
                string a4mKeyFullFilename = App.AppConfigFolderPath + Path.DirectorySeparatorChar + App.A4MKey;
                string a4MKeyTrueFullFilename = App.AppConfigFolderPath + Path.DirectorySeparatorChar + App.A4MKeyFull;

                if (File.Exists(a4mKeyFullFilename))
                {
                    File.Delete(a4mKeyFullFilename);
                }
                File.Move(a4MKeyTrueFullFilename, a4mKeyFullFilename);
                File.Delete(a4MKeyTrueFullFilename);
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Deletes the key file. File.Delete succeeds silently when the file is absent, so false
        /// means an error such as denied access or a missing config folder.
        /// </summary>
        private bool _Delete_A4MKey()
        {
            bool result = true;
            try
            {
                string a4mKeyFilename = App.AppConfigFolderPath + Path.DirectorySeparatorChar + App.A4MKey;
                File.Delete(a4mKeyFilename);
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Same as _Delete_A4MKey but for the full key file; ImportLicenseKey calls it once an
        /// import has succeeded.
        /// </summary>
        private bool _Delete_A4MKeyFull()
        {
            bool result = true;
            try
            {
                string a4MKeyTrueFullFilename = App.AppConfigFolderPath + Path.DirectorySeparatorChar + App.A4MKeyFull;
                File.Delete(a4MKeyTrueFullFilename);
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }
        #endregion
    }
}
