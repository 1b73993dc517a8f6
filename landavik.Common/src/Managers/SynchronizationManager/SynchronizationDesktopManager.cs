/*
 * Runs synchronization against a desktop service found on the local network. MakeInitialization
 * finds the PC's address by broadcast for the current user, opens an HTTP channel to it and starts
 * the session, turning known result codes into typed exceptions. After that, the base class's
 * overrides for pushing data, polling status, pulling data and moving documents all call the same
 * channel field, so initialization must succeed first. Pushing data runs in the background and
 * reports its outcome only through synchronizationStatus and sAsyncErr.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;

using evsaNor.Sync.Communication;
using evsaNor.Sync.Types;
using evsaNor.Sync.Types.LANDAVIKDb;
using evsaNor.Sync;
using evsaNor.Sync.ConstantValues;

using landavik.Common.Logging;
using landavik.Common.Exceptions;
using landavik.Common.Services;
using landavik.Common.Managers.DataManagers;

namespace landavik.Common.Managers.SynchronizationManager
{
    public class SynchronizationDesktopManager : SynchronizationBaseManager
    {
        #region Variable

        /// <summary>
        /// Set by MakeInitialization and shared by every later call.
        /// </summary>
        ICommunicationService chanel;

        #endregion

        #region Builder

        public SynchronizationDesktopManager() : base(false)
        {
        }

        #endregion

        #region Create Chanel

        protected ICommunicationService CreateChannel(string sourceAddress)
        {
            EndpointAddress endpointAddress = GetAddress(sourceAddress);
            return new landavik.Common.Services.LANDAVIKCommunicationService(GetBinding(), endpointAddress);
        }

        #endregion

        #region Method Override

        /// <summary>
        /// The progress dialog's cancel button sets bCanceled, and the broadcast search polls that
        /// flag through the lambda. A reply of "BadUser" is treated the same as no address. A
        /// cancel wins over a connection failure because it is checked first.
        /// </summary>
        protected override async Task MakeInitialization()
        {

            bool bCanceled = false;

            string sourceAddress = string.Empty;

            if (!GetSynchronizationInProgress())
            {
                _synchPage.ShowProgressDialog(evsaNor.Sync.GlobalResource.Sync_SearchingFin4Family, string.Empty, evsaNor.Sync.GlobalResource.Cancel, () => { bCanceled = true; });
            }

            await Task.Run(async () =>
            {
                sourceAddress = await AFContainer.BroadcastService.GetPcAdressByBroadcast(paramManager.CurrentUserId, () => bCanceled);
                if (!string.IsNullOrEmpty(sourceAddress) && sourceAddress != "BadUser")
                {
                    chanel = CreateChannel(sourceAddress);
                }
    
            });

            if (bCanceled)
                throw new SynchronizationCanceledException();

            if (chanel == null)
                throw new UnableToMakeConnectionException(sourceAddress);

            var data = GetInitData();
            // The start call runs on the thread pool and is waited on synchronously. Its integer
            // result is checked against the two application error codes below, and any other value
            // lets initialization finish.
            var t = Task.Run(() => chanel.StartSync(data));

            t.Wait();

            if (t.Result == (int)LANDAVIKApplicationError.SyncObjectsVersionException)
            {
                throw new SynchronizationVerException();
            }

            if (t.Result == (int)LANDAVIKApplicationError.LANDAVIKApp_Status_Synchro_Currency)
            {
                throw new SynchronizationPrimaryCurrencyException();
            }
        }

        /// <summary>
        /// Three-hour send, receive and close timeouts allow long transfers over a single
        /// connection.
        /// </summary>
        public BasicHttpBinding GetBinding()
        {
            BasicHttpBinding basicHttpBinding = new BasicHttpBinding();
            basicHttpBinding.SendTimeout = TimeSpan.FromHours(3);
            basicHttpBinding.CloseTimeout = TimeSpan.FromHours(3);
            basicHttpBinding.ReceiveTimeout = TimeSpan.FromHours(3);
            return basicHttpBinding;
        }

        public EndpointAddress GetAddress(string sourceAddress)
        {
            return new EndpointAddress(string.Format("http://{0}:{1}/LANDAVIKService/", sourceAddress, 8767));
        }

        /// <summary>
        /// Fire-and-forget: errors while ending the session are swallowed so closing never throws.
        /// </summary>
        protected override void EndSynch()
        {
            Task.Run(() =>
            {
                try
                {
                    chanel.EndSync();
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// Once the local status is Failed, the service is not asked again. Otherwise only a remote
        /// Succes or Failed replaces the local status, and any other remote state returns the local
        /// value. A call error is logged and turned into UnableToGetSynchronizationStatusException.
        /// </summary>
        protected override async Task<SyncStatus> GetSynchronizationStatus()
        {
            SyncStatus state = synchronizationStatus;

            if (synchronizationStatus != SyncStatus.Failed)
            {
                return await Task.Run(() =>
                {
                    try
                    {
                        SyncStatus stat = chanel.GetSyncStatus();
                        if (stat == SyncStatus.Succes || stat == SyncStatus.Failed) state = stat;
                        return state;

                    }
                    catch (Exception ex)
                    {
                        LogErrorManager.LogError(ex, "MobileAppDesktopSynchronizationManager", "GetSynchronizationStatus");
                        throw new UnableToGetSynchronizationStatusException();
                    }
                }).ConfigureAwait(false);

            }

            return state;
        }

        /// <summary>
        /// The background task is not awaited, so the outer catch only sees failures to start it.
        /// Push and document errors inside the task set the status to Failed and store a message in
        /// sAsyncErr.
        /// </summary>
        protected override void PushDataToSynchronization(SyncObjectContainer container)
        {
            synchronizationStatus = SyncStatus.SynchInProgres;
            try
            {
                Task.Run(async () =>
                {
                    try
                    {
                        chanel.PushData(container);
                        SyncStatus st = await GetSynchronizationStatus();
                        // Documents are sent only while the service reports the session still in
                        // progress or a failed document.
                        if (st == SyncStatus.SynchInProgres || st == SyncStatus.DocumentFailed)
                        {
                            st = await SynchPushDocuments(container);
                            synchronizationStatus = st;
                        }

                    }
                    catch (UnableToSendDocumentToSynchronizationException)
                    {
                        this.synchronizationStatus = SyncStatus.Failed;
                        sAsyncErr = evsaNor.Sync.GlobalResource.Sync_Error_SendDoc;
                    }
                    catch(Exception)
                    {
                        this.synchronizationStatus = SyncStatus.Failed;
                        sAsyncErr = evsaNor.Sync.GlobalResource.Sync_Error_FailedSendData;
                    }
                });
            }
            catch (Exception ex)
            {
                synchronizationStatus = SyncStatus.Failed;
                LogErrorManager.LogError(ex, "MobileAppDesktopSynchronizationManager", "PushDataToSynchronization");
                throw new UnableToSendDataToSynchronizationException();
            }
        }

        /// <summary>
        /// Any channel error turns into UnableToGetDataToSynchronizationException, and the original
        /// exception is dropped.
        /// </summary>
        protected override async Task<SyncObjectContainer> GetDataFromSynchronizationBase(SyncGetData syncData)
        {
            SyncObjectContainer container = null;

            await Task.Run(() =>
            {
                try
                {
                    container = chanel.GetData(syncData);
                }
                catch (Exception)
                {
                    throw new UnableToGetDataToSynchronizationException();
                }
            });

            return container;
        }

        /// <summary>
        /// Errors are logged and give a null result instead of an exception.
        /// </summary>
        protected async override Task<DocumentContentList> CheckDocumentsToCopy(DocumentContentList list)
        {
            DocumentContentList ret = null;

            await Task.Run(() =>
            {
                try
                {
                    ret = chanel.CheckDocumentsToCopy(list);
                }
                catch (Exception ex)
                {
                    LogErrorManager.LogError(ex, nameof(SynchronizationDesktopManager), "CheckDocumentsToCopy");
                }
            });

            return ret;
        }

        protected async override Task<bool> UpdateDocContent(DocumentContent doc)
        {
            bool ret = false;

            // Up to four attempts (i from 0 to 3), stopping at the first true. Exceptions count as
            // failed attempts.
            for (int i = 0; !ret && i <= 3; i++)
            {
                await Task.Run(() =>
                {
                    try
                    {
                        ret = chanel.UpdateDocContent(doc);
                    }
                    catch (Exception) { }

                });
            }
            return ret;
        }

        protected async override Task<string> GetDocContent(DocumentContent doc)
        {
            string ret = string.Empty;

            // Retries up to four times until the content is not empty. After four failures it
            // returns an empty string.
            for (int i = 0; string.IsNullOrEmpty(ret) && i <= 3; i++)
            {
                await Task.Run(() =>
                {
                    try
                    {
                        ret = chanel.GetDocContent(doc);
                    }
                    catch (Exception) { }

                });
            }
            return ret;
        }

        #endregion
    }
}
