/*
 * Manages contractors in SQLite and builds Contractor models that each carry their contractor
 * group entity, which is loaded through a lazily created group manager. GetModelById and
 * GetModelEntities both pass through CreateModelFromEntity, which drops any contractor whose group
 * cannot be found. ChangeDictionaryLanguage moves stored contractor names and comments between
 * languages by matching them against the JSON seed list in the sync type's InitData.
 */
using landavik.Common.Models;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.ContractorsRepository;
using evsaNor.Sync.Types;
using evsaNor.Sync.Types.LANDAVIKDb;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace landavik.Common.Managers.DataManagers
{
    public class ContractorManager : ContractorsSqlLiteRepository, IContractorManager, ISqlDataManager<landavik.Common.Models.Contractor, ContractorEntity>
    {
        public ContractorManager() : base()
        {

        }
        /// <summary>
        /// Created on first use and kept for the life of this manager, so all model building shares
        /// one group manager.
        /// </summary>
        private ContractorsGroupManager contractorsGroupManager;
        private ContractorsGroupManager ContractorsGroupManager
        {
            get
            {
                if (contractorsGroupManager == null)
                {
                    contractorsGroupManager = new ContractorsGroupManager();
                }
                return contractorsGroupManager;
            }
        }

        #region IGenericDataManager
        /// <summary>
        /// The group lookup runs on a thread-pool task and the caller blocks on Wait until it
        /// finishes. Exceptions from the lookup reach the caller wrapped by the task. When no group
        /// has entity.GroupId, the result is null and no model is built.
        /// </summary>
        public landavik.Common.Models.Contractor CreateModelFromEntity(ContractorEntity entity)
        {
            var task = Task.Run(() =>
            {
                return ContractorsGroupManager.GetEntityById(entity.GroupId);
            });
            task.Wait();

            if (task.Result != null)
            {
                return new landavik.Common.Models.Contractor(entity, task.Result);
            }
            return null;
        }

        public landavik.Common.Models.Contractor GetModelById(Guid id)
        {
            var dbEntity = GetEntityById(id);
            if (dbEntity == null)
            {
                return null;
            }
            return CreateModelFromEntity(dbEntity);
        }

        /// <summary>
        /// A contractor that passes the filter but has no group is left out, because
        /// CreateModelFromEntity returns null for it. The list is therefore not always as long as
        /// the number of filtered rows.
        /// </summary>
        public List<landavik.Common.Models.Contractor> GetModelEntities(bool activeOnly, Func<ContractorEntity, bool> CheckFilter = null)
        {
            List<landavik.Common.Models.Contractor> list = new List<landavik.Common.Models.Contractor>();
            var dbItems = GetEntities(activeOnly);
            foreach (ContractorEntity dbItem in dbItems)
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


        #endregion
        #region IDictionaryManager

        /// <summary>
        /// Works like the account group version, but the description texts of the seed list are
        /// matched against and written into the Comments field. The name is tried as the key first.
        /// A match by Comments alone rewrites only Comments. A row is saved through UpdateSync only
        /// when a non-blank toLang text replaced a field.
        /// </summary>
        public void ChangeDictionaryLanguage(string fromLang, string toLang)
        {
            var list = JsonConvert.DeserializeObject<List<evsaNor.Sync.Types.LANDAVIKDb.Contractor>>(evsaNor.Sync.Types.LANDAVIKDb.Contractor.InitData);
            if (list == null || list.Count == 0) return;

            var entities = GetEntities(false);
            foreach (ContractorEntity entity in entities)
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
                    dictObj = list.FirstOrDefault(x => x.GetLangDescription(fromLang, false) == entity.Comments);
                }
                if (dictObj != null)
                {
                    var val = dictObj.GetLangDescription(toLang, false);
                    if (!string.IsNullOrWhiteSpace(val))
                    {
                        entity.Comments = val;
                        saveChanges = true;
                    }
                }

                if (saveChanges)
                {
                    UpdateSync(entity);
                }
            }
        }
        /// <summary>
        /// Gives the interface's Connection member the connection inherited from the contractors
        /// repository.
        /// </summary>
        SQLite.SQLiteAsyncConnection ISqlDataManager<landavik.Common.Models.Contractor, ContractorEntity>.Connection
        {
            get { return Connection; }
        }

        #endregion
    }
}
