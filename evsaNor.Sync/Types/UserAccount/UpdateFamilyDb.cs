using System;

namespace evsaNor.Sync.Types.UserAccount
{
    /// <summary>
    /// Tells the server which device uses which family database (api/UpdateFamilyDb).
    /// </summary>
    public class UpdateFamilyDb
    {
        public string typDevice { get; set; }
        public string idDevice { get; set; }
        public Guid idDB { get; set; }
        public string sDBName { get; set; }
    }
}
