/*
 * Converts between entity rows and ForeignKeyInfo references, which carry an Id, a Name and a
 * Group, using the shared landavikConnection. GetForeignKeyInfo<T> loads a parent row by id and
 * packs its id, name and group into a reference. GetForeignKeyId and GetGroupedForeignKeyId go the
 * other way and resolve a reference to a local id, first by id and then by name, or by name and
 * group. Every query is waited on, so each method returns only after the database call completes.
 */
using System;
using System.Linq;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Types;
using evsaNor.Sync.Types.LANDAVIKDb;

namespace evsaNor.Repository.Repositories.Base
{
    public static class ForeignKeyInfoExtension
    {
        /// <summary>
        /// Wraps any value as a reference without a lookup: Id and Name both get its ToString text,
        /// and Group is empty.
        /// </summary>
        public static ForeignKeyInfo GetForeignKeyInfo(this object parentId)
        {
            return new ForeignKeyInfo() { Id = parentId.ToString(), Name = parentId.ToString(), Group = string.Empty };
        }

        /// <summary>
        /// Returns null when no row matches. AccountGroupEntity rows are found by Id alone; every
        /// other type must also carry the given familyDb.
        /// </summary>
        public static ForeignKeyInfo GetForeignKeyInfo<T>(this Guid parentId, Guid familyDb) where T : class, INamedEntity, new()
        {
            ForeignKeyInfo fkInfo = null;
            T parentEntity;
            if (typeof(T) == typeof(AccountGroupEntity))
            {
                var parentTask = DataAccess.Global.landavikConnection.Table<T>().FirstOrDefaultAsync(f => f.Id == parentId);
                parentTask.Wait();
                parentEntity = parentTask.Result;

            }
            else
            {
                var parentTask = DataAccess.Global.landavikConnection.Table<T>().FirstOrDefaultAsync(f => f.Id == parentId && f.FamilyDb == familyDb);
                parentTask.Wait();
                parentEntity = parentTask.Result;
            }
            if (parentEntity != null)
            {
                fkInfo = new ForeignKeyInfo() { Id = parentEntity.Id.ToString(), Name = parentEntity.Name };
                // Group is filled only for grouped types; for other types it keeps the
                // ForeignKeyInfo default.
                if (parentEntity as INamedGroupedEntity != null)
                {
                    fkInfo.Group = (parentEntity as INamedGroupedEntity).GetGroup();
                }
            }
            return fkInfo;
        }

        /// <summary>
        /// Returns Guid.Empty when neither the id nor the name matches. With bDelete true,
        /// soft-deleted rows can match as well.
        /// </summary>
        public static Guid GetForeignKeyId<T>(this ForeignKeyInfo parent, Guid familyDb, bool bDelete) where T : class, INamedEntity, new()
        {
            SQLite.AsyncTableQuery<T> table = DataAccess.Global.landavikConnection.Table<T>();
            // An Id that is not a GUID becomes Guid.Empty, so a name-only reference goes on to
            // the name search.
            Guid parentId;
            Guid.TryParse(parent.Id, out parentId);

            var byIdQuery = table.Where(f => f.Id == parentId);
            var byIdTask = byIdQuery.ToListAsync();
            byIdTask.Wait();

            // The id query runs in SQL, and the state and family filters are then applied to its
            // result in memory.
            var byIdMatch = byIdTask.Result.Where(w=>((!bDelete && w.ObjectState != ObjectStateEnum.deleted) || bDelete) && w.FamilyDb == familyDb).FirstOrDefault();

            Guid result = byIdMatch?.Id ?? Guid.Empty;

            if (result == Guid.Empty)
            {
                // Search by Name
                var allRowsTask = DataAccess.Global.landavikConnection.Table<T>().Where(x => ((!bDelete && x.ObjectState != ObjectStateEnum.deleted) || bDelete) && x.FamilyDb == familyDb).ToListAsync();
                allRowsTask.Wait();

                // The name comparison ignores case and outer spaces, so " Bank " matches "BANK".
                // The first match in query order wins.
                result = allRowsTask.Result.FirstOrDefault(f => f.Name.ToUpper().Trim() == parent.Name.ToUpper().Trim())?.Id ?? Guid.Empty;
            }
            return result;
        }

        public static Guid GetGroupedForeignKeyId<T>(this ForeignKeyInfo parent, Guid familyDb, bool bDelete) where T : class, INamedGroupedEntity, new()
        {
            SQLite.AsyncTableQuery<T> table = DataAccess.Global.landavikConnection.Table<T>();
            // Guid.Parse throws FormatException when Id is not a GUID, so a reference that has
            // only a name never reaches the name search here.
            var parentId = Guid.Parse(parent.Id);
            var byIdTask = table.FirstOrDefaultAsync(f => f.Id == parentId && ((!bDelete && f.ObjectState != ObjectStateEnum.deleted) || bDelete) && f.FamilyDb == familyDb);
            byIdTask.Wait();
            var parRes = byIdTask.Result;

            Guid result = parRes?.Id ?? Guid.Empty;

            if (result == Guid.Empty)
            {
                // Search by Name, Group
                var allRowsTask = DataAccess.Global.landavikConnection.Table<T>().Where(x => ((!bDelete && x.ObjectState != ObjectStateEnum.deleted) || bDelete) && x.FamilyDb == familyDb).ToListAsync();
                allRowsTask.Wait();

                // Name and group must both match, each uppercased and trimmed: name "Rent" in
                // group "Home" matches " RENT" in group "home ".
                result = allRowsTask.Result.FirstOrDefault(f => f.Name.ToUpper().Trim() == parent.Name.ToUpper().Trim() && f.GetGroup().ToUpper().Trim() == parent.Group.ToUpper().Trim())?.Id ?? Guid.Empty;
            }
            return result;
        }
    }
}
