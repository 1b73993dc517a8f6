using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Link of a transaction to a tag element (twin of TransactionMarkerElemLinkEntity).</summary>
    public class TransactionMarkerElem : BaseItem
    {
        public Guid IdTransaction { get; set; }
        public ForeignKeyInfo MarkElemInfo { get; set; }
    }
}
