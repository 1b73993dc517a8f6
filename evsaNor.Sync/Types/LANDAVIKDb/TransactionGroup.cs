using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Group of transactions (twin of TransGroupEntity).</summary>
    public class TransactionGroup : BaseItem
    {
        public decimal Amount { get; set; }
        public string Comments { get; set; }
    }
}
