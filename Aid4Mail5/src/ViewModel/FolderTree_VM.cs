/*
 * Base view model for one node of a folder tree, holding the folder's path, display name, flags
 * and item count. CumulativeSize rolls up the counts of its descendants. Parent links live in
 * _parent and are set in one of two ways: by SetParentAndUpdateCumulativeSize as nodes are
 * attached, or by Initialize walking an already built Children list. Only the first of these adds
 * sizes to ancestors. Subclasses supply check-box behaviour through IsChecked and SetIsChecked.
 */
using System;
using System.Collections.Generic;

namespace Aid4Mail5.ViewModel
{
    public abstract class FolderTree_VM : MVVM.Base_VM
    {
        protected FolderTree_VM _parent;
        protected List<FolderTree_VM> _children;
        protected readonly Session _session;

        /// <summary>
        /// A new node starts detached, with no parent, an empty child list, and CumulativeSize
        /// equal to its own Size.
        /// </summary>
        public FolderTree_VM(Session session, string path, string name, int flags, int size, bool isRoot = false)
        {
            _session = session;
            _parent = null;
            Path = path;
            Name = name;
            Flags = flags;
            Size = size;
            CumulativeSize = size;
            IsRoot = isRoot;
            Children = new List<FolderTree_VM>();
        }



        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }
        private bool _isSelected;


        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    NotifyPropertyChanged("IsVisible");
                }
            }
        }
        private bool _isVisible = true;


        /// <summary>
        /// SetIsChecked does nothing here. SourceFolderTree_VM and TargetFolderTree_VM override
        /// both members, each with its own backing field.
        /// </summary>
        public virtual bool? IsChecked { get; set; }
        public virtual void SetIsChecked(bool? value, bool updateChildren, bool updateParent, bool updateSession = true) { }

        public string Path { get; private set; }
        public string Name { get; set; }
        public int Flags { get; private set; }
        public bool IsRoot { get; private set; }
        public int Size { get; set; }
        public int CumulativeSize { get; private set; }

        public List<FolderTree_VM> Children
        {
            get { return _children; }
            set
            {
                if (_children != value)
                {
                    _children = value;
                    NotifyPropertyChanged("Children");
                }
            }
        }

        /// <summary>
        /// Links this node to its parent, then adds this node's own Size (not its CumulativeSize)
        /// to every ancestor up to the root. Totals therefore come out right only if a node is
        /// attached before any children are attached to it. Example: root has Size 0; attaching A
        /// (Size 5) to root makes root 5; attaching B (Size 3) to A then makes A 8 and root 8.
        /// </summary>
        public void SetParentAndUpdateCumulativeSize(FolderTree_VM folderTree_VM)
        {
            _parent = folderTree_VM;

            if (Size > 0)
            {
                FolderTree_VM parent = _parent;
                while (parent != null)
                {
                    parent.CumulativeSize += Size;
                    parent = parent._parent;
                }
            }
        }

        public void SetCumulativeSize(int cumulativeSize)
        {
            CumulativeSize = cumulativeSize;
        }

        /// <summary>
        /// Has an effect only on a node with no parent, where it adds the given amount to the
        /// running total.
        /// </summary>
        public void UpdateRootCumulativeSize(int cumulativeSize)
        {
            if (_parent == null)
            {
                CumulativeSize += cumulativeSize;
            }
        }

        /// <summary>
        /// Rebuilds parent links recursively from Children without touching any sizes. Totals for
        /// such a tree must come from elsewhere, for example SetCumulativeSize.
        /// </summary>
        public void Initialize()
        {
            foreach (FolderTree_VM child in Children)
            {
                child._parent = this;
                child.Initialize();
            }
        }
    }
}
