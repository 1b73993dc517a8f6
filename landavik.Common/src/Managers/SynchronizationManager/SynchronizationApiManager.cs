/*
 * Implements the synchronization base manager's hooks as web API calls, all made through one
 * WebApiManager instance. These cover the start handshake, fetching data, pushing data followed by
 * documents, and document content transfer. Pushing runs in the background and reports its result
 * only through the shared synchronizationStatus field and the sAsyncErr message.
 * GetSynchronizationStatus reads those. Errors are handled in three ways: the start step throws
 * typed exceptions, the push step turns failures into a Warning status, and the document calls log
 * failures and return a default value.
 */
using landavik.Common.Exceptions;
using landavik.Common.Logging;
using landavik.Common.Managers.BaseManagers;
using evsaNor.Repository;
using evsaNor.Repository.Repositories;
using evsaNor.Sync;
using evsaNor.Sync.Types;
using evsaNor.Sync.Types.LANDAVIKDb;
using System;
using System.Threading.Tasks;
using evsaNor.Sync.ConstantValues;

namespace landavik.Common.Managers.SynchronizationManager
{
    public class SynchronizationApiManager : SynchronizationBaseManager
    {
        /// <summary>
        /// One client serves every call, so the ErrorCode and ErrorMessage read after a failed
        /// request describe the most recent request made on it.
        /// </summary>
        readonly WebApiManager apiManager;

        public SynchronizationApiManager(bool doInBackground = false)
            : base(doInBackground)
        {
            apiManager = new WebApiManager();
        }

        protected override async Task MakeInitialization()
        {
            var initData = GetInitData();
            // If the start request fails, the error code picks the exception. A version mismatch
            // becomes SynchronizationVerException, a currency status becomes
            // SynchronizationPrimaryCurrencyException, and anything else becomes a plain Exception
            // carrying the server message.
            if (!await apiManager.PostDataToApi("SyncStart", initData))
            {
                if (apiManager.ErrorCode == LANDAVIKApplicationError.SyncObjectsVersionException)
                {
                    throw new SynchronizationVerException();
                }

                if (apiManager.ErrorCode == LANDAVIKApplicationError.LANDAVIKApp_Status_Synchro_Currency)
                {
                    throw new SynchronizationPrimaryCurrencyException();
                }

                throw new Exception(apiManager.ErrorMessage);
            }
        }

        protected override async Task<SyncStatus> GetSynchronizationStatus()
        {
            // Only returns the field. While a push is running in the background this reads
            // DataSending until the background task stores the final status.
            return await Task.Run(() => { return synchronizationStatus; });
        }

        protected override void PushDataToSynchronization(SyncObjectContainer container)
        {
            // Set before the background task starts, so a status poll made right after this call
            // sees DataSending rather than the previous status.
            base.synchronizationStatus = SyncStatus.DataSending;

            // Fire-and-forget: the method returns before anything is sent. Callers learn the
            // outcome only from synchronizationStatus and sAsyncErr.
            Task.Run(async () =>
            {
                try
                {
                    _synchPage?.StartProgress(0, 100, 1, 0);

                    // Failures here come through .Result wrapped in an AggregateException, so they
                    // reach the general catch and set the failed-send-data message, not the
                    // document one.
                    var status = PushDataToSynchronizationApi(container).Result;

                    // Documents are pushed only when the data push ended as Processed or
                    // DataSending. Any other returned status is stored as it is, and the document
                    // step is skipped.
                    if ((status == SyncStatus.Processed) || (status == SyncStatus.DataSending))
                    {
                        status = await SynchPushDocuments(container);
                    }

                    synchronizationStatus = status;
                }
                catch (UnableToSendDocumentToSynchronizationException)
                {
                    // The document step is awaited rather than read through .Result, so an
                    // UnableToSendDocumentToSynchronizationException arrives unwrapped and matches
                    // this catch.
                    synchronizationStatus = SyncStatus.Warning;
                    sAsyncErr = GlobalResource.Sync_Error_SendDoc;
                }
                catch (Exception)
                {
                    synchronizationStatus = SyncStatus.Warning;
                    sAsyncErr = GlobalResource.Sync_Error_FailedSendData;
                }
                finally
                {
                    // Runs on success and on both catch paths, so the progress shown after
                    // StartProgress is always closed. The null-conditional skips it when no page
                    // is attached.
                    _synchPage?.EndProgress();
                }
            });
        }

        protected override async Task<SyncObjectContainer> GetDataFromSynchronizationBase(SyncGetData syncData)
        {
            SyncObjectContainer container;
            try
            {
                // Any failure, including a timeout or a deserialization error, is replaced by
                // UnableToGetDataToSynchronizationException, and the original exception is not
                // kept.
                container = await apiManager.PostDataLongTime<SyncObjectContainer>("SyncGetData", syncData, _synchPage?.backgroundInfo, 200);
            }
            catch (Exception)
            {
                throw new UnableToGetDataToSynchronizationException();
            }

            return container;
        }

        public async Task<SyncStatus> PushDataToSynchronizationApi(SyncObjectContainer container)
        {
            SyncStatus status;
            try
            {
                status = await apiManager.PostDataLongTime<SyncStatus>("SyncPushData", container, _synchPage?.backgroundInfo, 200);

                // Warning counts as failure. NotExecuted counts as failure only if the request
                // itself failed; with a successful request it is returned as a normal status. The
                // throw is caught just below and rethrown as the same exception type.
                if ((status == SyncStatus.Warning) || ((status == SyncStatus.NotExecuted) && !apiManager.IsRequestSuccess))
                {
                    throw new UnableToSendDataToSynchronizationException();
                }
            }
            catch (Exception)
            {
                throw new UnableToSendDataToSynchronizationException();
            }

            return status;
        }

        protected override async Task<string> GetDocContent(DocumentContent doc)
        {
            string ret = string.Empty;

            try
            {
                // On failure this logs and returns an empty string, so callers cannot tell missing
                // content from an empty document.
                ret = await apiManager.PostDataLongTime<string>("GetDocContent", doc, _synchPage?.backgroundInfo, 360);
            }
            catch (Exception ex)
            {
                LogErrorManager.LogError(ex, "SynchornizationExternalApiRepository", "GetDocContent");
            }

            return ret;
        }

        protected override async Task<DocumentContentList> CheckDocumentsToCopy(DocumentContentList list)
        {
            DocumentContentList ret = null;

            try
            {
                // Uses the plain post rather than the long-running one. On failure it returns
                // null, which callers must check before using the list.
                ret = await apiManager.PostDataToApi<DocumentContentList>("CheckDocumentsToCopy", list);
            }
            catch (Exception ex)
            {
                LogErrorManager.LogError(ex, "SynchornizationExternalApiRepository", "CheckDocumentsToCopy");
            }

            return ret;
        }

        protected override async Task<bool> UpdateDocContent(DocumentContent doc)
        {
            bool ret = false;

            try
            {
                // Returns false both when the server reports false and when the call throws, and
                // only the throwing case is logged.
                ret = await apiManager.PostDataLongTime<bool>("UpdateDocContent", doc, _synchPage?.backgroundInfo, 360);
            }
            catch (Exception ex)
            {
                LogErrorManager.LogError(ex, "SynchornizationExternalApiRepository", "UpdateDocContent");
            }

            return ret;
        }


    }
}
