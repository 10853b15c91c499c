/*
 * Keeps each node's name, displayed name, availability and parent in fields whose setters raise
 * PropertyChanged, while Info and the children collection are set only by the constructors. The
 * three constructors chain: each starts from a fresh empty info and children collection, and the
 * longer ones replace these with the caller's objects. Derived nodes supply the shown name and
 * image.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace Vector.VTP.ControlPlugin.Services.Models
{
    /// <summary>
    /// Base of the nodes of the channel mapping tree. A node has a name, a displayed name, its
    /// detail info, its children and its parent.
    /// </summary>
    public abstract class TreeNode : INotifyPropertyChanged
    {
        private string mName;
        private string mDisplayedName;
        /// <summary>
        /// New nodes count as available until told otherwise.
        /// </summary>
        private bool mIsAvailable = true;
        private TreeNode mTreeNodeParent;

        protected TreeNode(string name)
        {
            // The displayed name starts out equal to the name and changes only through its own
            // setter.
            this.mName = name;
            this.mDisplayedName = name;
            this.Info = new TreeNodeInfo();
            this.TreeNodeChildren = new ObservableCollection<object>();
        }

        protected TreeNode(string name, ref TreeNodeInfo info)
            : this(name)
        {
            // The caller's info object is used itself, not copied.
            this.Info = info;
        }

        /// <summary>
        /// The children collection is shared with the caller, so nodes the caller adds to it later
        /// are children of this node.
        /// </summary>
        protected TreeNode(string name, ref TreeNodeInfo info, ref ObservableCollection<object> children)
            : this(name, ref info)
        {
            this.TreeNodeChildren = children;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return mName; }
            set
            {
                // Setters raise the notice even when the value is unchanged.
                mName = value;
                OnPropertyChanged("Name");
            }
        }

        public string DisplayedName
        {
            get { return mDisplayedName; }
            set
            {
                mDisplayedName = value;
                OnPropertyChanged("DisplayedName");
            }
        }

        public bool IsAvailable
        {
            get { return mIsAvailable; }
            set
            {
                mIsAvailable = value;
                OnPropertyChanged("IsAvailable");
                // The image of a derived node can depend on availability, as HardwareNode's does,
                // so bindings to the image must refresh too.
                OnPropertyChanged("TreeNodeImage");
            }
        }

        public TreeNodeInfo Info { get; private set; }

        public ObservableCollection<object> TreeNodeChildren { get; private set; }

        public TreeNode TreeNodeParent
        {
            get { return mTreeNodeParent; }
            set
            {
                mTreeNodeParent = value;
                OnPropertyChanged("TreeNodeParent");
            }
        }

        public abstract string TreeNodeName { get; }

        public abstract BitmapImage TreeNodeImage { get; }

        protected void OnPropertyChanged(string propertyName)
        {
            // Without subscribers nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
