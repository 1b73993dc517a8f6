/*
 * Manages contractor groups in SQLite and maps them between the sync record ContractorGroup and
 * the local ContractorGroupEntity, keeping the sync Description in a local Comments field. It
 * follows the same shape as the category repository: synchronous CRUD, an async
 * GetEntitiesForChooser that filters on contractor names through a separate
 * ContractorsSqlLiteRepository, children-first deletion of a group's contractors, and HasChildren
 * used by CanDeleteEntity. UpdateChildren carries a changed group id into the Kontrahent table.
 */
namespace evsaNor.Repository.Repositories.ContractorsGroupsRepository
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using evsaNor.DataAccess.Exceptions;
    using evsaNor.Repository.Entities;
    using evsaNor.Repository.Repositories.Base;
    using evsaNor.Repository.Repositories.ContractorsRepository;
    using evsaNor.Sync.Types;
    using evsaNor.Sync.Types.LANDAVIKDb;

    /// <summary>
    /// Allows managing the Contractors Groups through SQLite database.
    /// </summary>
    public class ContractorsGroupsSqlLiteRepository : SQLiteSynchNamedBaseRepository<ContractorGroup, ContractorGroupEntity>, IContractorsGroupsRepository
    {
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the ContractorsGroupsSqlLiteRepository class.
        /// </summary>
        public ContractorsGroupsSqlLiteRepository() : base()
        {
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// The add entity.
        /// </summary>
        /// <param name="contractorsGroup">
        /// The contractors group.
        /// </param>
        /// <returns>
        /// A new identifier for ContractorsGroup </returns>
        public Guid AddEntity(ContractorGroupEntity contractorsGroup)
        {
            try
            {
                lock (_dbLock)
                {
                    this.AddEntityBase<ContractorGroupEntity>(contractorsGroup);
                    // Returns the Id the entity holds after AddEntityBase, read under the lock.
                    return contractorsGroup.Id;
                }
            }
            catch (NameAlreadyExistsException ex)
            {
                // A duplicate name is rethrown unlogged; other failures are logged by the next
                // handler.
                throw ex;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "ContractorsGroupsSqlLiteRepository", "AddEntity", "");
                throw ex;
            }
        }

        /// <summary>
        /// The remove ContractorsGroup.
        /// </summary>
        /// <param name="idContractorsGroup">
        /// The idContractorsGroup.
        /// </param>
        public void DeleteEntity(Guid idContractorsGroup)
        {
            try
            {
                var reposContractor = new ContractorsSqlLiteRepository();
                var crit = new GetContractorsCriteria();
                crit.ContractorsGroupId = idContractorsGroup;
                // Collects the contractors whose group is this one; each is deleted before the
                // group row.
                var list = reposContractor.GetEntities(crit);
                foreach (var elem in list)
                {
                    this.DeleteEntiyBase(elem);
                }
                // The group row is removed only after every contractor in the list has been
                // deleted. A failure partway stops the loop, leaves the remaining rows in place,
                // and is logged and rethrown.
                this.DeleteEntiyBase(idContractorsGroup);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "ContractorsGroupsSqlLiteRepository", "DeleteEntity", "");
                throw ex;
            }
        }

        public ContractorGroupEntity GetEntityById(Guid idContractorsGroup)
        {
            try
            {
                lock (_dbLock)
                {
                    // The result for an unknown id is whatever GetEntityByIdBase returns.
                    return this.GetEntityByIdBase(idContractorsGroup);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "ContractorsGroupsSqlLiteRepository", "GetEntityById", "");
                throw ex;
            }
        }

        public async Task<List<ContractorGroupEntity>> GetEntitiesForChooser(string filterValue)
        {
            List<ContractorEntity> listContractor = null;

            // A null or whitespace filter keeps listContractor null, so every active group is
            // returned.
            if (!string.IsNullOrWhiteSpace(filterValue))
            {
                var reposContractors = new ContractorsSqlLiteRepository();
                listContractor = reposContractors.GetEntities(false);
                // Name comparison ignores case by upper-casing both sides, so 'abc' matches 'ABC'.
                listContractor = listContractor.Where(w => w.Name.ToUpper() == filterValue.ToUpper()).ToList();
                reposContractors.Dispose();
            }

            return await Task.Run(
                () =>
                {
                    try
                    {
                        lock (_dbLock)
                        {
                            // Drops any active group that contains a contractor with the filtered
                            // name. Example: if a contractor named 'abc' sits in group G,
                            // filtering on 'ABC' leaves G out while other active groups stay.
                            return
                                this.GetEntityList<ContractorGroupEntity>()
                                    .Where(w => w.Active == 1 && (listContractor == null || !listContractor.Any(x => x.GroupId == w.Id)))
                                    .ToList();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogError(ex, "ContractorsGroupsSqlLiteRepository", "GetEntitiesForChooser", "");
                        throw ex;
                    }
                });
        }

        public List<ContractorGroupEntity> GetEntities(bool onlyActive)
        {
            try
            {
                // With onlyActive false every group is returned; with true, only those whose
                // Active byte is 1.
                return this.GetEntityList<ContractorGroupEntity>().Where(w => !onlyActive || w.Active == 1).ToList();
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "ContractorsGroupsSqlLiteRepository", "GetEntities", "");
                throw ex;
            }
        }

        /// <summary>
        /// The modify ContractorsGroup.
        /// </summary>
        /// <param name="contractorsGroup">
        /// The contractorsGroup.
        /// </param>
        public void UpdateEntity(ContractorGroupEntity contractorsGroup)
        {
            try
            {
                this.UpdateEntityBase(contractorsGroup);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public override bool CanDeleteEntity(Guid id)
        {
            try
            {
                // bAny true means contractors alone do not block deletion; only a contractor that
                // itself has children does.
                return !this.HasChildren(id, true);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "ContractorsGroupsSqlLiteRepository", "CanDeleteEntity", "");
                throw ex;
            }
        }

        /// <summary>
        /// The to mobile convert.
        /// </summary>
        /// <param name="recSynch">
        /// The rec synch.
        /// </param>
        /// <returns>
        /// The <see cref="ContractorGroupEntity"/>.
        /// </returns>
        protected override ContractorGroupEntity ToMobileConvert(ContractorGroup recSynch)
        {
            var ret = base.ToMobileConvert(recSynch);
            // Active becomes 1 for true and 0 for false in the local byte field.
            ret.Active = recSynch.Active ? (byte)1 : (byte)0;
            // The sync Description is kept in the local Comments field, and ToSynchConvert copies
            // it back.
            ret.Comments = recSynch.Description;
            ret.Form = recSynch.Form;
            ret.Name = recSynch.Name;
            return ret;
        }

        /// <summary>
        /// The to synch convert.
        /// </summary>
        /// <param name="recMobile">
        /// The rec mobile.
        /// </param>
        /// <returns>
        /// The <see cref="ContractorGroup"/>.
        /// </returns>
        protected override ContractorGroup ToSynchConvert(ContractorGroupEntity recMobile)
        {
            var ret = base.ToSynchConvert(recMobile);
            // Only an Active byte of exactly 1 maps to true; a value such as 2 becomes false here,
            // whereas the category mapping treats any nonzero value as true.
            ret.Active = recMobile.Active == 1;
            ret.Description = recMobile.Comments;
            ret.Form = recMobile.Form;
            ret.Name = recMobile.Name;
            return ret;
        }

        public override bool HasChildren(Guid idParent, bool bAny = false)
        {
            // Loads the contractors in this group; with none, the result is false without further
            // checks.
            var contractorsTask = this.Connection.Table<ContractorEntity>().Where(x => x.GroupId == idParent).ToListAsync();
            contractorsTask.Wait();
            var bRet = contractorsTask.Result.Count > 0;

            if (bRet)
            {
                using (var contractorRepository = new ContractorsSqlLiteRepository())
                {
                    // With bAny false, a contractor counts when its UpdatedBy is not 'System' or
                    // when it has children; with bAny true, only the children test applies.
                    // Example: one contractor updated by 'System' with no children gives false,
                    // while the same contractor with any other UpdatedBy gives true when bAny is
                    // false.
                    bRet = contractorsTask.Result.Any(
                        x =>
                            (!bAny && x.UpdatedBy != "System") || contractorRepository.HasChildren(x.Id, false));
                }
            }

            return bRet;
        }

        protected override void UpdateChildren(Guid idOld, Guid idNew)
        {
            // Passes the Kontrahent table and its KNH_ID_GRUPA column to UpdateChildrenTable with
            // the old and new group ids.
            this.UpdateChildrenTable("Kontrahent", "KNH_ID_GRUPA", idOld, idNew);
        }

        #endregion
    }
}
