/*
 * Shows the Outlook details held by its view model through the DataContext; the OK button stores
 * OK in the view model's Result and closes, so the caller reads that result afterwards.
 */
using System.Windows;
using Aid4Mail5.ViewModel;

namespace Aid4Mail5.View
{
    /// <summary>
    /// Shows what the helper engine reports of the installed Microsoft Outlook.
    /// </summary>
    public partial class MSOutlookInfoDlg : Window
    {
        private readonly MSOutlookInfoDlg_VM _msOutlookInfoDlg_VM;

        public MSOutlookInfoDlg(MainWindow mainWindow, MSOutlookInfoDlg_VM msOutlookInfoDlg_VM)
        {
            InitializeComponent();
            Owner = mainWindow;
            DataContext = _msOutlookInfoDlg_VM = msOutlookInfoDlg_VM;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            _msOutlookInfoDlg_VM.Result = MessageBoxDlgResult.OK;
            Close();
        }
    }
}
