using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Asks for the records changed since lastSyncDate.</summary>
    public class SyncGetData
    {
        public Guid FamilyDb { get; set; }
        public DateTime lastSyncDate { get; set; }
    }
}
