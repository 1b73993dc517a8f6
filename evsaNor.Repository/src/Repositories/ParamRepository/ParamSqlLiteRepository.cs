/*
 * Reads and writes typed application settings kept as ParamEntity rows in SQLite, through a static
 * in-memory cache shared by every instance. Each setting has a scope and a default string in
 * listInfo: global, per user (keyed by the stored user id) or per family database (keyed by
 * CurrentFamilyDbId). GetParam looks in the cache for a row in the current scope, then queries the
 * table, and if nothing is stored it builds an unsaved row from the default. Setters load that
 * row, change one typed field and save it, inserting when its Id is empty. Login, password and
 * token are stored encrypted, and login, token, user id and family-database id are also held in
 * static fields.
 */
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Core;
using evsaNor.DataAccess;
using evsaNor.Repository.Types;
using Newtonsoft;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;


namespace evsaNor.Repository.Repositories.ParamRepository {
    public class ParamSqlLiteRepository : IParamRepository
    {
        public ParamSqlLiteRepository() : base() { }
        
        #region Base

        /// <summary>
        /// All typed getters read a different column of the same row, so a setting read through the
        /// wrong type yields whatever that column holds, often its default.
        /// </summary>
        public string GetParamString(eParam param) {
            return GetParam(param).ValStr;
        }

        public void SetParamString(eParam param, string value) {
            // The row comes from the cache and is changed in place before saving, so the cached
            // value is already the new one even if SaveParam throws.
            ParamEntity dbRec = GetParam(param);
            dbRec.ValStr = value;
            SaveParam(param, dbRec);
        }

        public int GetParamInt(eParam param) {
            return GetParam(param).ValInt;
        }

        public void SetParamInt(eParam param, int value) {
            ParamEntity dbRec = GetParam(param);
            dbRec.ValInt = value;
            SaveParam(param, dbRec);
        }

        public bool GetParamBool(eParam param) {
        	// Only a ValByte of exactly 1 reads as true; a default of "0" or no default reads as
        	// false.
        	return GetParam(param).ValByte == 1;
        }
        public void SetParamBool(eParam param, bool value) {
            ParamEntity dbRec = GetParam(param);
            dbRec.ValByte = value ? (byte)1 : (byte)0;
            SaveParam(param, dbRec);
        }

        public DateTime GetParamDateTime(eParam param) {
        	return GetParam(param).ValDateTime;
        }
        public void SetParamDateTime(eParam param, DateTime value) {
            ParamEntity dbRec = GetParam(param);
            dbRec.ValDateTime = value;
            SaveParam(param, dbRec);
        }

        public Guid GetParamGuid(eParam param) {
        	return GetParam(param).ValGuid;
        }
        
        public void SetParamGuid(eParam param, Guid value) {
            ParamEntity dbRec = GetParam(param);
            dbRec.ValGuid = value;
            SaveParam(param, dbRec);
        }

        /// <summary>
        /// An empty stored string gives null; any other value is deserialized as JSON.
        /// </summary>
        public FamilyDbInfo GetCurrentFamilyDb() {
            FamilyDbInfo ret = null;
            string sVal = GetParamString(eParam.eCurrentFamilyDb);
            if (!string.IsNullOrEmpty(sVal))
                ret = JsonConvert.DeserializeObject<FamilyDbInfo>(sVal);
            return ret;
        }

        /// <summary>
        /// A null argument stores an empty string, which GetCurrentFamilyDb reads back as null, and
        /// resets the cached id so later reads agree.
        /// </summary>
        public void SetCurrentFamilyDb(FamilyDbInfo familyDbInfo) {
            string sVal = string.Empty;
            if (familyDbInfo != null) { 
                sVal = JsonConvert.SerializeObject(familyDbInfo);
                currentFamilyDbId = familyDbInfo.Id;
            }
            else {
                currentFamilyDbId = Guid.Empty;
            }
            SetParamString(eParam.eCurrentFamilyDb, sVal);
        }

        public Guid CurrentFamilyDbId { 
            get {
                // Guid.Empty in the static field means not loaded, so while no current database is
                // stored each access reads the setting again.
                if (currentFamilyDbId == Guid.Empty) {
                    FamilyDbInfo familyInfo = GetCurrentFamilyDb();
                    currentFamilyDbId = familyInfo != null ? familyInfo.Id : Guid.Empty;
                }
                return currentFamilyDbId; 
            }
        }

