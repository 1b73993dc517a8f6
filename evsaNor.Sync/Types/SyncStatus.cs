namespace evsaNor.Sync.Types
{
    /// <summary>
    /// State of a synchronization run (spelling as used by both sides). NotExecuted is 0, so a
    /// reply that could not be read (default) counts as not executed. The client waits while the
    /// state is SendToSync; DataSending (API push) and SynchInProgres (PC push) are the same
    /// waiting state, and Succes (PC side) is Ok.
    /// </summary>
    public enum SyncStatus
    {
        NotExecuted = 0,
        Ok = 1,
        Succes = Ok,
        Failed = 2,
        Cancaled = 3,
        SendToSync = 4,
        DataSending = SendToSync,
        SynchInProgres = SendToSync,
        SystemError = 5,
        Processed = 6,
        Warning = 7,
        DocumentFailed = 8,
    }
}
