using System;
using System.ServiceModel;
using evsaNor.Sync.Types;
using evsaNor.Sync.Types.LANDAVIKDb;

namespace evsaNor.Sync.Communication
{
    /// <summary>
    /// Synchronization service of the desktop program (SOAP over BasicHttpBinding): start a run,
    /// push the local changes, poll the status, get the desktop's changes, exchange document
    /// files, end the run.
    /// </summary>
    [ServiceContract]
    public interface ICommunicationService
    {
        /// <summary>
        /// 0 when the run may start; 1203 (version) or 1204 (primary currency) otherwise.
        /// </summary>
        [OperationContract]
        int StartSync(SyncInitData data);

        [OperationContract]
        void EndSync();

        [OperationContract]
        SyncStatus GetSyncStatus();

        [OperationContract]
        SyncObjectContainer GetData(SyncGetData syncData);

        [OperationContract]
        void PushData(SyncObjectContainer container);

        [OperationContract]
        DocumentContentList CheckDocumentsToCopy(DocumentContentList list);

        [OperationContract]
        string GetDocContent(DocumentContent doc);

        [OperationContract]
        bool UpdateDocContent(DocumentContent doc);

        // The same operations in the Begin/End form. ChannelBase<T>.BeginInvoke/EndInvoke (how
        // LANDAVIKCommunicationService calls the service) needs the operation's End method in the
        // contract description. They have default bodies so implementers need not write them; the
        // client channel carries the calls, these bodies are never run.

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginStartSync(SyncInitData data, AsyncCallback callback, object asyncState) => throw new NotSupportedException();

        int EndStartSync(IAsyncResult result) => throw new NotSupportedException();

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginEndSync(AsyncCallback callback, object asyncState) => throw new NotSupportedException();

        void EndEndSync(IAsyncResult result) => throw new NotSupportedException();

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetSyncStatus(AsyncCallback callback, object asyncState) => throw new NotSupportedException();

        SyncStatus EndGetSyncStatus(IAsyncResult result) => throw new NotSupportedException();

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetData(SyncGetData syncData, AsyncCallback callback, object asyncState) => throw new NotSupportedException();

        SyncObjectContainer EndGetData(IAsyncResult result) => throw new NotSupportedException();

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginPushData(SyncObjectContainer container, AsyncCallback callback, object asyncState) => throw new NotSupportedException();

        void EndPushData(IAsyncResult result) => throw new NotSupportedException();

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginCheckDocumentsToCopy(DocumentContentList list, AsyncCallback callback, object asyncState) => throw new NotSupportedException();

        DocumentContentList EndCheckDocumentsToCopy(IAsyncResult result) => throw new NotSupportedException();

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginGetDocContent(DocumentContent doc, AsyncCallback callback, object asyncState) => throw new NotSupportedException();

        string EndGetDocContent(IAsyncResult result) => throw new NotSupportedException();

        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginUpdateDocContent(DocumentContent doc, AsyncCallback callback, object asyncState) => throw new NotSupportedException();

        bool EndUpdateDocContent(IAsyncResult result) => throw new NotSupportedException();
    }
}
