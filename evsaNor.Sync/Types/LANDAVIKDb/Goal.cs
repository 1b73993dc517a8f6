/*
 * Wire form of a saving goal with decimal Amount and AmountMonth, a required DateStart and a
 * nullable Date.
 */
using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Saving goal (twin of GoalEntity).</summary>
    public class Goal : NamedBaseItem
    {
        public bool Active { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountMonth { get; set; }
        public DateTime? Date { get; set; }
        public DateTime DateStart { get; set; }
        public string Description { get; set; }
    }
}
