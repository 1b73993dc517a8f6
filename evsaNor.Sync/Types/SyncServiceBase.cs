namespace evsaNor.Sync.Types
{
    /// <summary>
    /// Binds one synchronized record type to the local store (repository or manager) that reads
    /// and writes it.
    /// </summary>
    public class SyncServiceBase<T> where T : BaseItem
    {
        public ISyncCRUD<T> Manager { get; set; }

        public SyncServiceBase()
        {
        }
    }

    public class SyncServiceNamedBase<T> : SyncServiceBase<T> where T : NamedBaseItem
    {
    }

    public class SyncServiceNamedGroupedBase<T> : SyncServiceNamedBase<T> where T : NamedGroupedBaseItem
    {
    }
}
