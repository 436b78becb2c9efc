using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Aid4Mail5.ViewModel;

namespace Aid4Mail5.View
{
    /// <summary>
    /// Tells of an available update, with its download and "what's new" links. The button clicked
    /// is kept in the view model's Result; the "don't display again" box in its Checked.
    /// </summary>
    public partial class CheckUpdatesDlg : Window
    {
        private readonly CheckUpdatesDlg_VM _checkUpdatesDlg_VM;

        public CheckUpdatesDlg(MainWindow mainWindow, CheckUpdatesDlg_VM checkUpdatesDlg_VM)
        {
            InitializeComponent();
            Owner = mainWindow;
            DataContext = _checkUpdatesDlg_VM = checkUpdatesDlg_VM;
            if (checkUpdatesDlg_VM.Icon != null)
                imgIcon.Source = Imaging.CreateBitmapSourceFromHIcon(checkUpdatesDlg_VM.Icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        private void DownloadLink_Click(object sender, RoutedEventArgs e)
        {
            MainWindow_VM.Get().OpenURL(_checkUpdatesDlg_VM.DownloadLink);
        }

        private void WhatsNewLink_Click(object sender, RoutedEventArgs e)
        {
            MainWindow_VM.Get().OpenURL(_checkUpdatesDlg_VM.WhatsNewLink);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The captions are the names of the results: "OK", "Cancel", "Yes", ...
            Enum.TryParse((string)((Button)sender).Content, out _checkUpdatesDlg_VM.Result);
            Close();
        }
    }
}
