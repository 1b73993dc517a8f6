/*
 * Turns marker-element rows into MarkerElem models that carry their parent Marker, which it looks
 * up through a MarkerManager created on first use. Rows whose parent marker cannot be found
 * produce null and are dropped from lists.
 */
using landavik.Common.Models;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.MarkerElemsRepository;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace landavik.Common.Managers.DataManagers
{
    public class MarkerElemManager : MarkerElemsSqlLiteRepository, IMarkerElemManager
    {
        /// <summary>
        /// Stays null until the MarkerManager property is first read, and that one instance is then
        /// reused for every later lookup.
        /// </summary>
        private MarkerManager markerManager;

        private MarkerManager MarkerManager
        {
            get
            {
                if (markerManager == null)
                {
                    markerManager = new MarkerManager();
                }
                return markerManager;
            }
        }

        public MarkerElem CreateModelFromEntity(MarkerElemEntity entity)
        {
            MarkerEntity parent = null;
            // The parent lookup runs on a thread-pool thread and Wait blocks until it finishes, so
            // parent is set before the check below.
            Task.Run(() => parent = MarkerManager.GetEntityById(entity.MarkerId)).Wait();

            if (parent != null)
            {
                var marker = new Marker(parent);
                return new MarkerElem(entity, marker);
            }
            else
            {
                return null;
            }
        }

        public MarkerElem GetModelById(Guid id)
        {
            var entity = base.GetEntityById(id);
            if (entity == null)
                return null;

            return CreateModelFromEntity(entity);
        }

        /// <summary>
        /// Models are built one at a time, and each entity that passes the filter costs a blocking
        /// parent lookup. A null filter keeps every entity that GetEntities returns.
        /// </summary>
        public List<MarkerElem> GetModelEntities(bool activeOnly, Func<MarkerElemEntity, bool> CheckFilter = null)
        {
            var list = new List<MarkerElem>();
            foreach (var entity in base.GetEntities(activeOnly))
            {
                if ((CheckFilter == null) || (CheckFilter(entity)))
                {
                    var model = CreateModelFromEntity(entity);
                    if (model != null)
                        list.Add(model);
                }
            }
            return list;
        }

        /// <summary>
        /// Explicit interface member that hands the interface the repository's own connection.
        /// </summary>
        SQLite.SQLiteAsyncConnection ISqlDataManager<MarkerElem, MarkerElemEntity>.Connection => base.Connection;
    }
}
