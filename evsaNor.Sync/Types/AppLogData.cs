using System;

namespace evsaNor.Sync.Types
{
    /// <summary>
    /// One application log entry sent to api/mobileapplogs.
    /// </summary>
    public class AppLogData
    {
        public DateTime Date { get; set; }
        public string LogContent { get; set; }
        public string LogDevice { get; set; }
        public Guid LogUser { get; set; }
        public Guid LogDb { get; set; }
    }
}
