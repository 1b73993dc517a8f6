using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Tag element (twin of MarkerElemEntity); ParentGroup is its tag.</summary>
    public class MarkerElem : NamedGroupedBaseItem
    {
        public bool Active { get; set; }
    }
}
