using System.IO;
using System.Windows;
using Aid4Mail5.ViewModel;

namespace Aid4Mail5.View
{
    /// <summary>
    /// Chooses what the licence signature is made from: this computer (Type "Machine") or a
    /// removable drive (Type "Drive", with its root in Drive, e.g. "E:\"). Run from a removable
    /// drive, that drive is offered first.
    /// </summary>
    public partial class SelectTypeSignatureDlg : Window
    {
        public SelectTypeSignatureDlg(MainWindow_VM mainWindow_VM, MainWindow mainWindow)
        {
            InitializeComponent();
            Owner = mainWindow;
            DataContext = mainWindow_VM;

            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType == DriveType.Removable)
                    cmbxDrive.Items.Add(drive.Name);
            }
            string appDrive = Path.GetPathRoot(App.AppExeFolderPath);
            cmbxDrive.SelectedItem = cmbxDrive.Items.Contains(appDrive) ? appDrive : (cmbxDrive.Items.Count > 0 ? cmbxDrive.Items[0] : null);
            rbtnDrive.IsEnabled = cmbxDrive.Items.Count > 0;
            rbtnDrive.IsChecked = App.OnUsbKey && rbtnDrive.IsEnabled;
        }

        public string Type { get; private set; }
        public string Drive { get; private set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            bool onDrive = rbtnDrive.IsChecked ?? false;
            Type = onDrive ? "Drive" : "Machine";
            Drive = onDrive ? (string)cmbxDrive.SelectedItem : "";
            DialogResult = true;
        }
    }
}
