/*
 * View model for a dialog that shows Outlook installation details (location, version, bitness and
 * maximum PST size), all held as strings; each setter raises its change event only on a real
 * change. Result is a plain field that raises no change event.
 */
namespace Aid4Mail5.ViewModel
{
    public class MSOutlookInfoDlg_VM : MVVM.Base_VM
    {
        public MessageBoxDlgResult Result;

        string _location;
        string _version;
        string _bitness;
        string _pstMaxSize;
        double _zoom;

        /// <summary>
        /// Only the zoom is read from the main window and no reference to it is kept; the detail
        /// properties stay null until the caller assigns them.
        /// </summary>
        public MSOutlookInfoDlg_VM(MainWindow_VM mainWindow_VM)
        {
            Zoom = mainWindow_VM.Zoom;
        }

        public string Location
        {
            get { return _location; }
            set
            {
                if (_location != value)
                {
                    _location = value; NotifyPropertyChanged("Location");
                }
            }
        }

        public string Version
        {
            get { return _version; }
            set
            {
                if (_version != value)
                {
                    _version = value; NotifyPropertyChanged("Version");
                }
            }
        }

        public string Bitness
        {
            get { return _bitness; }
            set
            {
                if (_bitness != value)
                {
                    _bitness = value; NotifyPropertyChanged("Bitness");
                }
            }
        }

        public string PstMaxSize
        {
            get { return _pstMaxSize; }
            set
            {
                if (_pstMaxSize != value)
                {
                    _pstMaxSize = value; NotifyPropertyChanged("PstMaxSize");
                }
            }
        }

        /// <summary>
        /// Unlike the other dialogs' zoom, this setter is public, so the value can be changed after
        /// construction.
        /// </summary>
        public double Zoom
        {
            get { return _zoom; }
            set
            {
                if (_zoom != value)
                {
                    _zoom = value; NotifyPropertyChanged("Zoom");
                }
            }
        }
    }
}
