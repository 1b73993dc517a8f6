using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Budget of a month (twin of BudgetEntity).</summary>
    public class Budget : BaseItem
    {
        public int Month { get; set; }
        public int Year { get; set; }
    }
}
