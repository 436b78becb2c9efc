using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Aid4Mail5.ViewModel;

namespace Aid4Mail5.View
{
    /// <summary>
    /// Start page listing the recent projects; opening one (double click or Enter) opens the project.
    /// </summary>
    public partial class HomePage : Page
    {
        private readonly HomePage_VM _homePage_VM;

        public HomePage(HomePage_VM viewModel)
        {
            InitializeComponent();
            DataContext = _homePage_VM = viewModel;
        }

        /// <summary>
        /// Works like the news page: the list is rebuilt from the recent projects on each visit,
        /// and the session list is hidden while the page shows.
        /// </summary>
        private void HomePage_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow_VM mainWindow_VM = _homePage_VM.MainWindow_VM;
            // ResetProjects makes a new collection, so the list is pointed at it again.
            lbxProjects.ItemsSource = _homePage_VM.ResetProjects();
            foreach (string projectPath in mainWindow_VM.MenuItem_RecentProjects.RecentProjectPaths)
            {
                if (Directory.Exists(projectPath))
                    _homePage_VM.AddProject(projectPath);
            }

            mainWindow_VM.SetSelectedPage("HomePage");
            Navigator.Get().Add(this, mainWindow_VM.SelectedSession);
            mainWindow_VM.SavSessionListIsOpen = mainWindow_VM.SessionListIsOpen;
            mainWindow_VM.ShowSessionList(false, sessionSwapIfNeeded: true);
        }

        private void HomePage_Unloaded(object sender, RoutedEventArgs e)
        {
            // The project messages are shown on one visit only.
            _homePage_VM.MainWindow_VM.ShowMsgNewProjectCreated = _homePage_VM.MainWindow_VM.ShowMsgLastProjectNotFound = _homePage_VM.MainWindow_VM.ShowMsgInvalidLastProject = false;
            _homePage_VM.MainWindow_VM.ShowSessionList(_homePage_VM.MainWindow_VM.SavSessionListIsOpen, sessionSwapIfNeeded: true);
        }

        private void LbxProjects_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _OpenSelectedProject();
        }

        private void LbxProjects_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                _OpenSelectedProject();
        }

        void _OpenSelectedProject()
        {
            if (lbxProjects.SelectedItem is ProjectItem_VM project)
            {
                _homePage_VM.MainWindow_VM.OpenProject(project.FullPath, false, true);
            }
        }
    }
}
