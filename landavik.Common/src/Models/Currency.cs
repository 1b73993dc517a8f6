/*
 * Adapts a currency entity for the tree view; it is always reported active and shows its long
 * name, a dash, then its short name.
 */
using evsaNor.Repository.Entities;

namespace landavik.Common.Models
{
    public class Currency : CurrencyEntity, IEntityModel, IF4FTreeViewItem
    {
        public Currency(CurrencyEntity otherBase) : base(otherBase)
        { }

        public string FriendlyName => NameLong + " - " + Name;
        public bool IsActive => true;

        public TreeLevel Level { get; set; }
        public bool CanDelete { get; set; }
        public int ChildrenCount { get; set; }
    }
}
