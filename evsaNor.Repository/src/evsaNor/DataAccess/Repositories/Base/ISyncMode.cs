/*
 * Contract to turn a sync mode on with a synchronous connection, turn it off, and query it.
 */
using SQLite;

namespace evsaNor.DataAccess.Repositories.Base
{
    public interface ISyncMode
    {
        void SetSyncMode(SQLiteConnection cn);
        void SetSyncModeOff();
        bool IsSyncMode();
    }
}
