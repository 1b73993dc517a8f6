/*
 * Holds one user record of a family database, named through NamedBaseItem. OrderedSyncService
 * reads and applies these records first, ahead of every other record kind.
 */
using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>User of the family database (twin of UserEntity).</summary>
    public class UserDb : NamedBaseItem
    {
        public bool Active { get; set; }
        public bool Internal { get; set; }
        public bool License { get; set; }
        public bool Start { get; set; }
        public string Description { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string SurName { get; set; }
    }
}
