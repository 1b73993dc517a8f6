/*
 * Holds a named asset record with an active flag, a description and a non-nullable decimal value;
 * it is applied after MarkerElems and before Projects.
 */
using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Asset (twin of WealthEntity).</summary>
    public class Wealth : NamedBaseItem
    {
        public bool Active { get; set; }
        public string Description { get; set; }
        public decimal Value { get; set; }
    }
}
