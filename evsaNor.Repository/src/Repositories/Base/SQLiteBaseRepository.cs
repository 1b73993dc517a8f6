/*
 * Provides the common data access for SQLite entity repositories. Each read and write goes either
 * to a synchronous connection set by SetSyncMode, which SetSyncModeOff later disposes, or to the
 * shared async Connection, whose tasks are waited on so each method returns only after the
 * database call. Writes pass through SetIBaseEntityData, which stamps the family db, audit fields
 * and ObjectState, and deletes only mark rows as deleted. Reads skip deleted rows unless sync data
 * is asked for, and they are scoped to the current family db except for AccountGroupEntity. Typed
 * add and update check that the name is unique first.
 */
using evsaNor.DataAccess;
using evsaNor.DataAccess.Exceptions;
using evsaNor.DataAccess.Repositories.Base;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Repository.Types;
using evsaNor.Sync;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace evsaNor.Repository.Repositories.Base
{
    public class SQLiteBaseRepository : ISyncMode
    {
        protected static object _dbLock = new object();

        /// <summary>
        /// When non-null, every read and write uses this synchronous connection instead of
        /// Connection. SetSyncModeOff disposes it, so the repository owns the connection once it is
        /// set.
        /// </summary>
        protected SQLiteConnection Connection4Sync;
        /// <summary>
        /// Each access returns the shared global async connection, which nothing in this class
        /// disposes.
        /// </summary>
        public SQLiteAsyncConnection Connection { get { return Global.landavikConnection; } }

        private readonly ParamSqlLiteRepository paramRepository;

        public SQLiteBaseRepository()
        {
            paramRepository = new ParamSqlLiteRepository();
        }

        /// <summary>
        /// Rejecting null keeps IsSyncMode true only when a connection is actually present.
        /// </summary>
        public void SetSyncMode(SQLiteConnection cn)
        {
            if (cn == null)
            {
                throw new ArgumentNullException("cn");
            }
            Connection4Sync = cn;
        }

        /// <summary>
        /// Must follow SetSyncMode: with no sync connection set, Dispose is called on null and
        /// throws NullReferenceException. Afterwards, calls go back to Connection.
        /// </summary>
        public void SetSyncModeOff()
        {
            Connection4Sync.Dispose();
            Connection4Sync = null;
        }

        public bool IsSyncMode()
        {
            return Connection4Sync != null;
        }

        /// <summary>
        /// Created and CreatedBy are set only on insert, while Updated and UpdatedBy are set on
        /// every call, using local time and the user name from paramRepository. Errors are logged
        /// and rethrown.
        /// </summary>
        protected void SetIAuditableBaseEntityData(IAuditableBaseEntity entity, OperationTypeEnum operationType)
        {
            try
            {
                if (operationType == OperationTypeEnum.insert)
                {
                    entity.Created = DateTime.Now;
                    entity.CreatedBy = paramRepository.CurrentUserName;
                }
                entity.Updated = DateTime.Now;
                entity.UpdatedBy = paramRepository.CurrentUserName;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, GetType()?.Name ?? string.Empty, "SetIAuditableBaseEntityData", "");
                throw ex;
            }
        }

        /// <summary>
        /// With synchronization true, the incoming FamilyDb and audit fields are kept and only
        /// ObjectState is set. Insert and update both mark the row saved and delete marks it
        /// deleted; any other operation type leaves ObjectState unchanged.
        /// </summary>
        protected void SetIBaseEntityData(IBaseEntity entity, OperationTypeEnum operationType, bool synchronization)
        {
            try
            {
                if (!synchronization)
                {
                    SetFamilyDb(entity);

                    if (entity is IAuditableBaseEntity)
                    {
                        SetIAuditableBaseEntityData(entity as IAuditableBaseEntity, operationType);
                    }
                }
                if (operationType == OperationTypeEnum.insert)
                {
                    entity.ObjectState = ObjectStateEnum.saved;
                }
                else if (operationType == OperationTypeEnum.update)
                {
                    entity.ObjectState = ObjectStateEnum.saved;
                }
                else if (operationType == OperationTypeEnum.delete)
                {
                    entity.ObjectState = ObjectStateEnum.deleted;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, GetType()?.Name ?? string.Empty, "SetIBaseEntityData", "");
                throw ex;
            }
        }

        private void SetFamilyDb(IBaseEntity entity)
        {
            try
            {
                // AccountGroupEntity rows keep their FamilyDb, in line with reads that do not
                // scope that type by family.
                if (CheckIfIgnoreFamilyDb(entity))
                {
                    // skip
                    return;
                }
                entity.FamilyDb = GetCurrentFamilyDb();
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, GetType()?.Name ?? string.Empty, "SetFamilyDb", "");
                throw ex;
            }
        }

        protected Guid GetCurrentFamilyDb()
        {
            return paramRepository.CurrentFamilyDbId;
        }

        protected Guid GetCurrentUserId()
        {
            return paramRepository.CurrentUserId;
        }

        /// <summary>
        /// The lookup always uses synchronization false, so a row that is already deleted or
        /// belongs to another family db is not found, and the call then does nothing.
        /// </summary>
        protected void DeleteEntiyBase<T>(Guid id, bool synchronization = false) where T : class, IBaseEntity, new()
        {
            T entity = GetEntityByIdBase<T>(id);
            if (entity != null)
            {
                DeleteEntiyBase<T>(entity, synchronization);
            }
        }

        /// <summary>
        /// The row stays in the table and is updated with ObjectState deleted, so later reads that
        /// filter on state no longer return it.
        /// </summary>
        protected void DeleteEntiyBase<T>(IBaseEntity entity, bool synchronization = false) where T : IBaseEntity, new()
        {
            try
            {
                SetIBaseEntityData(entity, OperationTypeEnum.delete, synchronization);

                if (IsSyncMode())
                {
                    Connection4Sync.Update(entity);
                }
                else
                {
                    // Waiting makes the delete finish before the method returns, as for an add.
                    Connection.UpdateAsync(entity).Wait();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, GetType()?.Name ?? string.Empty, "DeleteEntiy", "");
                throw ex;
            }
        }

        /// <summary>
        /// For named types, the uniqueness check runs first, and NameAlreadyExistsException stops
        /// the insert before anything is written.
        /// </summary>
        protected void AddEntityBase<T>(IBaseEntity entity, bool synchronization = false) where T : class, IAuditableBaseEntity, new()
        {
            if (entity is INamedEntity)
            {
                CheckIfNameUnique<T>(entity as INamedEntity);
            }
            AddEntityBase(entity, synchronization);
        }

        /// <summary>
        /// Inserts without a name check, after FamilyDb, audit data and the saved state have been
        /// stamped.
        /// </summary>
        protected void AddEntityBase(IBaseEntity entity, bool synchronization = false)
        {
            try
            {
                SetIBaseEntityData(entity, OperationTypeEnum.insert, synchronization);

                if (IsSyncMode())
                {
                    Connection4Sync.Insert(entity);
                }
                else
                {
                    Connection.InsertAsync(entity).Wait();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, GetType()?.Name ?? string.Empty, "AddEntity", "");
                throw ex;
            }
        }

        /// <summary>
        /// Follows the same order as AddEntityBase&lt;T&gt;: the name check, then the plain update.
        /// The check skips the row with the entity's own Id, so keeping the current name passes.
        /// </summary>
        protected void UpdateEntityBase<T>(IBaseEntity entity, bool synchronization = false) where T : class, IAuditableBaseEntity, new()
        {
            if (entity is INamedEntity)
            {
                CheckIfNameUnique<T>(entity as INamedEntity);
            }
            UpdateEntityBase(entity, synchronization);
        }

        protected void UpdateEntityBase(IBaseEntity entity, bool synchronization = false)
        {
            try
            {
                SetIBaseEntityData(entity, OperationTypeEnum.update, synchronization);

                if (IsSyncMode())
                {
                    Connection4Sync.Update(entity);
                }
                else
                {
                    Connection.UpdateAsync(entity).Wait();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, GetType()?.Name ?? string.Empty, "UpdateEntity", "");
                throw ex;
            }
        }

        /// <summary>
        /// With synchronization true, soft-deleted rows count as existing, so the incoming row
        /// updates them; with false they are not found, and the insert branch is taken. An incoming
        /// row that is already marked deleted and has no local match is skipped.
        /// </summary>
        protected void AddOrUpdateEntity<T>(T entity, bool synchronization = false) where T : class, IAuditableBaseEntity, new()
        {
            var existingEntity = GetEntityByIdBase<T>(entity.Id, synchronization);
            if (existingEntity == null)
            {
                if (entity.ObjectState != ObjectStateEnum.deleted)
                {
                    // Insert
                    AddEntityBase<T>(entity, synchronization);
                }
            }
            else
            {
                // Update
                UpdateEntityBase<T>(entity, synchronization);
            }
        }

        /// <summary>
        /// Returns null when no row matches. With synchronization true, soft-deleted rows are
        /// returned too. AccountGroupEntity is matched by Id alone, and every other type only
        /// within the current family db.
        /// </summary>
        protected T GetEntityByIdBase<T>(Guid id, bool synchronization = false) where T : class, IBaseEntity, new()
        {
            try
            {
                T entity;

                System.Linq.Expressions.Expression<Func<T, bool>> pred = null;

                if (CheckIfIgnoreFamilyDb(typeof(T)))
                {
                    pred = (f => f.Id == id
                                && (synchronization || f.ObjectState != ObjectStateEnum.deleted));

                    if (IsSyncMode())
                    {
                        entity = Connection4Sync.Table<T>().FirstOrDefault(pred);
                    }
                    else
                    {
                        var task = Connection.Table<T>().FirstOrDefaultAsync(pred);
                        task.Wait();
                        entity = task.Result;
                    }
                }
                else
                {
                    // The family id is read once into a local before the predicate is built, and
                    // the same predicate then serves whichever connection is active.
                    Guid currentUserFamilyDb = GetCurrentFamilyDb();
                    pred = (f => f.Id == id
                                && (synchronization || f.ObjectState != ObjectStateEnum.deleted)
                                && f.FamilyDb == currentUserFamilyDb);

                    if (IsSyncMode())
                    {
                        entity = Connection4Sync.Table<T>().FirstOrDefault(pred);
                    }
                    else
                    {
                        var task = Connection.Table<T>().FirstOrDefaultAsync(pred);
                        task.Wait();
                        entity = task.Result;
                    }
                }

                return entity;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, GetType()?.Name ?? string.Empty, "GetEntityById", "");
                throw ex;
            }
        }

        /// <summary>
        /// Name is compared exactly in SQL, unlike the case-insensitive check in CheckIfNameUnique.
        /// Outside sync, deleted rows are skipped; in sync, only rows whose ObjectState equals that
        /// of the given entity match, so a deleted incoming entity finds only deleted rows.
        /// </summary>
        protected T GetEntityByName<T>(INamedEntity entity, bool synchronization = false) where T : class, INamedEntity, new()
        {
            try
            {
                T existEntity;

                System.Linq.Expressions.Expression<Func<T, bool>> pred = null;

                if (CheckIfIgnoreFamilyDb(typeof(T)))
                {
                    pred = (f => f.Name == entity.Name
                                && ((!synchronization && f.ObjectState != ObjectStateEnum.deleted)
                                    || (synchronization && f.ObjectState == entity.ObjectState)));

                    if (IsSyncMode())
                    {
                        existEntity = Connection4Sync.Table<T>().FirstOrDefault(pred);
                    }
                    else
                    {
                        var task = Connection.Table<T>().FirstOrDefaultAsync(pred);
                        task.Wait();
                        existEntity = task.Result;
                    }
                }
                else
                {
                    Guid currentUserFamilyDb = GetCurrentFamilyDb();
                    pred = (f => f.Name == entity.Name
                                && ((!synchronization && f.ObjectState != ObjectStateEnum.deleted)
                                    || (synchronization && f.ObjectState == entity.ObjectState))
                                && f.FamilyDb == currentUserFamilyDb);

                    if (IsSyncMode())
                    {
                        existEntity = Connection4Sync.Table<T>().FirstOrDefault(pred);
                    }
                    else
                    {
                        var task = Connection.Table<T>().FirstOrDefaultAsync(pred);
                        task.Wait();
                        existEntity = task.Result;
                    }
                }

                return existEntity;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, GetType()?.Name ?? string.Empty, "GetEntityByName", "");
                throw ex;
            }
        }

        protected T GetEntityByGroupName<T>(INamedGroupedEntity entity, bool synchronization = false) where T : class, INamedGroupedEntity, new()
        {
            try
            {
                T existEntity;

                System.Linq.Expressions.Expression<Func<T, bool>> pred = null;

                // Name, state and family are filtered in the query, and the group is compared
                // afterwards in memory, uppercased and trimmed, against the rows that come back.
                string entityGroup = entity.GetGroup().ToUpper().Trim();
                Func<T, bool> groupMatches;

                if (CheckIfIgnoreFamilyDb(typeof(T)))
                {
                    pred = (w => w.Name == entity.Name
                                && ((!synchronization && w.ObjectState != ObjectStateEnum.deleted)
                                    || (synchronization && w.ObjectState == entity.ObjectState)));

                    groupMatches = f => f.GetGroup().ToUpper().Trim() == entityGroup;

                    if (IsSyncMode())
                    {
                        existEntity = Connection4Sync.Table<T>().Where(pred).FirstOrDefault(groupMatches);
                    }
                    else
                    {
                        var task = Connection.Table<T>().Where(pred).ToListAsync();
                        task.Wait();
                        existEntity = task.Result.FirstOrDefault(groupMatches);
                    }
                }
                else
                {
                    Guid currentUserFamilyDb = GetCurrentFamilyDb();
                    pred = (w => w.Name == entity.Name
                                && ((!synchronization && w.ObjectState != ObjectStateEnum.deleted)
                                    || (synchronization && w.ObjectState == entity.ObjectState))
                                && w.FamilyDb == currentUserFamilyDb);

                    groupMatches = f => f.GetGroup().ToUpper().Trim() == entityGroup;

                    if (IsSyncMode())
                    {
                        existEntity = Connection4Sync.Table<T>().Where(pred).FirstOrDefault(groupMatches);
                    }
                    else
                    {
                        var task = Connection.Table<T>().Where(pred).ToListAsync();
                        task.Wait();
                        existEntity = task.Result.FirstOrDefault(groupMatches);
                    }
                }

                return existEntity;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, GetType()?.Name ?? string.Empty, "GetEntityByName", "");
                throw ex;
            }
        }

        /// <summary>
        /// Looks up a currency by Name within the current family db, skipping deleted rows, and
        /// returns null when none matches.
        /// </summary>
        protected CurrencyEntity GetCurrencyEntityByCode(string name)
        {
            try
            {
                CurrencyEntity existEntity = null;

                Guid currentUserFamilyDb = GetCurrentFamilyDb();
                System.Linq.Expressions.Expression<Func<CurrencyEntity, bool>> pred = (f => f.Name == name
                                                        && f.ObjectState != ObjectStateEnum.deleted
                                                        && f.FamilyDb == currentUserFamilyDb);
                if (IsSyncMode())
                {
                    existEntity = Connection4Sync.Table<CurrencyEntity>().FirstOrDefault(pred);
                }
                else
                {
                    var task = Connection.Table<CurrencyEntity>().FirstOrDefaultAsync(pred);
                    task.Wait();
                    existEntity = task.Result;
                }

                return existEntity;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, GetType()?.Name ?? string.Empty, "GetCurrencyEntityByCode", "");
                throw ex;
            }
        }

        /// <summary>
        /// Given a date, returns the rows changed since that date, including deleted ones; see
        /// GetEntityListInner.
        /// </summary>
        public List<T> GetEntityListForSynchronization<T>(DateTime? dateOfLastSynchronization) where T : class, IAuditableBaseEntity, new()
        {
            return GetEntityListInner<T>(dateOfLastSynchronization);
        }

        public List<T> GetEntityList<T>() where T : class, IAuditableBaseEntity, new()
        {
            return GetEntityListInner<T>(null);
        }

        private List<T> GetEntityListInner<T>(DateTime? dateOfLastSynchronization) where T : class, IAuditableBaseEntity, new()
        {
            try
            {
                List<T> result;

                System.Linq.Expressions.Expression<Func<T, bool>> pred = null;

                if (CheckIfIgnoreFamilyDb(typeof(T)))
                {
                    if (dateOfLastSynchronization != null)
                    {
                        // Selects rows created or updated strictly after the date, plus rows with
                        // UpdatedBy "System" at any date; deleted rows are included. With a date
                        // of 10:00, a row updated at 10:05 is returned, as is one updated at 09:00
                        // by "System", but not one created exactly at 10:00 by a user.
                        pred = (w => w.Created > dateOfLastSynchronization || w.UpdatedBy == "System"
                            || w.Updated > dateOfLastSynchronization);
                        if (IsSyncMode())
                        {
                            result = Connection4Sync.Table<T>().Where(pred).ToList();
                        }
                        else
                        {
                            var task = Connection.Table<T>().Where(pred).ToListAsync();
                            task.Wait();
                            result = task.Result;
                        }
                    }
                    else
                    {
                        // Without a date, only rows not marked deleted are returned.
                        pred = (w => w.ObjectState != ObjectStateEnum.deleted);
                        if (IsSyncMode())
                        {
                            result = Connection4Sync.Table<T>().Where(pred).ToList();
                        }
                        else
                        {
                            var task = Connection.Table<T>().Where(pred).ToListAsync();
                            task.Wait();
                            result = task.Result;
                        }
                    }
                }
                else
                {
                    // Applies the same two filters, each also limited to the current family db.
                    Guid currentUserFamilyDb = GetCurrentFamilyDb();

                    if (dateOfLastSynchronization != null)
                    {
                        pred = (w => (w.Created > dateOfLastSynchronization || w.UpdatedBy == "System"
                            || w.Updated > dateOfLastSynchronization)
                            && w.FamilyDb == currentUserFamilyDb);
                        if (IsSyncMode())
                        {
                            result = Connection4Sync.Table<T>().Where(pred).ToList();
                        }
                        else
                        {
                            var task = Connection.Table<T>().Where(pred).ToListAsync();
                            task.Wait();
                            result = task.Result;
                        }
                    }
                    else
                    {
                        pred = (w => w.ObjectState != ObjectStateEnum.deleted
                                    && w.FamilyDb == currentUserFamilyDb);
                        if (IsSyncMode())
                        {
                            result = Connection4Sync.Table<T>().Where(pred).ToList();
                        }
                        else
                        {
                            var task = Connection.Table<T>().Where(pred).ToListAsync();
                            task.Wait();
                            result = task.Result;
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, GetType()?.Name ?? string.Empty, "GetEntityList", "");
                throw ex;
            }
        }

        private bool CheckIfVisibleInUi(IBaseEntity entity)
        {
            return entity.ObjectState != ObjectStateEnum.deleted;
        }

        private bool CheckIfSendToSynchronization(IAuditableBaseEntity entity, DateTime dateOfLastSynchronization)
        {
            return entity.Created > dateOfLastSynchronization || entity.Updated > dateOfLastSynchronization;
        }

        /// <summary>
        /// Compares the exact type, whereas the entity overload below uses is and so also matches
        /// types derived from AccountGroupEntity.
        /// </summary>
        private bool CheckIfIgnoreFamilyDb(Type type)
        {
            if (type == typeof(AccountGroupEntity))
            {
                return true;
            }
            return false;
        }

        private bool CheckIfIgnoreFamilyDb(IBaseEntity entity)
        {
            if (entity is AccountGroupEntity)
            {
                return true;
            }
            return false;
        }

        private bool CheckFamilyDb(IBaseEntity entity)
        {
            try
            {
                Guid currentUserFamilyDb = GetCurrentFamilyDb();
                return CheckIfIgnoreFamilyDb(entity) || currentUserFamilyDb == entity.FamilyDb;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, GetType()?.Name ?? string.Empty, "CheckFamilyDb", "");
                throw ex;
            }
        }

        /// <summary>
        /// Entities marked deleted skip the check. Otherwise all live rows of T in the current
        /// family db are loaded through GetEntityList and compared in memory, with names uppercased
        /// and trimmed and the row with the same Id ignored.
        /// </summary>
        protected void CheckIfNameUnique<T>(INamedEntity entity) where T : class, IAuditableBaseEntity, new()
        {
            if (entity.ObjectState == ObjectStateEnum.deleted)
            {
                // no check if deleted
                return;
            }
            try
            {
                var groupedEntity = entity as INamedGroupedEntity;
                if (groupedEntity != null)
                {
                    // has Grouping
                    var entityGroup = groupedEntity.GetGroup().ToUpper().Trim();

                    // Grouped types clash only when both name and group match: an existing "Cash"
                    // in group "A" blocks " CASH " in group "a" but not "Cash" in group "B".
                    if (GetEntityList<T>().Where(w => w.ObjectState != ObjectStateEnum.deleted
                        && (w as INamedGroupedEntity) != null
                        && (w as INamedGroupedEntity).Name.ToUpper().Trim() == groupedEntity.Name.ToUpper().Trim()
                        && w.Id != groupedEntity.Id).ToList()
                        .Any(x => (x as INamedGroupedEntity) != null && (x as INamedGroupedEntity).GetGroup().ToUpper().Trim() == entityGroup))
                    {
                        throw new NameAlreadyExistsException();
                    }
                }
                else
                {
                    // no Grouping
                    if (GetEntityList<T>().Where(w => w.ObjectState != ObjectStateEnum.deleted
                        && (w as INamedEntity) != null
                        && (w as INamedEntity).Name.ToUpper().Trim() == entity.Name.ToUpper().Trim()
                        && w.Id != entity.Id).Any())
                    {
                        // Plain named types clash on the name alone, so "Bank" blocks " bank ".
                        throw new NameAlreadyExistsException();
                    }
                }
            }
            catch (NameAlreadyExistsException nex)
            {
                // The name error is rethrown without logging; only other exceptions are logged.
                throw nex;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, GetType()?.Name ?? string.Empty, "CheckIfNameUnique", "");
                throw ex;
            }
        }
    }
}
