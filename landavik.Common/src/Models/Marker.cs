/*
 * Adapts a marker entity for the tree view, showing NameWys as its display name and treating it as
 * active when Active is 1.
 */
using evsaNor.Repository.Entities;

namespace landavik.Common.Models
{
    public class Marker : MarkerEntity, IEntityModel, IF4FTreeViewItem
    {
        public Marker() : base()
        { }

        public Marker(MarkerEntity otherBase) : base(otherBase)
        { }

        public string FriendlyName => NameWys;
        public bool IsActive => Active == 1;

        public TreeLevel Level { get; set; }
        public bool CanDelete { get; set; }
        public int ChildrenCount { get; set; }
    }
}
