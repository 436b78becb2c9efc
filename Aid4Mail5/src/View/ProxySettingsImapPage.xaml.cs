/*
 * Edits the IMAP proxy settings held in a shared Proxy_VM through radio buttons and server, port,
 * protocol and credential fields. Loading the page reads the IMAP settings into the controls,
 * hides the session list and registers the page with the navigator. Unloading copies the controls
 * back, saves them and restores the session list. The save button runs the same save, warns with
 * the returned message when the result is not Ok, and navigates back. The port box filters keys,
 * typed text and pastes through Validator, and a mouse-driven protocol change can swap the port
 * between the SOCKS and Tunnel defaults.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Aid4Mail5.Model;
using Aid4Mail5.Tools;
using Aid4Mail5.ViewModel;

namespace Aid4Mail5.View
{
    /// <summary>
    /// Interaction logic for ProxySettingsImapPage.xaml
    /// </summary>
    public partial class ProxySettingsImapPage : Page
    {
        readonly MainWindow_VM _mainWindow_VM;
        readonly Proxy_VM _proxy_VM;
        /// <summary>
        /// Stays false until Loaded has filled the controls, so the protocol selection made there
        /// does not trigger the default-port logic in CmbxProtocol_SelectionChanged.
        /// </summary>
        bool _is_ProxySettingsPage_Loaded;
        /// <summary>
        /// Holds the protocol that was selected when the mouse went down on the combo, before a new
        /// choice is made; SelectionChanged compares the new value against it.
        /// </summary>
        string _savLocalProtocol;

        public ProxySettingsImapPage(MainWindow_VM mainWindow_VM, Proxy_VM proxy_VM)
        {
            InitializeComponent();
            _mainWindow_VM = mainWindow_VM;
            DataContext = _proxy_VM = proxy_VM;
            _is_ProxySettingsPage_Loaded = false;
            // Pasting does not pass through the key and text-input filters below, so clipboard
            // text is checked separately.
            DataObject.AddPastingHandler(textboxPort, PasteHandler);
        }

        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.BackwardNav();
        }

         private void SaveProxySettingsImap_Click(object sender, RoutedEventArgs e)
        {
            ProxyArgs proxyArgs = _SaveProxySettingsImap();
            // The warning is shown, but navigation back still happens afterwards.
            if (proxyArgs.ErrorCode != (int)ErrorCode.Ok)
                _mainWindow_VM.MainWindow.ShowMessage(proxyArgs.ErrorMsg, App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning);
            _mainWindow_VM.BackwardNav();
        }

        ProxyArgs _SaveProxySettingsImap()
        {
            // Enabled is true for either the registry or the manual option, so only the No proxy
            // button leaves the proxy disabled.
            _proxy_VM.Enabled = (rbtnUseRegistry.IsChecked ?? false) || (rbtnUseProxy.IsChecked ?? false);
            _proxy_VM.UseRegistry = rbtnUseRegistry.IsChecked ?? false;
            // Fields are copied only for a manual proxy; with the other options the view model
            // keeps its previous server, port, protocol and credentials.
            if (rbtnUseProxy.IsChecked ?? false)
            {
                _proxy_VM.Server = textboxServer.Text;
                _proxy_VM.Port = textboxPort.Text;
                // Loaded selects the stored protocol, "(None)" for none; one the combo does not
                // list leaves no selection and is kept.
                _proxy_VM.Protocol = cmbxProtocol.SelectedValue?.ToString() ?? _proxy_VM.Protocol;
                _proxy_VM.UserName = textboxUsername.Text;
                _proxy_VM.Password = passwordbox.Password;
            }
            // The result is returned so the button handler can report an error; the Unloaded
            // handler ignores it.
            return _proxy_VM.SaveProxySettings();
        }

        void HandleCheck(object sender, RoutedEventArgs e)
        {
            // textboxServer is null until InitializeComponent has created it, so a Checked event
            // raised while the XAML is being built does nothing.
            if (textboxServer != null)
            {
                if (rbtnUseProxy.IsChecked ?? false)
                {
                    textboxServer.IsEnabled = true;
                    textboxPort.IsEnabled = true;
                    cmbxProtocol.IsEnabled = true;
                    textboxUsername.IsEnabled = true;
                    passwordbox.IsEnabled = true;
                    textboxServer.Focus();
                }
                else
                {
                    textboxServer.IsEnabled = false;
                    textboxPort.IsEnabled = false;
                    cmbxProtocol.IsEnabled = false;
                    textboxUsername.IsEnabled = false;
                    passwordbox.IsEnabled = false;
                }
            }
        }

        void PasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            // Both non-text data and text that Validator does not accept as a positive integer
            // cancel the paste.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = (string)e.DataObject.GetData(typeof(string));
                if (!Validator.IsPositiveInteger(text)) e.CancelCommand();
            }
            else e.CancelCommand();
        }

        void HandleUI()
        {
        }

        void Handle_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Key-up of Tab, Backspace and Space is marked handled so it stops routing at this
            // element.
            if (e.Key == Key.Tab || e.Key == Key.Back || e.Key == Key.Space)
                e.Handled = true;
            HandleUI();
        }

        void Handle_Click(object sender, RoutedEventArgs e)
        {
            HandleUI();
        }

        void ProxySettingsPage_Loaded(object sender, RoutedEventArgs e)
        {
            _proxy_VM.LoadProxySettings(ProxyType.IMAP);
            rbtnNoProxy.IsChecked = !_proxy_VM.Enabled;
            rbtnUseRegistry.IsChecked = _proxy_VM.UseRegistry;
            // Maps the two flags onto three buttons: Enabled false gives No proxy, UseRegistry
            // true gives registry, Enabled true with UseRegistry false gives manual.
            rbtnUseProxy.IsChecked = _proxy_VM.Enabled && !_proxy_VM.UseRegistry;
            textboxServer.Text = _proxy_VM.Server;
            textboxPort.Text = _proxy_VM.Port;
            // No protocol ("" by default or from the engine) is the combo's "(None)" entry.
            cmbxProtocol.SelectedValue = _proxy_VM.Protocol == "" ? "(None)" : _proxy_VM.Protocol;
            textboxUsername.Text = _proxy_VM.UserName;
            passwordbox.Password = _proxy_VM.Password;

            _mainWindow_VM.SetSelectedPage("ProxySettingsImapPage");
            Navigator.Get().Add(this, _mainWindow_VM.SelectedSession);
            // The open state must be stored before the list is hidden, otherwise Unloaded would
            // restore a closed list.
            _mainWindow_VM.SavSessionListIsOpen = _mainWindow_VM.SessionListIsOpen;
            _mainWindow_VM.ShowSessionList(false, true);
            // Set last, after the protocol selection above, which is why that selection leaves the
            // port alone.
            _is_ProxySettingsPage_Loaded = true;
        }

        void ProxySettingsPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Leaving the page by any route saves the form; the result is not checked here.
            _SaveProxySettingsImap();
            _mainWindow_VM.ShowSessionList(_mainWindow_VM.SavSessionListIsOpen, true);
        }

        void TextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A triple click selects the whole text.
            if (e.ClickCount == 3)
                (sender as TextBox).SelectAll();
        }

        void TextboxPort_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!Validator.IsCompatibleWithNumericKey(e.Key))
                e.Handled = true;
        }

        void TextboxPort_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            HandleUI();
        }

        void TextboxPort_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text that Validator does not accept as a positive integer is swallowed; the
            // paste handler covers clipboard input.
            e.Handled = !Validator.IsPositiveInteger(e.Text);
        }

        void CmbxProtocol_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Captured on mouse down, before the dropdown changes the selection, so it still holds
            // the old protocol when SelectionChanged runs.
            _savLocalProtocol = cmbxProtocol.SelectedValue?.ToString();
        }

        // When two proxy protocols have default services with different ports, this method detects the change of proxy protocol and loads automatically the corresponding default port number
        // Needs a variable _savLocalProtocol to registrer the current protocol before a new one is selected
        void CmbxProtocol_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((cmbxProtocol.SelectedValue != null) && _is_ProxySettingsPage_Loaded)
            {
                string localProtocol = cmbxProtocol.SelectedValue.ToString();
                if (localProtocol != _savLocalProtocol)
                {
                    // Example: moving from (None) or Tunnel to SOCKS5 while the port is empty, 0
                    // or 443 sets 1080; a custom port such as 8080 is left as it is.
                    if ((_savLocalProtocol == "(None)") || (_savLocalProtocol == "Tunnel"))
                    {
                        if ((textboxPort.Text == "") || (textboxPort.Text == "0") || (textboxPort.Text == "443"))
                        {
                            if ((localProtocol == "SOCKS4") || (localProtocol == "SOCKS5"))
                                textboxPort.Text = "1080";
                        }
                    }
                    // Example: moving from (None), SOCKS4 or SOCKS5 to Tunnel while the port is
                    // empty, 0 or 1080 sets 443. From (None) with port 0 to Tunnel, the first
                    // branch makes no change and this one sets 443.
                    if ((_savLocalProtocol == "(None)") || (_savLocalProtocol == "SOCKS4") || (_savLocalProtocol == "SOCKS5"))
                    {
                        if ((textboxPort.Text == "") || (textboxPort.Text == "0") || (textboxPort.Text == "1080"))
                        {
                            if (localProtocol == "Tunnel")
                                textboxPort.Text = "443";
                        }
                    }
                }
                HandleUI();
            }
        }
    }
}
