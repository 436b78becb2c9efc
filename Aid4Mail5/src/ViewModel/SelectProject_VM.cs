/*
 * View model for choosing a project, holding known projects keyed by full path with their names, a
 * selected file path and a description, plus the main window's zoom copied once at construction.
 */
using System.Collections.Generic;

namespace Aid4Mail5.ViewModel
{
    public class SelectProject_VM : MVVM.Base_VM
    {
        MainWindow_VM _mainWindow_VM;
        string _projectDescription;

        public SelectProject_VM(MainWindow_VM mainWindow_VM)
        {
            _mainWindow_VM = mainWindow_VM;
            Zoom = _mainWindow_VM.Zoom;
            Projects = new Dictionary<string, string>();
        }

        public Dictionary<string, string> Projects { get; private set; }
        public string SelectProjectFilePath { get; set; }


        /// <summary>
        /// Dictionary.Add throws ArgumentException if the same full path is added twice and
        /// ArgumentNullException for a null path.
        /// </summary>
        public void ProjectsAdd(string projectFullPath, string projectName) { Projects.Add(projectFullPath, projectName); }

        public string ProjectDescription
        {
            get { return _projectDescription; }
            set
            {
                if (_projectDescription != value)
                {
                    _projectDescription = value;
                    NotifyPropertyChanged("ProjectDescription");
                }
            }
        }

        double _zoom;
        /// <summary>
        /// The private setter keeps this at the constructor's copy of the main window zoom.
        /// </summary>
        public double Zoom
        {
            get { return _zoom; }
            private set
            {
                if (_zoom != value)
                {
                    _zoom = value;
                    NotifyPropertyChanged("Zoom");
                }
            }
        }
    }
}
