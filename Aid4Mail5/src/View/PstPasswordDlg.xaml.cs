using System.Windows;

namespace Aid4Mail5.View
{
    /// <summary>
    /// Asks for the password of a PST file, starting from the one stored. The caller reads
    /// pwdPstFile once the dialog returns true.
    /// </summary>
    public partial class PstPasswordDlg : Window
    {
        public PstPasswordDlg(MainWindow mainWindow, string password)
        {
            InitializeComponent();
            Owner = mainWindow;
            pwdPstFile.Password = password ?? "";
            pwdPstFile.Focus();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
