/*
 * Wire form of a tag; each of its elements is a MarkerElem that names the tag as its ParentGroup.
 */
using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Tag (twin of MarkerEntity).</summary>
    public class Marker : NamedBaseItem
    {
        public bool Active { get; set; }
        public string Description { get; set; }
    }
}
