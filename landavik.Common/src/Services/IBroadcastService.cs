/*
 * Declares an asynchronous lookup that returns a string address for a user id, taking a Func<bool>
 * the caller supplies to report cancellation.
 */
using System;
using System.Threading.Tasks;

namespace landavik.Common.Services
{
    public interface IBroadcastService
    {
        Task<string> GetPcAdressByBroadcast(Guid currUserId, Func<bool> fCheckCancel);
    }
}
