/*
 * A WPF page that binds to the main window's shared view model and, once loaded, switches that
 * model to show the start menu instead of the standard menu.
 */
using System.Windows;
using System.Windows.Controls;
using Aid4Mail5.ViewModel;

namespace Aid4Mail5.View
{
    public partial class IntroPage : Page
    {
        MainWindow_VM _mainWindow_VM;

        public IntroPage(MainWindow_VM mainWindow_VM)
        {
            InitializeComponent();

            _mainWindow_VM = mainWindow_VM;

            this.DataContext = _mainWindow_VM;
        }

        private void IntroPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Both flags are set together so the two menus are never shown at once while this page
            // is displayed.
            _mainWindow_VM.ShowStartMenu = true;
            _mainWindow_VM.ShowStandardMenu = false;
        }
    }
}
