/*
 * Adapts an account group entity for the tree view, adding a display name, an active flag read
 * from Active being 1, and slots for tree level, deletability and child count.
 */
using evsaNor.Repository.Entities;

namespace landavik.Common.Models
{
    public class AccountGroup : AccountGroupEntity, IEntityModel, IF4FTreeViewItem
    {
        public AccountGroup() : base()
        {
        }

        public AccountGroup(AccountGroupEntity otherBase) : base(otherBase)
        {
        }

        public string FriendlyName => Name;
        public bool IsActive => Active == 1;

        public TreeLevel Level { get; set; }
        public bool CanDelete { get; set; }
        public int ChildrenCount { get; set; }
    }
}
