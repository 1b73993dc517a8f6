using System;

namespace evsaNor.Sync.Types.UserAccount
{
    /// <summary>
    /// Registers a device for a trial (api/RegisterDevice).
    /// </summary>
    public class TrialDeviceToRegistry
    {
        public string DevType { get; set; }
        public string idDevice { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
