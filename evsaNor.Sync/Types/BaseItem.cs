using System;

namespace evsaNor.Sync.Types
{
    /// <summary>
    /// Fields every synchronized record carries: key, audit stamps, family database and the
    /// deleted flag that stands for the local ObjectState on the wire.
    /// </summary>
    public class BaseItem
    {
        public Guid Id { get; set; }
        public DateTime Created { get; set; }
        public string CreatedBy { get; set; }
        public DateTime Updated { get; set; }
        /// <summary>
        /// "System" marks a built-in record; "SystemUsed" one that has children (see Fill).
        /// </summary>
        public string UpdatedBy { get; set; }
        public Guid FamilyDB { get; set; }
        public bool RecordDeleted { get; set; }

        public BaseItem()
        {
        }
    }

    /// <summary>
    /// A record with a name, matched by name when the id is unknown on the other side.
    /// </summary>
    public class NamedBaseItem : BaseItem
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A named record inside a parent group, matched by group and name when the id is unknown.
    /// </summary>
    public class NamedGroupedBaseItem : NamedBaseItem
    {
        public evsaNor.Sync.Types.LANDAVIKDb.ForeignKeyInfo ParentGroup { get; set; }
    }
}
