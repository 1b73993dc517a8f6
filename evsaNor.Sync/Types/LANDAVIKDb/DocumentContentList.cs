using System;
using System.Collections.Generic;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>The documents of a family database whose files the two sides compare.</summary>
    public class DocumentContentList
    {
        public Guid FamilyDB { get; set; }
        public List<DocumentContent> ListDoc { get; set; }
    }
}
