using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Aid4Mail5.ViewModel;

namespace Aid4Mail5.View
{
    /// <summary>
    /// Lists the blog articles held by its NewsInsertPage_VM, or the error that kept them from loading.
    /// </summary>
    public partial class BlogInsertPage : Page
    {
        public BlogInsertPage(NewsInsertPage_VM newsInsertPage_VM)
        {
            InitializeComponent();
            DataContext = newsInsertPage_VM;
        }

        private void Link_Click(object sender, RoutedEventArgs e)
        {
            string link = ((NewsItem_VM)((Hyperlink)sender).DataContext).Link;
            if (!string.IsNullOrEmpty(link))
                MainWindow_VM.Get().OpenURL(link);
        }
    }
}
