using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>A document file in transit: Content holds the JSON of its bytes; Status 1 asks for an upload.</summary>
    public class DocumentContent
    {
        public Guid Id { get; set; }
        public Guid? TransactionId { get; set; }
        public string Name { get; set; }
        public Guid FamilyDB { get; set; }
        public string ContentHash { get; set; }
        public string Content { get; set; }
        public int Status { get; set; }
        public bool Synchronization { get; set; }
    }
}
