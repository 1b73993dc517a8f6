namespace landavik.Common.Services
{
    /// <summary>
    /// Analytics events (landavik.Mobile.Android registers the Firebase implementation).
    /// </summary>
    public interface IFirebaseAnalyticsService
    {
        void LogEvent(string eventName);
    }
}
