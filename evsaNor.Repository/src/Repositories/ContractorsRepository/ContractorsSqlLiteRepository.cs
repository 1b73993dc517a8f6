/*
 * Stores contractor records in SQLite through the synced, grouped and named base repository, and
 * converts each record between the sync type `Contractor` and the local `ContractorEntity`. Add
 * and single-record reads run under the shared `_dbLock`. Each public operation except update logs
 * failures through `LogManager` and rethrows them. List queries load the full list from the base
 * and filter it in memory. Before a contractor is removed or merged, `CanDeleteEntity` and
 * `HasChildren` look for referencing accounts, transactions and projects, and `UpdateChildren`
 * repoints those references from an old id to a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Sync.Types.LANDAVIKDb;
using evsaNor.DataAccess.Exceptions;

namespace evsaNor.Repository.Repositories.ContractorsRepository {
    public class ContractorsSqlLiteRepository : SQLiteSynchGroupedNamedBaseRepository<Contractor, ContractorEntity> , IContractorsRepository {
        public ContractorsSqlLiteRepository() : base() { }

        #region IContractorsRepository Implementation

        /// <summary>
        /// Adds the contractor through the base and returns the `Id` read back from the same object
        /// after `AddEntityBase` has run, so the caller gets the id the stored record carries.
        /// </summary>
        public Guid AddEntity(ContractorEntity contractor) {
            try {
                lock (_dbLock) {
                    // Generica metoda dodajaca
                    AddEntityBase<ContractorEntity>(contractor);

                    return contractor.Id;
                }
            } catch(NameAlreadyExistsException ex) {
                throw ex;

            } catch (Exception ex) {
                LogManager.LogError(ex, "ContractorsSqlLiteRepository", "AddEntity", "");
                throw ex;
            }          
        }

        public void DeleteEntity(Guid idContractor) {
            try {
                // Generica metoda usuwajaca
                DeleteEntiyBase<ContractorEntity>(idContractor);
            } catch (Exception ex) {
                LogManager.LogError(ex, "ContractorsSqlLiteRepository", "DeleteEntity", "");
                throw ex;
            }
        }

        public ContractorEntity GetEntityById(Guid idContractor) {
            try {
                lock (_dbLock) {
                    // Generica metoda Select
                    return GetEntityByIdBase<ContractorEntity>(idContractor);
                }
            } catch (Exception ex) {
                LogManager.LogError(ex, "ContractorsSqlLiteRepository", "GetEntityById", "");
                throw ex;
            }
        }

        /// <summary>
        /// Shortcut that builds criteria carrying only the active flag, so no group or subcategory
        /// filter applies.
        /// </summary>
        public List<ContractorEntity> GetEntities(bool activeOnly) {
            return GetEntities(new GetContractorsCriteria() { OnlyActive = activeOnly });
        }
        /// <summary>
        /// Loads every entity through `GetEntityList` and filters in memory. A null
        /// `ContractorsGroupId` or `SubCategoryId` means no restriction on that field. Example:
        /// with `OnlyActive` true, group G and no subcategory, an active contractor in G passes, an
        /// active contractor in another group fails, and an inactive one in G fails.
        /// </summary>
        public List<ContractorEntity> GetEntities(GetContractorsCriteria criteria) {
            try {
                return GetEntityList<ContractorEntity>().Where((w) => {
                    if (!criteria.OnlyActive || w.Active == 1) {
                        if (criteria.ContractorsGroupId != null) {
                            if (criteria.ContractorsGroupId != w.GroupId) {
                                return false;
                            }
                        }
                        if (criteria.SubCategoryId != null) {
                            return criteria.SubCategoryId == w.SubCategoryId;
                        }
                        return true;
                    }
                    return false;
                }).ToList();
            } catch (Exception ex) {
                LogManager.LogError(ex, "ContractorsSqlLiteRepository", "GetEntities", "");
                throw ex;
            }
        }

        /// <summary>
        /// Failures are rethrown without being logged.
        /// </summary>
        public void UpdateEntity(ContractorEntity contractor) {
            try {
                // Generica metoda update
                UpdateEntityBase<ContractorEntity>(contractor);
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Creates new transaction and account repositories on every call and returns true only
        /// when neither repository finds a record whose contractor id equals `id`.
        /// </summary>
        public override bool CanDeleteEntity(Guid id) {
            try {

                TransactionsRepository.TransactionsSqlLiteRepository transactionsRepository = new TransactionsRepository.TransactionsSqlLiteRepository();
                List<TransactionEntity> transactions = transactionsRepository.GetTransactions(new TransactionsRepository.GetTransactionsCriteria() { ContractorId = id });

                AccountRepository.AccountSqlLiteRepository accountRepository = new AccountRepository.AccountSqlLiteRepository();
                List<AccountEntity> accounts = accountRepository.GetEntities(new AccountRepository.GetAccountsCriteria() { ContractorId = id });


                return !transactions.Any() && !accounts.Any();
            } catch (Exception ex) {
                LogManager.LogError(ex, "ContractorsSqlLiteRepository", "CanDeleteEntity", "");
                throw ex;
            }
        }

        /// <summary>
        /// Public entry point to the protected sync-to-local conversion.
        /// </summary>
        public ContractorEntity SyncToEntity(Contractor recSynch) {
            return ToMobileConvert(recSynch);
        }

        #endregion

        #region Metoda converujaca z Contractor do ContractorEntity

        /// <summary>
        /// The base fills the common fields first. Booleans are stored as bytes 1 or 0.
        /// `Description` maps to `Comments` and `Receiver` maps to `Customer`. `GroupId` is
        /// resolved from `ParentGroup` within the current family database, and `RecordDeleted` is
        /// passed to that lookup.
        /// </summary>
        protected override ContractorEntity ToMobileConvert(Contractor recSynch) {
            ContractorEntity newEntity = base.ToMobileConvert(recSynch);
            
            newEntity.Active = recSynch.Active ? (byte)1 : (byte)0;
            newEntity.Name = recSynch.Name;
            newEntity.GroupId = recSynch.ParentGroup.GetForeignKeyId<ContractorGroupEntity>(GetCurrentFamilyDb(), recSynch.RecordDeleted);
            newEntity.AccountNumber = recSynch.AccountNumber;
            newEntity.BirdthYear = recSynch.BirdthYear;
            newEntity.Comments = recSynch.Description;
            // The null-conditional makes `SubCategoryId` null when the sync record has no
            // `CategoryInfo`.
            newEntity.SubCategoryId = recSynch.CategoryInfo?.GetGroupedForeignKeyId<SubCategoryEntity>(GetCurrentFamilyDb(), recSynch.RecordDeleted);
            newEntity.Gender = recSynch.Gender;
            newEntity.Customer = recSynch.Receiver ? (byte)1 : (byte)0;
            newEntity.Supplier = recSynch.Supplier ? (byte)1 : (byte)0;
            newEntity.CategoryStat = recSynch.CategoryStat;
            newEntity.Latitude = recSynch.Latitude;
            newEntity.Longitude = recSynch.Longitude;
            newEntity.PlaceId = recSynch.PlaceId;
            newEntity.PlaceJson = recSynch.PlaceJson;
            
            return newEntity;
        }

        #endregion

        #region Metoda converujaca z ContractorEntity do Contractor

        /// <summary>
        /// Reverse of `ToMobileConvert`. Any non-zero byte becomes true; for example, `Active` = 2
        /// converts to `Active` = true. A null `SubCategoryId` yields a null `CategoryInfo`.
        /// </summary>
        protected override Contractor ToSynchConvert(ContractorEntity recMobile) {
            Contractor contractorSynch = base.ToSynchConvert(recMobile);
            contractorSynch.Active = recMobile.Active > 0;
            contractorSynch.ParentGroup = recMobile.GroupId.GetForeignKeyInfo<ContractorGroupEntity>(GetCurrentFamilyDb());
            contractorSynch.Name = recMobile.Name;
            contractorSynch.AccountNumber = recMobile.AccountNumber;
            contractorSynch.BirdthYear = recMobile.BirdthYear;
            contractorSynch.Description = recMobile.Comments;
            contractorSynch.CategoryInfo = recMobile.SubCategoryId?.GetForeignKeyInfo<SubCategoryEntity>(GetCurrentFamilyDb());
            contractorSynch.Gender = recMobile.Gender;
            contractorSynch.Receiver = recMobile.Customer > 0;
            contractorSynch.Supplier = recMobile.Supplier > 0;
            contractorSynch.CategoryStat = recMobile.CategoryStat;
            contractorSynch.Latitude = recMobile.Latitude;
            contractorSynch.Longitude = recMobile.Longitude;
			contractorSynch.PlaceId = recMobile.PlaceId;
			contractorSynch.PlaceJson = recMobile.PlaceJson;
            return contractorSynch;
        }
        #endregion

        /// <summary>
        /// Checks accounts, then transactions, then projects, and stops at the first kind found.
        /// When `bAny` is false, an account counts as a child if `UpdatedBy` is not "System".
        /// Otherwise an account counts only if it has children of its own. Example: a single
        /// account updated by "System" that has no children gives false, so the check moves on to
        /// transactions. All queries block on `.Result`.
        /// </summary>
        public override bool HasChildren(Guid idParent, bool bAny = false)
        {
            List<AccountEntity> accountChildren = Connection.Table<AccountEntity>().Where(x => x.ContractorId == idParent).ToListAsync().Result;
            bool result = accountChildren.Count > 0;

            if (result)
            {
                using (AccountRepository.AccountSqlLiteRepository accountRepository = new AccountRepository.AccountSqlLiteRepository())
                {
                    result = accountChildren.Any(x => (!bAny && x.UpdatedBy != "System") || accountRepository.HasChildren(x.Id));
                }
            }

            if (!result)
            {
                result = Connection.Table<TransactionEntity>().CountAsync(x => x.IdContractor == idParent).Result > 0;
            }

            if (!result)
            {

                result = Connection.Table<ProjectEntity>().CountAsync(x => x.ContractorId == idParent).Result > 0;
            }

            return result;
        }
        /// <summary>
        /// Rewrites the contractor foreign key columns in the three listed tables from `idOld` to
        /// `idNew`.
        /// </summary>
        protected override void UpdateChildren(Guid idOld, Guid idNew)
        {
            UpdateChildrenTable("Konto", "KNT_ID_KONTRAHENT", idOld, idNew);
            UpdateChildrenTable("Transakcja", "TR_ID_KONTRAHENT", idOld, idNew);
            UpdateChildrenTable("Projekt", "PR_ID_KONTRAHENT", idOld, idNew);
        }
    }
        /// <summary>
        /// Filter for `GetEntities`. By default `OnlyActive` is false and the two ids are null, so
        /// the default criteria match every contractor.
        /// </summary>
        public class GetContractorsCriteria {
        public bool OnlyActive { get; set; }
        public Guid? ContractorsGroupId { get; set; }
        public Guid? SubCategoryId { get; set; }
    }
}
