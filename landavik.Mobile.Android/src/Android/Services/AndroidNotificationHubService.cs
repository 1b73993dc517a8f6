/*
 * Android implementation of the notification hub service. RefreshRegistration returns without
 * using the given user id.
 */
using System;

namespace landavik.Mobile.Android.Services
{
    public class AndroidNotificationHubService : landavik.Common.Services.INotificationHubService
    {
        public void RefreshRegistration(Guid userId)
        {
        }
    }
}
