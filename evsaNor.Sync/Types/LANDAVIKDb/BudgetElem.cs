/*
 * Wire form of one budget line: BudgetId is a bare Guid of its budget, while category, subcategory
 * and goal are ForeignKeyInfo links.
 */
using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Budget line (twin of BudgetElemEntity).</summary>
    public class BudgetElem : BaseItem
    {
        public Guid BudgetId { get; set; }
        public ForeignKeyInfo CategoryInfo { get; set; }
        public ForeignKeyInfo SubCategoryInfo { get; set; }
        public ForeignKeyInfo GoalInfo { get; set; }
        public decimal Limit { get; set; }
        public byte Type { get; set; }
    }
}
