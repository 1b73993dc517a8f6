/*
 * Stores, updates, deletes, searches and sync-converts transactions in the local database,
 * together with their marker-element links and attached documents. Writes go through the base
 * repository's AddEntityBase, UpdateEntityBase and DeleteEntiyBase, always with false as the
 * second argument. A transaction's links and documents are found again by scanning all rows of
 * that type for its id. Searches load every transaction and filter in memory, first by the id
 * criteria and then through TransactionFilterLogic. The converter overrides translate foreign keys
 * using the id returned by GetCurrentFamilyDb, and every public method except DoDeleteTransaction
 * logs a failure and rethrows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Types;
using evsaNor.Sync.ConstantValues;
using evsaNor.Sync.Types.LANDAVIKDb;

namespace evsaNor.Repository.Repositories.TransactionsRepository
{
    public class TransactionsSqlLiteRepository : SQLiteSynchBaseRepository<Transaction, TransactionEntity>, ITransactionsRepository
    {

        #region public methods

        public TransactionsSqlLiteRepository(){}

        /// <summary>
        /// Adds the transaction row first, then one TransactionMarkerElemLinkEntity per non-null
        /// marker element, then each non-null document whose name is not blank; a null list is
        /// skipped. Documents are stored exactly as passed, so their TransactionId must already
        /// point at this transaction for DeleteTransDocuments to find them later. The returned id
        /// is read from the transaction after it has been added.
        /// </summary>
        public Guid AddTransaction(TransactionEntity transaction, List<MarkerElemEntity> markerElems, 
            List<DocumentEntity> documents)
        {
            try
            {
                this.AddEntityBase(transaction, false);

                if (markerElems != null)
                    foreach (MarkerElemEntity e in markerElems)
                    {
                        if (e != null)
                        {
                            TransactionMarkerElemLinkEntity markerElemLinkEntity = new TransactionMarkerElemLinkEntity(transaction.Id, e.Id);
                            AddEntityBase(markerElemLinkEntity, false);
                        }
                    }
                if (documents != null)
                    foreach (DocumentEntity m in documents)
                        if (m != null && !string.IsNullOrWhiteSpace(m.Name))
                            AddEntityBase(m, false);
                return transaction.Id;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, nameof(TransactionsSqlLiteRepository), nameof(AddTransaction), "");
                throw ex;
            }
        }

        /// <summary>
        /// Runs under _dbLock in a fixed order: the transaction row, then its marker links, then
        /// its documents. A null markerElems or documents list leaves that part unchanged, whereas
        /// an empty markerElems list removes every link of the transaction.
        /// </summary>
        public void UpdateTransaction(TransactionEntity transaction, List<MarkerElemEntity> markerElems, List<DocumentEntity> documents)
        {
            try
            {
                lock (_dbLock)
                {
                    this.UpdateEntityBase(transaction, false);
                    this.UpdateLinks(transaction, markerElems);
                    this.UpdateDocs(documents);

                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, nameof(TransactionsSqlLiteRepository), nameof(UpdateTransaction), "");
                throw ex;
            }
        }
        
        /// <summary>
        /// Makes the stored links match markerElems by comparing MarkerElemId values. For example,
        /// if links exist to A and B and the list holds B and C, the link to A is deleted, a link
        /// to C is added and B is left alone. Entries must not be null here, and an element listed
        /// twice with no existing link gets two new links.
        /// </summary>
        private void UpdateLinks(TransactionEntity transaction, List<MarkerElemEntity> markerElems)
        {
            if (markerElems == null)
                return;

            try
            {
                var existingLinks = GetEntityList<TransactionMarkerElemLinkEntity>()
                    .Where(w => w.TransactionId == transaction.Id).ToList();

                var toRemove = existingLinks.Where(l => !markerElems.Any(e => e.Id == l.MarkerElemId)).ToList();
                var toAdd = markerElems.Where(e => !existingLinks.Any(l => l.MarkerElemId == e.Id)).ToList();

                foreach (var link in toRemove)
                {
                    this.DeleteEntiyBase<TransactionMarkerElemLinkEntity>(link.Id, false);
                }

                foreach (MarkerElemEntity e in toAdd)
                {
                    TransactionMarkerElemLinkEntity markerElemLinkEntity = new TransactionMarkerElemLinkEntity(transaction.Id, e.Id);
                    AddEntityBase(markerElemLinkEntity, false);
                }

            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, nameof(TransactionsSqlLiteRepository), nameof(UpdateLinks), "");
                throw ex;
            }
        }

        /// <summary>
        /// Handles each passed document by its Id and Name. If no row is stored and the document
        /// has a name, it is added. If a row is stored and the document has a name, only Name and
        /// Ext are copied onto the stored row, which is then updated. A blank Name deletes by Id,
        /// and this also happens when no row with that Id exists. Stored documents that are missing
        /// from the list stay untouched, so removing one means passing it with a blank name.
        /// </summary>
        private void UpdateDocs(List<DocumentEntity> documents)
        {
            if (documents == null)
                return;

            try
            {

                foreach (DocumentEntity e in documents)
                {
                    DocumentEntity doc = GetEntityByIdBase<DocumentEntity>(e.Id, false);

                    if (doc == null && !string.IsNullOrWhiteSpace(e.Name))
                    {
                            this.AddEntityBase(e, false);
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(e.Name))
                        {
                            // Other values on the passed document, such as TransactionId, are
                            // ignored for an existing row.
                            doc.Name = e.Name;
                            doc.Ext = e.Ext;
                            this.UpdateEntityBase(doc, false);
                        }
                        else
                            this.DeleteEntiyBase<DocumentEntity>(e.Id, false);
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, nameof(TransactionsSqlLiteRepository), nameof(UpdateDocs), "");
                throw ex;
            }
        }
        
        /// <summary>
        /// Adds logging around DoDeleteTransaction, which itself neither logs nor takes _dbLock.
        /// </summary>
        public void DeleteTransaction(Guid idTransaction)
        {
            try
            {
                DoDeleteTransaction(idTransaction);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, nameof(TransactionsSqlLiteRepository), nameof(DeleteTransaction), "");
                throw ex;
            }
        }

        /// <summary>
        /// Removes the rows that reference the transaction by id, marker links first and then
        /// documents, before the transaction row itself.
        /// </summary>
        public void DoDeleteTransaction(Guid idTransaction)
        {
            this.DeleteConnectionsWithMarkersElems(idTransaction);
            this.DeleteTransDocuments(idTransaction);
            this.DeleteEntiyBase<TransactionEntity>(idTransaction, false);
        }

        /// <summary>
        /// Reads one transaction under _dbLock; its log entry names the method GetById.
        /// </summary>
        public TransactionEntity GetTransactionById(Guid transactionId)
        {
            try
            {
                lock (_dbLock)
                {
                    return this.GetEntityByIdBase<TransactionEntity>(transactionId, false);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, nameof(TransactionsSqlLiteRepository), "GetById", "");
                throw ex;
            }
        }

        /// <summary>
        /// Each null id in the criteria disables that test, and AccountId matches either the Has or
        /// the Owed account. Dates are checked only inside TransactionFilterLogic, which returns
        /// true before reaching them when FilterInfo is null. A null FilterInfo therefore also
        /// ignores DateFrom and DateTo.
        /// </summary>
        public List<TransactionEntity> GetTransactions(GetTransactionsCriteria  criteria)
        {
            try
            {
                return
                    this.GetEntityList<TransactionEntity>().Where(
                            w =>
                                (criteria.AccountId == null 
                                 || criteria.AccountId == w.IdAccountHas || criteria.AccountId == w.IdAccountOwed)
                                 && (criteria.SubCategoryId == null || criteria.SubCategoryId == w.IdSubCategory)
                                 && (criteria.ContractorId == null || criteria.ContractorId == w.IdContractor)
                                 && (criteria.ProjectId == null || criteria.ProjectId == w.IdProject)
                                 && (criteria.WealthId == null || criteria.WealthId == w.IdWealth)
                                && this.TransactionFilterLogic(w, criteria.DateFrom, criteria.DateTo, criteria.FilterInfo)).ToList();

            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, nameof(TransactionsSqlLiteRepository), nameof(GetTransactions), "");
                throw ex;
            }
        }

        /// <summary>
        /// Returns false at the first failing test. DateTime.MinValue and DateTime.MaxValue leave
        /// that end of the date range open, and both bounds are inclusive.
        /// </summary>
        private bool TransactionFilterLogic(TransactionEntity transaction, DateTime dtFrom, DateTime dtTo, TransactionFilterInfo filter)
        {
            if (filter == null)
                return true;

            if ((dtFrom != DateTime.MinValue) && dtFrom > transaction.Date)
                return false;

            if ((dtTo != DateTime.MaxValue) && dtTo < transaction.Date)
                return false;

            // When an amount bound is set, a transaction whose amounts are both null or zero is
            // rejected, and every nonzero side must lie within the bound. For example, with
            // AmountFrom 100, Has 150 and Owed 0 passes, Has 150 and Owed 20 fails because 20 <
            // 100, and Has 0 and Owed 0 fails.
            if (filter.AmountFrom != null)
                if (((transaction.AmountHas == null || transaction.AmountHas == 0) && (transaction.AmountOwed == null || transaction.AmountOwed == 0)) 
                    || ((transaction.AmountHas.HasValue && transaction.AmountHas != decimal.Zero && transaction.AmountHas.Value < filter.AmountFrom.Value)
                    || (transaction.AmountOwed.HasValue && transaction.AmountOwed.Value != decimal.Zero && transaction.AmountOwed.Value < filter.AmountFrom.Value)))
                    return false;

            if (filter.AmountTo != null)
                if (((transaction.AmountHas == null || transaction.AmountHas == 0) && (transaction.AmountOwed == null || transaction.AmountOwed == 0))
                    || ((transaction.AmountHas.HasValue && transaction.AmountHas != decimal.Zero && transaction.AmountHas.Value > filter.AmountTo.Value)
                    || (transaction.AmountOwed.HasValue && transaction.AmountOwed.Value != decimal.Zero && transaction.AmountOwed.Value > filter.AmountTo.Value)))
                    return false;

            // Name tests upper-case both strings and compare by substring, so bank matches Main
            // Bank; a transaction without the referenced id fails.
            if (!string.IsNullOrEmpty(filter.ContractorName))
            {
                if (transaction.IdContractor == null || this.CheckNameContainString<ContractorEntity>(transaction.IdContractor.Value, filter.ContractorName) == false)
                    return false;
            }

            // The test passes if either the Has account or the Owed account contains the name, and
            // fails only when neither is present or neither matches.
            if (!string.IsNullOrEmpty(filter.AccountName))
            {
                if ((transaction.IdAccountHas == null || this.CheckNameContainString<AccountEntity>(transaction.IdAccountHas.Value, filter.AccountName) == false)
                    && ((transaction.IdAccountOwed == null || this.CheckNameContainString<AccountEntity>(transaction.IdAccountOwed.Value, filter.AccountName) == false)))
                    return false;
            }

            // CategoryName is matched against the parent category of the transaction's
            // subcategory, while SubCategoryName below is matched against the subcategory itself.
            if (!string.IsNullOrEmpty(filter.CategoryName))
            {
                if ((transaction.IdSubCategory == null || this.CheckCategoryNameContainString(transaction.IdSubCategory.Value, filter.CategoryName) == false))
                    return false;
            }

            if (!string.IsNullOrEmpty(filter.SubCategoryName))
            {
                if ((transaction.IdSubCategory == null || this.CheckNameContainString<SubCategoryEntity>(transaction.IdSubCategory.Value, filter.SubCategoryName) == false))
                    return false;
            }

            if (!string.IsNullOrEmpty(filter.Comments))
            {
                if (string.IsNullOrEmpty(transaction.Comments) || (!transaction.Comments.ToUpper().Contains(filter.Comments.ToUpper())))
                    return false;
            }

            // Plan 0 is treated as executed and any other value as planned. If both IsPlan and
            // IsExecuted are false, no transaction passes.
            if (!filter.IsPlan && transaction.Plan != 0)
                return false;

            if (!filter.IsExecuted && transaction.Plan == 0)
                return false;

            // Operation holds an OperationType code (Income 1, Expense 2, Transfer 3). Any other
            // code passes all three checks.
            if (!filter.IsIncomes && transaction.Operation == (int)OperationType.Income)
                return false;

            if (!filter.IsExpences && transaction.Operation == (int)OperationType.Expense)
                return false;

            if (!filter.IsTransactions && transaction.Operation == (int)OperationType.Transfer)
                return false;

            return true;
        }

        /// <summary>
        /// Loads the entity of type T by id and checks whether its Name contains namePart, ignoring
        /// case by upper-casing both strings. A missing entity gives false.
        /// </summary>
        private bool CheckNameContainString<T>(Guid entityId, string namePart) where T : class, IBaseEntity, INamedEntity, new()
        {
            T entity = this.GetEntityByIdBase<T>(entityId, false);
            if (entity == null || !entity.Name.ToUpper().Contains(namePart.ToUpper()))
                {
                    return false;
                }

            return true;
        }

        /// <summary>
        /// Resolves the subcategory first and then tests the name of the category it belongs to. A
        /// null result from either lookup gives false.
        /// </summary>
        private bool CheckCategoryNameContainString(Guid subCategoryId, string namePart)
        {
            SubCategoryEntity entity = this.GetEntityByIdBase<SubCategoryEntity>(subCategoryId, false);
            if (entity == null || !this.CheckNameContainString<CategoryEntity>(entity.CategoryId, namePart))
            {
                return false;
            }

            return true;
        }



        /// <summary>
        /// Deletes only the link rows of the transaction; the marker elements themselves remain.
        /// </summary>
        private void DeleteConnectionsWithMarkersElems(Guid idTransaction)
        {
            try
            {
                var toRemove = GetEntityList<TransactionMarkerElemLinkEntity>()
                               .Where(w => w.TransactionId == idTransaction).ToList();

                foreach (var link in toRemove)
                {
                    this.DeleteEntiyBase<TransactionMarkerElemLinkEntity>(link.Id, false);
                }

            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, nameof(TransactionsSqlLiteRepository), nameof(DeleteConnectionsWithMarkersElems), "");
                throw ex;
            }

        }
        /// <summary>
        /// Deletes every document whose TransactionId equals the given id, found by scanning all
        /// documents.
        /// </summary>
        private void DeleteTransDocuments(Guid idTransaction)
        {
            try
            {
                var toRemove = GetEntityList<DocumentEntity>()
                               .Where(w => w.TransactionId == idTransaction).ToList();

                foreach (var doc in toRemove)
                {
                    this.DeleteEntiyBase<DocumentEntity>(doc.Id, false);
                }

            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, nameof(TransactionsSqlLiteRepository), nameof(DeleteTransDocuments), "");
                throw ex;
            }

        }

        /// <summary>
        /// Fills the local entity after the base conversion. Foreign keys held in the Info objects
        /// are resolved with the current family database id and the record's RecordDeleted flag,
        /// and a null Info yields a null id. Negative maps to Owed and Positive to Has, for
        /// amounts, currencies and accounts alike.
        /// </summary>
        protected override TransactionEntity ToMobileConvert(Transaction recSynch)
        {
            Guid dbFamilyId = this.GetCurrentFamilyDb();
            var trans = base.ToMobileConvert(recSynch);

            trans.IdAccountOwed = recSynch.AccountNegativeInfo?.GetGroupedForeignKeyId<AccountEntity>(dbFamilyId, recSynch.RecordDeleted);
            trans.IdAccountHas = recSynch.AccountPositiveInfo?.GetGroupedForeignKeyId<AccountEntity>(dbFamilyId, recSynch.RecordDeleted);

            trans.AmountOwed = recSynch.AmountNegative;
            trans.AmountHas = recSynch.AmountPositive;

            trans.AmountCurrencyOwed = recSynch.CurrencyNegative;
            trans.AmountCurrencyHas = recSynch.CurrencyPositive;

            trans.IdSubCategory = recSynch.CategoryInfo?.GetGroupedForeignKeyId<SubCategoryEntity>(dbFamilyId, recSynch.RecordDeleted);

            trans.Comments = recSynch.Comments;

            trans.IdContractor = recSynch.ContractorInfo?.GetGroupedForeignKeyId<ContractorEntity>(dbFamilyId, recSynch.RecordDeleted);

            trans.Date = recSynch.Date;

            trans.Operation = (int) recSynch.Operation;
            trans.Plan = recSynch.Plan;

            trans.Warranty = recSynch.Warranty;
            trans.Return = recSynch.Return;

            trans.IdGroup = recSynch.TransactionGroupId;

            // Wealth and project ids are parsed from the Id string rather than resolved.
            // Guid.Parse throws when Id is not a GUID string, and a null Info leaves the id as the
            // base conversion set it.
            if (recSynch.WealthInfo != null)
                trans.IdWealth = Guid.Parse(recSynch.WealthInfo.Id);

            if (recSynch.ProjectInfo != null)
                trans.IdProject = Guid.Parse(recSynch.ProjectInfo.Id);

            trans.IdProjectSettled = recSynch.ProjectSettledId;
            trans.IdTask = recSynch.TaskId;

            trans.BankData = recSynch.BankInfo;
            trans.BankKontrahent = recSynch.BankContractor;
            trans.BankTytul = recSynch.BankTitle;

            trans.Latitude = recSynch.Latitude;
            trans.Longitude = recSynch.Longitude;
            trans.SelectedPlace = recSynch.Places;
            return trans;
        }

        /// <summary>
        /// Reverses ToMobileConvert with the same pairing of Owed with Negative and Has with
        /// Positive. Ids become foreign-key info objects for the current family database, and a
        /// null id yields a null Info.
        /// </summary>
        protected override Transaction ToSynchConvert(TransactionEntity recMobile)
        {
            Guid dbFamilyId = this.GetCurrentFamilyDb();
            var synchTransaction = base.ToSynchConvert(recMobile);
            synchTransaction.AccountNegativeInfo = recMobile.IdAccountOwed?.GetForeignKeyInfo<AccountEntity>(dbFamilyId);
            synchTransaction.AccountPositiveInfo = recMobile.IdAccountHas?.GetForeignKeyInfo<AccountEntity>(dbFamilyId);

            synchTransaction.AmountNegative = recMobile.AmountOwed;
            synchTransaction.AmountPositive = recMobile.AmountHas;

            synchTransaction.CurrencyNegative = recMobile.AmountCurrencyOwed;
            synchTransaction.CurrencyPositive = recMobile.AmountCurrencyHas;

            synchTransaction.CategoryInfo = recMobile.IdSubCategory?.GetForeignKeyInfo<SubCategoryEntity>(dbFamilyId);

            synchTransaction.Comments = recMobile.Comments;

            synchTransaction.ContractorInfo = recMobile.IdContractor?.GetForeignKeyInfo<ContractorEntity>(dbFamilyId);

            synchTransaction.Date = recMobile.Date;

            // Operation and Plan are converted by plain casts, mirroring the int casts in
            // ToMobileConvert.
            synchTransaction.Operation = (OperationType)recMobile.Operation;
            synchTransaction.Plan = (byte)recMobile.Plan;

            synchTransaction.Warranty = recMobile.Warranty;
            synchTransaction.Return = recMobile.Return;

            synchTransaction.TransactionGroupId = recMobile.IdGroup;

            // Wealth and project use GetForeignKeyInfo without a family id, and a null id leaves
            // the Info as the base conversion set it.
            if (recMobile.IdWealth!=null) 
                synchTransaction.WealthInfo = recMobile.IdWealth.GetForeignKeyInfo();

            if (recMobile.IdProject != null)
                synchTransaction.ProjectInfo = recMobile.IdProject.GetForeignKeyInfo();

            synchTransaction.ProjectSettledId = recMobile.IdProjectSettled;
            synchTransaction.TaskId = recMobile.IdTask;

            synchTransaction.BankInfo = recMobile.BankData;
            synchTransaction.BankContractor = recMobile.BankKontrahent;
            synchTransaction.BankTitle = recMobile.BankTytul;

            synchTransaction.Latitude = recMobile.Latitude;
            synchTransaction.Longitude = recMobile.Longitude;
            synchTransaction.Places = recMobile.SelectedPlace;

            return synchTransaction;
        }
        #endregion
    }
}