        public List<FamilyDbInfo> GetCurrentFamilyDbList() {
            List<FamilyDbInfo> ret;
            string sVal = GetParamString(eParam.eCurrentFamilyDbList);
            if (!string.IsNullOrEmpty(sVal))
                ret = JsonConvert.DeserializeObject<List<FamilyDbInfo>>(sVal);
            else
                ret = new List<FamilyDbInfo>();
            return ret;
        }

        /// <summary>
        /// If no entry is marked active, the first entry of the caller's own list is flagged active
        /// before serializing, and that entry becomes the current database. Example: [X, Y] with
        /// neither active sets X.Active and makes X current. A null list stores an empty string,
        /// while an empty list stores "[]", and both clear the current database.
        /// </summary>
        public void SetCurrentFamilyDbList(List<FamilyDbInfo> familyDbInfoList) {
            string sVal = "";
            FamilyDbInfo active = null;
            if (familyDbInfoList != null) {
                active = familyDbInfoList.FirstOrDefault(x => x.Active == true);
                if ((active == null) && (familyDbInfoList.Count > 0)) {
                    familyDbInfoList[0].Active = true;
                    active = familyDbInfoList[0];
                }
                sVal = JsonConvert.SerializeObject(familyDbInfoList);
            }
            SetParamString(eParam.eCurrentFamilyDbList, sVal);
            SetCurrentFamilyDb(active);
        }

        
        /// <summary>
        /// Metoda sprawdza czy baza danych zawiera choć jedno konto przypisane dla bieżącego użytwkoinka
        /// </summary>
        /// <returns></returns>
        public bool IsEmptyTable(Guid? idDB = null) {
            bool ret = true;
            // Without an argument the current family database is used, and the query result is
            // awaited by reading Result. Any exception leaves ret at true, so a failed query
            // reports no account.
            if (!idDB.HasValue)
                idDB = CurrentFamilyDbId;
            try {
                var res = Global.landavikConnection.Table<AccountEntity>().FirstOrDefaultAsync(x => x.FamilyDb == idDB.Value);
                ret = res.Result == null;
            }
            catch (Exception) {
            }
            return ret;
        }

        public string CurrentUserLogin {
            get {
                // The decrypted login is cached statically; while it is empty, each access reads
                // and decrypts the stored value again.
                if (string.IsNullOrEmpty(currentUserLogin))
                    currentUserLogin = DecryptDataParam(GetParamString(eParam.eLogin));
                return currentUserLogin;
            }
        }

        public string CurrentUserName {
            get {
                // Falls back to "AppMobile" when no login is stored and keeps at most 100
                // characters; SaveParam stamps this value into the audit fields.
                string currentUserName = (!string.IsNullOrEmpty(CurrentUserLogin) ? CurrentUserLogin : "AppMobile");
                if (currentUserName.Length > 100) {
                    currentUserName = currentUserName.Substring(0, 100);
                }
                return currentUserName;
            }
        }

        public Guid CurrentUserId {
            get {
                // Loaded lazily from the global eB2bUserId setting; an empty value is re-read on
                // each access.
                if (currentUserId == Guid.Empty)
                    currentUserId = GetParamGuid(eParam.eB2bUserId);
                return currentUserId;
            }
        }
        
        public string LastToken {
            get {
                if (string.IsNullOrEmpty(lastToken))
                    lastToken = DecryptDataParam(GetParamString(eParam.eLastToken));
                return lastToken;
            }
        }

        public string[] GetUserData() {
            // Returns token, login and password in that order; the password is decrypted on every
            // call and never cached.
            return new string[] { LastToken, CurrentUserLogin, DecryptDataParam(GetParamString(eParam.ePass)) }; 
        }

        public void SetUserData(string sLogin, string sPass, string sToken) {
            try {
                // Each value is stored encrypted while login and token are cached in plain form;
                // the user id is not set here.
                SetParamString(eParam.eLogin, EncriptDataParam(sLogin));
                SetParamString(eParam.ePass, EncriptDataParam(sPass));
                SetParamString(eParam.eLastToken, EncriptDataParam(sToken));
                currentUserLogin = sLogin;
                lastToken = sToken;
            }
            catch (Exception ex) {
                throw ex;
            }
        }

