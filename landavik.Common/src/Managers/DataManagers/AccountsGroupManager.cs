/*
 * Manages account groups stored in the SQLite repository it inherits from. It turns stored
 * entities into AccountGroup models, fills an empty table from the JSON seed list in the sync
 * type's InitData, and moves stored names between languages by matching them against that same
 * seed list. GetModelById and GetModelEntities both build models through CreateModelFromEntity.
 * SeedData writes names in one language, GetCurrDictionaryLang works out which language the stored
 * names are in, and ChangeDictionaryLanguage rewrites them into another, so all three use the seed
 * list as their reference for every language.
 */
using landavik.Common.Models;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.AccountGroupRepository;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Types;
using evsaNor.Sync.Types;
using evsaNor.Sync.Types.LANDAVIKDb;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace landavik.Common.Managers.DataManagers
{
    /// <summary>
    /// Reads and writes through the inherited repository members (GetEntities, GetEntityById,
    /// AddSync, UpdateSync, Connection) and adds model building and language handling on top of
    /// them.
    /// </summary>
    public class AccountsGroupManager : AccountGroupSqlLiteRepository, IAccountsGroupManager, ISqlDataManager<landavik.Common.Models.AccountGroup, AccountGroupEntity>
    {
        public AccountsGroupManager() : base()
        {

        }
        #region IGenericDataManager
        public landavik.Common.Models.AccountGroup CreateModelFromEntity(AccountGroupEntity entity)
        {
            return new landavik.Common.Models.AccountGroup(entity);
        }

        public landavik.Common.Models.AccountGroup GetModelById(Guid id)
        {
            var AccountGroupEntity = GetEntityById(id);
            if (AccountGroupEntity == null)
            {
                return null;
            }
            return CreateModelFromEntity(AccountGroupEntity);
        }

        /// <summary>
        /// activeOnly goes straight to the repository, and the optional filter runs on the raw
        /// entity before any model is built. A null filter accepts every row, and the list is
        /// returned empty rather than null when nothing passes.
        /// </summary>
        public List<landavik.Common.Models.AccountGroup> GetModelEntities(bool activeOnly, Func<AccountGroupEntity, bool> CheckFilter = null)
        {
            List<landavik.Common.Models.AccountGroup> list = new List<landavik.Common.Models.AccountGroup>();
            var dbItems = GetEntities(activeOnly);
            foreach (AccountGroupEntity dbItem in dbItems)
            {
                bool checkFilterOk = true;
                if (CheckFilter != null)
                {
                    checkFilterOk = CheckFilter(dbItem);
                }
                if (checkFilterOk)
                {
                    var model = CreateModelFromEntity(dbItem);
                    if (model != null)
                    {
                        list.Add(model);
                    }
                }
            }
            return list;
        }

        public void SeedData(string currLang)
        {
            // GetEntities(false) includes inactive rows, so seeding is skipped if the table holds
            // any row at all.
            var items = GetEntities(false);
            if (items != null && items.Any()) return;

            var list = JsonConvert.DeserializeObject<List<evsaNor.Sync.Types.LANDAVIKDb.AccountGroup>>(evsaNor.Sync.Types.LANDAVIKDb.AccountGroup.InitData);
            foreach (evsaNor.Sync.Types.LANDAVIKDb.AccountGroup item in list)
            {
                // Every seed row gets the same audit values: active, a fixed timestamp, the System
                // user, an empty family id and not deleted.
                item.Active = true;
                item.Created = new DateTime(2000, 1, 1);
                item.Updated = new DateTime(2000, 1, 1);
                item.CreatedBy = SysUserType.System.ToString();
                item.UpdatedBy = SysUserType.System.ToString();
                item.FamilyDB = Guid.Empty;
                item.RecordDeleted = false;

                var entity = ToMobileConvert(item);
                // The texts are taken in currLang with the flag set to true, while the
                // language-matching methods below pass false.
                entity.Name = item.GetLangName(currLang, true);
                entity.Description = item.GetLangDescription(currLang, true);
                AddSync(entity);

            }

        }


        #endregion
        #region IDictionaryManager

        /// <summary>
        /// Takes the first row not marked Deleted and checks which name column of the seed list
        /// holds its name. Columns are tried in a fixed order starting with Name for "pl", so a
        /// name present in both Name_EN and Name_DE gives "en". The result is an empty string when
        /// the seed list is empty, there is no such row, or no column matches.
        /// </summary>
        public string GetCurrDictionaryLang()
        {
            string result = string.Empty;

            var list = JsonConvert.DeserializeObject<List<evsaNor.Sync.Types.LANDAVIKDb.AccountGroup>>(evsaNor.Sync.Types.LANDAVIKDb.AccountGroup.InitData);
            if (list == null || list.Count == 0) return result;

            // .Result blocks until the async query finishes, and no ordering is given, so "first"
            // is whatever row the table returns first.
            var entity = Connection.Table<AccountGroupEntity>().FirstOrDefaultAsync(x => x.ObjectState != ObjectStateEnum.Deleted).Result;
            if (entity == null) return result;
            var currName = entity.Name;

            if (list.Any(x => x.Name == currName))
            {
                result = "pl";
            }
            else if (list.Any(x => x.Name_EN == currName))
            {
                result = "en";
            }
            else if (list.Any(x => x.Name_DE == currName))
            {
                result = "de";
            }
            else if (list.Any(x => x.Name_ES == currName))
            {
                result = "es";
            }
            else if (list.Any(x => x.Name_PT == currName))
            {
                result = "pt";
            }
            else if (list.Any(x => x.Name_RU == currName))
            {
                result = "ru";
            }
            else if (list.Any(x => x.Name_ZH == currName))
            {
                result = "zh";
            }
            else if (list.Any(x => x.Name_AR == currName))
            {
                result = "ar";
            }

            return result;
        }

        /// <summary>
        /// Covers every stored group, including inactive ones. Each group is matched to the seed
        /// entry whose fromLang name equals its name, and both the name and the description are
        /// rewritten in toLang. Only when no name matches is the description used as the key, and
        /// then only the description changes. A blank target text leaves that field as it is, and a
        /// row goes to UpdateSync only if something changed.
        /// </summary>
        public void ChangeDictionaryLanguage(string fromLang, string toLang)
        {
            var list = JsonConvert.DeserializeObject<List<evsaNor.Sync.Types.LANDAVIKDb.AccountGroup>>(evsaNor.Sync.Types.LANDAVIKDb.AccountGroup.InitData);
            if (list == null || list.Count == 0) return;

            var entities = GetEntities(false);
            foreach (AccountGroupEntity entity in entities)
            {
                bool saveChanges = false;

                var dictObj = list.FirstOrDefault(x => x.GetLangName(fromLang, false) == entity.Name);
                if (dictObj != null)
                {
                    var val = dictObj.GetLangName(toLang, false);
                    if (!string.IsNullOrWhiteSpace(val))
                    {
                        entity.Name = val;
                        saveChanges = true;
                    }
                }
                else
                {
                    dictObj = list.FirstOrDefault(x => x.GetLangDescription(fromLang, false) == entity.Description);
                }
                if (dictObj != null)
                {
                    var val = dictObj.GetLangDescription(toLang, false);
                    if (!string.IsNullOrWhiteSpace(val))
                    {
                        entity.Description = val;
                        saveChanges = true;
                    }
                }

                if (saveChanges)
                {
                    UpdateSync(entity);
                }
            }
        }
        SQLite.SQLiteAsyncConnection ISqlDataManager<landavik.Common.Models.AccountGroup, AccountGroupEntity>.Connection
        {
            get { return Connection; }
        }

        #endregion
    }
}
