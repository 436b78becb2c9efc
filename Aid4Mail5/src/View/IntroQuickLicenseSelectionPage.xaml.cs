using System.Windows;
using System.Windows.Controls;
using Aid4Mail5.ViewModel;

namespace Aid4Mail5.View
{
    /// <summary>
    /// First intro page: go on with the trial, activate a license, or read more about the licenses.
    /// </summary>
    public partial class IntroQuickLicenseSelectionPage : Page
    {
        private readonly MainWindow_VM _mainWindow_VM;

        public IntroQuickLicenseSelectionPage(MainWindow_VM mainWindow_VM)
        {
            InitializeComponent();
            DataContext = _mainWindow_VM = mainWindow_VM;
        }

        private void ContinueTrial_Click(object sender, RoutedEventArgs e)
        {
            // Only a valid licence or trial reported by the engine lets the user through
            if (_mainWindow_VM.ShowSkipButton)
                _mainWindow_VM.LoadMainPage(false);
        }

        private void ActivateLicense_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.LoadIntroActivationLicensePage();
        }

        private void ReadMore_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow_VM.LoadIntroLicenseSelectionPage();
        }
    }
}
