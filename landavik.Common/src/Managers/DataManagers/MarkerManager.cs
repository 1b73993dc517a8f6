/*
 * Manages markers and their elements on top of the SQLite marker repository. It seeds them from
 * the embedded InitData JSON when the table has no rows, renames seeded names when the dictionary
 * language changes, and builds or applies comma-separated lists of marker ids that are visible for
 * income or expense. The visibility methods scope their queries to the current family database and
 * stamp each change with an update time, which the read side compares against the last sync time.
 */
using landavik.Common.Models;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Types;
using evsaNor.Repository.Repositories.MarkerElemsRepository;
using evsaNor.Repository.Repositories.MarkersRepository;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

using InitMarker = evsaNor.Sync.Types.InitMarkers;
using InitMarkerElem = evsaNor.Sync.Types.InitMarkerElem;

namespace landavik.Common.Managers.DataManagers
{  
    public class MarkerManager : MarkerSqlLiteRepository, IMarkerManager
    {
        public Marker CreateModelFromEntity(MarkerEntity entity)
        {
            return new Marker(entity);
        }

        public Marker GetModelById(Guid id)
        {
            var entity = base.GetEntityById(id);
            if (entity == null)
                return null;

            return CreateModelFromEntity(entity);
        }

        public List<Marker> GetModelEntities(bool activeOnly, Func<MarkerEntity, bool> CheckFilter = null)
        {
            var list = new List<Marker>();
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

        public List<MarkerElemEntity> GetMarkerElems(Guid idMarker, bool onlyActive)        
        {
            // Each call opens its own element repository and disposes it once the list is
            // returned.
            using (var repo = new MarkerElemsSqlLiteRepository())
            {
                return repo.GetMarkerElems(idMarker, onlyActive);
            }
        }

        public List<MarkerElemEntity> GetMarkerElemsByTransactionId (Guid idTransaction)
        {
            using (var repo = new MarkerElemsSqlLiteRepository())
            {
                return repo.GetMarkerElemsByTransactionId(idTransaction);
            }
        }

        public void SeedData(string currLang)
        {
            //Check if table is empty - only when is empty save base markers
            if (base.GetEntities(false).Any()) return;

            using (var markerElemManager = new MarkerElemManager())
            {
                List<InitMarker> lst = JsonConvert.DeserializeObject<List<InitMarker>>(InitMarker.InitData);
                var familyDb = base.GetCurrentFamilyDb();

                foreach (var item in lst)
                {
                    // New markers start active and hidden for both income and expense, with Name
                    // and NameWys set to the same translated text and a fixed system-created
                    // timestamp.
                    var newItem = new MarkerEntity
                    {
                        Id = Guid.NewGuid(),
                        Name = item.GetLangName(currLang,true),
                        NameWys = item.GetLangName(currLang, true),
                        Expense = Convert.ToByte(false),
                        Income = Convert.ToByte(false),
                        Active = Convert.ToByte(true),
                        FamilyDb = familyDb,
                        ObjectState = ObjectStateEnum.Added, //Wymagane przy pierwszym insercie
                        Created = new DateTime(2000, 1, 1),
                        CreatedBy = "System",
                        Updated = new DateTime(2000, 1, 1),
                        UpdatedBy = "System"
                    };

                    // The parent row is inserted before its elements, and each element points to
                    // it through MarkerId = newItem.Id.
                    base.AddSync(newItem);
                    
                    foreach (InitMarkerElem markerElem in item.Elems)
                    {
                        var newElem = new MarkerElemEntity
                        {
                            Id = Guid.NewGuid(),
                            MarkerId = newItem.Id,
                            Name = markerElem.GetLangName(currLang,true),
                            Active = Convert.ToByte(true),
                            FamilyDb = familyDb,
                            ObjectState = ObjectStateEnum.Added, //Wymagane przy pierwszym insercie
                            Created = new DateTime(2000, 1, 1),
                            CreatedBy = "System",
                            Updated = new DateTime(2000, 1, 1),
                            UpdatedBy = "System"
                        };
                        markerElemManager.AddSync(newElem);                       
                    }
                }
            }
        }

        public string GetVisibleMarkers(string param, DateTime dtLastSynch, out DateTime dtUpdate)
        {
            var sMarkers = string.Empty;
            dtUpdate = new DateTime(0);

            var familyDb = base.GetCurrentFamilyDb();
            // Every marker in the current family database is loaded, whatever its ObjectState.
            var task = base.Connection.Table<MarkerEntity>()
                       .Where(w => w.FamilyDb == familyDb)
                       .ToListAsync();
            task.Wait();

            var lst = task.Result;

            // The list is built only when at least one marker has a null or newer-than-dtLastSynch
            // update time for the requested side. Otherwise an empty string and a zero dtUpdate
            // come back. A param other than the two names never passes here.
            if (lst
                .Where(w => (lst.Any(f => ((param == "PrzychodZnacznik") && ((f.IncomeUpdate == null) || (f.IncomeUpdate > dtLastSynch))) ||
                            ((param == "WydatkiZnacznik") && ((f.ExpenseUpdate == null) || (f.ExpenseUpdate > dtLastSynch))))))
                      .Any())
            {
                // Ids are joined with commas, for example "id1,id2". dtUpdate ends as the latest
                // update time, with Created standing in where the update time is null.
                foreach (var item in lst)
                {
                    //Sprawdzanie dla przychodów
                    if (param == "PrzychodZnacznik")
                    {
                        if (item.Income == 1)
                        {
                            if (sMarkers != string.Empty)
                                sMarkers += ",";
                            sMarkers += item.Id.ToString();
                        }

                        DateTime dtTempUpd = item.IncomeUpdate ?? item.Created;
                        if (dtTempUpd > dtUpdate)
                            dtUpdate = dtTempUpd;
                    }
                    else //Sprawdzanie dla wydatków
                    {
                        if (item.Expense == 1)
                        {
                            if (sMarkers != string.Empty)
                                sMarkers += ",";
                            sMarkers += item.Id.ToString();
                        }

                        DateTime dtTempUpd = item.ExpenseUpdate ?? item.Created;
                        if (dtTempUpd > dtUpdate)
                            dtUpdate = dtTempUpd;
                    }
                }
            }
            return sMarkers;
        }

        public void SetVisibleMarkers(string param, string value, DateTime dtUpdate)
        {
            var familyDb = base.GetCurrentFamilyDb();
            // Deleted markers are skipped, and every remaining marker is rewritten with dtUpdate,
            // whether its flag changed or not.
            var task = base.Connection.Table<MarkerEntity>()
                       .Where(w => w.FamilyDb == familyDb && w.ObjectState != ObjectStateEnum.Deleted)
                       .ToListAsync();
            task.Wait();
            var lst = task.Result;

            foreach (var item in lst)
            {
                if (param == "PrzychodZnacznik")
                {
                    // Membership is a substring test on the id's text. A marker is set to 1 when
                    // its id appears anywhere in value, for example inside "id1,id2", and to 0
                    // otherwise.
                    item.Income = (byte)(value.IndexOf(item.Id.ToString()) < 0 ? 0 : 1);
                    item.IncomeUpdate = dtUpdate;
                }
                else
                {
                    item.Expense = (byte)(value.IndexOf(item.Id.ToString()) < 0 ? 0 : 1);
                    item.ExpenseUpdate = dtUpdate;
                }
                base.UpdateSync(item);
            }
        }

        /// <summary>
        /// Only names that still match a seed entry in fromLang are translated, so names the user
        /// has edited keep their text.
        /// </summary>
        public void ChangeDictionaryLanguage(string fromLang, string toLang)
        {
            List<InitMarker> lst = JsonConvert.DeserializeObject<List<InitMarker>>(InitMarker.InitData);

            if (lst == null || lst.Count == 0)
                return;

            // update parent data
            foreach (var entity in GetEntities(false))
            {
                // The first seed entry whose fromLang name equals the stored name is used.
                InitMarker jsonItem = lst.FirstOrDefault(x => x.GetLangName(fromLang, false) == entity.Name);
                if (jsonItem != null)
                {
                    var translatedName = jsonItem.GetLangName(toLang, false);
                    // A blank translation leaves the parent unchanged, but its elements below are
                    // still processed.
                    if (!string.IsNullOrWhiteSpace(translatedName))
                    {
                        entity.Name = translatedName;
                        entity.NameWys = translatedName;
                        base.UpdateSync(entity);
                    }

                    var repo = new MarkerElemsSqlLiteRepository();
                    // update child data
                    foreach (var elemEntity in repo.GetMarkerElems(entity.Id, false))
                    {
                        // Elements are matched only against the matched parent's seed elements, so
                        // equal element names under different markers cannot cross over.
                        InitMarkerElem jsonElem = jsonItem.Elems.FirstOrDefault(x => x.GetLangName(fromLang, false) == elemEntity.Name);

                        if (jsonElem != null)
                        {
                            var translatedElemName = jsonElem.GetLangName(toLang, false);
                            if (!string.IsNullOrWhiteSpace(translatedElemName))
                            {
                                elemEntity.Name = translatedElemName;
                                repo.UpdateSync(elemEntity);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Explicit interface member that hands the interface the repository's own connection.
        /// </summary>
        SQLite.SQLiteAsyncConnection ISqlDataManager<Marker, MarkerEntity>.Connection => base.Connection;
    }
}
