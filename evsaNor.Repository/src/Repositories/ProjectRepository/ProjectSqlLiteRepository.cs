/*
 * Stores project records in the local SQLite database and converts them to and from the Project
 * sync record. The public methods hand the work to generic base helpers, several of them inside
 * the static SQLiteBaseRepository._dbLock. Failures other than name conflicts are logged with the
 * class and method name and then rethrown. GetProjects loads the project list and filters it in
 * memory by optional status and user. Foreign keys are translated through lookups scoped to the
 * current family database in both conversion directions, and the child check and id updates refer
 * to the transaction table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using evsaNor.DataAccess.Exceptions;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.ContractorsRepository;
using evsaNor.Repository.Repositories.DictionaryRepository;

using evsaNor.Sync.Types.LANDAVIKDb;


namespace evsaNor.Repository.Repositories.ProjectRepository
{
    /// <summary>
    /// Filter for GetProjects: a null property matches any project, and a set property requires an
    /// equal value.
    /// </summary>
    public class GetProjectCriteria
    {
        public Guid? StatusId { get; set; }
        public Guid? UserId { get; set; }
    }

    public class ProjectSqlLiteRepository : SQLiteSynchNamedBaseRepository<Project, ProjectEntity>, IProjectRepository
    {


        public ProjectSqlLiteRepository()
            : base()
        { 
            
        }

        

        public Guid AddEntity(ProjectEntity project)
        {
            try
            {
                // The lock is a static field of SQLiteBaseRepository, so this insert is serialised
                // with any other repository code that takes the same lock.
                lock (SQLiteBaseRepository._dbLock)
                {
                    this.AddEntityBase<ProjectEntity>(project);
                    // Id is read after AddEntityBase returns, so the caller gets whatever value
                    // the entity holds once the insert is done.
                    return project.Id;
                }
            }
            catch (NameAlreadyExistsException ex)
            {
                // Name conflicts are rethrown without logging and reach the caller as their own
                // exception type.
                throw ex;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "ProjectSqlLiteRepository", "AddEntity", "");
                throw ex;
            }
        }

        public void DeleteEntity(Guid idProject)
        {
            try
            {
                this.DeleteEntiyBase<ProjectEntity>(idProject);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "ProjectSqlLiteRepository", "DeleteEntity", "");
                throw ex;
            }
        }


        public List<ProjectEntity> GetEntities(bool activeOnly = true)
        {
            try
            {
                // Returns the list from GetEntityList with no filtering applied here.
                return this.GetEntityList<ProjectEntity>();
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "ProjectSqlLiteRepository", "GetEntities", "");
                throw ex;
            }
        }

        public List<ProjectEntity> GetProjects(GetProjectCriteria criteria)
        {
            try
            {
                lock (SQLiteBaseRepository._dbLock)
                {
                    var arrAllEntities = this.GetEntityList<ProjectEntity>();


                    // Each criterion passes when it is null or equal to the entity's value. For
                    // example, with StatusId set and UserId null, the query keeps every project
                    // with that status whatever its user; with both null, it returns the whole
                    // list.
                    var arrEntities = arrAllEntities.Where(w => ((criteria.StatusId != null && criteria.StatusId == w.StatusId) || (criteria.StatusId == null))
                        && ((criteria.UserId != null && criteria.UserId == w.UserId) || (criteria.UserId == null)));

                    return arrEntities.ToList();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "ProjectSqlLiteRepository", "GetProjects", "");
                throw ex;
            }
        }

        public ProjectEntity GetEntityById(Guid idProject)
        {
            try
            {
                lock (SQLiteBaseRepository._dbLock)
                {
                    return this.GetEntityByIdBase<ProjectEntity>(idProject);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "ProjectSqlLiteRepository", "GetEntityById", "");
                throw ex;
            }
        }

        public void UpdateEntity(ProjectEntity project)
        {
            try
            {
                this.UpdateEntityBase<ProjectEntity>(project);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reports that no project may be deleted, whatever the id.
        /// </summary>
        public override bool CanDeleteEntity(Guid id)
        {
            return false;
        }
        
        /// <summary>
        /// Builds the local entity from a sync record. The base fields are filled first, then the
        /// plain values are copied, then the foreign keys are resolved within the current family
        /// database. Contractor, account and user are optional and leave their ids null when their
        /// info is absent.
        /// </summary>
        protected override ProjectEntity ToMobileConvert(Project recSynch)
        {
            var famId = GetCurrentFamilyDb();
            var item = base.ToMobileConvert(recSynch);
            item.Description = recSynch.Description;
            item.Name = recSynch.Name;
            item.Comments = recSynch.Comments;
            item.TimePlan = recSynch.TimePlan;
            item.TimeNewPlan = recSynch.TimeNewPlan;
            item.TimeSettled = recSynch.TimeSettled;

            item.Integration = recSynch.Integration;
            // Status, contractor and account use the grouped key lookup, while currency and user
            // use the plain one. RecordDeleted is passed to every lookup.
            item.StatusId = recSynch.StatusInfo.GetGroupedForeignKeyId<DictionaryEntity>(famId, recSynch.RecordDeleted);
            item.CurrencyId = recSynch.CurrencyInfo.GetForeignKeyId<CurrencyEntity>(famId, recSynch.RecordDeleted);
            item.ContractorId = recSynch.ContractorInfo?.GetGroupedForeignKeyId<ContractorEntity>(famId, recSynch.RecordDeleted);
            item.AccountId = recSynch.AccountInfo?.GetGroupedForeignKeyId<AccountEntity>(famId, recSynch.RecordDeleted);
            item.UserId = recSynch.UserInfo?.GetForeignKeyId<UserEntity>(famId, recSynch.RecordDeleted);


            return item;
        }

        /// <summary>
        /// Reverse of ToMobileConvert: ids become foreign-key info objects for the current family
        /// database.
        /// </summary>
        protected override Project ToSynchConvert(ProjectEntity recMobile)
        {
            var item = base.ToSynchConvert(recMobile);
            item.Description = recMobile.Description;
            item.Name = recMobile.Name;
            item.Comments = recMobile.Comments;
            item.TimePlan = recMobile.TimePlan;
            item.TimeNewPlan = recMobile.TimeNewPlan;
            item.TimeSettled = recMobile.TimeSettled;

            item.Integration = recMobile.Integration;
            item.StatusInfo = recMobile.StatusId.GetForeignKeyInfo<DictionaryEntity>(GetCurrentFamilyDb());
            item.CurrencyInfo = recMobile.CurrencyId.GetForeignKeyInfo<CurrencyEntity>(GetCurrentFamilyDb());
            // The null-conditional call leaves the info null when the optional id is null.
            item.ContractorInfo = recMobile.ContractorId?.GetForeignKeyInfo<ContractorEntity>(GetCurrentFamilyDb());
            item.AccountInfo = recMobile.AccountId?.GetForeignKeyInfo<AccountEntity>(GetCurrentFamilyDb());
            item.UserInfo = recMobile.UserId?.GetForeignKeyInfo<UserEntity>(GetCurrentFamilyDb());

            return item;
        }


        /// <summary>
        /// A project has children when at least one transaction refers to it. The asynchronous
        /// count is waited on synchronously.
        /// </summary>
        public override bool HasChildren(Guid idParent, bool bAny = false)
        {
            var task = Connection.Table<TransactionEntity>().CountAsync(x => x.IdProject == idParent);
            task.Wait();

            return task.Result > 0;
        }

        /// <summary>
        /// Passes the Transakcja table and its TR_ID_PROJECT column to UpdateChildrenTable, so
        /// project references move from idOld to idNew.
        /// </summary>
        protected override void UpdateChildren(Guid idOld, Guid idNew)
        {
            UpdateChildrenTable("Transakcja", "TR_ID_PROJECT", idOld, idNew);
        }
    }
}
