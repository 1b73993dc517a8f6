/*
 * Platform contract for refreshing the notification registration of the user with the given id.
 */
using System;
namespace landavik.Common.Services
{
    public interface INotificationHubService
    {
        void RefreshRegistration(Guid userId);
    }
}
