/*
 * Keeps the list of recent projects shown on the home page, along with a zoom value taken from the
 * main window view model. The constructor keeps the main window view model, copies its zoom and
 * creates an empty list through ResetProjects. AddProject turns a project folder path into a
 * ProjectItem_VM and appends it. Any exception thrown while it builds the item is swallowed, so
 * that project is simply left out.
 */
using Aid4Mail5.Tools;
using MVVM;
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace Aid4Mail5.ViewModel
{
    #region Class HomePage_VM

    public class HomePage_VM : Base_VM
    {
        #region Member variables

        private bool _isRecentProjectListEmpty;
        private double _zoom;

        #endregion

        #region Construction

        public HomePage_VM(MainWindow_VM mainWindow_VM)
        {
            MainWindow_VM = mainWindow_VM;
            // The zoom is copied once here, and the private setter means nothing outside this
            // class can change it later.
            Zoom = mainWindow_VM.Zoom;
            // This must run before AddProject, because AddProject adds to Projects without a null
            // check.
            ResetProjects();
        }

        public void AddProject(string projectFullPath)
        {
            try
            {
                var projectName = Path.GetFileName(projectFullPath);
                // The value 100 is passed to the helper as its length limit for the shown path;
                // FullPath keeps the unshortened path.
                var displayPath = Tools.Helpers.ShortenPathname(projectFullPath, 100);
                // The description is read from the ini file named by App.A4MProjectIniName inside
                // the project folder, found by joining the folder, the separator and the file
                // name.
                var description = Project.ReadProjectDescription(projectFullPath + System.IO.Path.DirectorySeparatorChar + App.A4MProjectIniName);

                // Create a new ProjectItem and add it to the list
                ProjectItem_VM projectItemVM = new ProjectItem_VM(projectName, projectFullPath, displayPath, description);
                Projects.Add(projectItemVM);

                // This is reached only after a successful add, so a path that throws leaves both
                // the list and the flag unchanged.
                IsRecentProjectListEmpty = false;
            }
            catch (Exception)
            {
            }
        }

        public ObservableCollection<ProjectItem_VM> ResetProjects()
        {
            // The old collection is emptied before it is replaced, so any holder of the old
            // instance sees it go empty.
            Projects?.Clear();
            Projects = new ObservableCollection<ProjectItem_VM>();
            IsRecentProjectListEmpty = true;
            return Projects;
        }

        #endregion

        #region Properties

        public MainWindow_VM MainWindow_VM { get; set; }

        public bool IsRecentProjectListEmpty
        {
            get => _isRecentProjectListEmpty;
            set
            {
                if (_isRecentProjectListEmpty != value)
                {
                    _isRecentProjectListEmpty = value;
                    NotifyPropertyChanged("IsRecentProjectListEmpty");
                }
            }
        }

        public string SelectProjectFilePath { get; set; }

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

        public int SelectedIndex { get; set; }

        public ObservableCollection<ProjectItem_VM> Projects { get; private set; }

        #endregion
    }
    #endregion

}
