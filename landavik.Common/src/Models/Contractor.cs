/*
 * Adapts a contractor entity as a second-level tree child whose parent id is its group id, and
 * carries the group entity so its name can be shown.
 */
using evsaNor.Repository.Entities;
using System;

namespace landavik.Common.Models
{
    public class Contractor : ContractorEntity, IEntityModel, IF4FTreeViewItem, IChildEntityModel
    {
        public Contractor() : base()
        {
            Level = TreeLevel.Second;
        }

        public Contractor(ContractorEntity otherBase, ContractorGroupEntity contractorGroupEntity) : base(otherBase)
        {
            ContractorsGroup = contractorGroupEntity;
            // Only this constructor marks the contractor deletable; the parameterless one leaves
            // CanDelete false.
            CanDelete = true;
            Level = TreeLevel.Second;
        }

        public string FriendlyName => Name;
        public bool IsActive => Active == 1;

        public Guid ParentId => GroupId;

        public bool CategoryColorVisible => false;

        public TreeLevel Level { get; set; }
        public ContractorGroupEntity ContractorsGroup { get; protected set; }
        /// <summary>
        /// Empty rather than null when no group was passed.
        /// </summary>
        public string ContractorsGroupName => ContractorsGroup?.Name ?? string.Empty;

        public bool CanDelete { get; set; }
        public int ChildrenCount { get; set; }
    }
}
