using System.Windows;
using Aid4Mail5.ViewModel;

namespace Aid4Mail5.View
{
    /// <summary>
    /// Picks a folder in the selected session's target folder tree, which the caller builds while
    /// the dialog is open. SelectedPath keeps the console's form, segments separated by tabs; the
    /// root gives an empty path.
    /// </summary>
    public partial class SelectIMAPFolderDlg : Window
    {
        public SelectIMAPFolderDlg(MainWindow_VM mainWindow_VM, MainWindow mainWindow, string title, string selectedPath)
        {
            InitializeComponent();
            Owner = mainWindow;
            Title = title;
            SelectedPath = selectedPath;
            DataContext = mainWindow_VM;
        }

        public string SelectedPath { get; private set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (tvFolders.SelectedItem is FolderTree_VM folder)
            {
                SelectedPath = folder.IsRoot ? "" : folder.Path;
                DialogResult = true;
            }
        }
    }
}
