/*
 * Connects the synchronization flow to the local SQLite store. GetData builds a container of local
 * changes since a given date under the repository's shared lock, and SaveData applies a received
 * container and then recalculates account balances. Both run on thread-pool tasks and log any
 * error before rethrowing it.
 */
using System;
using System.Threading.Tasks;
using SQLite;
using landavik.Common.Logging;
using Xamarin.Forms.Internals;

using evsaNor.Sync;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Sync.Types;
using evsaNor.Repository.Repositories.AccountRepository;
using landavik.Common.Managers.DataManagers;
using evsaNor.Repository.Types;

namespace landavik.Common.Managers.SynchronizationManager
{
    public class SynchronizationDataManager: SQLiteBaseRepository
    {

        #region InitialMethods
        public SynchronizationDataManager()
        {
        }

        #endregion InitialMethods

        #region DoNotToch
        #region GetData
        /// <summary>
        /// On an empty local database nothing is filled, and the container is marked Ok directly.
        /// Errors are logged and rethrown to the awaiting caller.
        /// </summary>
        public Task<SyncObjectContainer> GetData(FamilyDbInfo currentUserFamilyDb, DateTime dateOfLastSynchronization)
        {
            return Task.Run(() =>
            {
                try
                {
                    // Holding the shared database lock keeps this read from overlapping other
                    // repository work that uses the same lock.
                    lock (_dbLock)
                    {
                        var syncro = new MobileOrderedSyncService();
                        var devInfo = AFContainer.DeviceService;
                        var dados = syncro.CreateContainer(dateOfLastSynchronization, currentUserFamilyDb.Id, currentUserFamilyDb.Name, devInfo.GetDevName());
                        

                        if (!AFContainer.DataBaseManager.IsEmptyDb())
                            syncro.FillContainer();
                        else
                            dados.Status = SyncStatus.Ok;

                        return dados;
                    }
                }
                catch (Exception ex)
                {
                    LogErrorManager.LogError(ex, "SynchronizationSqlLiteRepository", nameof(GetData));
                    throw ex;
                }
            });
        }
        #endregion GetData

        #region SaveData
        /// <summary>
        /// Returns false only for a null container. Any failure in the transaction comes back as an
        /// exception with the save-data message rather than as false.
        /// </summary>
        public async Task<Boolean> SaveData(SyncObjectContainer dataToSynchronize)
        {
            return await Task.Run(() =>
            {
                try
                {
                    if (dataToSynchronize == null)
                        return false;

                    // Sync rows and the account balance recalculation run in one transaction with
                    // a one-minute busy timeout. Errors inside are rolled back, logged and
                    // rethrown, so the method reports the save error.
                    Connection.RunInTransactionAsync(cn =>
                    {
                        try
                        {
                            cn.BusyTimeout = new TimeSpan(0, 1, 0);
                            var syncServ = new MobileOrderedSyncService(cn, dataToSynchronize);
                            syncServ.RunSyncMobile();

                            var accountRepository = new AccountSqlLiteRepository();
                            // The balance update works on the sync connection and joins the
                            // transaction already open there, so rows and balances commit or roll
                            // back together.
                            accountRepository.SetSyncMode(cn);
                            accountRepository.UpdateAccountBalance(externalTransaction: true);
                        }
                        catch (Exception ex)
                        {
                            cn.Rollback();
                            LogErrorManager.LogError(ex.ToString());
                            throw;
                        }

                    }).Wait();

                    return true;
                }
                catch (Exception ex)
                {
                    Task.Delay(500).Wait();
                    LogErrorManager.LogError(ex, "SynchronizationSqlLiteRepository", nameof(SaveData));
                    throw new Exception(GlobalResource.Sync_Error_SaveData);
                }
            });
        }
        #endregion SaveData

        #endregion DoNotToch
    }
}
