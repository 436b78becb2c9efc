/*
 * Shows the activation step of the introduction pages. The user can skip to the main page, go to
 * license selection or proxy settings, or enter an activation code and password that are passed to
 * MainWindow_VM.SetLicense. Unlike ActivationLicensePage, Continue here does not navigate after
 * setting the license. The password appears as plain text only while the show image is pressed,
 * and it is hidden again on mouse up or when the pointer leaves the hide image.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Aid4Mail5.ViewModel;
using System.Windows;

namespace Aid4Mail5.View
{
	/// <summary>
	/// Interaction logic for ActivationLicense_IntroPage.xaml.
	/// </summary>
	public partial class ActivationLicense_IntroPage : Page
	{
		private MainWindow_VM _mainWindow_VM;

		public ActivationLicense_IntroPage(MainWindow_VM mainWindow_VM)
		{
			InitializeComponent();

			_mainWindow_VM = mainWindow_VM;
			this.DataContext = _mainWindow_VM;
		}

		private void ButtonSkip_Click(object sender, RoutedEventArgs e)
		{
			_mainWindow_VM.LoadMainPage(false);
		}

		/// <summary>
		/// Navigate to the license selection page.
		/// </summary>
		private void ButtonGotoIntroLicenseSelectionPage_Click(object sender, RoutedEventArgs e)
		{
			_mainWindow_VM.LoadIntroLicenseSelectionPage();
		}

		/// <summary>
		/// Validate that both fields are filled in, then set the license.
		/// </summary>
		private void BtnContinue_Click(object sender, RoutedEventArgs e)
		{
			// Both fields must be non-empty, and a null localized message is replaced by an empty
			// string.
			if (textboxActivationCode.Text == "" || passwordboxActivation.Password == "")
			{
				_mainWindow_VM.MainWindow.ShowMessage(App.Localized["msgFillInAllFields"] ?? "", "Activation license", MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
				e.Handled = false;
				return;
			}

			// No navigation follows in this handler, unlike the Continue handler of
			// ActivationLicensePage.
			_mainWindow_VM.SetLicense(default(A4MEdition), textboxActivationCode.Text, passwordboxActivation.Password);
		}

		/// <summary>
		/// Navigate to the proxy settings page.
		/// </summary>
		private void ButtonShowProxySettingsPage_Click(object sender, RoutedEventArgs e)
		{
			_mainWindow_VM.LoadProxySettings_IntroPage();
		}

		private void BackFromProxySettings_Click(object sender, RoutedEventArgs e)
		{
			// Returning from proxy settings goes to the license selection page rather than back to
			// this page.
			_mainWindow_VM.LoadIntroLicenseSelectionPage();
		}

		private void ActivationLicense_IntroPage_Loaded(object sender, RoutedEventArgs e)
		{
			_mainWindow_VM.SetSelectedPage("ActivationLicense_IntroPage");
			textboxActivationCode.Focus();
		}

		private void passwordboxActivation_Changed(object sender, RoutedEventArgs e)
		{
			stpPasswordVisibility.Visibility = passwordboxActivation.Password.Length > 0 ? Visibility.Visible : Visibility.Hidden;
		}

		private void ImgHide_MouseLeave(object sender, MouseEventArgs e)
		{
			HidePassword();
		}

		private void ImgShow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			ShowPassword();
		}

		private void ImgHide_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			HidePassword();
		}

		private void ShowPassword()
		{
			txtVisiblePasswordbox.Visibility = Visibility.Visible;
			passwordboxActivation.Visibility = Visibility.Hidden;
			// The visible copy is refreshed each time it is shown, so it matches the password
			// typed so far.
			txtVisiblePasswordbox.Text = passwordboxActivation.Password;
		}

		private void HidePassword()
		{
			txtVisiblePasswordbox.Visibility = Visibility.Hidden;
			passwordboxActivation.Visibility = Visibility.Visible;
			// Focus goes back to the password box so typing can continue there.
			passwordboxActivation.Focus();
		}

		private void TextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Select all the text if triple click
			if (e.ClickCount == 3)
				(sender as TextBox)!.SelectAll();
		}
	}
}
