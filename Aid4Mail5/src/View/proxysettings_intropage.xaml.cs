/*
 * Lets the user choose no proxy, the proxy from the registry, or a manually entered HTTP proxy
 * during the introductory setup, then passes the choice to Proxy_VM to check and save. The Loaded
 * handler reads stored settings into the radio buttons and fields. SaveProxySettings_Click copies
 * them back, runs the check, saves, and moves on to the activation license page only when both
 * steps succeed. The port box is filtered on key down, on text input and on paste, and HandleUI
 * keeps the save button off while a manual proxy has a blank server.
 */
namespace Aid4Mail5.View;

using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using Aid4Mail5.ViewModel;
using Aid4Mail5.Tools;
using Aid4Mail5.Model;

public partial class ProxySettings_IntroPage : Page
{
    /// <summary>
    /// Used to move between intro pages and to show message boxes through its MainWindow.
    /// </summary>
    private MainWindow_VM  _mainWindow_VM;
    private Proxy_VM       _proxy_VM;

    public ProxySettings_IntroPage(MainWindow_VM mainWindow_VM, Proxy_VM proxy_VM)
    {
        InitializeComponent();

        _mainWindow_VM   = mainWindow_VM;
        DataContext      = _proxy_VM     = proxy_VM;

        // Pasting does not pass through PreviewTextInput, so PasteHandler is registered to filter
        // pasted port text.
        DataObject.AddPastingHandler(textboxPort, new DataObjectPastingEventHandler(PasteHandler));
    }

    private void BtnGotoActivationLicensePage_Click(object sender, RoutedEventArgs e)
    {
        _mainWindow_VM.LoadIntroActivationLicensePage();
    }

    private void SaveProxySettings_Click(object sender, RoutedEventArgs e)
    {
        // Enabled is false only when neither the registry nor the manual option is checked, which
        // is the no-proxy case.
        _proxy_VM.Enabled          = rbtnUseRegistry.IsChecked == true || rbtnUseProxy.IsChecked == true;
        _proxy_VM.UseRegistry      = rbtnUseRegistry.IsChecked == true;

        // Field values are copied only for the manual option; with the other options the view
        // model keeps whatever it loaded.
        if (rbtnUseProxy.IsChecked == true)
        {
            _proxy_VM.Server       = textboxServer.Text;
            _proxy_VM.Port         = textboxPort.Text;
            _proxy_VM.UserName     = textboxUsername.Text;
            _proxy_VM.Password     = passwordbox.Password;
        }

        ProxyArgs proxyArgs        = _proxy_VM.CheckProxySettings();

        // An error code of zero is the only success case; otherwise nothing is saved and the user
        // stays on this page, as when the save fails.
        if (proxyArgs.ErrorCode == (int)ErrorCode.Ok)
        {
            // A save is attempted only after the check passes, and a save failure is shown without
            // the prefix used for check failures.
            proxyArgs = _proxy_VM.SaveProxySettings();
            if (proxyArgs.ErrorCode == (int)ErrorCode.Ok)
                _mainWindow_VM.LoadIntroActivationLicensePage();
            else
                _mainWindow_VM.MainWindow.ShowMessage(proxyArgs.ErrorMsg, App.Aid4Mail, MessageBoxDlgButtons.OK, SystemIcons.Warning, MessageBoxDefaultButton.Button1);
        }
        else
        {
            // Check failures get a localized connection-error prefix in front of the detail from
            // ProxyArgs.
            _mainWindow_VM.MainWindow.ShowMessage(App.Localized["msgServerConnexionError_1"] + proxyArgs.ErrorMsg, App.Aid4Mail, MessageBoxDlgButtons.OK, SystemIcons.Warning, MessageBoxDefaultButton.Button1);
        }
    }

