/*
 * Target tree node that allows at most one checked folder at a time across all instances, tracked
 * in the static LastCheckedFolderTree_VM.
 */
namespace Aid4Mail5.ViewModel
{
    public class TargetFolderTree_VM : FolderTree_VM
    {
        public static TargetFolderTree_VM LastCheckedFolderTree_VM;

        public TargetFolderTree_VM(Session session, string path, string name, int flags, int size, bool isRoot = false)
            : base(session, path, name, flags, size, isRoot)
        {
        }

        public override bool? IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                SetIsChecked(value, false, false, true);
            }
        }
        private bool? _isChecked = false;
        public override void SetIsChecked(bool? value, bool updateChildren, bool updateParent, bool updateSession = true)
        {
            if (_isChecked == value)
            {
                return;
            }

            // Checking a node first unchecks the previously checked one through its setter. With A
            // checked, checking B sets A false, B true, and LastCheckedFolderTree_VM to B.
            // Unchecking a node leaves the field pointing at it.
            if (LastCheckedFolderTree_VM != null && value == true)
            {
                LastCheckedFolderTree_VM.IsChecked = false;
            }
            _isChecked = value;
            if (value == true)
                LastCheckedFolderTree_VM = this;

            NotifyPropertyChanged("IsChecked");
        }
    }
}
