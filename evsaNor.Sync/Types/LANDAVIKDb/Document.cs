using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Document attached to a transaction (twin of DocumentEntity); the file itself travels as DocumentContent.</summary>
    public class Document : BaseItem
    {
        public string Comment { get; set; }
        public string Content { get; set; }
        public string ContentHash { get; set; }
        public DateTime Date { get; set; }
        public string Ext { get; set; }
        public string Name { get; set; }
        public Guid? TransactionId { get; set; }
        public int Type { get; set; }
    }
}
