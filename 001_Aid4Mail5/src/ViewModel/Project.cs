using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using MVVM;

namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// A project is a folder under the projects folder holding Project.ini and one subfolder per
    /// session. It owns the sessions of the session list, in display order.
    /// </summary>
    public class Project : Base_VM
    {
        private MainWindow_VM _mainWindow_VM;
        private bool _isModified;
        private string _projectNameErrorDescription = "";

        public Project(MainWindow_VM viewModel)
        {
            _mainWindow_VM = viewModel;
        }

        public ObservableCollection<Session> Sessions { get; } = new ObservableCollection<Session>();

        public bool IsModified
        {
            get { return _isModified; }
            set { if (_isModified != value) { _isModified = value; NotifyPropertyChanged(nameof(IsModified)); } }
        }

        public string ProjectNameErrorDescription
        {
            get { return _projectNameErrorDescription; }
            set { if (_projectNameErrorDescription != value) { _projectNameErrorDescription = value; NotifyPropertyChanged(nameof(ProjectNameErrorDescription)); } }
        }
    }
}
