using System;

namespace evsaNor.Sync.Types
{
    /// <summary>
    /// A family database the logged-in user may open (api/GetMyFamilyDbsMobile).
    /// </summary>
    public class UserFamilyDb
    {
        public Guid FamilyDb { get; set; }
        public string FamilyDbName { get; set; }
        public bool LastUsed { get; set; }
        public Guid UserId { get; set; }
    }
}
