/*
 * Carries the family database id and name, its primary currency and an integer SynchVer.
 */
using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Opens a synchronization run (api/SyncStart, desktop StartSync).</summary>
    public class SyncInitData
    {
        public int SynchVer { get; set; }
        public Guid FamilyDb { get; set; }
        public string DatabaseName { get; set; }
        public string PrimaryCurrency { get; set; }
    }
}
