/*
 * Runs one synchronization round for the current family database. It checks the login and, unless
 * running in background, shows a modal progress page. It then sets the in-progress flag in the
 * parameter store, gathers local changes, hands them to a subclass to push, and polls the subclass
 * for status every 500 ms until the status leaves SendToSync. On Ok it pulls server changes,
 * downloads document files that differ locally, saves the rows through SynchronizationDataManager,
 * and records this round's start time as the new last-sync date. SynchronizeData maps each typed
 * exception to a user message, and subclasses supply the transport through the abstract members.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using evsaNor.Sync.Types.LANDAVIKDb;
using landavik.Common.Logging;
using landavik.Common.Exceptions;
using landavik.Common.Resources;
using landavik.Common.Views;
using Xamarin.Forms;
using evsaNor.Sync;
using landavik.Common.Services;
using evsaNor.Repository.Repositories;
using ParamRepository = evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Sync.Types;
using evsaNor.Repository.Types;
using evsaNor.Core.Types;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Managers.PictureManager;

namespace landavik.Common.Managers.SynchronizationManager
{
    /// <summary>
    /// The subclass's runtime type selects behaviour here. SynchronizationApiManager reads and
    /// writes its own date parameters, and SynchronizationDesktopManager is treated as
    /// asynchronous.
    /// </summary>
    public abstract class SynchronizationBaseManager
    {
        protected evsaNor.Sync.Types.SyncStatus synchronizationStatus;
        /// <summary>
        /// When true, no page, dialog or popup is used. GoToBackground can switch it to true
        /// part-way through a round, after which every later UI step is skipped.
        /// </summary>
        protected bool DoInBackground;

        /// <summary>
        /// Stays null when the round starts in background. Calls made where the page may be absent
        /// use the null-conditional operator; the others sit behind a !DoInBackground check.
        /// </summary>
        protected landavik.Common.Views.SynchPage _synchPage;

        protected SynchronizationDataManager synchronizationDataManager;
        protected IParamManager paramManager;
        protected IPictureManager pictureManager;
        /// <summary>
        /// True only when a page exists and the user pressed one of its cancel buttons. With no
        /// page this is always false, and a round can then be stopped only by clearing the
        /// in-progress flag, which the polling loop turns into Cancaled.
        /// </summary>
        protected bool CanceledByMe { get { return _synchPage != null && _synchPage.IsCanceled; } }
        /// <summary>
        /// If this holds text, the general catch in SynchronizeData shows it instead of the
        /// exception's own message.
        /// </summary>
        protected string sAsyncErr = string.Empty;

        public SynchronizationBaseManager(bool doInBackground = false)
        {
            DoInBackground = doInBackground;
            paramManager = AFContainer.ParamManager;
            pictureManager = AFContainer.PictureManager;
            synchronizationDataManager = new SynchronizationDataManager();
        }

        /// <summary>
        /// With no current family database, FamilyDb becomes Guid.Empty and DatabaseName becomes
        /// null. An empty local database sends an empty PrimaryCurrency instead of reading the
        /// stored parameter.
        /// </summary>
        protected SyncInitData GetInitData()
        {
            FamilyDbInfo db = paramManager.GetCurrentFamilyDb();
            var InitData = new SyncInitData()
            {
                SynchVer = 11,
                FamilyDb = (db == null) ? Guid.Empty : db.Id,
                DatabaseName = db?.Name,
            };

            if (AFContainer.DataBaseManager.IsEmptyDb())
                InitData.PrimaryCurrency = string.Empty;
            else
                InitData.PrimaryCurrency = paramManager.GetParamString(evsaNor.Repository.Repositories.ParamRepository.eParam.PrimaryCurrency);
            
            return InitData;
        }

        #region MethodsForSynchronization
        /// <summary>
        /// Returns false when nobody is logged in or when any exception was caught and reported.
        /// Returns true when the try block runs to its end, including the already-running case and
        /// a round whose status ProcessStatus did not accept.
        /// </summary>
        public async Task<bool> SynchronizeData()
        {
            bool ret = false;
            if (!paramManager.IsActiveLogin())
            {
                // In background mode the not-logged-in case is silent.
                if (!DoInBackground)
                    await AFContainer.PopupService.ShowInformation(GlobalResource.Sync_Name, GlobalResource.Sync_NotAvailableUnlogged, CommonResources.Close);
                return ret;
            }

            try
            {
                if (!DoInBackground)
                {
                    // The modal page is pushed first because every later dialog and progress call
                    // in foreground mode is made on it.
                    _synchPage = new SynchPage();
                    await Application.Current.MainPage.Navigation.PushModalAsync(_synchPage);
                }

                bool succeeded = false;
                //----------------------------------------------------
                //Empezando sincronizacion a nivel de base de datos
                //----------------------------------------------------
                if (GetSynchronizationInProgress())
                {
                    if (!DoInBackground)
                    {
                        await _synchPage.ShowDialog(GlobalResource.Sync_AlreadyRunning, String.Empty, CommonResources.Close, null, GlobalResource.Sync_Cancel, () => { SetSynchronizationInProgress(false); });
                        await _synchPage.Navigation.PopModalAsync();
                    }
                }
                else
                {
                    //----------------------------------------------------
                    //Marcando estatus de syncro en progreso
                    //----------------------------------------------------
                    SyncStatus status = SyncStatus.Failed;

                    if (!DoInBackground)
                        _synchPage.ShowProgressDialog(GlobalResource.Sync_Initialization, string.Empty, GlobalResource.Cancel, () => { _synchPage?.SetCanceled(); });
                    // Subclass preparation runs before the flag is set. If it throws, the catch
                    // blocks still call CloseSynchronization, which clears the flag.
                    await MakeInitialization();             //Hacemos cosas previas de cada manger de Sincronizado
                    SetSynchronizationInProgress(true);     //Marca de inicio de sincronizacion
                    CheckIfSynchronizationCanceled();

                    //----------------------------------------------------
                    //Marcando estatus de enviando datos
                    //----------------------------------------------------
                    if (!DoInBackground)
                        _synchPage.ShowProgressDialog(GlobalResource.Sync_SendingData, string.Empty, CommonResources.Close, () => { GoToBackground(); });
                    // From here the status stays SendToSync, which is the condition that keeps the
                    // polling loop below running.
                    status = SyncStatus.SendToSync;

                    //----------------------------------------------------
                    //OBTENIENDO DATOS
                    //----------------------------------------------------
                    SetStartSynchronizationDate(DateTime.Now);
                    // Collects local changes made since the stored last-sync date, as a container
                    // for the subclass to push.
                    SyncObjectContainer transactionsToSend = await GetDataForSynchronization();

                    PushDataToSynchronization(transactionsToSend);

                    CheckIfSynchronizationCanceled();

                    //----------------------------------------------------
                    //Marcando estatus de En popceso de sincronizacion
                    //----------------------------------------------------
                    if (!DoInBackground)
                    {
                        String msg = GlobalResource.Sync_InProgress;
                        // The extra line asking the user to confirm on the computer appears only
                        // for the asynchronous (desktop) variant, and only when there is at least
                        // one transaction to send.
                        if (this.CheckIfAsynchronousSynchronization() && transactionsToSend.Transactions != null && transactionsToSend.Transactions.Count > 0)
                            msg = msg + Environment.NewLine + GlobalResource.Sync_ConfirmDataOnComputer;
                        _synchPage.ShowProgressDialog(msg, String.Empty, CommonResources.Close, () => { GoToBackground(); }, GlobalResource.Sync_Cancel, () => { _synchPage?.SetCanceled(); SetSynchronizationInProgress(false); });
                    }

                    //----------------------------------------------------
                    //Ciclo de Intervalo, después de enviar la solicitud de syncro
                    //para revisar el stado de la misma
                    //----------------------------------------------------
                    await Task.Run(async () =>
                    {
                        while (status == SyncStatus.SendToSync)
                        {
                            CheckIfSynchronizationCanceled();

                            await Task.Delay(500);

                            status = await GetSynchronizationStatus();

                            if (status == SyncStatus.SystemError)
                                throw new Exception();
                            else if (!GetSynchronizationInProgress())
                                status = SyncStatus.Cancaled;
                        }
                    });

                    CheckIfSynchronizationCanceled();

                    //----------------------------------------------------
                    //Marcando estatus de Se recibieron los datos
                    //----------------------------------------------------
                    if (!DoInBackground)
                        _synchPage.ShowProgressDialog(GlobalResource.Sync_DownloadingSavingData, string.Empty);

                    // ProcessStatus throws for SystemError and Cancaled. For any status it does
                    // not handle it returns false, which shows the error-end message.
                    succeeded = await ProcessStatus(status);

                    await CloseSynchronization(succeeded ? GlobalResource.Sync_Successfully : GlobalResource.Sync_Error_End);
                }
                ret = true;
            }
            catch (UnableToMakeConnectionException ex)
            {
                // A connection failure whose message is exactly BadUser gets its own message;
                // every other connection failure gets the generic not-connected text.
                await CloseSynchronization((ex.Message == "BadUser") ? GlobalResource.Sync_Error_GarbeLiaFoundWithAnotherUser : GlobalResource.Sync_Error_NotConnect);
            }
            catch (SynchronizationCanceledException)
            {
                await CloseSynchronization(GlobalResource.Sync_Error_Cancel);
            }
            catch (UnableToSendDataToSynchronizationException)
            {
                await CloseSynchronization(GlobalResource.Sync_Error_FailedSendData);
            }
            catch (UnableToGetDataToSynchronizationException)
            {
                await CloseSynchronization(GlobalResource.Sync_Error_RetrieveData);
            }
            catch (UnableToGetDocumentToSynchronizationException)
            {
                await CloseSynchronization(GlobalResource.Sync_Error_DownloadingDoc);
            }
            catch (UnableToGetSynchronizationStatusException)
            {
                await CloseSynchronization(GlobalResource.Sync_Error_SyncStatus);
            }
            catch (LoginFailedException)
            {
                await CloseSynchronization(GlobalResource.Sync_Error_Login);
            }
            catch (Exception ex)
            {
                await CloseSynchronization(string.IsNullOrEmpty(sAsyncErr) ? ex.Message : sAsyncErr);
                // Logged after the user has seen the message, because CloseSynchronization is
                // awaited first.
                LogErrorManager.LogError(ex, "MobileAppBaseSynchronizationManager", "SynchronizeData2");
            }

            return ret;
        }

        #region Métodos de sincronización
        /// <summary>
        /// Procesa el resultado después de esperar un tiempo
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        async Task<bool> ProcessStatus(SyncStatus status)
        {
            // Every handled branch clears the in-progress flag before it returns or throws, so no
            // later step depends on it.
            switch (status)
            {
                case SyncStatus.SystemError:
                    SetSynchronizationInProgress(false);
                    throw new Exception(GlobalResource.Sync_Error);

                case SyncStatus.Ok:
                    bool ok = await ProcessSynchronizationAccepted();
                    SetSynchronizationInProgress(false);
                    return ok;

                case SyncStatus.Cancaled:
                    SetSynchronizationInProgress(false);
                    throw new SynchronizationCanceledException();
            }

            return false;
        }

        /// <summary>
        /// Pulls the server changes made since the last-sync date, then saves them. On Ok it moves
        /// the last-sync date to this round's start time. Getting SendToSync back at this stage
        /// counts as an error rather than a reason to keep waiting.
        /// </summary>
        async Task<bool> ProcessSynchronizationAccepted()
        {

            #region OBTENER DATOS LOCALES
            var lastSynchronizationDate = GetLastSynchronizationDate();     //Obtenemos la última fecha de syncronización q hicimos.
            var currentUserFamilyDbId = paramManager.CurrentFamilyDbId;     //Obtenemos el FamilyDb de nuestra base de datos.
            var serverSynchronizationData = await GetDataFromSynchronization(currentUserFamilyDbId, lastSynchronizationDate);
            #endregion OBTENER DATOS LOCALES

            #region PROCESAR DATAOS

            switch (await ProcessIncomingData(serverSynchronizationData))        //Procesamos el resultado de los datos que obtuvimos.
            {
                case SyncStatus.SendToSync:
                case SyncStatus.SystemError:
                    throw new Exception(GlobalResource.Sync_Error);

                case SyncStatus.Ok:
                    SetLastSynchronizationDate(GetStartSynchronizationDate());

                    return true;

                case SyncStatus.Cancaled:
                    throw new SynchronizationCanceledException();
            }

            return false;

            #endregion PROCESAR DATAOS

        }
        #endregion Métodos de sincronización

        protected async Task<SyncObjectContainer> GetDataForSynchronization()
        {
            return await synchronizationDataManager.GetData(paramManager.GetCurrentFamilyDb(), GetLastSynchronizationDate());
        }

        /// <summary>
        /// Wraps the subclass pull with a 0–100 progress bar that is ended on every path.
        /// Cancellations and document errors pass through unchanged, and any other error becomes
        /// UnableToGetDataToSynchronizationException.
        /// </summary>
        protected async Task<SyncObjectContainer> GetDataFromSynchronization(Guid familyDb, DateTime lastSynchronizationDate)
        {
            var syncData = new SyncGetData()
            {
                FamilyDb = familyDb,
                lastSyncDate = lastSynchronizationDate
            };

            try
            {
                _synchPage?.StartProgress(0, 100, 1);

                var data = await GetDataFromSynchronizationBase(syncData);

                // Documents are fetched only for an Ok reply; ProcessIncomingData handles every
                // other status. A false result from SynchGetDocuments means the user cancelled.
                if (data != null && data.Status == SyncStatus.Ok)
                {
                    if (!await SynchGetDocuments(data.Documents))
                        throw new SynchronizationCanceledException();
                }

                return data;
            }
            catch (SynchronizationCanceledException)
            {
                throw;
            }
            catch (UnableToGetDocumentToSynchronizationException ex)
            {
                LogErrorManager.LogError(ex, "MobileAppApiSynchronizationManager", nameof(GetDataFromSynchronization));
                throw ex;
            }
            catch (Exception ex)
            {
                LogErrorManager.LogError(ex, "MobileAppApiSynchronizationManager", nameof(GetDataFromSynchronization));
                throw new UnableToGetDataToSynchronizationException();
            }
            finally
            {
                _synchPage?.EndProgress();
            }
        }

        protected abstract void PushDataToSynchronization(SyncObjectContainer container);

        protected async Task<SyncStatus> ProcessIncomingData(SyncObjectContainer data)
        {
            // Refuses a null container, or one for a different family database, before anything is
            // written locally.
            if (data == null || data.FAMILY_DB != paramManager.CurrentFamilyDbId)
                throw new Exception(GlobalResource.Sync_Error_InvalidDataReceived);

            var resultStatus = data.Status;

            // Only Ok writes data. The other listed statuses pass through, and any status not
            // listed keeps data.Status unchanged.
            switch (data.Status)
            {
                case SyncStatus.SendToSync:
                    resultStatus = SyncStatus.SendToSync;
                    break;

                case SyncStatus.Ok:
                    if (await synchronizationDataManager.SaveData(data))
                        resultStatus = SyncStatus.Ok;
                    else
                        resultStatus = SyncStatus.SystemError;
                    break;

                case SyncStatus.SystemError:
                    resultStatus = SyncStatus.SystemError;
                    break;

                case SyncStatus.Cancaled:
                    resultStatus = SyncStatus.Cancaled;
                    break;
            }

            return resultStatus;
        }

        protected abstract Task<SyncObjectContainer> GetDataFromSynchronizationBase(SyncGetData syncData);

        /// <summary>
        /// Closes the modal page but does not stop the round. After this, later UI steps are
        /// skipped and CloseSynchronization shows no message.
        /// </summary>
        private void GoToBackground()
        {
            if (!DoInBackground)
            {
                DoInBackground = true;
                _synchPage.Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Clears the flag, lets the subclass tidy up through EndSynch, then shows the message
        /// unless the user cancelled, and closes the page.
        /// </summary>
        private async Task CloseSynchronization(string message)
        {
            await Task.Run(() => SetSynchronizationInProgress(false));
            EndSynch();

            if (!DoInBackground)
            {
                // A user who cancelled is not shown the cancellation message.
                if (!CanceledByMe)
                    await _synchPage.ShowDialog(message);
                await _synchPage.Navigation.PopModalAsync();
            }
        }

        protected void CheckIfSynchronizationCanceled()
        {
            if (CanceledByMe)
                throw new SynchronizationCanceledException();
        }

        protected bool GetSynchronizationInProgress()
        {
            return paramManager.GetParamBool(ParamRepository.eParam.Synchronization_InProgress);
        }

        void SetSynchronizationInProgress(bool inProgress)
        {
            paramManager.SetParamBool(ParamRepository.eParam.Synchronization_InProgress, inProgress);
        }

        /// <summary>
        /// The Api subclass keeps its own last-sync and start parameters, so it and the other
        /// managers each track a separate window of changes.
        /// </summary>
        protected DateTime GetLastSynchronizationDate()
        {
            if (this is SynchronizationApiManager)
                return paramManager.GetParamDateTime(ParamRepository.eParam.SynchronizationApi_Last);
            else
                return paramManager.GetParamDateTime(ParamRepository.eParam.Synchronization_Last);
        }

        protected void SetLastSynchronizationDate(DateTime date)
        {
            if (this is SynchronizationApiManager)
                paramManager.SetParamDateTime(ParamRepository.eParam.SynchronizationApi_Last, date);
            else
                paramManager.SetParamDateTime(ParamRepository.eParam.Synchronization_Last, date);
        }

        protected DateTime GetStartSynchronizationDate()
        {
            if (this is SynchronizationApiManager)
                return paramManager.GetParamDateTime(ParamRepository.eParam.SynchronizationApi_Start);
            else
                return paramManager.GetParamDateTime(ParamRepository.eParam.Synchronization_Start);
        }


        protected void SetStartSynchronizationDate(DateTime date)
        {
            if (this is SynchronizationApiManager)
                paramManager.SetParamDateTime(ParamRepository.eParam.SynchronizationApi_Start, date);
            else
                paramManager.SetParamDateTime(ParamRepository.eParam.Synchronization_Start, date);
        }


        protected abstract Task<SyncStatus> GetSynchronizationStatus();
        #endregion MethodsForSynchronization

        #region MethodsForDocumentSynchronization
        /// <summary>
        /// Sets a hash on each live document that has a transaction and a name; all others get an
        /// empty hash. It then asks the subclass which documents need copying and uploads each one
        /// the subclass marks with Status 1 and a non-empty hash. Returns Cancaled as soon as a
        /// cancel is seen, and throws when an upload fails and the user did not cancel.
        /// </summary>
        public async Task<SyncStatus> SynchPushDocuments(SyncObjectContainer container)
        {
            var ret = SyncStatus.Ok;
            if (container.Documents == null || container.Documents.Count == 0)
                return ret;

            foreach (Document doc in container.Documents)
            {
                if (doc.TransactionId != null && !String.IsNullOrEmpty(doc.Name) && !doc.RecordDeleted)
                    doc.ContentHash = pictureManager.GetFileHash(doc.TransactionId.ToString(), doc.Name);
                else
                    doc.ContentHash = String.Empty;
                if (CanceledByMe)
                    return SyncStatus.Cancaled;
            }

            var lDoc = new DocumentContentList()
            {
                FamilyDB = container.FAMILY_DB,
                ListDoc = container.Documents.Select(s => DocumentMapping(s)).ToList()
            };

            lDoc = await CheckDocumentsToCopy(lDoc);
            // A null reply from the subclass is treated as a send error.
            if (lDoc == null)
                throw new Exception(GlobalResource.Sync_Error_SendDoc);

            var cont = 0;
            // The number of uploads the loop below will perform; the progress text uses it as the
            // total.
            var count = lDoc.ListDoc.Where(x => x.TransactionId != null && x.Status == 1 && !String.IsNullOrEmpty(x.ContentHash)).Count();

            if (!DoInBackground)
                _synchPage.ShowProgressDialog(String.Format(GlobalResource.Sync_SendingDoc, cont, count), string.Empty, CommonResources.Close, () => { GoToBackground(); }, GlobalResource.Sync_Cancel, () => { _synchPage?.SetCanceled(); SetSynchronizationInProgress(false); });

            foreach (DocumentContent doc in lDoc.ListDoc)
            {
                if (doc.TransactionId != null && doc.Status == 1 && !String.IsNullOrEmpty(doc.ContentHash))
                {
                    cont++;
                    _synchPage?.Progress(cont, 0, count, String.Format(GlobalResource.Sync_SendingDoc, cont, count), "");
                    var sDoc = pictureManager.GetDocumPath(doc.TransactionId.Value.ToString(), doc.Name);
                    doc.Content = File2Content(sDoc);
                    doc.Synchronization = true;

                    bool Result = await UpdateDocContent(doc);
                    // Content is cleared right after each upload, so only one file's data is held
                    // at a time.
                    doc.Content = string.Empty;
                    if (!Result && !CanceledByMe)
                        throw new UnableToSendDocumentToSynchronizationException();
                }

                if (CanceledByMe)
                    return SyncStatus.Cancaled;
            }

            return ret;
        }

        /// <summary>
        /// The first pass clears the hash of every document whose local file already matches it, so
        /// only missing or changed files still carry a hash. The second pass downloads and writes
        /// exactly those files. Returns false on cancel, and throws when a download comes back
        /// empty and the user did not cancel.
        /// </summary>
        private async Task<Boolean> SynchGetDocuments(IList<Document> Documents)
        {
            var ret = true;
            if (Documents == null || Documents.Count == 0)
                return ret;

            foreach (Document doc in Documents)
            {
                if (doc.TransactionId != null && !String.IsNullOrEmpty(doc.ContentHash) && !doc.RecordDeleted)
                {
                    byte[] Data = ReadDocument(pictureManager.GetDocumPath(doc.TransactionId.Value.ToString(), doc.Name));
                    // Example: a local file whose bytes match the server's ContentHash gets its
                    // hash cleared, so the count below and the download loop both skip it. A
                    // missing file yields null and keeps its hash.
                    if (Data != null && Data.Length > 0 && StringHashing.VerifyHash(Data, doc.ContentHash))
                        doc.ContentHash = String.Empty;
                }
                if (CanceledByMe)
                    return false;
            }


            var cont = 0;
            var count = Documents.Where(x => x.TransactionId != null && !String.IsNullOrEmpty(x.ContentHash) && !x.RecordDeleted).Count();

            if (!DoInBackground)
                _synchPage.ShowProgressDialog(String.Format(GlobalResource.Sync_DownloadingDoc, cont, count), string.Empty, CommonResources.Close, () => { GoToBackground(); }, GlobalResource.Sync_Cancel, () => { _synchPage?.SetCanceled(); SetSynchronizationInProgress(false); });

            foreach (Document doc in Documents)
            {
                if (doc.TransactionId != null && !String.IsNullOrEmpty(doc.ContentHash) && !doc.RecordDeleted)
                {
                    cont++;
                    _synchPage?.Progress(cont, 0, count, String.Format(GlobalResource.Sync_DownloadingDoc, cont, count), "");
                    var docTmp = DocumentMapping(doc);
                    var content = await GetDocContent(docTmp);
                    if (!String.IsNullOrEmpty(content))
                    {
                        SaveFileDocument(doc.TransactionId.Value, doc.Name, content);
                        content = null;
                    }
                    else if (!CanceledByMe)
                        throw new UnableToGetDocumentToSynchronizationException();
                }
                if(CanceledByMe)
                    return false;
            }
            return ret;
        }

        /// <summary>
        /// Copies identity, name and hash only. Content is empty, Status is 0 and Synchronization
        /// is false, so the subclass reply or the upload loop sets them.
        /// </summary>
        protected static DocumentContent DocumentMapping(Document doc)
        {
            return new DocumentContent()
            {
                Id = doc.Id,
                TransactionId = doc.TransactionId,
                Name = doc.Name,
                FamilyDB = doc.FamilyDB,
                ContentHash = doc.ContentHash,
                Content = string.Empty,
                Status = 0,
                Synchronization = false
            };
        }

        protected abstract Task<DocumentContentList> CheckDocumentsToCopy(DocumentContentList list);

        protected abstract Task<Boolean> UpdateDocContent(DocumentContent doc);

        protected abstract Task<string> GetDocContent(DocumentContent doc);

        /// <summary>
        /// The bytes travel as JSON. Json.NET writes a byte array as a base64 string, which
        /// SaveFileDocument turns back with DeserializeObject&lt;byte[]&gt;. A missing file gives
        /// null, which serializes as JSON null.
        /// </summary>
        protected static String File2Content(String sFile)
        {
            var Data = ReadDocument(sFile);
            return Newtonsoft.Json.JsonConvert.SerializeObject(Data);
        }

        /// <summary>
        /// Returns null for a blank path or a file that does not exist; otherwise it reads the
        /// whole file into one buffer sized to its length.
        /// </summary>
        protected static byte[] ReadDocument(String sFile)
        {
            byte[] fBytes = null;
            if (!String.IsNullOrWhiteSpace(sFile))
            {
                if (System.IO.File.Exists(sFile))
                {
                    using (System.IO.FileStream f = new System.IO.FileStream(sFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        fBytes = new byte[f.Length];
                        f.Read(fBytes, 0, (int)f.Length);
                    }
                }
            }
            return fBytes;
        }

        /// <summary>
        /// Names with directory parts, and the dot entries, are refused before any path is built.
        /// FileMode.Create overwrites an existing file. Any failure is logged and rethrown as the
        /// generic saving-document error, so the caller never receives an empty path.
        /// </summary>
        protected string SaveFileDocument(Guid idTrans, string sName, string content)
        {
            string sOut = string.Empty;
            try
            {
                if (!IsPlainFileName(sName))
                    throw new ArgumentException(nameof(sName));
                byte[] Data = Newtonsoft.Json.JsonConvert.DeserializeObject<byte[]>(content);
                var sFile = pictureManager.GetDocumPath(idTrans.ToString(), sName);
                using (System.IO.FileStream fs = new System.IO.FileStream(sFile, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    fs.Write(Data, 0, Data.Length);
                    sOut = sFile;
                }
                Data = null;
            }
            catch (Exception ex)
            {
                LogErrorManager.LogError(ex, "MobileAppBaseSynchronizationManager", nameof(SaveFileDocument));
                throw new Exception(String.Format(GlobalResource.Sync_Error_SavingDoc));
            }

            return sOut;
        }

        /// <summary>
        /// Example: "a.jpg" passes. "x/a.jpg" fails because GetFileName returns "a.jpg". ".." is
        /// refused explicitly.
        /// </summary>
        private static bool IsPlainFileName(string sName)
        {
            return !String.IsNullOrEmpty(sName) && sName != "." && sName != ".."
                && System.IO.Path.GetFileName(sName) == sName;
        }
        #endregion MethodsForDocumentSynchronization

        #region DoNotTouch
        /// <summary>
        /// Default no-op hooks; subclasses override them for work before the flag is set and after
        /// the round closes.
        /// </summary>
        protected virtual async Task MakeInitialization()
        {
            await Task.Run(() => { });
        }

        protected virtual void EndSynch()
        {
        }

        /// <summary>
        /// The desktop variant counts as asynchronous, which adds the confirm-on-computer hint
        /// while waiting.
        /// </summary>
        protected virtual bool CheckIfAsynchronousSynchronization()
        {
            return this is SynchronizationDesktopManager;
        }
        #endregion DoNotTouch
    }
}
