/*
 * Collects an activation code and password on a page inside the main window and passes them to
 * MainWindow_VM.SetLicense. It then moves to the last session settings if a project is open, or to
 * the home page otherwise. While the page is loaded the project pane is hidden. Its earlier open
 * state is kept in SavSessionListIsOpen so the Unloaded handler can restore it. The password
 * appears as plain text only while the show image is held down.
 */
using System.Windows;
using System.Windows.Controls;
using Aid4Mail5.ViewModel;
using System.Windows.Input;

namespace Aid4Mail5.View
{
	/// <summary>
	/// Interaction logic for ActivationLicensePage.xaml
	/// </summary>
	public partial class ActivationLicensePage : Page
	{
		private MainWindow_VM _mainWindow_VM;

		public ActivationLicensePage(MainWindow_VM mainWindow_VM)
		{
			InitializeComponent();

			_mainWindow_VM = mainWindow_VM;
			this.DataContext = _mainWindow_VM;
		}

		private void BtnContinue_Click(object sender, RoutedEventArgs e)
		{
			// Both fields must be non-empty, and a null localized message is replaced by an empty
			// string.
			if (textboxActivationCode.Text == "" || passwordboxActivation.Password == "")
			{
				// "Please fill in all fields"
				_mainWindow_VM.MainWindow.ShowMessage(App.Localized["msgFillInAllFields"] ?? "", "Activation license", MessageBoxDlgButtons.OK, System.Drawing.SystemIcons.Warning, MessageBoxDefaultButton.Button1);
				e.Handled = false;
			}
			else
			{
				// The edition passed is the default value of A4MEdition, and the navigation below
				// runs as soon as SetLicense returns.
				_mainWindow_VM.SetLicense(default(A4MEdition), textboxActivationCode.Text, passwordboxActivation.Password);

				if (_mainWindow_VM.HasProjectOpened)
				{
					_mainWindow_VM.OpenLastSessionSettingsTab();
				}
				else
				{
					_mainWindow_VM.LoadHomePage();
				}
			}
		}

		private void ActivationLicensePage_Loaded(object sender, RoutedEventArgs e)
		{
			_mainWindow_VM.SetSelectedPage("ActivationLicensePage");

			// Apply Style
			Navigator.Get().Add(this, _mainWindow_VM.SelectedSession);

			// Hide Project pane
			_mainWindow_VM.SavSessionListIsOpen = _mainWindow_VM.SessionListIsOpen;
			// The open state is saved before the pane is hidden so that the Unloaded handler can
			// bring it back as it was.
			_mainWindow_VM.ShowSessionList(false, true);

			textboxActivationCode.Focus();
		}


		private void passwordboxActivation_Changed(object sender, RoutedEventArgs e)
		{
			// The reveal icon appears only once a password has been typed.
			stpPasswordVisibility.Visibility = passwordboxActivation.Password.Length > 0 ? Visibility.Visible : Visibility.Hidden;
		}

		private void ActivationLicensePage_Unloaded(object sender, RoutedEventArgs e)
		{
			// Restore Project pane visibility
			_mainWindow_VM.ShowSessionList(_mainWindow_VM.SavSessionListIsOpen, true);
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
			// The plain text box is filled from the password box at the moment it is shown.
			// HidePassword leaves that copy in place and returns focus to the password box.
			txtVisiblePasswordbox.Text = passwordboxActivation.Password;
		}

		private void HidePassword()
		{
			txtVisiblePasswordbox.Visibility = Visibility.Hidden;
			passwordboxActivation.Visibility = Visibility.Visible;
			passwordboxActivation.Focus();
		}

		private void BackwardNav_Click(object sender, RoutedEventArgs e)
		{
			// Going back returns to the previous page when a project is open, and otherwise goes
			// to the home page.
			if (_mainWindow_VM.HasProjectOpened)
			{
				_mainWindow_VM.BackwardNav();
			}
			else
			{
				_mainWindow_VM.LoadHomePage();
			}
		}

		private void TextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Select all the text if triple click
			if (e.ClickCount == 3)
				(sender as TextBox)!.SelectAll();
		}
	}
}
