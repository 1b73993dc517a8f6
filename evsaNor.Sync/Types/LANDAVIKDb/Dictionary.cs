/*
 * Wire form of a grouped dictionary entry with its Value text, Order, nullable BackColor and
 * ForeColor, and the Deflaut byte.
 */
using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Dictionary entry (twin of DictionaryEntity).</summary>
    public class Dictionary : NamedGroupedBaseItem
    {
        public bool Active { get; set; }
        public int? BackColor { get; set; }
        public int? ForeColor { get; set; }
        public byte Deflaut { get; set; }
        public string Description { get; set; }
        public int Order { get; set; }
        public string Value { get; set; }
    }
}
