/*
 * Edits the HTTP proxy settings held in a shared Proxy_VM through radio buttons and server, port
 * and credential fields. Loading the page reads the HTTP settings into the controls, hides the
 * session list and registers the page with the navigator; unloading copies the controls back,
 * saves them and restores the list. The save button runs the same save, warns when the result is
 * not Ok and navigates back, while the test button saves before asking the main window view model
 * to check the HTTP proxy. The port box filters keys, typed text and pastes through Validator.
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
    /// Interaction logic for ProxySettingsPage.xaml
    /// </summary>
    public partial class ProxySettingsPage : Page
    {
        readonly MainWindow_VM _mainWindow_VM;
        readonly Proxy_VM _proxy_VM;

        public ProxySettingsPage(MainWindow_VM mainWindow_VM, Proxy_VM proxy_VM)
        {
            InitializeComponent();
            _mainWindow_VM = mainWindow_VM;
            DataContext = _proxy_VM = proxy_VM;
            // Pasting does not pass through the key and text-input filters below, so clipboard
            // text is checked separately.
            DataObject.AddPastingHandler(textboxPort, PasteHandler);
        }

        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.BackwardNav();
        }

        private void SaveProxySettings_Click(object sender, RoutedEventArgs e)
        {
            ProxyArgs proxyArgs = _SaveProxySettings();
            if (proxyArgs.ErrorCode != (int)ErrorCode.Ok)
                _mainWindow_VM.MainWindow.ShowMessage(proxyArgs.ErrorMsg, App.Aid4Mail, MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning);
            // The warning is shown, but navigation back still happens afterwards.
            _mainWindow_VM.BackwardNav();
        }

        ProxyArgs _SaveProxySettings()
        {
            // Enabled is true for either the registry or the manual option, so only the No proxy
            // button leaves the proxy disabled.
            _proxy_VM.Enabled = (rbtnUseRegistry.IsChecked ?? false) || (rbtnUseProxy.IsChecked ?? false);
            _proxy_VM.UseRegistry = rbtnUseRegistry.IsChecked ?? false;
            // Fields are copied only for a manual proxy; otherwise the view model keeps its
            // previous server, port and credentials.
            if (rbtnUseProxy.IsChecked ?? false)
            {
                _proxy_VM.Server = textboxServer.Text;
                _proxy_VM.Port = textboxPort.Text;
                _proxy_VM.UserName = textboxUsername.Text;
                _proxy_VM.Password = passwordbox.Password;
            }
            return _proxy_VM.SaveProxySettings();
        }

        void TestProxySettings_Click(object sender, RoutedEventArgs e)
        {
            // Saving first means the check runs after the current form values have been stored.
            _SaveProxySettings();
            _mainWindow_VM.CheckHttpProxy();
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
                    textboxUsername.IsEnabled = true;
                    passwordbox.IsEnabled = true;
                    textboxServer.Focus();
                }
                else
                {
                    textboxServer.IsEnabled = false;
                    textboxPort.IsEnabled = false;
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
            _proxy_VM.LoadProxySettings(ProxyType.HTTP);
            rbtnNoProxy.IsChecked = !_proxy_VM.Enabled;
            rbtnUseRegistry.IsChecked = _proxy_VM.UseRegistry;
            // Enabled false gives No proxy, UseRegistry true gives registry, Enabled true with
            // UseRegistry false gives manual.
            rbtnUseProxy.IsChecked = _proxy_VM.Enabled && !_proxy_VM.UseRegistry;
            textboxServer.Text = _proxy_VM.Server;
            textboxPort.Text = _proxy_VM.Port.ToString();
            textboxUsername.Text = _proxy_VM.UserName;
            passwordbox.Password = _proxy_VM.Password;

            _mainWindow_VM.SetSelectedPage("ProxySettingsHttpPage");
            Navigator.Get().Add(this, _mainWindow_VM.SelectedSession);
            // The open state must be stored before the list is hidden, otherwise Unloaded would
            // restore a closed list.
            _mainWindow_VM.SavSessionListIsOpen = _mainWindow_VM.SessionListIsOpen;
            _mainWindow_VM.ShowSessionList(false, true);
        }

        void ProxySettingsPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Leaving the page by any route saves the form; the result is not checked here.
            _SaveProxySettings();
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
    }
}
