using System.Windows;
using System.Windows.Controls;
using Aid4Mail5.ViewModel;

namespace Aid4Mail5.View
{
    /// <summary>
    /// Intro page telling more about the licenses: go on with the trial or activate a license.
    /// </summary>
    public partial class IntroLicenseSelectionPage : Page
    {
        private readonly MainWindow_VM _mainWindow_VM;

        public IntroLicenseSelectionPage(MainWindow_VM mainWindow_VM)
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
    }
}
