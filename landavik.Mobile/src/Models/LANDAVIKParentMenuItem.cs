using System.Collections.ObjectModel;
using System.ComponentModel;

namespace landavik.Mobile.Models
{
    /// <summary>
    /// Groups child menu items under one parent entry as an observable collection. It passes the
    /// parent's image and name through for display, and its Expanded flag raises a change
    /// notification so that bound views can show or hide the children.
    /// </summary>
    public class LANDAVIKParentMenuItem : ObservableCollection<LANDAVIKMenuItem>
    {
        public LANDAVIKParentMenuItem(LANDAVIKMenuItem parent)
        {
            ParentItem = parent;
        }

        public LANDAVIKMenuItem ParentItem { get; set; }

        public string ImageName
        {
            // No null check is made here, so ParentItem must be set before ImageName or Name is
            // read.
            get { return ParentItem.ImageName; }
        }

        public string Name
        {
            get { return ParentItem.Name; }
        }

        private bool _expanded;

        public bool Expanded
        {
            get { return _expanded; }
            set
            {
                // The notification is raised on every set, even when the value does not change.
                _expanded = value;
                OnPropertyChanged(
                      new PropertyChangedEventArgs("Expanded")
                );
            }
        }
    }
}
