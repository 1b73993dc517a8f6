/*
 * Adapts a contractor group entity as a first-level, collapsible parent node in the tree view.
 */
using evsaNor.Repository.Entities;

namespace landavik.Common.Models
{
    public class ContractorsGroup : ContractorGroupEntity, IEntityModel, IF4FTreeViewItem, IParentEntityModel
    {
        public ContractorsGroup() : base()
        {
            IsExpanded = false;
            Level = TreeLevel.First;
        }

        /// <summary>
        /// Level is not set here, so a copied group keeps the enum's default level rather than
        /// First.
        /// </summary>
        public ContractorsGroup(ContractorGroupEntity otherBase) : base(otherBase)
        {
            IsExpanded = false;
        }

        public string FriendlyName => Name;
        public bool IsActive => Active == 1;
        public bool IsExpanded { get; set; }

        public TreeLevel Level { get; set; }
        public bool CanDelete { get; set; }
        public int ChildrenCount { get; set; }
    }
}
