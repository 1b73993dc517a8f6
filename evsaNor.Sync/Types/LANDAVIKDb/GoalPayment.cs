/*
 * Wire form of one goal payment: the goal and the account are ForeignKeyInfo links, so each can be
 * matched by name.
 */
using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Payment towards a goal (twin of GoalPaymentEntity).</summary>
    public class GoalPayment : BaseItem
    {
        public ForeignKeyInfo AccountInfo { get; set; }
        public ForeignKeyInfo GoalInfo { get; set; }
        public decimal Amount { get; set; }
        public string Comments { get; set; }
        public DateTime Date { get; set; }
    }
}
