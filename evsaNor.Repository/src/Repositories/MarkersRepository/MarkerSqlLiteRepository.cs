/*
 * Stores markers and their child marker elements in SQLite through a synchronizing base
 * repository, and converts between the local MarkerEntity and the sync-side Marker record. Adding
 * or updating a marker can carry a list of elements. SynchronizeMarkerElems reconciles that list
 * against the elements stored for the marker, updating or inserting the listed ones and deleting
 * stored ones that are no longer listed. Deleting a marker first removes its elements through
 * MarkerElemsSqlLiteRepository. CanDeleteEntity allows deletion only while no transaction link
 * points at any of those elements, and most public operations log an exception before rethrowing
 * it.
 */
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.MarkerElemsRepository;
using System;
using System.Collections.Generic;
using System.Linq;

namespace evsaNor.Repository.Repositories.MarkersRepository {
    /// <summary>
    /// AddEntity and UpdateEntity forward to the marker-specific overloads with a null element
    /// list, which leaves the marker's stored elements untouched.
    /// </summary>
    public class MarkerSqlLiteRepository : SQLiteSynchNamedBaseRepository<evsaNor.Sync.Types.LANDAVIKDb.Marker, MarkerEntity>, IMarkerRepository, ICRUDRepository<MarkerEntity> {
         #region IRepository
       public MarkerSqlLiteRepository () : base() {}

       #region AddEntity
        
        public Guid AddEntity(MarkerEntity marker) {
            return AddMarker(marker, null);
        }

        /// <summary>
        /// The marker row is inserted before its elements are reconciled, both inside the base
        /// class's _dbLock, and the elements are attached using marker.Id as it stands after the
        /// insert.
        /// </summary>
        public Guid AddMarker(MarkerEntity marker, List<MarkerElemEntity> elems) {
            try {
                lock(_dbLock) {
                    AddEntityBase(marker);
    
                    if (elems != null)
                        SynchronizeMarkerElems(elems, marker.Id);

                    return marker.Id;
                }
            }
            catch (Exception ex) {
                LogManager.LogError(ex, "MarkerSqlLiteRepository", "AddMarker", "");
                throw ex;
            }
        }

        #endregion AddEntity

        #region DeleteEntity

        /// <summary>
        /// Adds logging around DoDeleteMarker, which itself takes no lock and logs nothing.
        /// </summary>
        public void DeleteEntity (Guid idMarker) {
            try {
                DoDeleteMarker(idMarker);
            }
            catch (Exception ex) {
                LogManager.LogError(ex, "MarkerSqlLiteRepository", "DeleteEntity", "");
                throw ex;
            }
        }

        public void DoDeleteMarker (Guid idMarker) {
            // Each element is deleted one at a time through the element repository before the
            // marker row itself, so no element row is left pointing at a removed marker.
            using (MarkerElemsSqlLiteRepository markerElemRep = new MarkerElemsSqlLiteRepository()) {
                //Usunięcie właściwości znacznika
                List<MarkerElemEntity> listMarkerProperties = markerElemRep.DoGetMarkerElems(idMarker);
                foreach (MarkerElemEntity prop in listMarkerProperties) {
                    markerElemRep.DoDeleteMarkerElem(prop.Id);
                }

                DeleteEntiyBase<MarkerEntity>(idMarker);
            }
        }

        #endregion DeleteEntity
        #region GetEntities
        
        public List<MarkerEntity> GetEntities (bool activeOnly) {
            try {
                // With activeOnly false every marker is kept; with true only rows whose byte flag
                // Active equals 1 are returned.
                return GetEntityList<MarkerEntity>().Where(m => !activeOnly || m.Active == 1).ToList();
            }
            catch (Exception ex) {
                LogManager.LogError(ex, "MarkerSqlLiteRepository", "GetEntities", "");
                throw ex;
            }
        }

        #endregion GetEntities
        #region GetEntityById

        public MarkerEntity GetEntityById(Guid idMarker) {
            try {
                lock (_dbLock) {
                    return GetEntityByIdBase<MarkerEntity>(idMarker);
                }
            }
            catch (Exception ex) {
                LogManager.LogError(ex, "MarkerSqlLiteRepository", "GetEntityById", "");
                throw ex;
            }
        }

        #endregion GetEntityById
        #region UpdateEntity
        
        public void UpdateEntity(MarkerEntity marker) {
            UpdateMarker(marker, null);
        }

        /// <summary>
        /// Unlike AddMarker, elements are reconciled before the marker row is updated, and no lock
        /// is taken here.
        /// </summary>
        public void UpdateMarker (MarkerEntity marker, List<MarkerElemEntity> elems) {
            try {
                if (elems != null)
                    SynchronizeMarkerElems(elems, marker.Id);

                UpdateEntityBase(marker);
            }
            catch (Exception ex) {
                throw ex;
            }

        }

