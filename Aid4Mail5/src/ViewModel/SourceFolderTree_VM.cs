/*
 * Check-box node for the source folder tree. Checking a folder cascades to its subtree, flags the
 * session settings as modified, and refreshes the session's filter text and selected-folders
 * label.
 */
using System.Windows.Input;

namespace Aid4Mail5.ViewModel
{
    public class SourceFolderTree_VM : FolderTree_VM
    {
        public SourceFolderTree_VM(Session session, string path, string name, int flags, int size, bool isRoot = false)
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
                // Holding Left Ctrl while toggling changes only this folder; otherwise the value
                // cascades to all descendants.
                SetIsChecked(value, !Keyboard.IsKeyDown(Key.LeftCtrl), true);
            }
        }
        private bool? _isChecked = false;
        /// <summary>
        /// Returns at once if the value is unchanged. Cascades only for true or false, not null.
        /// Children receive updateSession false, so the session refresh runs once, from the node
        /// first changed. updateParent is accepted but not used here.
        /// </summary>
        public override void SetIsChecked(bool? value, bool updateChildren, bool updateParent, bool updateSession = true)
        {
            if (_isChecked == value)
            {
                return;
            }
            _isChecked = value;

            if (_session.SessionSettings.CanChange_IsSourceFolderTreeModified_Flag)
            {
                _session.SessionSettings.IsSourceFolderTreeModified = true;
                _session.SessionSettings.IsModified = true;
            }

            if (updateChildren && _isChecked.HasValue)
            {
                _children.ForEach((c) => c.SetIsChecked(_isChecked, true, false, false));
            }

            NotifyPropertyChanged("IsChecked");

            if (updateSession)
            {
                _session.SessionSettings.Notify_FilterIsOnText();
                _session.UpdateSelectedFoldersLabel();
            }
        }
    }
}
