using landavik.Common.Models;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Drawing;

namespace landavik.Mobile.Models
{
    /// <summary>
    /// Wraps a parent entity and its child entities as one observable tree node, which starts at
    /// the parent level. The expansion state is stored on the parent entity itself, and any change
    /// to it notifies both Expanded and the derived StateIcon. The display helpers read the name,
    /// the active flag and, for Category parents, the category color, and fall back to defaults
    /// when the parent is null or is not a Category.
    /// </summary>
    public class TreeItem<TParentModel, TChildModel> : ObservableCollection<TChildModel>,
        IF4FTreeViewItem
        where TParentModel : class, IParentEntityModel
        where TChildModel : class, IChildEntityModel
    {
        public TreeItem(TParentModel parent)
        {
            ParentItem = parent;
            Level = TreeLevel.Parent;
        }

        public TParentModel ParentItem { get; set; }

        public bool Expanded
        {
            // Unlike ParentName and Active, this property needs a non-null ParentItem.
            get => ParentItem.IsExpanded;
            set
            {
                ParentItem.IsExpanded = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Expanded)));
                // StateIcon is derived from Expanded, so views bound to it need their own
                // notification.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(StateIcon)));
            }
        }

        public string StateIcon
        {
            get
            {
                return Expanded ? "Expand" : "Collapse";
            }
        }

        public string ParentName
        {
            get { return ParentItem?.FriendlyName; }
        }

        public string ChildrenCountTxt
        {
            // For example, 3 children give " (3)" with a leading space, while zero gives an empty
            // string.
            get
            { return ChildrenCount > 0 ? (" (" + ChildrenCount.ToString() + ")") : ("");}
        }

        public bool Active
        {
            get {return ParentItem?.IsActive ?? false; }
        }

        /// <summary>
        /// This Color is System.Drawing.Color, and any parent that is not a Category gives
        /// Transparent.
        /// </summary>
        public Color DisplayCategoryColor { get {return (ParentItem as Category)?.DisplayCategoryColor ?? Color.Transparent;} }
        public bool CategoryColorVisible { get { return ParentItem is Category;} }
        public bool CanDelete { get; set; }
        public int ChildrenCount { get; set; }
        public TreeLevel Level { get; set; }
    }
}
