// Stand-in for the web API's storage (stubs/WebApi): the records the stand-in keeps, in memory and,
// when a data file is given at start, in that JSON file.
using System;
using System.Collections.Generic;
using evsaNor.Sync.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebApi
{
    /// <summary>
    /// Everything the stand-in keeps between calls (tokens excepted: a restarted server has no
    /// sessions, so the app takes its re-login path).
    /// </summary>
    public class StoreData
    {
        public List<UserRecord> Users { get; set; } = new List<UserRecord>();
        public List<FamilyDbRecord> FamilyDbs { get; set; } = new List<FamilyDbRecord>();
        public List<MailRecord> Mails { get; set; } = new List<MailRecord>();
        public List<PasswordResetRecord> PasswordResets { get; set; } = new List<PasswordResetRecord>();
        public List<LogRecord> Logs { get; set; } = new List<LogRecord>();
        public List<SyncRunRecord> SyncRuns { get; set; } = new List<SyncRunRecord>();
        /// <summary>
        /// Synchronized records and document files, per family database id.
        /// </summary>
        public Dictionary<Guid, FamilyDbSyncData> Sync { get; set; } = new Dictionary<Guid, FamilyDbSyncData>();
    }

    public class UserRecord
    {
        public Guid Id { get; set; }
        /// <summary>
        /// Lower-cased and trimmed; it is also the login.
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// "pbkdf2-sha256$iterations$salt$hash" (see PasswordHasher).
        /// </summary>
        public string PasswordHash { get; set; }
        public bool Activated { get; set; }
        public bool DeleteRequest { get; set; }
        public DateTime Registered { get; set; }
        public Guid IdApp { get; set; }
        public int AppServiceType { get; set; }
    }

    public class FamilyDbRecord
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid UserId { get; set; }
        /// <summary>
        /// The database a device of the user reported last (api/UpdateFamilyDb).
        /// </summary>
        public bool LastUsed { get; set; }
        public DateTime Created { get; set; }
        /// <summary>
        /// Set by the first SyncStart that sends one; a later run with another one is refused.
        /// </summary>
        public string PrimaryCurrency { get; set; }
        public List<DeviceRecord> Devices { get; set; } = new List<DeviceRecord>();
    }

    public class DeviceRecord
    {
        public string typDevice { get; set; }
        public string idDevice { get; set; }
        public DateTime LastSeen { get; set; }
    }

    /// <summary>
    /// A mail the real service would send: Kind "activation" (register, ResendMailActivity) or
    /// "reset" (ResetPassword); Link is the stand-in route that does what the mail's link does.
    /// </summary>
    public class MailRecord
    {
        public string Email { get; set; }
        public string Kind { get; set; }
        public string Link { get; set; }
        public DateTime Sent { get; set; }
    }

    public class PasswordResetRecord
    {
        public Guid UserId { get; set; }
        public string Email { get; set; }
        public string Code { get; set; }
        public DateTime Requested { get; set; }
        public bool Used { get; set; }
    }

    public class LogRecord
    {
        public DateTime Received { get; set; }
        /// <summary>
        /// The user of the token the logs came with.
        /// </summary>
        public Guid UserId { get; set; }
        public AppLogData Entry { get; set; }
    }

    public class SyncRunRecord
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public Guid FamilyDb { get; set; }
        public string DatabaseName { get; set; }
        public int SynchVer { get; set; }
        public string PrimaryCurrency { get; set; }
        public DateTime Started { get; set; }
        /// <summary>
        /// SendToSync after SyncStart, Processed after SyncPushData, Ok after SyncGetData.
        /// </summary>
        public SyncStatus Status { get; set; }
    }

    public class FamilyDbSyncData
    {
        /// <summary>
        /// Per list of SyncObjectContainer (its property name), the records by Id.
        /// </summary>
        public Dictionary<string, Dictionary<Guid, SyncRecord>> Lists { get; set; } = new Dictionary<string, Dictionary<Guid, SyncRecord>>();
        /// <summary>
        /// Document files by document Id.
        /// </summary>
        public Dictionary<Guid, DocumentFile> Files { get; set; } = new Dictionary<Guid, DocumentFile>();
    }

    public class SyncRecord
    {
        /// <summary>
        /// The record as it was pushed (all its fields, whatever its type).
        /// </summary>
        public JObject Data { get; set; }
        public DateTime Updated { get; set; }
        public bool RecordDeleted { get; set; }
        /// <summary>
        /// Server time when this version was stored (or last sent back to win a conflict);
        /// SyncGetData selects by it.
        /// </summary>
        public DateTime Received { get; set; }
        /// <summary>
        /// Login session that pushed this version; SyncGetData does not echo it to that session.
        /// </summary>
        public string PushedBy { get; set; }
    }

    public class DocumentFile
    {
        public Guid Id { get; set; }
        public Guid? TransactionId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// SHA-256 of the bytes, as evsaNor.Sync.StringHashing makes it.
        /// </summary>
        public string ContentHash { get; set; }
        /// <summary>
        /// JSON of the file's byte[] (a quoted base64 string), as UpdateDocContent sent it.
        /// </summary>
        public string Content { get; set; }
        public DateTime Received { get; set; }
    }
}
