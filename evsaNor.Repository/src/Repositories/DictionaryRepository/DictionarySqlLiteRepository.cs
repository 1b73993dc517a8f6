/*
 * Stores grouped dictionary entries in SQLite through the synced, grouped and named base
 * repository, converting between the sync type `Dictionary` and `DictionaryEntity`. Add, list and
 * single reads run under `_dbLock`, and most failures are logged and rethrown. Entries are
 * referenced by projects through their status id. For that reason, `CanDeleteEntity` and
 * `HasChildren` both look for projects whose `StatusId` equals the entry id, and `UpdateChildren`
 * repoints that column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using SQLite;
using evsaNor.Sync.Types.LANDAVIKDb;
using evsaNor.DataAccess.Exceptions;

namespace evsaNor.Repository.Repositories.DictionaryRepository {
    public class DictionarySqlLiteRepository : SQLiteSynchGroupedNamedBaseRepository<Dictionary, DictionaryEntity>, IDictionaryRepository {
        public DictionarySqlLiteRepository() : base() { }

        #region IDictionaryBaseRepository Implementation

        /// <summary>
        /// Returns the `Id` read from the passed entity after the base add. Name conflicts are
        /// rethrown unlogged, and other errors are logged first.
        /// </summary>
        public Guid AddEntity(DictionaryEntity dictionary) {
            try {
                lock (_dbLock) {
                    // Generica metoda dodajaca
                    AddEntityBase<DictionaryEntity>(dictionary);

                    return dictionary.Id;
                }
            } catch(NameAlreadyExistsException ex) {
                throw ex;
            } catch (Exception ex) {
                LogManager.LogError(ex, "DictionarySqlLiteRepository", "AddEntity", "");
                throw ex;
            }
        }

        public void DeleteEntity(Guid idDictionary) {
            try {
                // Generica metoda usuwajaca
                DeleteEntiyBase<DictionaryEntity>(idDictionary);
            } catch (Exception ex) {
                LogManager.LogError(ex, "DictionarySqlLiteRepository", "DeleteEntity", "");
                throw ex;
            }
        }

        /// <summary>
        /// Loads the full list under the lock and filters it in memory. When `activeOnly` is set,
        /// only entries with `Active` equal to 1 are kept; when it is not set, every entry is
        /// returned.
        /// </summary>
        public List<DictionaryEntity> GetEntities(bool activeOnly) {
            try {
                lock (_dbLock) {
                    return GetEntityList<DictionaryEntity>().Where((w) => {
                        return (!activeOnly || (w.Active == 1));
                    }).ToList();
                }
            } catch (Exception ex) {
                LogManager.LogError(ex, "DictionarySqlLiteRepository", "GetEntities", "");
                throw ex;
            }
        }

        public DictionaryEntity GetEntityById(Guid idDictionary) {
            try {
                lock (_dbLock) {
                    // Generica metoda Select
                    return GetEntityByIdBase<DictionaryEntity>(idDictionary);
                }
            } catch (Exception ex) {
                LogManager.LogError(ex, "DictionarySqlLiteRepository", "GetEntityById", "");
                throw ex;
            }
        }

        /// <summary>
        /// Failures are rethrown without being logged.
        /// </summary>
        public void UpdateEntity(DictionaryEntity dictionary) {
            try {
                // Generica metoda update
                UpdateEntityBase<DictionaryEntity>(dictionary);
            } catch (Exception ex) {
                throw ex;
            }
        }
        /// <summary>
        /// Queries through a new project repository using `StatusId` criteria, and returns true
        /// only when no project is found.
        /// </summary>
        public override bool CanDeleteEntity(Guid id) {
            try {
                ProjectRepository.ProjectSqlLiteRepository projectRepository = new ProjectRepository.ProjectSqlLiteRepository();
                return !projectRepository.GetProjects(new ProjectRepository.GetProjectCriteria() {
                    StatusId = id
                }).Any();
            } catch (Exception ex) {
                LogManager.LogError(ex, "ProjectSqlLiteRepository", "CanDeleteEntity", "");
                throw ex;
            }
        }

        #endregion

        #region Metoda converujaca z Dictionary do DictionaryEntity

        /// <summary>
        /// `Guid.Parse` requires `ParentGroup` and its `Id` to be present and a valid GUID string;
        /// otherwise it throws. The names cross over: the sync `Value` becomes `Name`, the sync
        /// `Name` becomes `ShortName`, and `Deflaut` becomes `DefaultVal`.
        /// </summary>
        protected override DictionaryEntity ToMobileConvert(Dictionary recSynch) {
            DictionaryEntity newEntity = base.ToMobileConvert(recSynch);
            newEntity.GroupId = Guid.Parse(recSynch.ParentGroup.Id);
            newEntity.Active = recSynch.Active ? (byte)1 : (byte)0;
            newEntity.Description = recSynch.Description;
            newEntity.Order = recSynch.Order;
            newEntity.Name = recSynch.Value;
            newEntity.DefaultVal = recSynch.Deflaut;
            newEntity.ShortName = recSynch.Name;
            newEntity.ForeColor = recSynch.ForeColor;
            newEntity.BackColor = recSynch.BackColor;

            return newEntity;
        }

        #endregion

        #region Metoda converujaca z DictionaryEntity do Dictionary

        /// <summary>
        /// Reverses the crossover in `ToMobileConvert`: `Name` goes back to `Value` and `ShortName`
        /// goes back to `Name`. `Active` values above zero become true.
        /// </summary>
        protected override Dictionary ToSynchConvert(DictionaryEntity recMobile) {
            Dictionary dictionarySynch = base.ToSynchConvert(recMobile);
            dictionarySynch.ParentGroup = recMobile.GroupId.GetForeignKeyInfo();
            dictionarySynch.Active = recMobile.Active > 0;
            dictionarySynch.Description = recMobile.Description;
            dictionarySynch.Order = recMobile.Order;
            dictionarySynch.Value = recMobile.Name;
            dictionarySynch.Deflaut = recMobile.DefaultVal;
            dictionarySynch.Name = recMobile.ShortName;
            dictionarySynch.ForeColor = recMobile.ForeColor;
            dictionarySynch.BackColor = recMobile.BackColor;

            return dictionarySynch;
        }
        #endregion

        /// <summary>
        /// Counts projects whose `StatusId` equals the entry id directly on the connection,
        /// blocking on `.Result`.
        /// </summary>
        public override bool HasChildren(Guid idParent, bool bAny = false) {
            return Connection.Table<ProjectEntity>().Where(x => x.StatusId == idParent).CountAsync().Result > 0;
        }
        /// <summary>
        /// Repoints the project status column from `idOld` to `idNew`.
        /// </summary>
        protected override void UpdateChildren(Guid idOld, Guid idNew) {
            UpdateChildrenTable("Projekt", "PR_ID_STATUS", idOld, idNew);
        }
    }
}
