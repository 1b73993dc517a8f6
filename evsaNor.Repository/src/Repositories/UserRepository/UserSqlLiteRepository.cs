/*
 * SQLite repository for users, built on the named sync base repository. The public methods wrap
 * base helpers; most of them log unexpected failures through LogManager and then rethrow. The
 * overrides convert between the sync type UserDb and UserEntity and keep references to a user
 * consistent. Deletion can be checked two ways: CanDeleteEntity asks the project repository, and
 * HasChildren counts projects and then accounts directly. When a user's id is replaced,
 * UpdateChildren rewrites the user column in the Projekt and Konto tables.
 */
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.ProjectRepository;
using evsaNor.Sync.Types.LANDAVIKDb;
using System;
using System.Collections.Generic;
using System.Linq;

namespace evsaNor.Repository.Repositories.UserRepository
{
    public class UserSqlLiteRepository : SQLiteSynchNamedBaseRepository<UserDb, UserEntity>, IUserRepository
    {
        public UserSqlLiteRepository() { }

        #region IUserRepository
        /// <summary>
        /// dodanie nowego użytkownika
        /// </summary>
        /// <param name="user">dane użytkownika</param>
        public Guid AddEntity(UserEntity user)
        {
            try
            {
                // Add and get-by-id hold _dbLock here; the delete, list and update calls in this
                // class do not take it.
                lock (_dbLock)
                {
                    AddEntityBase<UserEntity>(user);

                    // The id is read after AddEntityBase returns.
                    return user.Id;
                }
            }
            catch (evsaNor.DataAccess.Exceptions.NameAlreadyExistsException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                // LogError returns at once and logs in the background, so the rethrow is not
                // delayed.
                LogManager.LogError(ex, "UserSqlLiteRepository", "AddEntity");
                throw ex;
            }
        }

        /// <summary>
        /// usuwa użytkownika o podanym id
        /// </summary>
        /// <param name="idUser">id użytkownika do usunięcia</param>
        public void DeleteEntity(Guid idUser)
        {
            try
            {
                DeleteEntiyBase<UserEntity>(idUser);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "UserSqlLiteRepository", "DeleteEntity");
                throw ex;
            }
        }

        /// <summary>
        /// pobranie listy użytkowników
        /// </summary>
        /// <returns>lista użytkowników</returns>
        public List<UserEntity> GetEntities(bool activeOnly = true)
        {
            try
            {
                // With activeOnly true, only users with Active == 1 are kept; with false, every
                // user is returned.
                return GetEntityList<UserEntity>()
                                .Where(w => (!activeOnly || w.Active == 1)).ToList();
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "UserSqlLiteRepository", "GetEntities");
                throw ex;
            }
        }

        /// <summary>
        /// pobranie użytkownika o podanym id
        /// </summary>
        /// <param name="idUser"></param>
        /// <returns></returns>
        public UserEntity GetEntityById(Guid idUser)
        {
            try
            {
                lock (_dbLock)
                {
                    return GetEntityByIdBase<UserEntity>(idUser);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "UserSqlLiteRepository", "GetEntityById");
                throw ex;
            }
        }

        /// <summary>
        /// aktualizacja danych użytkownika
        /// </summary>
        /// <param name="user">nowe dane użytkownika</param>
        public void UpdateEntity(UserEntity user)
        {
            try
            {
                // Failures here are rethrown without being logged.
                UpdateEntityBase<UserEntity>(user);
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
                //pobierz projekty dla tego użytkownika
                var rep = new ProjectSqlLiteRepository();
                // The user can be deleted only when this query finds no project with this UserId.
                var project = rep.GetProjects(new GetProjectCriteria() {UserId = id});

                return !project.Any();
            }
            catch (Exception e)
            {
                LogManager.LogError(e, "ProjectSqlLiteRepository", "CanDeleteEntity");
                throw e;
            }
        }

        #endregion

        #region IBaseModuleRepository
        protected override UserEntity ToMobileConvert(UserDb recSynch)
        {
            UserEntity ret = base.ToMobileConvert(recSynch);
            ret.Name = recSynch.Name;
            ret.FirstName = recSynch.FirstName;
            ret.SurName = recSynch.SurName;
            ret.Starting = recSynch.Start;
            ret.Internal = recSynch.Internal;
            ret.License = recSynch.License;
            ret.Email = recSynch.Email;
            ret.Description = recSynch.Description;
            // Active is stored locally as a byte: true becomes 1 and false becomes 0.
            ret.Active = recSynch.Active ? (byte)1 : (byte)0;

            return ret;
        }

        protected override UserDb ToSynchConvert(UserEntity recMobile)
        {
            UserDb ret = base.ToSynchConvert(recMobile);

            ret.Name = recMobile.Name;
            ret.FirstName = recMobile.FirstName;
            ret.SurName = recMobile.SurName;
            ret.Start = recMobile.Starting;
            ret.Internal = recMobile.Internal;
            ret.License = recMobile.License;
            ret.Email = recMobile.Email;
            ret.Description = recMobile.Description;
            // Any nonzero byte counts as active. For example, a value of 2 becomes true and comes
            // back as 1 on the next conversion.
            ret.Active = recMobile.Active > 0;

            return ret;
        }
        /// <summary>
        /// The accounts count runs only when no project refers to the user. Both counts block on
        /// CountAsync with Wait.
        /// </summary>
        public override bool HasChildren(Guid idParent, bool bAny = false)
        {
            bool ret = false;

             //sprawdź wykorzystanie w projektach
            var projectCountTask = Connection.Table<ProjectEntity>().CountAsync(x => x.UserId == idParent);
            projectCountTask.Wait();
            ret = projectCountTask.Result > 0;
            if (!ret) //i w kontach
            {
                var accountCountTask = Connection.Table<AccountEntity>().CountAsync(x => x.UserId == idParent);
                accountCountTask.Wait();
                ret = accountCountTask.Result > 0;
            }

            return ret;
        }
        protected override void UpdateChildren(Guid idOld, Guid idNew)
        {
            // Table and column names are those of the stored schema. Both the Projekt and Konto
            // tables are rewritten from idOld to idNew.
            UpdateChildrenTable("Projekt", "PR_ID_UZYTKOWNIK", idOld, idNew);
            UpdateChildrenTable("Konto", "KNT_ID_UZYTKOWNIK", idOld, idNew);
        }
        #endregion
    }
}
