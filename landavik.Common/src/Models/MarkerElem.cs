/*
 * Adapts a marker element entity as a second-level tree item tied to its parent marker model.
 */
using evsaNor.Repository.Entities;

namespace landavik.Common.Models
{
    public class MarkerElem : MarkerElemEntity, IEntityModel, IF4FTreeViewItem
    {
        public MarkerElem() : base()
        { }

        public MarkerElem(MarkerElemEntity otherBase, Marker marker) : base(otherBase)
        {
            Marker = marker;
            Level = TreeLevel.Second;
        }

        /// <summary>
        /// Requires Marker to be set, which only the two-argument constructor does; the
        /// parameterless one leaves it null.
        /// </summary>
        public string MarkerName => Marker.FriendlyName;

        public string FriendlyName => Name;
        public bool IsActive => Active == 1;

        public Marker Marker { get; protected set; }

        public TreeLevel Level { get; set; }
        public bool CanDelete { get; set; }
        public int ChildrenCount { get; set; }
    }
}
