/*
 * Holds the display values of one recent project: its name, its full folder path, a shortened path
 * for display and its description, as built by HomePage_VM.AddProject. The constructor writes the
 * backing fields directly, so the starting values raise no change notification. Later assignments
 * through the properties notify only when the new string differs from the old one.
 */
using MVVM;

namespace Aid4Mail5.ViewModel
{
    #region Class ProjectItem_VM

    public class ProjectItem_VM : Base_VM
    {
        #region Member variables

        private string _name;
        private string _fullPath;
        private string _displayPath;
        private string _description;

        #endregion

        #region Construction

        public ProjectItem_VM(string name, string fullPath, string displayPath, string description)
        {
            _name = name;
            _fullPath = fullPath;
            _displayPath = displayPath;
            _description = description;
        }

        #endregion

        #region Properties

        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// This is the project folder itself, not the ini file inside it; HomePage_VM adds the ini
        /// name to this path to read the description.
        /// </summary>
        public string FullPath
        {
            get => _fullPath;
            set
            {
                if (_fullPath != value)
                {
                    _fullPath = value;
                    NotifyPropertyChanged("FullPath");
                }
            }
        }

        /// <summary>
        /// This is the shortened form of FullPath, for display only, so code that needs the real
        /// location must use FullPath.
        /// </summary>
        public string DisplayPath
        {
            get => _displayPath;
            set
            {
                if (_displayPath != value)
                {
                    _displayPath = value;
                    NotifyPropertyChanged("DisplayPath");
                }
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (_description != value)
                {
                    _description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }
        #endregion
    }
    #endregion
}
