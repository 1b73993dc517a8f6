using System;
using System.Collections.Generic;

namespace evsaNor.Sync.Types
{
    /// <summary>
    /// What a local store offers the synchronization for one record type: Fill reads the records
    /// changed since the last sync, SynchToDb applies the received ones.
    /// </summary>
    public interface ISyncCRUD<T> : IDisposable
    {
        bool CheckPermission(Guid userId);

        T Add(T newObj);

        T GetById(Guid id);

        IList<T> GetAll();

        T Update(T changedObj, object oItemDB = null);

        bool Delete(Guid idToDelete);

        List<T> Fill(DateTime dtLastSynch);

        void SynchToDb(IList<T> list);
    }
}
