using System;
using System.IO;
using System.Windows;
using Aid4Mail5.Tools;
using Aid4Mail5.ViewModel;

namespace Aid4Mail5.View
{
    /// <summary>
    /// Adds or edits an IMAP account file, which is named after the email address. A new address
    /// is looked up to prefill the server settings. Editing an account under another address
    /// saves a new file and names the old one in IMAPFileToDelete.
    /// </summary>
    public partial class IMAPEditor : Window
    {
        private readonly IMAPEditor_VM _imapEditor_VM;
        private readonly string _savEmailAddress;

        public IMAPEditor(MainWindow mainWindow, IMAPEditor_VM imapEditor_VM)
        {
            InitializeComponent();
            Owner = mainWindow;
            DataContext = _imapEditor_VM = imapEditor_VM;
            _savEmailAddress = imapEditor_VM.EmailAddress;
            // ConnectionSecurity holds the SSL member name, e.g. "SSL_TLS".
            if (Enum.TryParse(imapEditor_VM.ConnectionSecurity, out SSL ssl))
                cmbxConnectionSecurity.SelectedValue = ssl;
            tbxEmailAddress.Focus();
        }

        private void TbxEmailAddress_LostFocus(object sender, RoutedEventArgs e)
        {
            _imapEditor_VM.IsValidEmailAddress = Validator.IsValidEmailAddress(_imapEditor_VM.EmailAddress);
            _imapEditor_VM.ShowEmailAddressError = _imapEditor_VM.EmailAddress != "" && !_imapEditor_VM.IsValidEmailAddress;
            // Only a new account with no server yet is prefilled, so typed settings are kept.
            if (!_imapEditor_VM.IsModeEdition && _imapEditor_VM.IsValidEmailAddress && String.IsNullOrEmpty(_imapEditor_VM.ServerHost))
                _imapEditor_VM.LoadImapConfig(_imapEditor_VM.EmailAddress);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (cmbxConnectionSecurity.SelectedValue is SSL ssl)
                _imapEditor_VM.ConnectionSecurity = ssl.ToString();

            _imapEditor_VM.IsValidEmailAddress = Validator.IsValidEmailAddress(_imapEditor_VM.EmailAddress);
            _imapEditor_VM.ShowEmailAddressError = !_imapEditor_VM.IsValidEmailAddress;
            // OAuth2 needs no password; an edited account keeps its stored one when the box is left empty.
            bool needsPassword = _imapEditor_VM.ConnectionSecurity != SSL.OAUTH2.ToString() && !_imapEditor_VM.IsModeEdition;
            _imapEditor_VM.AreAllFieldsFilled = !String.IsNullOrWhiteSpace(_imapEditor_VM.UserName)
                && !String.IsNullOrWhiteSpace(_imapEditor_VM.ServerHost)
                && !String.IsNullOrWhiteSpace(_imapEditor_VM.ServerPort)
                && (!needsPassword || pwdPassword.Password != "");
            tbkFieldsError.Visibility = _imapEditor_VM.AreAllFieldsFilled ? Visibility.Collapsed : Visibility.Visible;
            if (!_imapEditor_VM.IsValidEmailAddress || !_imapEditor_VM.AreAllFieldsFilled)
                return;

            if (_imapEditor_VM.IsModeEdition && !String.Equals(_savEmailAddress, _imapEditor_VM.EmailAddress, StringComparison.OrdinalIgnoreCase))
                _imapEditor_VM.IMAPFileToDelete = App.ImapFilesFolderPath + Path.DirectorySeparatorChar + _savEmailAddress + App.ImapIniExt;
            _imapEditor_VM.ImapFileNameWithoutExtension = _imapEditor_VM.EmailAddress;
            // A failed save closes without accepting, so the caller neither deletes the old file
            // nor lists the new one.
            DialogResult = _imapEditor_VM.SaveIMAPFile(pwdPassword.Password);
        }
    }
}
