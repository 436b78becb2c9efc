using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Aid4Mail5.ViewModel;

namespace Aid4Mail5.View
{
    /// <summary>
    /// The message box of the main window. The button clicked is kept in the view model's Result;
    /// closing without a button leaves the layout's DefaultResult there.
    /// </summary>
    public partial class MessageBoxDlg : Window
    {
        private readonly MessageBoxDlg_VM _messageBoxDlg_VM;

        public MessageBoxDlg(Window owner, MessageBoxDlg_VM messageBoxDlg_VM)
        {
            InitializeComponent();
            // A window not shown yet cannot own a dialog; the message is then centred on screen.
            if (owner != null && owner.IsVisible)
            {
                Owner = owner;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            DataContext = _messageBoxDlg_VM = messageBoxDlg_VM;
            _messageBoxDlg_VM.Result = _messageBoxDlg_VM.DefaultResult;
            if (messageBoxDlg_VM.Icon != null)
            {
                imgIcon.Source = Imaging.CreateBitmapSourceFromHIcon(messageBoxDlg_VM.Icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            PreviewKeyDown += (s, e) => { if (e.Key == Key.Escape) Close(); };
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The captions are the names of the results: "OK", "Cancel", "Yes", ...
            Enum.TryParse((string)((Button)sender).Content, out _messageBoxDlg_VM.Result);
            Close();
        }
    }
}
