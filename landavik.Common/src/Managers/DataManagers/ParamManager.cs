/*
 * Extends the SQLite parameter repository so that every saved parameter is broadcast through
 * Xamarin.Forms MessagingCenter. It also reads the export period from a parameter stored as JSON.
 * For sync, Fill loads the current family database's parameter rows changed since the last sync
 * and turns three of them into ParamDb records through GetParam2Sync. It then adds marker
 * visibility records taken from MarkerManager, and NewParam builds every outgoing record.
 * SynchToDb goes the other way, writing incoming records back into local parameters or markers
 * according to each record's Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using landavik.Common.Tools;
using evsaNor.DataAccess;
using evsaNor.Repository;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Sync.Types;
using evsaNor.Sync.Types.LANDAVIKDb;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace landavik.Common.Managers.DataManagers
{
    public class ParamManager : ParamSqlLiteRepository, IParamManager, ISyncCRUD<ParamDb>
    {
        public ParamManager()
        {
        }

        /// <summary>
        /// The base save runs first and the msgParamChanged message is sent only after it returns,
        /// carrying the same entity, so subscribers are notified after the value has been handed to
        /// the store.
        /// </summary>
        protected override void SaveParam(eParam param, ParamEntity val)
        {
            base.SaveParam(param, val);
            MessagingCenter.Send<ParamEntity>(val, LANDAVIKCommonMessages.msgParamChanged);
        }

        #region IParamManager
        /// <summary>
        /// A missing or empty exportPeriod value yields a default PeriodData. Otherwise the JSON is
        /// deserialized and UpdateDate is called on the result before it is returned.
        /// </summary>
        public PeriodData GetPeriodData()
        {
            PeriodData ret;
            string json = GetParamString(eParam.exportPeriod);
            if (!string.IsNullOrEmpty(json))
            {
                ret = JsonConvert.DeserializeObject<PeriodData>(json);
                ret.UpdateDate();
            }
            else
            {
                ret = new PeriodData();
            }
            return ret;
        }
        #endregion IParamManager

        public bool CheckPermission(Guid userId)
        {
            return true;
        }
        #region "Normal stuff"

        #region "Data Manager"
        public ParamDb Add(ParamDb newObj)
        {
            return null;
        }

        public ParamDb GetById(Guid id)
        {
            return null;
        }

        public IList<ParamDb> GetAll()
        {
            return null;
        }

        public ParamDb Update(ParamDb changedObj, object oItemDB = null)
        {
            return null;
        }

        public bool Delete(Guid idToDelete)
        {
            return false;
        }
        #endregion "Data manager"

        #region "Dispose"

        /// <summary>
        /// Implement IDisposable.
        /// Do not make this method virtual.
        /// A derived class should not be able to override this method.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion "Dispose"
        #endregion "Normal stuff"

        #region ISync

        /// <summary>
        /// Builds the outgoing list in a fixed order: the KontrahentVisible, PlanVisible and
        /// WalutaPodstawowa records, each only if one was produced, then up to two marker records.
        /// Any exception is logged under "Fill_for: ParamDb" and thrown again.
        /// </summary>
        public List<ParamDb> Fill(DateTime dtLastSynch)
        {
            try
            {
                List<ParamDb> paramList = new List<ParamDb>();

                // Keeps only rows whose Created or Updated is strictly later than dtLastSynch and
                // whose FamilyDb is the current one. The async query is blocked on with Wait.
                var fill = Global.landavikConnection.Table<ParamEntity>().Where(w => (w.Created > dtLastSynch || w.Updated > dtLastSynch) && w.FamilyDb == CurrentFamilyDbId).ToListAsync();
                fill.Wait();
                List<ParamEntity> localParams = fill.Result;

                ParamDb paramSync = GetParam2Sync(eParam.familyDbVisible, "KontrahentVisible", localParams, dtLastSynch);
                if (paramSync != null)
                {
                    paramList.Add(paramSync);
                }

                paramSync = GetParam2Sync(eParam.planVisible, "PlanVisible", localParams, dtLastSynch);
                if (paramSync != null)
                {
                    paramList.Add(paramSync);
                }

                paramSync = GetParam2Sync(eParam.currencyCode, "WalutaPodstawowa", localParams, dtLastSynch);
                if (paramSync != null)
                {
                    paramList.Add(paramSync);
                }
                using (MarkerManager mm = new MarkerManager())
                {
                    string sMarkers;
                    DateTime dtNew;
                    sMarkers = mm.GetVisibleMarkers("PrzychodZnacznik", dtLastSynch, out dtNew);
                    // A marker record is added when MarkerManager returns a non-empty list or a
                    // change date dtNew later than dtLastSynch. The record uses dtNew as both its
                    // Created and Updated value.
                    if (!string.IsNullOrEmpty(sMarkers) || dtNew > dtLastSynch)
                    {
                        Guid idParam = GetParamGuid(eParam.markerIncomesVisible);
                        // If no id is stored for this marker parameter yet, a new Guid is made and
                        // saved on a background task. Later fills then reuse that id, while this
                        // record uses the new id at once.
                        if (idParam == Guid.Empty)
                        {
                            idParam = Guid.NewGuid();
                            System.Threading.Tasks.Task.Run(() => { SetParamGuid(eParam.markerIncomesVisible, idParam); });
                        }
                        paramList.Add(NewParam("PrzychodZnacznik", idParam, sMarkers, dtNew, dtNew));
                    }

                    sMarkers = mm.GetVisibleMarkers("WydatkiZnacznik", dtLastSynch, out dtNew);
                    if (!string.IsNullOrEmpty(sMarkers) || dtNew > dtLastSynch)
                    {
                        Guid idParam = GetParamGuid(eParam.markerSpendsVisible);
                        if (idParam == Guid.Empty)
                        {
                            idParam = Guid.NewGuid();
                            System.Threading.Tasks.Task.Run(() => { SetParamGuid(eParam.markerSpendsVisible, idParam); });
                        }
                        paramList.Add(NewParam("WydatkiZnacznik", idParam, sMarkers, dtNew, dtNew));
                    }

                }

                return paramList;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex, "ParamManager", "Fill_for: ParamDb", "");
                throw ex;
            }
        }

        /// <summary>
        /// When the parameter is not among the changed rows and newSynchAvailable is on or after
        /// dtLastSynch, its current value is saved again and the changed rows are queried anew.
        /// This lets a parameter that was not edited still be sent once a new sync is available. If
        /// the parameter is still absent after that, null is returned.
        /// </summary>
        ParamDb GetParam2Sync(eParam param, string syncName, List<ParamEntity> paramList, DateTime dtLastSynch)
        {
            ParamDb result = null;
            ParamEntity item = paramList.FirstOrDefault(x => x.Param == (int)param);
            if (item == null)
            {
                var newSynchAvailableDate = GetParamDateTime(eParam.newSynchAvailable);
                if (newSynchAvailableDate >= dtLastSynch)
                {

                    switch (param)
                    {
                        case eParam.familyDbVisible:
                        case eParam.planVisible:
                            // Writing back the unchanged value as a bool for the two visibility
                            // parameters, and as a string otherwise, gives the row a fresh
                            // timestamp so the query below finds it. Wait makes sure the write
                            // finishes before that query runs.
                            System.Threading.Tasks.Task.Run(() => { SetParamBool(param, GetParamBool(param)); }).Wait();
                            break;
                        default:
                            System.Threading.Tasks.Task.Run(() => { SetParamString(param, GetParamString(param)); }).Wait();
                            break;

                    }

                    // The list passed in by Fill was loaded before the save above, so it has to be
                    // reloaded here; only this method's copy is replaced.
                    var fill = Global.landavikConnection.Table<ParamEntity>().Where(w => (w.Created > dtLastSynch || w.Updated > dtLastSynch) && w.FamilyDb == CurrentFamilyDbId).ToListAsync();
                    fill.Wait();
                    paramList = fill.Result;
                }
            }
            item = paramList.FirstOrDefault(x => x.Param == (int)param);
            if (item != null)
            {
                // tworzymy obiekt sync do wysłania
                string strParam = string.Empty;
                // Encodes the value as text: familyDbVisible becomes "1\a1" or "0\a0", and
                // planVisible becomes "1" or "0". Any ValByte other than 1 counts as off. Other
                // parameters send ValStr unchanged.
                switch (param)
                {
                    case eParam.familyDbVisible:
                        strParam = item.ValByte == 1 ? "1\a1" : "0\a0";
                        break;
                    case eParam.planVisible:
                        strParam = item.ValByte == 1 ? "1" : "0";
                        break;
                    case eParam.currencyCode:
                        // coś trzeba zrobić żeby wysłać walutę podstawową bo całą walutę wysyłamy dopiero przy dodaniu oszczędności na grupie
                        if (string.IsNullOrWhiteSpace(item.ValStr))
                        {
                            strParam = AFContainer.CurrencyManager.GetPrimaryCurrencyCode();
                        }
                        else
                        {
                            strParam = item.ValStr;
                        }
                        break;
                    default:
                        strParam = item.ValStr;
                        break;
                }
                // The entity's own id, timestamps and author names are copied, so the remote side
                // sees the same record identity.
                result = NewParam(syncName, item.Id, strParam, item.Created, item.Updated, item.CreatedBy, item.UpdatedBy);
            }
            return result;
        }


        /// <summary>
        /// Empty creator or updater names fall back to CurrentUserName. ByteVal is always null,
        /// RecordDeleted is always false, and FamilyDB is always the current family database.
        /// </summary>
        ParamDb NewParam(string paramName, Guid id, string sValue, DateTime dtC, DateTime dtU, string sC = "", string sU = "")
        {
            return new ParamDb
            {
                Id = id,
                Name = paramName,
                StrVal = sValue,
                ByteVal = null,
                Created = dtC,
                Updated = dtU,
                CreatedBy = string.IsNullOrEmpty(sC) ? CurrentUserName : sC,
                UpdatedBy = string.IsNullOrEmpty(sU) ? CurrentUserName: sU,
                FamilyDB = CurrentFamilyDbId,
                RecordDeleted = false
            };
        }

        /// <summary>
        /// A null list is ignored. Records flagged as deleted and records with unrecognised names
        /// are skipped, and each parameter save is waited on before the next record is handled.
        /// </summary>
        public void SynchToDb(IList<ParamDb> list)
        {
            if (list == null)
            {
                return;
            }
            try
            {
                foreach (var item in list)
                {
                    if (!item.RecordDeleted)
                    {
                        switch (item.Name)
                        {
                            case "PrzychodZnacznik":
                            case "WydatkiZnacznik":
                                using (MarkerManager mm = new MarkerManager())
                                {
                                    // The incoming update time is passed on together with the
                                    // marker list.
                                    mm.SetVisibleMarkers(item.Name, item.StrVal, item.Updated);
                                }
                                break;
                            case "KontrahentVisible":
                                // True if "1" appears anywhere in the text, so both "1\a1" and "1"
                                // give true, while "0\a0" gives false.
                                System.Threading.Tasks.Task.Run(() => { SetParamBool(eParam.familyDbVisible, (item.StrVal.IndexOf("1") >= 0)); }).Wait();
                                break;

                            case "PlanVisible":
                                // Only the exact text "1" gives true, so "1\a1" would give false
                                // here.
                                System.Threading.Tasks.Task.Run(() => { SetParamBool(eParam.planVisible, item.StrVal == "1"); }).Wait();
                                break;
                            case "WalutaPodstawowa":
                                // zmiana waluty podstawowej, uwaga! Trzeba mocno uważać bo zmienia się waluta podstawowa! 
                                System.Threading.Tasks.Task.Run(() => { SetParamString(eParam.currencyCode, item.StrVal); }).Wait();
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        #endregion ISync

    }
}
