/*
 * Manages marker elements in the local SQLite database: adding, listing, updating and deleting
 * them, and finding those linked to a transaction. Unlike the other repositories here, its public
 * methods are synchronous. Links between transactions and marker elements are kept in a separate
 * link entity. Deletion removes those links before the element itself, and both CanDeleteEntity
 * and HasChildren treat an existing link as a sign that the element is in use. The conversions map
 * the active flag between byte and bool, and the parent marker between a local Guid and
 * foreign-key info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using evsaNor.Repository.Entities;
using evsaNor.Sync.Types;
using evsaNor.Sync.Types.LANDAVIKDb;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Types;
using System.Linq.Expressions;
using evsaNor.Repository;

namespace evsaNor.Repository.Repositories.MarkerElemsRepository
{
    public class MarkerElemsSqlLiteRepository : SQLiteSynchGroupedNamedBaseRepository<MarkerElem, MarkerElemEntity>, IMarkerElemsRepository
    {
        public MarkerElemsSqlLiteRepository() : base()
        {
        }
        public Guid AddEntity(MarkerElemEntity markerElem)
        {
            try
            {
                lock (_dbLock)
                {
                    base.AddEntityBase(markerElem, false);
                    return markerElem.Id;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "MarkerElemsSqlLiteRepository", "AddMarkerElem");
                throw ex;
            }
        }
        /// <summary>
        /// Goes through DoDeleteMarkerElem, so the element's links to transactions are removed
        /// before the element itself.
        /// </summary>
        public void DeleteEntity(Guid idMarkerElem)
        {
            try
            {
                this.DoDeleteMarkerElem(idMarkerElem);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "MarkerElemsSqlLiteRepository", "DeleteMarkerElem");
                throw ex;
            }
        }

        /// <summary>
        /// The order matters: links are deleted first, so no link is left pointing at a removed
        /// element. This public variant does not log errors.
        /// </summary>
        public void DoDeleteMarkerElem(Guid idMarkerElem)
        {
            DeleteConnectionsWithTransactions(idMarkerElem);
            base.DeleteEntiyBase<MarkerElemEntity>(idMarkerElem, false);
        }
        public List<MarkerElemEntity> GetEntities(bool activeOnly)
        {

            try
            {
                return base.GetEntityList<MarkerElemEntity>().Where(m => !activeOnly || m.Active == 1).ToList();
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "MarkerElemsSqlLiteRepository", "GetEntities");
                throw ex;
            }

        }

        /// <summary>
        /// Lookup by Id is not offered by this repository; this member always throws
        /// NotSupportedException.
        /// </summary>
        public MarkerElemEntity GetEntityById(Guid id)
        {
            throw new NotSupportedException();
        }

        public List<MarkerElemEntity> GetMarkerElems(Guid? idMarker, bool onlyActive)
        {
            try
            {
                return this.DoGetMarkerElems(idMarker, onlyActive);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "MarkerElemsSqlLiteRepository", "GetMarkerElems");
                throw ex;
            }
        }
        /// <summary>
        /// A null or Guid.Empty idMarker means no marker filter. For example, (null, true) returns
        /// every active element across all markers, while (markerId, false) returns all elements of
        /// that one marker.
        /// </summary>
        public List<MarkerElemEntity> DoGetMarkerElems(Guid? idMarker, bool onlyActive = false)
        {
            return base.GetEntityList<MarkerElemEntity>().Where(w => (!idMarker.HasValue || idMarker.Value == Guid.Empty || w.MarkerId == idMarker.Value) && (!onlyActive || w.Active == 1)).ToList();
        }

        /// <summary>
        /// Loads all link records and all marker elements, then joins them in memory. elemsId is a
        /// deferred query over the loaded links, and Contains evaluates it again for each element
        /// it checks. A transaction with no links gives an empty list.
        /// </summary>
        public List<MarkerElemEntity> GetMarkerElemsByTransactionId(Guid idTransaction)
        {
            try
            {
                var markerElemLinks = GetEntityList<TransactionMarkerElemLinkEntity>();
                var elemsId = markerElemLinks.Where(w => w.TransactionId == idTransaction).Select(s => s.MarkerElemId);

                return GetEntityList<MarkerElemEntity>().Where(w => elemsId.Contains(w.Id)).ToList();

            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "MarkerElemsSqlLiteRepository", "GetMarkerElemsByTransactionId");
                throw ex;
            }
        }

        private void DeleteConnectionsWithTransactions(Guid idMarkerElem)
        {
            try
            {
                // Collects the links for this element with a blocking query, then deletes each
                // link by its Id through the base helper.
                var linksTask = Connection.Table<TransactionMarkerElemLinkEntity>().Where(w => w.MarkerElemId == idMarkerElem).ToListAsync();
                linksTask.Wait();

                foreach (var link in linksTask.Result)
                {

                    base.DeleteEntiyBase<TransactionMarkerElemLinkEntity>(link.Id, false);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "MarkerElemsSqlLiteRepository", "DeleteConnectionsWithTransactions");
                throw ex;
            }
        }

        public void UpdateEntity(MarkerElemEntity markerElem)
        {
            try
            {
                base.UpdateEntityBase(markerElem, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns true only when no transaction link references the element; the check runs over
        /// the full link list in memory.
        /// </summary>
        public override bool CanDeleteEntity(Guid id)
        {
            try
            {
                return !base.GetEntityList<TransactionMarkerElemLinkEntity>().Any(w => w.MarkerElemId == id);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "MarkerElemsSqlLiteRepository", "CheckIfCanDeleteMarkerElem");
                throw ex;
            }
        }

        /// <summary>
        /// Maps true to 1 and false to 0, and ToSynchConvert reads any non-zero byte back as true.
        /// The parent marker key is resolved from ParentGroup against the current family database.
        /// </summary>
        protected override MarkerElemEntity ToMobileConvert(MarkerElem recSynch)
        {
            var recMobile = base.ToMobileConvert(recSynch);
            recMobile.Active = recSynch.Active ? (byte)1 : (byte)0;
            recMobile.Name = recSynch.Name;
            recMobile.MarkerId = recSynch.ParentGroup.GetForeignKeyId<MarkerEntity>(GetCurrentFamilyDb(), recSynch.RecordDeleted);
            return recMobile;
        }

        protected override MarkerElem ToSynchConvert(MarkerElemEntity recMobile)
        {
            var recSynch = base.ToSynchConvert(recMobile);
            recSynch.Active = recMobile.Active > 0;
            recSynch.Name = recMobile.Name;
            recSynch.ParentGroup = recMobile.MarkerId.GetForeignKeyInfo<MarkerEntity>(GetCurrentFamilyDb());
            return recSynch;
        }

        /// <summary>
        /// Applies the same test as CanDeleteEntity but counts in the database. It returns true
        /// when at least one link exists.
        /// </summary>
        public override bool HasChildren(Guid idParent, bool bAny = false)
        {
            var res = this.Connection.Table<TransactionMarkerElemLinkEntity>().CountAsync(x=> x.MarkerElemId == idParent);
            res.Wait();
            return (res.Result > 0);
        }
        /// <summary>
        /// Rewrites the marker element key in the link table from idOld to idNew. The table and
        /// column names are literal strings, so they must match the schema.
        /// </summary>
        protected override void UpdateChildren(Guid idOld, Guid idNew)
        {
            base.UpdateChildrenTable("TransZnacznikElem", "TZE_ID_ZNACZNIK_ELEM", idOld, idNew);
        }
    }
}
