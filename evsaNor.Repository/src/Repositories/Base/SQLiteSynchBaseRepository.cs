using System;
using System.Collections.Generic;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Types;
using evsaNor.Sync;
using evsaNor.Sync.Types;

namespace evsaNor.Repository.Repositories.Base
{
    public  class SQLiteSynchBaseRepository<TS, TM> : SQLiteBaseRepository, ISyncCRUD<TS>, IDisposable where TS : BaseItem, new() where TM : class, IAuditableBaseEntity, new()
    {
        public SQLiteSynchBaseRepository() : base() { }

        /// <summary>
        /// Sprawdza, czy użytkownik ma uprawnienia do tej rodziny
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public new bool CheckPermission(Guid userId)
        {
            return true;
        }

        /// <summary>
        /// Nie wykorzystywane w tym poziomie
        /// </summary>
        /// <param name="newObj"></param>
        /// <returns></returns>
        new public TS Add(TS newObj)
        {
            return null;
        }
        /// <summary>
        /// Nie wykorzystywane w tym poziomie
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        new public TS GetById(Guid id)
        {
            return null;
        }
        /// <summary>
        /// Nie wykorzystywane w tym poziomie
        /// </summary>
        /// <returns></returns>
        new public IList<TS> GetAll()
        {
            return null;
        }
        /// <summary>
        /// Nie wykorzystywane w tym poziomie
        /// </summary>
        /// <param name="changedObj"></param>
        /// <returns></returns>
        new public TS Update(TS changedObj, object oItemDB = null)
        {
            return null;
        }
        /// <summary>
        /// Nie wykorzystywane w tym poziomie
        /// </summary>
        /// <param name="idToDelete"></param>
        /// <returns></returns>
        new public bool Delete(Guid idToDelete)
        {
            return false;
        }

       
        /// <summary>
        /// Pobiera do synchronizacji obiekty z lokalnej bazy danych
        /// </summary>
        /// <param name="dtLastSynch"></param>
        /// <returns></returns>
        public List<TS> Fill( DateTime dtLastSynch)
        {

            try
            {
                List<TS> aRet = new List<TS>();
               
                foreach (var rec in GetEntityListForSynchronization<TM>(dtLastSynch))
                {
                    // Conversion of a null record still yields an empty TS, so the null check only
                    // skips results of overridden converters that return null.
                    TS conv = ToSynchConvert(rec);

                    if (conv != null)
                    {
                        //if UpdatedBy == "System" - lacznik powinien być wysłany do serwisu jako osierocony
                        if (rec.UpdatedBy == "System" && HasChildren(rec.Id))
                        {
                            conv.UpdatedBy = "SystemUsed";
                        }

                        aRet.Add(conv);
                    }
                }

                return aRet;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "SQLiteSynchBaseRepository", "Fill_for:" + typeof(TS).Name);
                throw ex;
            }
        }
        /// <summary>
        /// Zapisuje dane otrzymane z serwera do bazy lokalnej (Synchronizacja)
        /// </summary>
        /// <param name="list"></param>
        public void SynchToDb(IList<TS> list)
        {
            if (list == null)
            { return; }

            // Items are applied one by one. The first failure ends the loop, and items already
            // written stay written.
            foreach (var item in list)
            {
                try
                {
                    //trzeba traktować tyle samo na poziomie bazowych encji

                    TM rec = ToMobileConvert(item);

                    // For deletions the row is found by its unique key rather than by the incoming
                    // id alone, so a local copy under another id is removed too.
                    if (rec.ObjectState == ObjectStateEnum.deleted)
                    {
                        //aby wykasować wyszukuję po kluczu unikalnym
                        TM reco = Lookup(rec, true);

                        if (reco != null)
                        {
                            DeleteEntiyBase<TM>(reco, true);
                        }

                    }
                    else
                    {
                        TM reco = Lookup(rec, true);

                        if (reco == null)
                        {
                            //Nowy wpis
                            AddSync(rec);
                        }
                        else
                        {
                            // Named entities can match by name while carrying another id. The key
                            // cannot change in place, so the local row is deleted and re-added
                            // under the server id, and its children are repointed afterwards.
                            if (rec is INamedEntity
                                && reco.Id != rec.Id)
                            {
                                //musze usunąc stary poniewaz nie mozna zmienic klucza
                                DeleteEntiyBase<TM>(reco.Id, true);
                                //możliwość dodania tego samego elementu o innym ID i tym samym name, wiec sprawdzam klucz pod warunkiem zmiany klucza
                                if (Connection.FindAsync<TM>(rec.Id).Result == null)
                                {
                                    AddSync(rec);
                                }
                                else
                                {
                                    UpdateSync(rec);
                                }
                                // This runs after the new row exists, so child rows never point at
                                // an id that is missing from the table.
                                UpdateChildren(reco.Id, rec.Id);
                            }
                            else
                            {
                                UpdateSync(rec);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        public void AddSync(TM entity)
        {
            // Deleted records are never inserted, so a deletion for a row that is absent locally
            // leaves nothing behind.
            if (entity.ObjectState != ObjectStateEnum.deleted)
            {
                this.AddEntityBase<TM>(entity, true);
            }
        }

        public void UpdateSync(TM entity)
        {
            this.UpdateEntityBase<TM>(entity, true);
        }

        // Forms of the base helpers for this store's own record type TM, so derived stores can
        // call them without a type argument.
        protected void DeleteEntiyBase(Guid id, bool synchronization = false)
        {
            DeleteEntiyBase<TM>(id, synchronization);
        }

        protected void DeleteEntiyBase(IBaseEntity entity, bool synchronization = false)
        {
            DeleteEntiyBase<TM>(entity, synchronization);
        }

        protected TM GetEntityByIdBase(Guid id, bool synchronization = false)
        {
            return GetEntityByIdBase<TM>(id, synchronization);
        }

        #region IDisposable Support
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion

        /// <summary>
        /// The base match is by id only. Subclasses add a fallback by name or by group and name.
        /// </summary>
        protected virtual TM Lookup(TM item, bool synchronization = false)
        {
            //wyszukanie tylko po id - nadrzedny musi nadpisac
            return GetEntityByIdBase<TM>(item.Id, synchronization);
        }

        public virtual bool CanDeleteEntity(Guid id)
        {
            try
            {
                // bAny is passed as true. An override may ignore it and apply its own rule.
                return !HasChildren(id, true);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "SQLiteSynchBaseRepository", "CanDeleteEntity");
                throw ex;
            }
        }
        /// <summary>
        /// Czy dany obiekt ma elementy potomne w tabelach połączonych
        /// </summary>
        /// <returns></returns>
        public virtual bool HasChildren(Guid idParent, bool bAny = false)
        {
            // The default reports children so that deletion is refused and "System" records are
            // marked as used unless a subclass checks for real.
            return true;
        }

        /// <summary>
        /// Uaktualnia elementy nalezace do obiektu, który podmienia dane na serwerze wywyołana z poziomu root
        /// </summary>
        /// <param name="idOld"></param>
        /// <param name="idNew"></param>
        protected virtual void UpdateChildren(Guid idOld, Guid idNew)
        {
        }

        //zastepczy update za pomoca kwerendy
        protected void UpdateChildrenTable(string table, string sFld, Guid idOld, Guid idNew)
        {
            // Table and column names are formatted straight into the SQL, so only fixed
            // identifiers may be passed. The ids go in as parameters.
            string sql = string.Format("UPDATE {0} SET {1} = ? WHERE {1} = ?", table, sFld);
            // The returned task is not awaited, so the update may finish after this method
            // returns.
            Connection.ExecuteAsync(sql, idNew.ToString(), idOld.ToString());
        }
        protected virtual TM ToMobileConvert(TS recSynch)
        {
            TM recMobile = new TM();
            if (recSynch != null)
            {
                // The server's deleted flag becomes the deleted state. Every other record arrives
                // as saved.
                if (recSynch.RecordDeleted)
                {
                    recMobile.ObjectState = ObjectStateEnum.deleted;
                }
                else
                {
                    recMobile.ObjectState = ObjectStateEnum.saved;
                }
                recMobile.Id = recSynch.Id;
                recMobile.Created = recSynch.Created;
                recMobile.CreatedBy = recSynch.CreatedBy;
                recMobile.UpdatedBy = recSynch.UpdatedBy;
                recMobile.Updated = recSynch.Updated;
                recMobile.FamilyDb = recSynch.FamilyDB;
            }
            return recMobile;
        }

        protected virtual TS ToSynchConvert(TM recMobile)
        {
            TS recSynch = new TS();
            if (recMobile != null)
            {
                recSynch.RecordDeleted = (recMobile.ObjectState == ObjectStateEnum.deleted);
                recSynch.Id = recMobile.Id;
                recSynch.Created = recMobile.Created;
                recSynch.CreatedBy = recMobile.CreatedBy;
                recSynch.Updated = recMobile.Updated;
                recSynch.UpdatedBy = recMobile.UpdatedBy;
                recSynch.FamilyDB = recMobile.FamilyDb;
            }
            return recSynch;
        }
    }
    public class SQLiteSynchGroupedNamedBaseRepository<TS, TM> : SQLiteSynchBaseRepository<TS, TM> where TS : NamedGroupedBaseItem, new() where TM : class, INamedGroupedEntity, new()
    {
        public SQLiteSynchGroupedNamedBaseRepository() : base() { }

        /// <summary>
        /// The id is tried first. Only when nothing matches is the lookup by group and name used.
        /// </summary>
        protected override TM Lookup(TM item, bool synchronization = false)
        {
            TM oRet = GetEntityByIdBase<TM>(item.Id, synchronization);

            if (oRet == null)
            {
                oRet = GetEntityByGroupName<TM>(item, synchronization);
            }
            return oRet;
        }
    }

    public class SQLiteSynchNamedBaseRepository<TS, TM> : SQLiteSynchBaseRepository<TS, TM> where TS : NamedBaseItem, new() where TM : class, INamedEntity, new()
    {
        public SQLiteSynchNamedBaseRepository() : base() { }

        /// <summary>
        /// The id is tried first. Only when nothing matches is the lookup by name used.
        /// </summary>
        protected override TM Lookup(TM item, bool synchronization = false)
        {
            TM oRet = GetEntityByIdBase<TM>(item.Id, synchronization);

            if (oRet == null)
            {
                oRet = GetEntityByName<TM>(item, synchronization);
            }
            return oRet;
        }
    }
}
