/*
 * Maps transaction-to-marker-element links between the sync type TransactionMarkerElem and the
 * local TransactionMarkerElemLinkEntity, using the generic SQLite sync repository for the shared
 * fields. Incoming records resolve the marker element's foreign key info to a local id in the
 * current family database. Outgoing records become null when their transaction or marker element
 * is missing locally or marked deleted.
 */
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.ContractorsRepository;
using evsaNor.Repository.Repositories.LogRepositories;
using evsaNor.Repository.Repositories.ProjectRepository;
using evsaNor.Repository.Repositories.UserRepository;
using evsaNor.Repository.Types;
using evsaNor.Sync.Types;
using evsaNor.Sync.Types.LANDAVIKDb;
using Plugin.Connectivity;


namespace evsaNor.Repository.Repositories.TransactionsRepository
{
    public class TransactionsMarkElemSqlLiteRepository : SQLiteSynchBaseRepository<TransactionMarkerElem, TransactionMarkerElemLinkEntity>
    {
        //======================================================================================
        #region interface implementation
        /// <summary>
        /// konstruktor domyślny
        /// </summary>
        public TransactionsMarkElemSqlLiteRepository()
        { }
        //==========================================================================================

        #region IBaseModuleRepository
        protected override TransactionMarkerElemLinkEntity ToMobileConvert(TransactionMarkerElem recSynch)
        {
            var ret = base.ToMobileConvert(recSynch);
            // The record's deleted flag is passed to the key lookup as bDelete, so deleted links
            // are resolved differently from live ones.
            ret.MarkerElemId = recSynch.MarkElemInfo.GetGroupedForeignKeyId<MarkerElemEntity>(GetCurrentFamilyDb(), bDelete: recSynch.RecordDeleted);

            ret.TransactionId = recSynch.IdTransaction;
            
            return ret;
        }

        protected override TransactionMarkerElem ToSynchConvert(TransactionMarkerElemLinkEntity recMobile)
        {
            var ret = base.ToSynchConvert(recMobile);
            ret.MarkElemInfo = recMobile.MarkerElemId.GetForeignKeyInfo<MarkerElemEntity>(GetCurrentFamilyDb());

            ret.IdTransaction = recMobile.TransactionId;

                // The override is synchronous, so both lookups block on FindAsync with Wait. A
                // missing MarkElemInfo passes a null id to the second lookup.
                var transactionTask = Connection.FindAsync<TransactionEntity>(ret.IdTransaction);
                transactionTask.Wait();
                TransactionEntity mobTran = transactionTask.Result;

                var markerElemTask = Connection.FindAsync<MarkerElemEntity>(ret.MarkElemInfo?.Id);
                markerElemTask.Wait();
                MarkerElemEntity mobMarkElem = markerElemTask.Result;
                // Returns null in place of a record if either end of the link is absent or in the
                // deleted state.
                if ((mobTran == null) || (mobTran.ObjectState == Types.ObjectStateEnum.deleted)
                    || (mobMarkElem == null) || (mobMarkElem.ObjectState == Types.ObjectStateEnum.deleted))
                {
                    ret = null;
                }
return ret;
        }
        #endregion
        #endregion
        //======================================================================================
    }
}
