/*
 * Provides contractor-group data access on top of the SQLite contractor-group repository and turns
 * stored entities into ContractorsGroup models for single lookups and filtered lists. SeedData
 * fills an empty group table from bundled JSON. For each group it also inserts the bundled
 * contractors that belong to it, through a ContractorManager, so every seeded contractor points at
 * the group's newly generated id. ChangeDictionaryLanguage rewrites stored group names and
 * comments in place by matching them against the same bundled data in the old language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using landavik.Common.Models;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories;
using evsaNor.Repository.Repositories.ContractorsGroupsRepository;
using evsaNor.Sync.Types.LANDAVIKDb;
using Newtonsoft.Json;
using SQLite;

namespace landavik.Common.Managers.DataManagers
{
    public class ContractorsGroupManager : ContractorsGroupsSqlLiteRepository, IContractorsGroupManager, ISqlDataManager<ContractorsGroup, ContractorGroupEntity>
    {
        public ContractorsGroupManager()
            {
            }
     
        /// <summary>
        /// Creates Model for given Entity.
        /// </summary>
        /// <returns>The model from entity.</returns>
        /// <param name="entity">Entity.</param>
        public ContractorsGroup CreateModelFromEntity(ContractorGroupEntity entity)
        {
            return new ContractorsGroup(entity);
        }

        /// <summary>
        /// Return Group Model for given Id.
        /// </summary>
        /// <returns>The model by identifier.</returns>
        /// <param name="id">Identifier.</param>
        public ContractorsGroup GetModelById(Guid id)
        {
            // A missing id gives null rather than a model built from nothing.
            var ContractorsGroupEntity = GetEntityById(id);
            if (ContractorsGroupEntity == null)
                return null;
            return CreateModelFromEntity(ContractorsGroupEntity);
        }

        /// <summary>
        /// Gets List for Models collection
        /// </summary>
        /// <returns>List of models.</returns>
        /// <param name="activeOnly">If set to <c>true</c> active only.</param>
        /// <param name="CheckFilter">Check filter.</param>
        public List<ContractorsGroup> GetModelEntities(bool activeOnly, Func<ContractorGroupEntity, bool> CheckFilter = null)
        {
            var List = new List<ContractorsGroup>();

            // The caller's filter runs on raw entities before any model is built. Entities it
            // rejects never reach the constructor, and models that come back null are dropped.
            var EntityList = GetEntities(activeOnly);
            foreach (var Entity in EntityList)
            {
                if (CheckFilter == null || CheckFilter(Entity))
                {
                    var model = CreateModelFromEntity(Entity);
                    if (model != null)
                        List.Add(model);
                }
            }

            return List;
        }

        /// <summary>
        /// Seeds the data.
        /// </summary>
        public void SeedData(string currLang)
        {
            // Any stored group, active or inactive, counts as existing data, so seeding happens
            // only on an empty table. The bundled contractors are then also skipped, because they
            // are inserted only inside the group loop.
            if (GetEntities(false).Any())
                return;

            var ContractorManager = new ContractorManager();

            var ContractorsGroupSeedData = JsonConvert.DeserializeObject<List<ContractorGroup>>(ContractorGroup.InitData);
            var ContractorSeedData = JsonConvert.DeserializeObject<List<evsaNor.Sync.Types.LANDAVIKDb.Contractor>>(evsaNor.Sync.Types.LANDAVIKDb.Contractor.InitData);

            Guid FamilyDbId = GetCurrentFamilyDb();
            foreach (var ContractorsGroupSyncRecord in ContractorsGroupSeedData)
            {
                // Seed contractors refer to their group by the bundled id, so that id is kept for
                // matching before the record gets a fresh one.
                var idContractorGroup = ContractorsGroupSyncRecord.Id;
                ContractorsGroupSyncRecord.Id = Guid.NewGuid();
                ContractorsGroupSyncRecord.FamilyDB = FamilyDbId;
                ContractorsGroupSyncRecord.Active = true;
                ContractorsGroupSyncRecord.Created = new DateTime(2000, 1, 1);
                ContractorsGroupSyncRecord.CreatedBy = "System";
                ContractorsGroupSyncRecord.Updated = new DateTime(2000, 1, 1);
                ContractorsGroupSyncRecord.UpdatedBy = "System";
                ContractorsGroupSyncRecord.RecordDeleted = false;
                // The audit fields are set before conversion so the entity carries them. The plain
                // name and comments are then replaced with the text for currLang.
                var ContractorsGroup = ToMobileConvert(ContractorsGroupSyncRecord);
                ContractorsGroup.Name = ContractorsGroupSyncRecord.GetLangName(currLang, true);
                ContractorsGroup.Comments = ContractorsGroupSyncRecord.GetLangDescription(currLang, true);
                AddSync(ContractorsGroup);

                // The parent id is a string in the contractor seed, so it is compared with the
                // bundled group id's ToString(). Seed contractors whose parent matches no group
                // are never inserted.
                foreach (var contractor in ContractorSeedData.Where(x => (x.ParentGroup.Id == idContractorGroup.ToString())))
                {
                    contractor.Id = Guid.NewGuid();
                    contractor.Supplier = true;
                    contractor.FamilyDB = FamilyDbId;
                    contractor.Active = true;
                    contractor.Created = new DateTime(2000, 1, 1);
                    contractor.CreatedBy = "System";
                    contractor.Updated = new DateTime(2000, 1, 1);
                    contractor.UpdatedBy = "System";
                    contractor.RecordDeleted = false;
                    var contractorEntity = ContractorManager.SyncToEntity(contractor);
                    // The group link uses the new id given to the group above, not the bundled
                    // one, so contractor and group agree in the database.
                    contractorEntity.GroupId = ContractorsGroupSyncRecord.Id;
                    contractorEntity.Name = contractor.GetLangName(currLang, true);
                    contractorEntity.Comments = contractor.GetLangDescription(currLang, true);

                   ContractorManager.AddSync(contractorEntity);
                }

        }
        }

        //zmienia język pozycji w bazie danych, poszukuje nazwy pozycji wg nazwy z innego słownika i zamienia na obecny język
        /// <summary>
        /// Changes the dictionary language.
        /// </summary>
        /// <param name="fromLang">From lang.</param>
        /// <param name="toLang">To lang.</param>
        public void ChangeDictionaryLanguage(string fromLang, string toLang)
        {
            var seedGroups = JsonConvert.DeserializeObject<List<ContractorGroup>>(ContractorGroup.InitData);
            if (seedGroups == null || seedGroups.Count() == 0)
                return;

            foreach (var row in GetEntities(false))
            {
                var change = false;
                // A group is recognised by its name in fromLang. When that matches, the same seed
                // record also supplies the translated description below.
                var seedGroup = seedGroups.FirstOrDefault(x => x.GetLangName(fromLang, false) == row.Name);
                if (seedGroup != null)
                {
                    var name = seedGroup.GetLangName(toLang, false);
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        row.Name = name;
                        change = true;
                    }
                }
                else
                {
                    // When the name has been renamed by the user, the description alone is used to
                    // find the seed record. In that case only Comments can change.
                    seedGroup = seedGroups.FirstOrDefault(x => x.GetLangDescription(fromLang, false) == row.Comments);
                }
                if (seedGroup != null)
                {
                    var desc = seedGroup.GetLangDescription(toLang, false);
                    // A blank translation leaves the stored text as it is instead of clearing it.
                    if (!string.IsNullOrWhiteSpace(desc))
                    {
                        row.Comments = desc;
                        change = true;
                    }
                }
                // Only rows where a name or comment actually changed are written back, so
                // untouched rows create no sync updates.
                if (change)
                {
                    UpdateSync(row);
                }
            }
        }

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <value>The connection.</value>
        SQLiteAsyncConnection ISqlDataManager<ContractorsGroup, ContractorGroupEntity>.Connection
        {
            get
            {
                // Exposes the repository's inherited connection through the data-manager
                // interface.
                return Connection;
            }
        }
    }
}
