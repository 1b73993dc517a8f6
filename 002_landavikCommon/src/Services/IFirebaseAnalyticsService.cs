namespace landavik.Common.Services
{
    /// <summary>
    /// Analytics events (004 registers the Firebase implementation).
    /// </summary>
    public interface IFirebaseAnalyticsService
    {
        void LogEvent(string eventName);
    }
}