    private void HandleCheck(object sender, RoutedEventArgs e)
    {
        // Checked can be raised during InitializeComponent before the named controls are set, so a
        // null server box means there is nothing to toggle yet.
        if (textboxServer != null)
        {
            if (rbtnUseProxy.IsChecked == true)
            {
                textboxServer.IsEnabled    = true;
                textboxPort.IsEnabled      = true;
                textboxUsername.IsEnabled  = true;
                passwordbox.IsEnabled      = true;
                textboxServer.Focus();
            }
            else
            {
                textboxServer.IsEnabled    = false;
                textboxPort.IsEnabled      = false;
                textboxUsername.IsEnabled  = false;
                passwordbox.IsEnabled      = false;
            }
        }
    }

    private void ProxySettings_IntroPage_Loaded(object sender, RoutedEventArgs e)
    {        
        _mainWindow_VM.SetSelectedPage(nameof(ProxySettings_IntroPage));

        // Settings are loaded for the HTTP proxy type and replace the view model's values before
        // the controls are filled.
        _proxy_VM.LoadProxySettings(ProxyType.HTTP);

        // Each radio button mirrors one combination: Enabled false selects no proxy, UseRegistry
        // selects the registry, and Enabled without UseRegistry selects the manual proxy.
        rbtnNoProxy.IsChecked      = !_proxy_VM.Enabled;
        rbtnUseRegistry.IsChecked  = _proxy_VM.UseRegistry;
        rbtnUseProxy.IsChecked     = (_proxy_VM.Enabled && !_proxy_VM.UseRegistry);

        textboxServer.Text         = _proxy_VM.Server;
        textboxPort.Text           = _proxy_VM.Port.ToString();
        textboxUsername.Text       = _proxy_VM.UserName;
        passwordbox.Password       = _proxy_VM.Password;

        gdProxySettingsPage.Focus();
    }

    private void PasteHandler(object sender, DataObjectPastingEventArgs e)
    {
        // The paste is cancelled when the data holds no string or the string fails
        // Validator.IsPositiveInteger.
        if (e.DataObject.GetDataPresent(typeof(string)))
        {
            string text = (string)e.DataObject.GetData(typeof(string));

            if (!Validator.IsPositiveInteger(text))
            {
                e.CancelCommand();
            }
        }
        else
        {
            e.CancelCommand();
        }
    }

    private void HandleUI()
    {
        if (rbtnUseProxy.IsChecked == true)
        {
            // The text is trimmed first, so a server of "   " counts as blank and keeps the button
            // disabled.
            buttonSaveProxySettings.IsEnabled = (textboxServer.Text.Trim() == "" ? false : true);
        }
        else
        {
            buttonSaveProxySettings.IsEnabled = true;
        }
    }

    private void Handle_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
    {
        // Tab, Backspace and Space are marked handled on key up, yet HandleUI still runs for every
        // key, so the button follows the server text as it is typed.
        if (e.Key == System.Windows.Input.Key.Tab || e.Key == System.Windows.Input.Key.Back || e.Key == System.Windows.Input.Key.Space)
        {
            e.Handled = true;
        }

        HandleUI();
    }

    private void Handle_Click(object sender, RoutedEventArgs e)
    {
        HandleUI();
    }

    private void TextBox_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Only a triple click selects the whole content; single and double clicks keep their
        // default behaviour.
        if (e.ClickCount == 3)
        {
            (sender as TextBox).SelectAll();
        }
    }

    private void TextboxPort_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        // Keys rejected by Validator.IsCompatibleWithNumericKey are swallowed before they reach
        // the port box.
        if (!Validator.IsCompatibleWithNumericKey(e.Key))
        {
            e.Handled = true;
        }
    }

    private void TextboxPort_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
    {
        HandleUI();
    }

    private void TextboxPort_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
    {
        // Text that gets past PreviewKeyDown is checked again, and only text that
        // Validator.IsPositiveInteger accepts is inserted.
        e.Handled = !Validator.IsPositiveInteger(e.Text);
    }
}
