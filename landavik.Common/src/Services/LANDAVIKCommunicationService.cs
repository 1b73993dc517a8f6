/*
 * Provides a WCF client for the sync communication contract. The outer ClientBase forwards every
 * contract call to Channel, and CreateChannel makes Channel an instance of the nested channel
 * class. Each channel method starts the operation by its contract name with BeginInvoke, spins
 * until the IAsyncResult reports completion, then calls EndInvoke with the same name and arguments
 * and casts the result. Every call therefore blocks the calling thread for the whole round trip,
 * and the operation name strings must match the service contract.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using evsaNor.Sync.Communication;
using evsaNor.Sync.Types;
using evsaNor.Sync.Types.LANDAVIKDb;

namespace landavik.Common.Services
{
    public class LANDAVIKCommunicationService : ClientBase<ICommunicationService>, ICommunicationService
    {
        /// <summary>
        /// ChannelBase offers only the generic BeginInvoke/EndInvoke pair, so each typed contract
        /// method wraps that pair into a synchronous call.
        /// </summary>
        private class F4FWCFChannel : ChannelBase<ICommunicationService>, ICommunicationService
        {
            public F4FWCFChannel(ClientBase<ICommunicationService> client) : base(client)
            {
            }

            public DocumentContentList CheckDocumentsToCopy(DocumentContentList list)
            {
                // No callback or state is given, so completion is detected only by polling
                // IsCompleted.
                var asyncResult = BeginInvoke("CheckDocumentsToCopy", new object[] {list}, null, null);
                // Loops without yielding or sleeping until the operation finishes.
                while (!asyncResult.IsCompleted)
                {
                }

                // The returned object is cast to the contract's return type. A reply of another
                // type throws InvalidCastException to the caller.
                return (DocumentContentList) EndInvoke("CheckDocumentsToCopy", new object[] {list}, asyncResult);
            }

            public void EndSync()
            {
                // The callback passed here does nothing. Completion is still detected by the loop
                // below.
                var asyncResult = BeginInvoke("EndSync", new object[0], delegate { }, null);
                while (!asyncResult.IsCompleted)
                {
                }

                EndInvoke("EndSync", new object[0], asyncResult);
            }

            public SyncObjectContainer GetData(SyncGetData syncData)
            {
                var asyncResult = BeginInvoke("GetData", new object[] {syncData}, null, null);
                while (!asyncResult.IsCompleted)
                {
                }

                return (SyncObjectContainer) EndInvoke("GetData", new object[] {syncData}, asyncResult);
            }

            public string GetDocContent(DocumentContent doc)
            {
                var asyncResult = BeginInvoke("GetDocContent", new object[] {doc}, null, null);
                while (!asyncResult.IsCompleted)
                {
                }

                return (string) EndInvoke("GetDocContent", new object[] {doc}, asyncResult);
            }

            public SyncStatus GetSyncStatus()
            {
                var asyncResult = BeginInvoke("GetSyncStatus", new object[0], null, null);
                while (!asyncResult.IsCompleted)
                {
                }

                return (SyncStatus) EndInvoke("GetSyncStatus", new object[0], asyncResult);
            }

            public void PushData(SyncObjectContainer container)
            {
                var asyncResult = BeginInvoke("PushData", new object[] {container}, null, null);
                while (!asyncResult.IsCompleted)
                {
                }

                EndInvoke("PushData", new object[] {container}, asyncResult);
            }

            public int StartSync(SyncInitData data)
            {
                var state = 0;
                // The callback and the async state only concern the local variable. The value
                // returned comes from EndInvoke below.
                var asyncResult = BeginInvoke("StartSync", new object[] {data}, delegate { state = 0; }, state);
                while (!asyncResult.IsCompleted)
                {
                }

                state = (int) EndInvoke("StartSync", new object[] {data}, asyncResult);

                return state;
            }

            public bool UpdateDocContent(DocumentContent doc)
            {
                var state = false;
                // Whatever the callback sets, state is overwritten with the service's reply when
                // EndInvoke returns.
                var asyncResult = BeginInvoke("UpdateDocContent", new object[] {doc}, delegate { state = true; }, state);
                while (!asyncResult.IsCompleted)
                {
                }

                state = (bool) EndInvoke("UpdateDocContent", new object[] {doc}, asyncResult);

                return state;
            }
        }


        /// <summary>
        /// The binding and endpoint address are handed to ClientBase, which uses them to build the
        /// channel.
        /// </summary>
        public LANDAVIKCommunicationService(Binding binding, EndpointAddress ea) : base(binding, ea)
        {
        }

        /// <summary>
        /// Replacing the default proxy means every contract call on Channel goes through the nested
        /// class and its blocking Begin/End calls.
        /// </summary>
        protected override ICommunicationService CreateChannel()
        {
            return new F4FWCFChannel(this);
        }

        /// <summary>
        /// The public contract methods only forward to Channel, so their blocking and error
        /// behaviour is that of the nested channel.
        /// </summary>
        public DocumentContentList CheckDocumentsToCopy(DocumentContentList list)
        {
            return Channel.CheckDocumentsToCopy(list);
        }

        public void EndSync()
        {
            Channel.EndSync();
        }

        public SyncObjectContainer GetData(SyncGetData syncData)
        {
            return Channel.GetData(syncData);
        }

        public string GetDocContent(DocumentContent doc)
        {
            return Channel.GetDocContent(doc);
        }

        public SyncStatus GetSyncStatus()
        {
            return Channel.GetSyncStatus();
        }

        public void PushData(SyncObjectContainer container)
        {
            Channel.PushData(container);
        }

        public int StartSync(SyncInitData data)
        {
            return Channel.StartSync(data);
        }

        public bool UpdateDocContent(DocumentContent doc)
        {
            return Channel.UpdateDocContent(doc);
        }
    }
}