        private string EncriptDataParam(string str) {
            // The ciphertext is prefixed with character code 8, which DecryptDataParam uses to
            // tell encrypted values from plain ones.
            return "\u0008" + PasswordHashing.Encrypt(str);
        }

        private string DecryptDataParam(string str) {
            string ret = str;
            // Values without that leading character, including empty ones, are returned unchanged.
            if (!string.IsNullOrEmpty(str) && (str[0] == 8))
                ret = PasswordHashing.Decrypt(str.Substring(1));
            return ret;
        }

        public void ResetParam() {
            // Only cached rows are dropped, so every setting is queried from the table again. The
            // static login, token, user id and family-database fields keep their values.
            listValue.Clear();
        }

        public void ClearUserData() {
            try {
                // Empties the stored credentials and user id and their static copies; the
                // family-database selection is kept.
                SetParamString(eParam.eLogin, "");
                SetParamString(eParam.ePass, "");
                SetParamString(eParam.eLastToken, "");
                SetParamGuid(eParam.eB2bUserId, Guid.Empty);
                currentUserLogin = "";
                lastToken = "";
                currentUserId = Guid.Empty;
            }
            catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Metoda sprawdza czy jest aktywne logowanie (żeby aktywne logowanie było musi być podana login, password, token, aktywna baza danych rodzinna
        /// </summary>
        /// <returns></returns>
        public bool IsActiveLogin() {
            // Checking initialisation first means none of the getters below query the table before
            // the database is ready.
            if (!Global.landavikDB.IsDbInit)
                return false;
       
            return !string.IsNullOrEmpty(CurrentUserLogin)
                && !string.IsNullOrEmpty(LastToken)
                && CurrentUserId != Guid.Empty
                && CurrentFamilyDbId != Guid.Empty;
        }

        #endregion Base
        #region private
        /// <summary>
        /// Maps each setting to its scope and default string. A setting missing from this list
        /// never matches in FindValue, so each read builds and caches another empty global row for
        /// it.
        /// </summary>
        static private readonly List<ParamInfo> listInfo = new List<ParamInfo> {
            new ParamInfo(eParam.eCreateDbDate,  eParamType.eDb, "1900-01-01"),
            new ParamInfo(eParam.eLastVerUpdateInfo,  eParamType.eGlobal, ""),
            new ParamInfo(eParam.eContractorVisible,  eParamType.eDb, ""),
            new ParamInfo(eParam.ePlanVisible,  eParamType.eDb, ""),
            new ParamInfo(eParam.ePrimaryCurrency,  eParamType.eDb, ""),
            new ParamInfo(eParam.eLocalizationEnable,  eParamType.eDb, ""),
            new ParamInfo(eParam.eSynchronizationWithPcEnabled,  eParamType.eDb, ""),
            new ParamInfo(eParam.eSynchronizationWithApiEnabled,  eParamType.eDb, ""),
            new ParamInfo(eParam.eRunSyncWithApiOnStart,  eParamType.eDb, ""),
            new ParamInfo(eParam.eRunSyncWithApiOnClose,  eParamType.eDb, ""),
            new ParamInfo(eParam.eSynchronizationInProgress,  eParamType.eDb, ""),
            new ParamInfo(eParam.eStartSynchronizationDateDesktop,  eParamType.eDb, "1900-01-01"),
            new ParamInfo(eParam.eLastSynchronizationDateDesktop,  eParamType.eDb, "1900-01-01"),
            new ParamInfo(eParam.eStartSynchronizationDateApi,  eParamType.eDb, "1900-01-01"),
            new ParamInfo(eParam.eLastSynchronizationDateApi,  eParamType.eDb, "1900-01-01"),
            new ParamInfo(eParam.ePictureOperation,  eParamType.eDb, "0"), 
            new ParamInfo(eParam.eParamIdPrzychodZnacznik,  eParamType.eDb, ""),
            new ParamInfo(eParam.eParamIdWydatkiZnacznik,  eParamType.eDb, ""),
            new ParamInfo(eParam.eReportType, eParamType.eUser, "0"), 
            new ParamInfo(eParam.eReportGroup, eParamType.eUser, "0"), 
            new ParamInfo(eParam.eLastUpdateFamilyDb, eParamType.eGlobal, ""), 
            new ParamInfo(eParam.eCurrentFamilyDb, eParamType.eGlobal, ""), 
            new ParamInfo(eParam.eCurrentFamilyDbList, eParamType.eGlobal, ""), 
            new ParamInfo(eParam.eLogin, eParamType.eGlobal, ""),
            new ParamInfo(eParam.ePass, eParamType.eGlobal, ""), 
            new ParamInfo(eParam.eLastToken, eParamType.eGlobal, ""), 
            new ParamInfo(eParam.eB2bUserId, eParamType.eGlobal, ""),
            new ParamInfo(eParam.ePeriodData, eParamType.eUser, ""),
            new ParamInfo(eParam.eStartForm, eParamType.eUser, ""),
            new ParamInfo(eParam.eTsize, eParamType.eUser, ""),
            new ParamInfo(eParam.eTsort, eParamType.eUser, ""),
            new ParamInfo(eParam.eFilterData, eParamType.eUser, ""),
            new ParamInfo(eParam.eDbVer, eParamType.eGlobal, ""),
            new ParamInfo(eParam.eTheme, eParamType.eUser, "0"),
            new ParamInfo(eParam.eColorsLight, eParamType.eUser, ""),
            new ParamInfo(eParam.eColorsDark, eParamType.eUser, ""),
            new ParamInfo(eParam.eAppLanguage, eParamType.eUser, "DEVICE"),
            new ParamInfo(eParam.eLanguageMode, eParamType.eDb, ""),
            new ParamInfo(eParam.eAccountingModule, eParamType.eDb, "0"),
            new ParamInfo(eParam.eFamilyViewsWasLoaded, eParamType.eDb, "0"),
            new ParamInfo(eParam.eFamilyViewDateFrom, eParamType.eDb, ""),
            new ParamInfo(eParam.eFamilyViewsDevWasLoaded, eParamType.eDb, "0"),
            new ParamInfo(eParam.eFamilyViewDateFromDev, eParamType.eDb, ""),
            new ParamInfo(eParam.eTransactionShowNominal, eParamType.eUser, "0"),
            new ParamInfo(eParam.eTransactionShowCategories, eParamType.eUser, "0"),
            new ParamInfo(eParam.eNewSynchAvailable, eParamType.eDb, ""),
            new ParamInfo(eParam.eCtxHelpAccountPage, eParamType.eUser, "0")

        };
        /// <summary>
        /// Rows are matched by Param plus UserId or FamilyDb, so after a user or database switch,
        /// rows for the earlier scope stay cached but are no longer found.
        /// </summary>
        static private readonly List<ParamEntity> listValue = new List<ParamEntity>();
        /// <summary>
        /// Static, so saves from every instance are serialized; reads do not take it.
        /// </summary>
        static private readonly object _dbLock = new object ();

        /// <summary>
        /// Empty values mean not yet loaded, and the matching properties refill them lazily.
        /// </summary>
        static Guid currentFamilyDbId = Guid.Empty;
        static string currentUserLogin = string.Empty;
        static Guid currentUserId = Guid.Empty;
        static string lastToken = string.Empty;

        private ParamEntity GetParam(eParam param) {
            // A cache hit returns the very object stored in listValue, which is why setters can
            // modify it in place.
            ParamEntity ret = FindValue(param);
            if (ret == null)
                ret = ReadValue(param);
            return ret;
        }

        private ParamEntity FindValue(eParam param) {
            ParamEntity ret = null;
            ParamInfo paramInfo = listInfo.FirstOrDefault(x => x.ParamId == param);
            if (paramInfo != null) {
                switch (paramInfo.ParamType) {
                    case eParamType.eGlobal:
                        ret = listValue.FirstOrDefault(x => x.Param == (int)param);
                        break;
                    
                    case eParamType.eUser:
                        // eB2bUserId is a global setting, so resolving it here does not recurse
                        // back into the user branch.
                        Guid idUser = GetParamGuid(eParam.eB2bUserId);
                        ret = listValue.FirstOrDefault(x => (x.Param == (int)param) && (x.UserId == idUser));
                        break;
                    
                    case eParamType.eDb:
                        // CurrentFamilyDbId may itself read the global eCurrentFamilyDb setting on
                        // first use.
                        Guid family_db = CurrentFamilyDbId;
                        ret = listValue.FirstOrDefault(x => (x.Param == (int)param) && (x.FamilyDb == family_db));
                        break;

                }
            }
            return ret;
        }

        private ParamEntity ReadValue(eParam param) {
            try {
                // When a stored row exists it is cached unchanged and the default is ignored.
                ParamEntity ret = FindParamDbAsync(param, out eParamType pt, out string defVal);
                if (ret == null) {
                    // The new row keeps Id empty, which is what makes SaveParam insert it on the
                    // first save.
                    ret = new ParamEntity() {
                        Id = Guid.Empty,
                        Param = (int)param
                    };
                    switch (pt) {
                        case eParamType.eUser:
                            ret.UserId = GetParamGuid(eParam.eB2bUserId);
                            break;
                        case eParamType.eDb:
                            ret.FamilyDb = CurrentFamilyDbId;
                            break;
                    }
                    // The default is parsed into every field it fits: "1900-01-01" fills ValStr
                    // and ValDateTime, and "0" fills ValStr, ValInt and ValByte.
                    if (!string.IsNullOrEmpty(defVal)) {
                        ret.ValStr = defVal;
                        if (DateTime.TryParse(defVal, out DateTime parsedDateTime)) {
                            ret.ValDateTime = parsedDateTime;
                        }
                        if (int.TryParse(defVal, out int parsedInt)) {
                            ret.ValInt = parsedInt;
                            ret.ValByte = (byte)parsedInt;
                        }
                        if (Guid.TryParse(defVal, out Guid parsedGuid))
                            ret.ValGuid = parsedGuid;
                    }
                }
                // Rows are cached even when they were never stored, so repeated reads return the
                // same object with its default values until it is saved.
                listValue.Add(ret);

                return ret;
            }
            catch (Exception ex) {
                LogManager.LogError(ex, "ParamSqlLiteRepository", "ReadValue " + param.ToString(), "");
                throw ex;
            }
        }

        /// <summary>
        /// The insert or update is waited for, so failures in the write itself are logged and
        /// rethrown here. The lock covers the whole write.
        /// </summary>
        protected virtual void SaveParam(eParam param, ParamEntity val) {
            try {
                lock(_dbLock) {
                    // Updated and UpdatedBy are stamped on every save, and Created and CreatedBy
                    // only when the row is inserted.
                    val.Updated = DateTime.Now;
                    val.UpdatedBy = CurrentUserName;
                    if (val.Id == Guid.Empty) {
                        val.Created = val.Updated;
                        val.CreatedBy = val.UpdatedBy;
                        // Blocking on the write inside the lock means the write has completed
                        // before the lock is released.
                        Global.landavikConnection.InsertAsync(val).Wait();
                    }
                    else {
                        Global.landavikConnection.UpdateAsync(val).Wait();
                    }
                }
            }
            catch (Exception ex) {
                LogManager.LogError(ex, "ParamSqlLiteRepository", "SaveParam " + param.ToString(), "");

                throw ex;
            }
        }

        /// <summary>
        /// Blocks on the query although its name suggests otherwise. When the setting is missing
        /// from listInfo or its scope matches no branch, it returns null with paramType eGlobal and
        /// an empty default.
        /// </summary>
        private ParamEntity FindParamDbAsync(eParam param, out eParamType paramType, out string defVal) {
            ParamEntity ret = null;
            paramType = eParamType.eGlobal;
            defVal = "";
            var table = Global.landavikConnection.Table<ParamEntity>();
            ParamInfo paramInfo = listInfo.FirstOrDefault(x => x.ParamId == param);
            if (paramInfo != null) {
                var res = default(System.Threading.Tasks.Task<ParamEntity>);
                switch (paramInfo.ParamType) {
                    case eParamType.eGlobal:
                        res = table.FirstOrDefaultAsync(x => x.Param == (int)param);
                        break;
                    case eParamType.eUser:
                        Guid idUser = GetParamGuid(eParam.eB2bUserId);
                        // User-scoped rows are filtered by setting first and then by the stored
                        // user id.
                        res = table.Where(w => w.Param == (int)param).FirstOrDefaultAsync(x => x.UserId == idUser);
                        break;
                    case eParamType.eDb:
                        Guid family_db = CurrentFamilyDbId;
                        res = table.FirstOrDefaultAsync(x => (x.Param == (int)param) && (x.FamilyDb == family_db));
                        break;
                }
                if (res != null) {
                    res.Wait();
                    ret = res.Result;
                    paramType = paramInfo.ParamType;
                    defVal = paramInfo.DefaultVal;
                }
            }
            return ret;
        }

#endregion private

	}
    
}