        /// <summary>
        /// Matching is by Id only. Example: stored elements A and B with incoming list B and C
        /// gives B updated, C inserted and A deleted, and an empty incoming list deletes every
        /// stored element of the marker.
        /// </summary>
        private void SynchronizeMarkerElems (List<MarkerElemEntity> elems, Guid idMarker) {
            //Odszukaj wszystkie elementy które są aktualne w bazie oraz takie, które mają być do tej bazy wrzucone
            List<MarkerElemEntity> allCurrentMarkerElems = GetEntityList<MarkerElemEntity>().Where(w => w.MarkerId == idMarker).ToList();

            //Jłżeli na aktualnej liście nie ma takiego to go dodaj jak jest to go zmapuj
            foreach (MarkerElemEntity item in elems) {
                // The owner is overwritten on every incoming item, so whatever MarkerId it
                // carried, it is written as belonging to idMarker.
                item.MarkerId = idMarker;

                if (allCurrentMarkerElems.Any(e => e.Id == item.Id))
                    UpdateEntityBase(item);
                else
                    AddEntityBase(item);

            }

            //Jeżeli na aktualnej liście pojawiło się coś co nie jest wysyłane do aktualizacji to znaczy, że poprzez przyporządkowanie do znacznika trzeba usunąć własność
            IEnumerable<MarkerElemEntity> deletedProperties = allCurrentMarkerElems.Where(w => !elems.Any(a => a.Id == w.Id));
            // The deleted set is evaluated lazily here, and it only contains rows that belonged to
            // this marker when the method began.
            foreach (MarkerElemEntity deletedProp in deletedProperties) {
                DeleteEntiyBase<MarkerElemEntity>(deletedProp.Id);
            }
        }

        #endregion UpdateEntity
        #region CanDeleteEntity

        /// <summary>
        /// Returns true when no transaction link references any element of the marker, so a marker
        /// with no elements can always be deleted.
        /// </summary>
        public override bool CanDeleteEntity(Guid id) {
            try {
                lock (_dbLock) {
                    //Odszukaj wszystkie właściwości znacznika i sprawdź czy są wykorzystywane
                    MarkerElemsSqlLiteRepository markerPropRepository = new MarkerElemsSqlLiteRepository();
                    List<MarkerElemEntity> currentMarkerElems = markerPropRepository.DoGetMarkerElems(id);

                    return !GetEntityList<TransactionMarkerElemLinkEntity>().Any(w => currentMarkerElems.Any(a => a.Id == w.MarkerElemId));
                }
            }
            catch (Exception ex) {
                LogManager.LogError(ex, "MarkerSqlLiteRepository", "CheckifCanDeleteMarker", "");
                throw ex;
            }
        }
        #endregion

        protected override MarkerEntity ToMobileConvert(Sync.Types.LANDAVIKDb.Marker recSynch) {
            MarkerEntity item = base.ToMobileConvert(recSynch);

            // The byte flag becomes 1 for a true sync value and 0 otherwise; the sync Description
            // is carried in the local NameWys field.
            item.Active = (byte)(recSynch.Active ? 1 : 0);
            item.Name = recSynch.Name;
            item.NameWys = recSynch.Description;

            return item;
        }
        
        protected override evsaNor.Sync.Types.LANDAVIKDb.Marker ToSynchConvert(MarkerEntity recMobile) {
            evsaNor.Sync.Types.LANDAVIKDb.Marker item = base.ToSynchConvert(recMobile);
            
            // Any Active value above 0 maps back to true.
            item.Active = (recMobile.Active > 0);
            item.Name = recMobile.Name;
            item.Description = recMobile.NameWys;
            
            return item;
        }

        /// <summary>
        /// Loads the marker's elements synchronously and returns false if there are none. With bAny
        /// false, an element not last updated by "System" counts as a child by itself. Otherwise an
        /// element counts only when the element repository reports children for it. Example: bAny
        /// false and one user-edited element gives true without asking the element repository.
        /// </summary>
        public override bool HasChildren(Guid idParent, bool bAny = false) {
            bool ret = false;

            var res = Connection.Table<MarkerElemEntity>().Where(x => x.MarkerId == idParent).ToListAsync();
            res.Wait();
            ret = res.Result.Count > 0;

            if (ret) {
                using (MarkerElemsSqlLiteRepository markerElemRepository = new MarkerElemsSqlLiteRepository()) {
                    ret = res.Result.Any(x => (!bAny && x.UpdatedBy != "System") || markerElemRepository.HasChildren(x.Id));
                }
            }

            return ret;
        }

        protected override void UpdateChildren(Guid idOld, Guid idNew) {
            // The element table name and its marker column are handed to the base helper together
            // with the old and new marker ids.
            UpdateChildrenTable("ZnacznikElem", "ZNE_ID_ZNACZNIK", idOld, idNew);
        }

        #endregion IRepository
	}
}
