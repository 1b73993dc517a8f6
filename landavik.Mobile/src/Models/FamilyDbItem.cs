using landavik.Common.Models;
using evsaNor.Repository.Types;


namespace landavik.Mobile.Models
{
    /// <summary>
    /// Adds a tree level, a delete flag and a child count to FamilyDbInfo so that it can act as an
    /// IF4FTreeViewItem.
    /// </summary>
    public class FamilyDbItem : FamilyDbInfo, IF4FTreeViewItem
    {
        public TreeLevel Level { get; set; }
        public bool CanDelete { get; set ; }
        public int ChildrenCount { get; set; }
    }
}
