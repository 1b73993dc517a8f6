/*
 * Converts transaction groups in both directions between the sync record TransactionGroup and the
 * local TransGroupEntity. Each override lets the base class convert the shared fields first and
 * then copies Amount and Comments across, so a field added to either type needs a line in both
 * methods.
 */
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Sync.Types.LANDAVIKDb;

namespace evsaNor.Repository.Repositories.TransactionsRepository
{
    public class TransGroupSqlLiteRepository : SQLiteSynchBaseRepository<TransactionGroup, TransGroupEntity>, ITransGroupRepository
    {
        #region public methods

        public TransGroupSqlLiteRepository(){}

        protected override TransGroupEntity ToMobileConvert(TransactionGroup recSynch)
        {
            this.GetCurrentFamilyDb();
            // The base conversion runs first, and the assignments after it add only the
            // group-specific fields.
            var transGroup = base.ToMobileConvert(recSynch);
            transGroup.Amount = recSynch.Amount;
            transGroup.Comments = recSynch.Comments;
            return transGroup;
        }

        protected override TransactionGroup ToSynchConvert(TransGroupEntity recMobile)
        {
            this.GetCurrentFamilyDb();
            var synchTransGroup = base.ToSynchConvert(recMobile);
            synchTransGroup.Amount = recMobile.Amount;
            synchTransGroup.Comments = recMobile.Comments;
            return synchTransGroup;
        }
        #endregion
    }
}
