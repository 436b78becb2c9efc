/*
 * Keeps a reference to the main window view model and a copy of its zoom taken at construction.
 * Zoom has a private setter and this class never assigns it again, so later zoom changes on the
 * main window do not reach this page.
 */
using MVVM;

namespace Aid4Mail5.ViewModel
{
    #region Class NewsPage_VM

    /// <summary>
    /// It is a view model for NewsPage.xaml
    /// </summary>
    public class NewsPage_VM : Base_VM
    {
        #region Member variables

        private double _zoom;

        #endregion

        #region Construction

        public NewsPage_VM(MainWindow_VM mainWindow_VM)
        {
            MainWindow_VM = mainWindow_VM;
            Zoom = mainWindow_VM.Zoom;
        }

        #endregion

        #region Properties

        public MainWindow_VM MainWindow_VM { get; set; }

        public double Zoom
        {
            get => _zoom;
            private set
            {
                if (_zoom != value)
                {
                    _zoom = value;
                    NotifyPropertyChanged("Zoom");
                }
            }
        }

        #endregion
    }
    #endregion
}
