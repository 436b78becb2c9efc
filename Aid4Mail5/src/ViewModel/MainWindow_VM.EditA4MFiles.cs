/*
 * Creates and edits the per-session files behind the session settings page: target email field
 * lists, IMAP account files, OAuth tokens, and script, fields, search-list and tokenization files.
 * The add and edit methods dim the main window to half opacity, then either open a modal dialog or
 * block on the external authenticator process. Afterwards they call an UpdateUI_ method, which
 * reloads the A4MFileManager dictionaries, reapplies the extension filter on the matching combo
 * box and stores the new selection in the session settings. The two Delete methods rename the file
 * to a .bak copy instead of removing it. Most methods read SelectedSession and
 * SessionSettingsPage, so these must be set before the methods run.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Forms;

namespace Aid4Mail5.ViewModel
{
    public partial class MainWindow_VM
    {
        #region Properties: LHS Nav Panel

        /// <summary>
        /// Object of the Aid4Mail authenticator process being run.
        /// It is used to interrupt the process if the application has to close.
        /// </summary>
        public System.Diagnostics.Process ProcessA4MAuthenticator { get; set; }

        /// <summary>
        /// File name of the OAuth token generated locally by a4m authenticator.
        /// It is used to update the UI when the file must be actually saved.
        /// </summary>
        public string TmpOAuthTokenFilePath { get; set; }

        #endregion


        #region Properties: Main

        /// <summary>
        /// Zoom factor handed to each IMAP editor view model. The setter raises the change
        /// notification only when the value differs, so assigning the same zoom again triggers no
        /// UI refresh.
        /// </summary>
        public double Zoom
        {
            get { return _zoom; }
            set { if (_zoom != value) { _zoom = value; NotifyPropertyChanged("Zoom"); } }
        }


        /******************************************************************
         * 
         *      Edit
         * 
         *****************************************************************/

        public void EditTargetEmailFieldList()
        {
            // Runs only when a real fields file is selected. "(None)" is the placeholder item that
            // every combo box filter in this class keeps.
            if (SelectedSession != null && SelectedSession.SessionSettings.FieldsFileFullName != "(None)")
            {
                // Run must succeed before a field list can be requested. Otherwise the method
                // returns without dimming the window, so there is nothing to restore.
                var model = Model.A4MQueryConsoleModel.Get(false);
                if (model.Run())
                {
                    //
                    // Call the external query console application for the requested
                    // Email Field list.
                    //

                    MainWindow.Opacity = 0.5;

                    // The available fields depend on the target mail format, passed as its enum
                    // name. Any error code other than Ok skips the dialog, but the opacity is
                    // still restored further down.
                    var args = model.GetEmailFieldList(SelectedSession.SessionSettings.TargetMailFormat.ToString());
                    if (args.ErrorCode == (int)ErrorCode.Ok)
                    {
                        // Try to find the fields file in the user folder, if not found, want it from the templates folder
                        string fieldsFileFullName = App.UserTemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName + Path.DirectorySeparatorChar + SelectedSession.SessionSettings.FieldsFileFullName;
                        // User copies take precedence: the Fields folder under the user templates
                        // is checked first, and the installed templates folder is the fallback.
                        // The fallback path is used without checking that it exists; a missing
                        // file then fails inside the try below.
                        if (!File.Exists(fieldsFileFullName))
                        {
                            fieldsFileFullName = App.TemplatesFolderPath + Path.DirectorySeparatorChar + App.FieldsFolderName + Path.DirectorySeparatorChar + SelectedSession.SessionSettings.FieldsFileFullName;
                        }

                        // The view model gets the resolved path, unlike the add flow, which passes
                        // null.
                        EmailFieldList_VM vm = new EmailFieldList_VM(this, SelectedSession.SessionSettings.TargetMailFormat, fieldsFileFullName);
                        Aid4Mail5.View.EmailFieldListDlg dlg = new View.EmailFieldListDlg(vm, MainWindow);

                        try
                        {
                            // Load the existing ini to fill the leftEmailFieldList and the rightEmailFieldList.
                            // leftEmailFieldList  <- all the possible fields that can be displayed
                            // rightEmailFieldList <- subset of leftEmailFieldList to be displayed
                            // Example:
                            // leftEmailFieldList  : "ReceivedTime,SentTime,Recipients,AttachmentNames,Body"
                            // rightEmailFieldList : "ReceivedTime,SentTime,Recipients"

                            IniFileReader iniFileReader = new IniFileReader(fieldsFileFullName);
                            // The Info section supplies only the description. The configuration
                            // name comes from the session's file name without its extension, not
                            // from the ini.
                            iniFileReader.ReadSectionKeysAndValues("Info");
                            vm.ConfigurationName = A4MFileManager.GetA4MFileNameWithoutExtension(SelectedSession.SessionSettings.FieldsFileFullName);
                            vm.ConfigurationDescription = iniFileReader.GetValue("infodescription");
                            // After this call, Lines holds the lines of the Fields section. Both
                            // loops below treat them as the set currently displayed.
                            iniFileReader.ReadSectionFullLines("Fields", 0);

                            // A non-empty console field goes to the left list only when no ini
                            // line matches it exactly, so a field appears on one side only. For
                            // example, console fields A, B, C with ini lines A, C put only B on
                            // the left.
                            for (int i = 0; i < args.Result.Fields.Count; i++)
                            {
                                if (args.Result.Fields[i] != "")
                                {
                                    if (!iniFileReader.Lines.Contains(args.Result.Fields[i]))
                                        vm.LeftEmailFieldsAdd(args.Result.Fields[i]);
                                }
                            }
                            // The left list is sorted once, after it is fully filled. The right
                            // list keeps the ini order.
                            dlg.SortLeftEmailFields();

                            // The right list is filled from the ini lines in file order, skipping
                            // blank lines. This loop does no de-duplication.
                            for (int i = 0; i < iniFileReader.Lines.Count; i++)
                            {
                                if (iniFileReader.Lines[i] != "")
                                    vm.RightEmailFieldsAdd(iniFileReader.Lines[i]);
                            }
                        }
                        catch (System.Exception)
                        { }

                        // Any exception while reading the ini is swallowed above. The dialog still
                        // opens with whatever entries were added before the failure.
                        try
                        {
                            // Display the Email Fields List Dlg
                            if (dlg.ShowDialog().GetValueOrDefault())
                            {
                                // The dialog was closed with OK, the file was saved.
                                if (vm.EmailFieldListFilePath != null && vm.EmailFieldListFilePath != "")
                                {
                                    // Only the file name is passed on. UpdateUI_FieldsFiles
                                    // reloads the fields dictionary for the target format and
                                    // selects this name.
                                    UpdateUI_FieldsFiles(Path.GetFileName(vm.EmailFieldListFilePath));
                                }
                            }
                        }
                        catch (System.Exception)
                        { }
                    }

                    // Reached whether or not the console returned Ok. It is not reached when Run
                    // failed, because the window was never dimmed in that case.
                    MainWindow.Opacity = 1d;
                }       
            }
        }


        /******************************************************************
         * 
         *      Add
         * 
         *****************************************************************/

        public void AddTargetEmailFieldList()
        {
            // Uses the same console query as the edit flow, but the dialog starts from an empty
            // configuration. No ini is read, and every non-empty console field goes to the left
            // list.
            if (SelectedSession != null)
            {
                var model = Model.A4MQueryConsoleModel.Get(false);
                if (model.Run())
                {
                    //
                    // Call the external query console application for the requested
                    // Email Field list.
                    //

                    MainWindow.Opacity = 0.5;

                    var args = model.GetEmailFieldList(SelectedSession.SessionSettings.TargetMailFormat.ToString());
                    if (args.ErrorCode == (int)ErrorCode.Ok)
                    {
                        // Null replaces the file path used when editing. After OK, the saved
                        // location is read back from EmailFieldListFilePath.
                        EmailFieldList_VM vm = new EmailFieldList_VM(this, SelectedSession.SessionSettings.TargetMailFormat, null);
                        Aid4Mail5.View.EmailFieldListDlg dlg = new View.EmailFieldListDlg(vm, MainWindow);

                        // There are no ini lines to exclude here, so each non-empty field is added
                        // to the left side.
                        for (int i = 0; i < args.Result.Fields.Count; i++)
                        {
                            if (args.Result.Fields[i] != "")
                            {
                                vm.LeftEmailFieldsAdd(args.Result.Fields[i]);
                            }
                        }
                        dlg.SortLeftEmailFields();

                        // Exceptions from the dialog or from the UI update are swallowed, so the
                        // opacity reset below still runs.
                        try
                        {
                            // Display the Email Fields List Dlg
                            if (dlg.ShowDialog().GetValueOrDefault())
                            {
                                // The dialog was closed with OK, the file was saved.
                                if (vm.EmailFieldListFilePath != null && vm.EmailFieldListFilePath != "")
                                {
                                    UpdateUI_FieldsFiles(Path.GetFileName(vm.EmailFieldListFilePath));
                                }
                            }
                        }
                        catch (System.Exception)
                        { }
                    }

                    MainWindow.Opacity = 1d;
                }
            }
        }


        /// <summary>
        /// Opens the IMAP editor on the IMAP file of the side chosen by isSource. Unlike
        /// AddImapFile, this method does not test SelectedSession for null, so a session must
        /// already be selected.
        /// </summary>
        public void EditImapFile(bool isSource)
        {
            // The authenticator executable is checked before the editor opens, because saving an
            // OAUTH2 account can launch it. If the executable is missing, the warning is shown and
            // the method returns before the window is dimmed.
            if (File.Exists(App.A4MAuthenticatorExeName) == false)
            {
                // The message is built from two localized halves around the executable name. A
                // missing first half falls back to an empty string.
                string msg = App.Localized["msgReinstallApplication_MissingFile_1B"] ?? "";
                msg += App.A4MAuthenticatorExeName;
                msg += App.Localized["msgReinstallApplication_MissingFile_2B"];
                MainWindow.ShowMessage(msg, App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1, false, null, false);
                return;
            }

            MainWindow.Opacity = 0.5;

            // Data initialization
            IMAPEditor_VM vmIMAPEditor = new IMAPEditor_VM(Zoom);
            // In edit mode the editor works on the file loaded below; AddImapFile sets false and
            // loads nothing.
            vmIMAPEditor.IsModeEdition = true;

            // The path is the IMAP files folder plus the file name stored on the side picked by
            // isSource.
            string imapFullFileName = App.ImapFilesFolderPath + System.IO.Path.DirectorySeparatorChar;
            imapFullFileName += isSource ? SelectedSession.SessionSettings.SourceImapFullFileName : SelectedSession.SessionSettings.TargetImapFullFileName;
            vmIMAPEditor.LoadIMAPFile(imapFullFileName);
            Aid4Mail5.View.IMAPEditor dlg = new View.IMAPEditor(MainWindow, vmIMAPEditor);

            // When the dialog is cancelled, only the opacity is restored below.
            if (dlg.ShowDialog().GetValueOrDefault())
            {
                // If the file is an autentication account and the OAuth file does not exist, add the OAuth file
                string oAuthFullFileName = App.OAuthTokensFolderPath + System.IO.Path.DirectorySeparatorChar + vmIMAPEditor.ImapFileNameWithoutExtension + App.ImapAuthExt;
                // A token file named after the account file with the auth extension is looked up
                // in the tokens folder. An OAUTH2 account without one starts the authenticator for
                // its host and user, and the exit code is ignored here.
                if (vmIMAPEditor.ConnectionSecurity == "OAUTH2" && File.Exists(oAuthFullFileName) == false)
                {
                    AddOAuth2(vmIMAPEditor.ServerHost, vmIMAPEditor.UserName);
                }

                // A file named by the editor is deleted permanently here, not moved to .bak. The
                // field is then cleared so the same name is not used again.
                if (vmIMAPEditor.IMAPFileToDelete != null && vmIMAPEditor.IMAPFileToDelete != "")
                {
                    File.Delete(vmIMAPEditor.IMAPFileToDelete);
                    vmIMAPEditor.IMAPFileToDelete = "";
                }
                // Now that the folder has been modified, change its name in the UI
                UpdateUI_ImapFiles(System.IO.Path.GetFileName(vmIMAPEditor.LastImapFilePath), isSource);

                // Only a modified account invalidates the source folder tree. The tree is cleared,
                // its console killed and the tree marked unloaded; it is rebuilt at once when the
                // session selects in the folder tree. This happens for source and target edits
                // alike.
                if (vmIMAPEditor.IsModified)
                {
                    SelectedSession.ClearSourceFolderTree(true, true);
                    SelectedSession.EnableReloadSourceFolderTreeLink = true;
                    SelectedSession.CloseSourceFolderTreeConsole(ClosingMode.Kill);
                    SelectedSession.IsSourceFolderTreeLoaded = false;
                    SelectedSession.ResetSourceFolderTree(false);
                    if (SelectedSession.SessionSettings.IsChecked_SelectInFolderTree)
                    {
                        SelectedSession.BuildSourceFolderTree();
                    }
                }
            }

            MainWindow.Opacity = 1d;
        }


        /// <summary>
        /// Add a new IMAP file.
        /// </summary>
        /// <param name="isSource"></param>
        public void AddImapFile(bool isSource)
        {
            // Requires a selected session. A new account opens the same editor in non-edit mode
            // with no file loaded.
            if (SelectedSession != null)
            {
                // Same reinstall warning as in EditImapFile, shown before the window is dimmed.
                if (File.Exists(App.A4MAuthenticatorExeName) == false)
                {
                    string msg = App.Localized["msgReinstallApplication_MissingFile_1B"] ?? "";
                    msg += App.A4MAuthenticatorExeName;
                    msg += App.Localized["msgReinstallApplication_MissingFile_2B"];
                    MainWindow.ShowMessage(msg, App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1, false, null, false);
                    return;
                }

                MainWindow.Opacity = 0.5;

                // Data initialization
                IMAPEditor_VM vmIMAPEditor = new IMAPEditor_VM(Zoom);
                vmIMAPEditor.IsModeEdition = false;
                Aid4Mail5.View.IMAPEditor dlg = new View.IMAPEditor(MainWindow, vmIMAPEditor);

                if (dlg.ShowDialog().GetValueOrDefault())
                {
                    // If the file is an autentication account and the OAuth file does not exist, add the OAuth file
                    string oAuthFullFileName = App.OAuthTokensFolderPath + System.IO.Path.DirectorySeparatorChar + vmIMAPEditor.ImapFileNameWithoutExtension + App.ImapAuthExt;
                    // Same OAuth token check as in EditImapFile, based on the file name the editor
                    // ended with.
                    if (vmIMAPEditor.ConnectionSecurity == "OAUTH2" && File.Exists(oAuthFullFileName) == false)
                    {
                        AddOAuth2(vmIMAPEditor.ServerHost, vmIMAPEditor.UserName);
                    }

                    // Now that a new IMAP  file has been added, add it to the UI
                    if (vmIMAPEditor.LastImapFilePath != null && vmIMAPEditor.LastImapFilePath != "")
                    {
                        // If the editor closes with OK but without a saved path, the combo boxes
                        // are left unchanged.
                        UpdateUI_ImapFiles(System.IO.Path.GetFileName(vmIMAPEditor.LastImapFilePath), isSource);
                    }

                    // Unlike the edit flow, the source folder tree is reset after every add
                    // confirmed with OK, without an IsModified check.
                    SelectedSession.ClearSourceFolderTree(true, true);
                    SelectedSession.EnableReloadSourceFolderTreeLink = true;
                    SelectedSession.CloseSourceFolderTreeConsole(ClosingMode.Kill);
                    SelectedSession.IsSourceFolderTreeLoaded = false;
                    SelectedSession.ResetSourceFolderTree(false);
                    if (SelectedSession.SessionSettings.IsChecked_SelectInFolderTree)
                    {
                        SelectedSession.BuildSourceFolderTree();
                    }
                }

                MainWindow.Opacity = 1d;
            }
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="serverHost"></param>
        /// <param name="email"></param>
        /// <returns></returns>
        public int AddOAuth2(string serverHost, string email = "")
        {
            // Starts the authenticator and blocks the UI thread until it exits, then returns its
            // exit code: 1 counts as success, and 2 to 7 select the warning texts below. DoEvents
            // lets the dimmed window repaint before the blocking wait.
            MainWindow.Opacity = 0.5;
            App.DoEvents();

            // The service switch depends on the host, compared in lower case. The two Google IMAP
            // hosts add -service:Google, the two Microsoft hosts add -service:Microsoft, and any
            // other or null host keeps plain -local.
            string arguments = "-local";
            if (serverHost != null)
            {
                if (serverHost.ToLower() == "imap.gmail.com" || serverHost.ToLower() == "imap.googlemail.com")
                {
                    arguments = "-local -service:Google";
                }
                else if (serverHost.ToLower() == "imap-mail.outlook.com" || serverHost.ToLower() == "outlook.office365.com")
                {
                    arguments = "-local -service:Microsoft";
                }
            }

            // Add IMAP flag
            arguments += " -imap";

            // Added only for a non-empty value. Quotes are stripped and trailing backslashes
            // trimmed, because a backslash right before the closing quote would escape it on the
            // Windows command line. For example, a value ending in a backslash loses that
            // character.
            if (email != "")
            {
                arguments += " -email:\"" + (email ?? "").Replace("\"", "").TrimEnd('\\') + "\"";
            }

            // Even though the authenticator is run as a separate process, it will be logically a child process of the MainWindow
            // Send MainWindow hWnd to the authenticator
            System.IntPtr MainWindowHandle = new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current?.MainWindow).Handle;

            // oauth folder
            arguments += " -tokenFolder:\"" + App.OAuthTokensFolderPath + "\"" + " -clientHandle:" + MainWindowHandle;

            // The full command line ends up in the form -local -service:Google -imap -email:"x"
            // -tokenFolder:"folder" -clientHandle:n. Here n is the main window handle printed as a
            // decimal number.
            System.Diagnostics.ProcessStartInfo process = new System.Diagnostics.ProcessStartInfo();
            process.CreateNoWindow = false;
            process.FileName = App.A4MAuthenticatorExeName;
            process.Arguments = arguments;
            // With shell execution off, the executable is started directly with these arguments
            // instead of through the shell.
            process.UseShellExecute = false;
            try
            {
                // A Win32Exception, raised when the executable cannot be started, is ignored. Both
                // callers in this class check that the executable exists before calling.
                ProcessA4MAuthenticator = System.Diagnostics.Process.Start(process);

                // Wait for authenticator process to stop
                ProcessA4MAuthenticator.WaitForExit();
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // The Authenticator application has not been installed. 
                // Re-run Aid4Mail's setup application to install it.
                // NOP - Now handled with a pre authentication call, which is more timely.
            }

            string errorMsg = "";
            // The field is cleared once the exit code is read, so the finished process is no
            // longer held for interruption.
            int exitCode = ProcessA4MAuthenticator.ExitCode;
            ProcessA4MAuthenticator = null;
            // Exit code 1 leaves errorMsg empty. Each code from 2 to 7 selects one fixed English
            // message.
            if (exitCode != 1)
            {
                if(exitCode == 2)
                {
                    errorMsg = "Account authentication denied by user";
                }
                else if (exitCode == 3)
                {
                    errorMsg = "Authentication approval failed due to time out";
                }
                else if (exitCode == 4)
                {
                    errorMsg = "Authentication approval failed due to error";
                }
                else if (exitCode == 5)
                {
                    errorMsg = "Error saving authentication token";
                }
                else if (exitCode == 6)
                {
                    errorMsg = "Error in command - line values";
                }
                else if (exitCode == 7)
                {
                    errorMsg = "Unknown error";
                }
            }
            // Only codes above 1 show the warning; a code of 0 or below returns without any
            // message.
            if (exitCode > 1)
            {
                MainWindow.ShowMessage(errorMsg, App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1, false, null, false);
            }

            MainWindow.Opacity = 1d;

            // Callers get the raw code; neither IMAP flow in this class reads it.
            return exitCode;
        }


        /// <summary>
        /// Run A4M Authenticator.exe
        /// </summary>
        /// <param name="isSource">
        /// True: source
        /// False: destination
        /// </param>
        /// <param name="revalidate">
        /// Indicates if the email address should be pre-validated in A4MAuthenticator. 
        /// This is true when already authenticated in (The validation just triggers a background token refresh)
        /// </param>
        public void AddEmailAddress(bool isSource, bool revalidate = false)
        {
            // Requires a selected session. A revalidation needs a selected token, so "(None)" on
            // the chosen side returns before any other check.
            if (SelectedSession != null)
            {
                string selectedOAuthTokenFileName = isSource ? SelectedSession.SessionSettings.SourceOAuthTokenFullFileName : SelectedSession.SessionSettings.TargetOAuthTokenFullFileName;
                if (revalidate && selectedOAuthTokenFileName == "(None)")
                    return;

                // Same reinstall warning as in the IMAP flows, shown before anything is dimmed or
                // disabled.
                if (File.Exists(App.A4MAuthenticatorExeName) == false)
                {
                    string msg = App.Localized["msgReinstallApplication_MissingFile_1B"] ?? "";
                    msg += App.A4MAuthenticatorExeName;
                    msg += App.Localized["msgReinstallApplication_MissingFile_2B"];
                    MainWindow.ShowMessage(msg, App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1, false, null, false);
                    return;
                }

                // Check if Google API secrets are required
                if (SelectedSession.SessionSettings.SourceMailFormat == MailFormat.Gmail)
                {
                    // Gmail needs the Google API client ID and secret from the settings; a blank
                    // value of either stops here. This test, and the format validity check after
                    // it, read the source mail format for either side.
                    if (string.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().ClientID) || string.IsNullOrWhiteSpace(Aid4MailSettings_VM.Get().ClientSecret))
                    {
                        string msg = App.Localized["msgGoogleAPICredentialsMissing"] ?? "";
                        MainWindow.ShowMessage(msg, App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1, false, null, false);
                        return;
                    }

                    // Check if source email format is valid
                    if (!SelectedSession.CheckIfSourceMailFormatIsValidAndShowErrors())
                        return;
                }

                // The page is disabled and DoEvents lets the dimmed, disabled state render before
                // the blocking wait on the authenticator.
                MainWindow.Opacity = 0.5;

                // Disable the ui; it will be reenabled when the process exists and the tokens are shown in the dropdowns
                SessionSettingsPage.IsEnabled = false;
                App.DoEvents();

                // Arguments to authenticator.exe
                string arguments = "-local";
                // The service is chosen from the mail format of the side named by isSource; other
                // formats keep plain "-local".
                var serviceMailFormat = isSource ? SelectedSession.SessionSettings.SourceMailFormat : SelectedSession.SessionSettings.TargetMailFormat;
                if (serviceMailFormat == MailFormat.Gmail)
                {
                    arguments = "-local -service:Google";
                }
                else if (serviceMailFormat == MailFormat.Microsoft365)
                {
                    arguments = "-local -service:Microsoft";
                }

                // The token file may already exist, but need to be refreshed; On Demand Authentication.
                if (revalidate)
                {
                    // On revalidation, the token file name without its extension is used as the
                    // account address and passed unquoted. This happens only when the file exists
                    // and the name validates as an email address; otherwise the authenticator runs
                    // without a preset address.
                    if (File.Exists(App.OAuthTokensFolderPath + System.IO.Path.DirectorySeparatorChar + selectedOAuthTokenFileName) == true)
                    {
                        string emailAddress = A4MFileManager.GetA4MFileNameWithoutExtension(selectedOAuthTokenFileName);
                        if (Aid4Mail5.Tools.Validator.IsValidEmailAddress(emailAddress))
                        {
                            arguments += " -email:" + emailAddress;
                        }
                    }
                }

                // Read/Write scopes?
                if (this.A4MLicense.IsEnterpriseEdition)
                {
                    // Enterprise licences request read/write scopes with the -rw switch.
                    arguments += " -rw";
                }

                // Even though the authenticator is run as a separate process, it will be logically a child process of the MainWindow
                // Send MainWindow hWnd to the authenticator
                System.IntPtr MainWindowHandle = new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current?.MainWindow).Handle;

                // oauth folder
                arguments += " -tokenFolder:\"" + App.OAuthTokensFolderPath + "\"" + " -clientHandle:" + MainWindowHandle;

                System.Diagnostics.ProcessStartInfo process = new System.Diagnostics.ProcessStartInfo();
                process.CreateNoWindow = false;
                process.FileName = App.A4MAuthenticatorExeName;
                process.Arguments = arguments;
                process.UseShellExecute = false;
                // The token files present before the run: the one the authenticator adds is the
                // new account's.
                List<string> tokenFiles = new List<string>(Directory.GetFiles(App.OAuthTokensFolderPath, "*" + A4MFileManager.OAuthTokenFileExt));
                // The snapshot of existing token files is taken before the start, so nothing the
                // authenticator writes can slip into it.
                try
                {
                    ProcessA4MAuthenticator = System.Diagnostics.Process.Start(process);

                    // Wait for authenticator process to stop
                    ProcessA4MAuthenticator.WaitForExit();
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // The Authenticator application has not been installed. 
                    // Re-run Aid4Mail's setup application to install it.
                    // NOP - Now handled with a pre authentication call, which is more timely.
                }

                // The page is re-enabled as soon as the wait ends, before the exit code is
                // examined.
                SessionSettingsPage.IsEnabled = true;

                string errorMsg = "";
                // The field is cleared after the exit code is read, as in AddOAuth2.
                int exitCode = ProcessA4MAuthenticator.ExitCode;
                ProcessA4MAuthenticator = null;
                // On success TmpOAuthTokenFilePath is the token file added during the run; a
                // revalidation adds none and leaves the lists as they are.
                if (exitCode == 1)
                {
                    // The result is the first file in the new listing that is missing from the
                    // snapshot. For example, a snapshot {a, b} and a listing {a, b, c} give c.
                    TmpOAuthTokenFilePath = new List<string>(Directory.GetFiles(App.OAuthTokensFolderPath, "*" + A4MFileManager.OAuthTokenFileExt)).Find(f => !tokenFiles.Contains(f));
                    if (TmpOAuthTokenFilePath != null)
                    {
                        UpdateUI_OAuthTokens(Path.GetFileName(TmpOAuthTokenFilePath), isSource);
                    }

                    // After success, the folder tree console is asked to quit in the background
                    // instead of being killed. The tree is rebuilt when the session selects in it,
                    // revalidation included.
                    SelectedSession.CloseSourceFolderTreeConsole(ClosingMode.BackgroundQuit);
                    SelectedSession.IsSourceFolderTreeLoaded = false;
                    SelectedSession.ResetSourceFolderTree(false);
                    if (SelectedSession.SessionSettings.IsChecked_SelectInFolderTree)
                    {
                        SelectedSession.BuildSourceFolderTree();
                    }
                }
                else if (exitCode == 2)
                {
                    errorMsg = "Account authentication denied by user";
                }
                else if (exitCode == 3)
                {
                    errorMsg = "Authentication approval failed due to time out";
                }
                else if (exitCode == 4)
                {
                    errorMsg = "Authentication approval failed due to error";
                }
                else if (exitCode == 5)
                {
                    errorMsg = "Error saving authentication token";
                }
                else if (exitCode == 6)
                {
                    errorMsg = "Error in command - line values";
                }
                else if (exitCode == 7)
                {
                    errorMsg = "Unknown error";
                }

                // Failures use the error icon here, whereas AddOAuth2 shows the same texts with
                // the warning icon.
                if (exitCode > 1)
                {
                    MainWindow.ShowMessage(errorMsg, App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Error, MessageBoxDefaultButton.Button1, false, null, false);
                }

                MainWindow.Opacity = 1d;
            }
        }



        #region UpdateUI Methods

        /// <summary>
        /// Switches the chosen side to IMAP, reloads both IMAP dictionaries and filters, then
        /// selects the given name on that side. The other side's selection is saved first and
        /// written back with an explicit notification, so it keeps its value after the reload.
        /// </summary>
        public void UpdateUI_ImapFiles(string ImapFullFileName, bool isSource)
        {
            string sourceImapFullPath = SelectedSession.SessionSettings.SourceImapFullFileName;
            string targetImapFullPath = SelectedSession.SessionSettings.TargetImapFullFileName;

            if (isSource)
            {
                SelectedSession.SessionSettings.SourceMailFormat = MailFormat.IMAP;
                A4MFileManager.LoadSourceImapFileDictionary();
                A4MFileManager.LoadTargetImapFileDictionary();
                RefreshSourceImapFiles();
                RefreshTargetImapFiles();
                SelectedSession.SessionSettings.SourceImapFullFileName = ImapFullFileName;
                SelectedSession.SessionSettings.TargetImapFullFileName = targetImapFullPath;
                SelectedSession.SessionSettings.Notify_TargetImapFullFileName();
            }
            else
            {
                SelectedSession.SessionSettings.TargetMailFormat = MailFormat.IMAP;
                A4MFileManager.LoadSourceImapFileDictionary();
                A4MFileManager.LoadTargetImapFileDictionary();
                RefreshSourceImapFiles();
                RefreshTargetImapFiles();         
                SelectedSession.SessionSettings.TargetImapFullFileName = ImapFullFileName;
                SelectedSession.SessionSettings.SourceImapFullFileName = sourceImapFullPath;
                SelectedSession.SessionSettings.Notify_SourceImapFullFileName();
            }
        }


        /// <summary>
        /// Filters the default collection view of the source IMAP combo box. Nothing happens before
        /// the settings page exists or when its item source yields no view.
        /// </summary>
        public void RefreshSourceImapFiles()
        {
            string imapExtPredicate = App.ImapIniExt;
            if (SessionSettingsPage != null)
            {
                System.Windows.Data.CollectionView cv = (System.Windows.Data.CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(SessionSettingsPage.cbxSourceImapAddress.ItemsSource);
                if (cv != null)
                {
                    // The filter will apply only to the combo-box items; (None) is not specific to the extension, so it stays in the list.
                    cv.Filter = o =>
                    {
                        KeyValuePair<string, string> val = (KeyValuePair<string, string>)o;
                        string key = val.Key;
                        // Contains, not EndsWith: a key that has the extension anywhere in its
                        // name passes.
                        return key == "(None)" || key.Contains(imapExtPredicate);
                    };
                    cv.Refresh();
                }
            }
        }


        /// <summary>
        /// Mirrors RefreshSourceImapFiles; the source and target filters are set independently, so
        /// each box needs its own call.
        /// </summary>
        public void RefreshTargetImapFiles()
        {
            string imapExtPredicate = App.ImapIniExt;
            if (SessionSettingsPage != null)
            {
                // The target filter works on the target IMAP combo box.
                System.Windows.Data.CollectionView cv = (System.Windows.Data.CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(SessionSettingsPage.cbxTargetImapAddress.ItemsSource);
                if (cv != null)
                {
                    // The filter will apply only to the combo-box items; (None) is not specific to the extension, so it stays in the list.
                    cv.Filter = o =>
                    {
                        KeyValuePair<string, string> val = (KeyValuePair<string, string>)o;
                        string key = val.Key;
                        return key == "(None)" || key.Contains(imapExtPredicate);
                    };
                    cv.Refresh();
                }
            }
        }


        /// <summary>
        /// The dictionary is reloaded and filtered first, so the new file is among the items when
        /// its name is selected.
        /// </summary>
        public void UpdateUI_FieldsFiles(string fieldsFileFullName)
        {
            A4MFileManager.LoadFieldsFileDictionary(SelectedSession.SessionSettings.TargetMailFormat);
            RefreshTargetFieldsFiles();
            SelectedSession.SessionSettings.FieldsFileFullName = fieldsFileFullName;
        }


        public void RefreshTargetFieldsFiles()
        {
            // The extension depends on the target mail format. Only fields files for that format,
            // plus (None), stay visible.
            string fieldsFileExtPredicate = A4MFileManager.GetA4MFieldsFileExt(SelectedSession.SessionSettings.TargetMailFormat);
            if (SessionSettingsPage != null)
            {
                System.Windows.Data.CollectionView cv = (System.Windows.Data.CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(SessionSettingsPage.cmbxTargetFieldsFileName.ItemsSource);
                if (cv != null)
                {
                    cv.Filter = o => { KeyValuePair<string, string> val = (KeyValuePair<string, string>)o; string key = val.Key; return key == "(None)" || ((key.Contains(fieldsFileExtPredicate))); };
                    cv.Refresh();
                }
            }
        }


        /// <summary>
        /// Takes the selected file of the given type (from the session, or from the project
        /// settings for tokenization) together with its folder. Any other type leaves the name
        /// null, and nothing happens.
        /// </summary>
        public void DeleteA4MFile(A4MFileManager.A4MFileType a4MFileType, bool showMessage = true)
        {
            string a4mFileName = null;
            string a4mFullFileName = null;

            if (a4MFileType == A4MFileManager.A4MFileType.ModifierScript)
            {
                a4mFileName = SelectedSession.SessionSettings.ModifierScriptFullName; 
                a4mFullFileName = App.UserScriptsFolderPath + System.IO.Path.DirectorySeparatorChar + a4mFileName;
            }
            else if (a4MFileType == A4MFileManager.A4MFileType.FilterScript)
            {
                a4mFileName = SelectedSession.SessionSettings.ScriptFileFullName;
                a4mFullFileName = App.UserScriptsFolderPath + System.IO.Path.DirectorySeparatorChar + a4mFileName;
            }
            else if (a4MFileType == A4MFileManager.A4MFileType.FieldsFile)
            {
                a4mFileName = SelectedSession.SessionSettings.FieldsFileFullName;
                a4mFullFileName = App.UserTemplatesFolderPath + System.IO.Path.DirectorySeparatorChar + App.FieldsFolderName + System.IO.Path.DirectorySeparatorChar + a4mFileName;
            }
            else if (a4MFileType == A4MFileManager.A4MFileType.SearchListFile)
            {
                a4mFileName = SelectedSession.SessionSettings.SearchListFile; 
                a4mFullFileName = App.SearchListsFolderPath + System.IO.Path.DirectorySeparatorChar + a4mFileName;
            }
            else if (a4MFileType == A4MFileManager.A4MFileType.TokenizationFile)
            {
                a4mFileName = ProjectSettings_VM.Get().TokenizationFile; 
                a4mFullFileName = App.TokenizationFolderPath + System.IO.Path.DirectorySeparatorChar + a4mFileName;
            }
            if (a4mFileName != null)
            {
                // Only a file present at that user path is removed. A missing file is reported as
                // installed only for the two script types, and only when something other than the
                // first entry is selected.
                if (System.IO.File.Exists(a4mFullFileName))
                {
                    if (showMessage)
                    {
                        // Confirmation is asked only when showMessage is true. Answering No
                        // returns with no change.
                        string itemName = App.Localized["qstRemoveItem_Part_1"] + A4MFileManager.GetA4MFileNameWithoutExtension(a4mFileName) + App.Localized["qstRemoveItem_Part_2"];
                        if (MainWindow.ShowMessage(itemName, App.Aid4Mail, MessageBoxDlgButtons.YesNo, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1, false, null, false) == MessageBoxDlgResult.No)
                            return;
                    }

                    // ChangeExtension replaces only the last extension, so name.ext becomes
                    // name.bak in the same folder. Two files that differ only in extension
                    // therefore share one backup, and an earlier backup is overwritten.
                    string bakFileName = Path.ChangeExtension(a4mFullFileName, ".bak");
                    File.Delete(bakFileName); // We cannot move the file over a file that already exists.
                    File.Move(a4mFullFileName, bakFileName);

                    // Now that the file has been deleted, delete it from the UI
                    // The actual item will be removed from the combo box when the dictionary is reloaded.
                    if (a4MFileType == A4MFileManager.A4MFileType.ModifierScript)
                    {
                        // Each type reloads its dictionary and resets its combo box to index 0,
                        // the first entry of the reloaded list.
                        A4MFileManager.LoadModifierScriptDictionary();
                        SessionSettingsPage.cmbxModifierScript.SelectedIndex = 0;
                    }
                    else if (a4MFileType == A4MFileManager.A4MFileType.FilterScript)
                    {
                        A4MFileManager.LoadFilterScriptDictionary();
                        SessionSettingsPage.cmbxFilterScript.SelectedIndex = 0;
                    }
                    else if (a4MFileType == A4MFileManager.A4MFileType.FieldsFile)
                    {
                        A4MFileManager.LoadFieldsFileDictionary(SelectedSession.SessionSettings.TargetMailFormat);
                        RefreshTargetFieldsFiles();
                        SessionSettingsPage.cmbxTargetFieldsFileName.SelectedIndex = 0;
                    }
                    else if (a4MFileType == A4MFileManager.A4MFileType.SearchListFile)
                    {
                        A4MFileManager.LoadSearchListFileDictionary();
                        SessionSettingsPage.cmbxSearchList.SelectedIndex = 0;
                    }
                    else if (a4MFileType == A4MFileManager.A4MFileType.TokenizationFile)
                    {
                        A4MFileManager.LoadTokenizationFileDictionary();
                        ProjectSettingsPage.cmbxWordList.SelectedIndex = 0;
                    }                    
                }
                else
                {
                    // Index 0 is excluded, so no message appears while the first entry is
                    // selected.
                    if ((a4MFileType == A4MFileManager.A4MFileType.ModifierScript && SessionSettingsPage.cmbxModifierScript.SelectedIndex != 0) ||
                        (a4MFileType == A4MFileManager.A4MFileType.FilterScript && SessionSettingsPage.cmbxFilterScript.SelectedIndex != 0))
                    {
                        MainWindow.ShowMessage("This item cannot be removed because it is an installed file.", App.Aid4Mail, MessageBoxDlgButtons.OK, null, MessageBoxDefaultButton.Button1, false, null, false);
                    }
                }
            }
        }


        /// <summary>
        /// Delete the authentication file.
        /// </summary>
        public void DeleteIMAPTokenFile(bool isSource, bool showMessage = true)
        {
            // Actual file
            string imapFile = isSource ? SelectedSession.SessionSettings.SourceImapFullFileName : SelectedSession.SessionSettings.TargetImapFullFileName;
            // The file moved to .bak is the IMAP account file of the chosen side, looked up in the
            // IMAP files folder.
            string imapFullFilePath = App.ImapFilesFolderPath + Path.DirectorySeparatorChar + imapFile;
            if (File.Exists(imapFullFilePath))
            {
                if (showMessage)
                {
                    string itemName = App.Localized["qstRemoveItem_Part_1"] + A4MFileManager.GetA4MFileNameWithoutExtension(imapFile) + App.Localized["qstRemoveItem_Part_2"];
                    if (MainWindow.ShowMessage(itemName, App.Aid4Mail, MessageBoxDlgButtons.YesNo, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1, false, null, false) == MessageBoxDlgResult.No)
                        return;
                }

                // Set before the file is moved, so a source tree build in progress is asked to
                // stop first.
                SelectedSession.StopBuildSourceTree = true;

                string bakFileName = Path.ChangeExtension(imapFullFilePath, ".bak");
                File.Delete(bakFileName); // We cannot move the file over a file that already exists.
                File.Move(imapFullFilePath, bakFileName);

                // Now that the file has been deleted, delete it from the UI
                if (isSource)
                {
                    // The other side's selection is read before the reload. If it named the
                    // removed file, that box also goes back to index 0, and its notification is
                    // raised again afterwards.
                    string destImapSelection = SelectedSession.SessionSettings.TargetImapFullFileName;
                    A4MFileManager.LoadSourceImapFileDictionary();
                    A4MFileManager.LoadTargetImapFileDictionary();
                    RefreshSourceImapFiles();
                    RefreshTargetImapFiles();
                    SessionSettingsPage.cbxSourceImapAddress.SelectedIndex = 0;
                    if (destImapSelection == imapFile)
                    {
                        SessionSettingsPage.cbxTargetImapAddress.SelectedIndex = 0;
                    }
                    SelectedSession.SessionSettings.Notify_TargetImapFullFileName();
                }
                else
                {
                    // Mirror of the source branch: the source selection is saved, reset only when
                    // it named the removed file, then notified.
                    string sourceImapSelection = SelectedSession.SessionSettings.SourceImapFullFileName;
                    A4MFileManager.LoadSourceImapFileDictionary();
                    A4MFileManager.LoadTargetImapFileDictionary();
                    RefreshSourceImapFiles();
                    RefreshTargetImapFiles();
                    SessionSettingsPage.cbxTargetImapAddress.SelectedIndex = 0;
                    if (sourceImapSelection == imapFile)
                    {
                        SessionSettingsPage.cbxSourceImapAddress.SelectedIndex = 0;
                    }
                    SelectedSession.SessionSettings.Notify_SourceImapFullFileName();
                }
            }
        }


        /// <summary>
        /// Checks source and target independently and resets a combo box to index 0 when its stored
        /// IMAP file no longer exists.
        /// </summary>
        public void CheckSourceImapFileValidity()
        {
            if (A4MFileManager.CheckIfImapFileExists(SelectedSession.SessionSettings.SourceImapFullFileName) == false)
            {
                SessionSettingsPage.cbxSourceImapAddress.SelectedIndex = 0;
            }

            if (A4MFileManager.CheckIfImapFileExists(SelectedSession.SessionSettings.TargetImapFullFileName) == false)
            {
                SessionSettingsPage.cbxTargetImapAddress.SelectedIndex = 0;
            }
        }


        /// <summary>
        /// Infers the side's mail format from the token extension before reloading, so the filters
        /// below already use the new format. A name with neither extension keeps the current
        /// format.
        /// </summary>
        public void UpdateUI_OAuthTokens(string OAuthTokenFullFileName, bool isSource)
        {
            string sourceOAuthTokenFullPath = SelectedSession.SessionSettings.SourceOAuthTokenFullFileName;
            string targetOAuthTokenFullPath = SelectedSession.SessionSettings.TargetOAuthTokenFullFileName;
            if (isSource)
            {
                if (OAuthTokenFullFileName.EndsWith(A4MFileManager.GoogleOAuthTokenFileExt))
                {
                    SelectedSession.SessionSettings.SourceMailFormat = MailFormat.Gmail;
                }
                else if (OAuthTokenFullFileName.EndsWith(A4MFileManager.MicrosoftOAuthTokenFileExt))
                {
                    SelectedSession.SessionSettings.SourceMailFormat = MailFormat.Microsoft365;
                }

                A4MFileManager.LoadSourceOAuthTokenDictionary();
                A4MFileManager.LoadTargetOAuthTokenDictionary();
                RefreshSourceOAuthTokens();
                RefreshTargetOAuthTokens();
                SelectedSession.SessionSettings.SourceOAuthTokenFullFileName = OAuthTokenFullFileName;

                // When the other side held "(None)", its box is set to index 0 after the reload.
                // The source branch stores the new token before this reset; the target branch
                // stores it after.
                if (targetOAuthTokenFullPath == "(None)")
                {
                    SessionSettingsPage.cbxTargetMailAddress.SelectedIndex = 0;
                }
            }
            else
            {
                if (OAuthTokenFullFileName.EndsWith(A4MFileManager.GoogleOAuthTokenFileExt))
                {
                    SelectedSession.SessionSettings.TargetMailFormat = MailFormat.Gmail;
                }
                else if (OAuthTokenFullFileName.EndsWith(A4MFileManager.MicrosoftOAuthTokenFileExt))
                {
                    SelectedSession.SessionSettings.TargetMailFormat = MailFormat.Microsoft365;
                }

                A4MFileManager.LoadSourceOAuthTokenDictionary();
                A4MFileManager.LoadTargetOAuthTokenDictionary();
                RefreshSourceOAuthTokens();
                RefreshTargetOAuthTokens();
                if (sourceOAuthTokenFullPath == "(None)")
                {
                    SessionSettingsPage.cbxSourceMailAddress.SelectedIndex = 0;
                }
                SelectedSession.SessionSettings.TargetOAuthTokenFullFileName = OAuthTokenFullFileName;
            }
        }


        public void RefreshSourceOAuthTokens()
        {
            // Any other format keeps the empty predicate. Every key contains the empty string, so
            // all tokens stay visible.
            string oAuthTokenFileExtPredicate = "";
            if (SelectedSession.SessionSettings.SourceMailFormat == MailFormat.Gmail)
            {
                oAuthTokenFileExtPredicate = A4MFileManager.GoogleOAuthTokenFileExt;
            }
            else if (SelectedSession.SessionSettings.SourceMailFormat == MailFormat.Microsoft365)
            {
                oAuthTokenFileExtPredicate = A4MFileManager.MicrosoftOAuthTokenFileExt;
            }

            if (SessionSettingsPage != null)
            {
                System.Windows.Data.CollectionView cv = (System.Windows.Data.CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(SessionSettingsPage.cbxSourceMailAddress.ItemsSource);
                if (cv != null)
                {
                    // "(None)" is kept whatever the format; the other keys must contain the chosen
                    // token extension.
                    cv.Filter = o => { KeyValuePair<string, string> val = (KeyValuePair<string, string>)o; string key = val.Key; return key == "(None)" || ((key.Contains(oAuthTokenFileExtPredicate))); };
                    cv.Refresh();
                }
            }
        }

        #endregion

        #endregion
    }
}
