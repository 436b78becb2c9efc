/*
 * A WPF page that, when loaded, builds a news and a blog insert page sharing the main window's
 * zoom, shows them in their frames, and has the main window view model fill both. Loading also
 * registers the page with the navigator for the selected session and hides the session list;
 * unloading restores the list's earlier open state.
 */
using System.Windows;
using System.Windows.Controls;

namespace Aid4Mail5.View
{
    /// <summary>
    /// Interaction logic for NewsPage.xaml
    /// </summary>
    public partial class NewsPage : Page
    {
        #region Properties

        public BlogInsertPage BlogInsertPage { get; set; }
        public NewsInsertPage NewsInsertPage { get; set; }

        #endregion Properties
        #region Private Members

        private ViewModel.NewsPage_VM _newsPage_VM;

        #endregion Private Members

        #region Construtors

        public NewsPage(ViewModel.NewsPage_VM newsPage_VM)
        {
            InitializeComponent();
            _newsPage_VM = newsPage_VM;
            DataContext = _newsPage_VM;
        }

        #endregion Constructors

        private void NewsPage_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.NewsInsertPage_VM newsInsertPage_VM = new ViewModel.NewsInsertPage_VM(_newsPage_VM.MainWindow_VM.Zoom, true);
            NewsInsertPage = new NewsInsertPage(newsInsertPage_VM);
            NewsFrame.Content = NewsInsertPage;

            // The blog page reuses the news insert view model type, told apart only by passing
            // false here where the news one gets true.
            ViewModel.NewsInsertPage_VM BlogInsertPage_VM = new ViewModel.NewsInsertPage_VM(_newsPage_VM.MainWindow_VM.Zoom, false);
            BlogInsertPage = new BlogInsertPage(BlogInsertPage_VM);
            BlogFrame.Content = BlogInsertPage;
            _newsPage_VM.MainWindow_VM.FillNewsInserts(newsInsertPage_VM, BlogInsertPage_VM);

            _newsPage_VM.MainWindow_VM.SetSelectedPage("NewsPage");
            ViewModel.Navigator.Get().Add(this, _newsPage_VM.MainWindow_VM.SelectedSession);
            // The open state is saved before hiding so Unloaded can put the session list back as
            // it was.
            _newsPage_VM.MainWindow_VM.SavSessionListIsOpen = _newsPage_VM.MainWindow_VM.SessionListIsOpen;
            _newsPage_VM.MainWindow_VM.ShowSessionList(false, sessionSwapIfNeeded:true);
        }

        private void NewsPage_Unloaded(object sender, RoutedEventArgs e)
        {
            _newsPage_VM.MainWindow_VM.ShowSessionList(_newsPage_VM.MainWindow_VM.SavSessionListIsOpen, sessionSwapIfNeeded:true);
        }
    }
}
