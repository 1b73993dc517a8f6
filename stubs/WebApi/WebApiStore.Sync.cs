// Stand-in for the web API's cloud synchronization (stubs/WebApi): SyncStart, SyncPushData,
// SyncGetData and the document calls, over the records each family database was sent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using evsaNor.Sync;
using evsaNor.Sync.ConstantValues;
using evsaNor.Sync.Types;
using evsaNor.Sync.Types.LANDAVIKDb;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebApi
{
    public partial class WebApiStore
    {
        /// <summary>
        /// Version of the synchronized objects this server reads (SyncInitData.SynchVer that
        /// SynchronizationBaseManager.GetInitData sends).
        /// </summary>
        public const int SupportedSynchVer = 11;

        /// <summary>
        /// The record lists of SyncObjectContainer (List&lt;T&gt; with T a BaseItem), by name.
        /// </summary>
        private static readonly PropertyInfo[] ContainerLists = typeof(SyncObjectContainer).GetProperties()
            .Where(p => p.PropertyType.IsGenericType
                && p.PropertyType.GetGenericTypeDefinition() == typeof(List<>)
                && typeof(BaseItem).IsAssignableFrom(p.PropertyType.GetGenericArguments()[0]))
            .ToArray();

        private const string DocumentsList = nameof(SyncObjectContainer.Documents);

        /// <summary>
        /// Dates from the client come with their offset (local) or without (taken as local, the
        /// server's zone being the one the dates were written in); compared as local times.
        /// </summary>
        private static DateTime ToLocal(DateTime d)
        {
            return d.Kind == DateTimeKind.Utc ? d.ToLocalTime() : DateTime.SpecifyKind(d, DateTimeKind.Local);
        }

        private FamilyDbSyncData SyncDataLocked(Guid familyDb)
        {
            if (!_data.Sync.TryGetValue(familyDb, out FamilyDbSyncData data))
            {
                data = new FamilyDbSyncData();
                _data.Sync[familyDb] = data;
            }

            return data;
        }

        private SyncRunRecord LastRunLocked(UserRecord user, Guid familyDb)
        {
            return _data.SyncRuns.LastOrDefault(r => r.UserId == user.Id && r.FamilyDb == familyDb);
        }

        /// <summary>
        /// api/SyncStart: checks the object version and the primary currency, registers the
        /// database if the server does not know it yet (one created on the device) and opens a
        /// run. The primary currency of a database is the first non-empty one a run brings (an
        /// empty local database sends ""); a run with another one is refused.
        /// </summary>
        public SyncRunRecord StartSync(UserRecord user, SyncInitData init)
        {
            if (init == null)
            {
                throw ApiException.BadRequest("Brak danych synchronizacji");
            }

            if (init.SynchVer != SupportedSynchVer)
            {
                throw new ApiException(400, LANDAVIKApplicationError.SyncObjectsVersionException,
                    $"Wersja obiektów synchronizacji {init.SynchVer} nie jest obsługiwana (serwer obsługuje {SupportedSynchVer})");
            }

            lock (_lock)
            {
                var db = GetOwnDbLocked(user, init.FamilyDb, init.DatabaseName ?? string.Empty);
                string currency = (init.PrimaryCurrency ?? string.Empty).Trim();
                if (currency.Length > 0)
                {
                    if (string.IsNullOrEmpty(db.PrimaryCurrency))
                    {
                        db.PrimaryCurrency = currency;
                    }
                    else if (!string.Equals(db.PrimaryCurrency, currency, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new ApiException(400, LANDAVIKApplicationError.LANDAVIKApp_Status_Synchro_Currency,
                            $"Waluta główna bazy w chmurze ({db.PrimaryCurrency}) różni się od waluty na urządzeniu ({currency})");
                    }
                }

                if (string.IsNullOrEmpty(db.Name) && !string.IsNullOrWhiteSpace(init.DatabaseName))
                {
                    db.Name = init.DatabaseName;
                }

                var run = new SyncRunRecord
                {
                    Id = Guid.NewGuid(),
                    UserId = user.Id,
                    FamilyDb = db.Id,
                    DatabaseName = init.DatabaseName,
                    SynchVer = init.SynchVer,
                    PrimaryCurrency = currency,
                    Started = DateTime.Now,
                    Status = SyncStatus.SendToSync,
                };
                _data.SyncRuns.Add(run);
                Save();
                return Copy(run);
            }
        }

        /// <summary>
        /// Checks, before a job is queued, that the database is the caller's (creating it when
        /// createName is given).
        /// </summary>
        public void CheckFamilyDb(UserRecord user, Guid familyDb, string createName = null)
        {
            lock (_lock)
            {
                int count = _data.FamilyDbs.Count;
                GetOwnDbLocked(user, familyDb, createName);
                if (_data.FamilyDbs.Count != count)
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// api/SyncPushData (run as a job): merges every pushed list into the stored one by Id,
        /// the version with the later Updated winning (on a tie a deletion wins); a deletion stays
        /// as a record with RecordDeleted=true, so it reaches the other devices. A stored version
        /// that beats the pushed one is marked as received again, so the pushing device gets it
        /// back in this run's SyncGetData and all devices end with the same version.
        /// Answers Processed: the client then uploads the documents and ends the push with Ok
        /// (SynchronizationApiManager.PushDataToSynchronization).
        /// </summary>
        public SyncStatus PushSyncData(UserRecord user, string sessionId, SyncObjectContainer container, JobQueue.Job job = null)
        {
            if (container == null)
            {
                throw ApiException.BadRequest("Brak danych synchronizacji");
            }

            lock (_lock)
            {
                var db = GetOwnDbLocked(user, container.FAMILY_DB, container.FamilyDbName ?? string.Empty);
                var data = SyncDataLocked(db.Id);
                DateTime now = DateTime.Now;
                int received = 0;
                int total = ContainerLists.Sum(p => ((IList)p.GetValue(container))?.Count ?? 0);
                job?.SetProgress(0, 0, total);

                foreach (var prop in ContainerLists)
                {
                    var items = (IList)prop.GetValue(container);
                    if (items == null || items.Count == 0)
                    {
                        continue;
                    }

                    if (!data.Lists.TryGetValue(prop.Name, out Dictionary<Guid, SyncRecord> records))
                    {
                        records = new Dictionary<Guid, SyncRecord>();
                        data.Lists[prop.Name] = records;
                    }

                    foreach (BaseItem item in items)
                    {
                        received++;
                        job?.SetProgress(received, 0, total);
                        if (item == null || item.Id == Guid.Empty)
                        {
                            continue;
                        }

                        DateTime updated = ToLocal(item.Updated);
                        if (!records.TryGetValue(item.Id, out SyncRecord old)
                            || updated > old.Updated
                            || (updated == old.Updated && item.RecordDeleted && !old.RecordDeleted))
                        {
                            records[item.Id] = new SyncRecord
                            {
                                Data = JObject.FromObject(item),
                                Updated = updated,
                                RecordDeleted = item.RecordDeleted,
                                Received = now,
                                PushedBy = sessionId,
                            };
                        }
                        else if (updated < old.Updated)
                        {
                            old.Received = now;
                            old.PushedBy = null;
                        }
                    }
                }

                var run = LastRunLocked(user, db.Id);
                if (run != null)
                {
                    run.Status = SyncStatus.Processed;
                }

                Save();
            }

            return SyncStatus.Processed;
        }

        /// <summary>
        /// api/SyncGetData (run as a job): a container for the requested database with Status Ok
        /// and the records stored since lastSyncDate, deletions included.
        /// Records are selected by the server's receive time, not by their Updated stamp: the
        /// client's lastSyncDate is the start of its previous run, so a record that device A
        /// pushes after B's last run must reach B even when A stamped it earlier (edited offline,
        /// or A's clock is behind); by Updated it would be lost for good. What the calling
        /// session pushed itself is not sent back to it (it has it). Records received between a
        /// device's run start and its pull come again in its next run, which the client's
        /// by-Id save takes as it is. Documents carry the hash of their uploaded file, so the
        /// client downloads the files it lacks.
        /// </summary>
        public SyncObjectContainer GetSyncData(UserRecord user, string sessionId, SyncGetData request, JobQueue.Job job = null)
        {
            if (request == null)
            {
                throw ApiException.BadRequest("Brak danych synchronizacji");
            }

            lock (_lock)
            {
                var db = GetOwnDbLocked(user, request.FamilyDb, null);
                DateTime since = ToLocal(request.lastSyncDate);
                var container = new SyncObjectContainer
                {
                    FAMILY_DB = db.Id,
                    FamilyDbName = db.Name,
                    DeviceName = "WebApi",
                    LastSync = DateTime.Now,
                    Status = SyncStatus.Ok,
                };

                if (_data.Sync.TryGetValue(db.Id, out FamilyDbSyncData data))
                {
                    int sent = 0;
                    foreach (var prop in ContainerLists)
                    {
                        if (!data.Lists.TryGetValue(prop.Name, out Dictionary<Guid, SyncRecord> records))
                        {
                            continue;
                        }

                        Type itemType = prop.PropertyType.GetGenericArguments()[0];
                        var list = (IList)prop.GetValue(container);
                        foreach (var kv in records
                            .Where(r => r.Value.Received > since && (sessionId == null || r.Value.PushedBy != sessionId))
                            .OrderBy(r => r.Value.Received).ThenBy(r => r.Value.Updated))
                        {
                            var json = (JObject)kv.Value.Data.DeepClone();
                            if (prop.Name == DocumentsList && !kv.Value.RecordDeleted && data.Files.TryGetValue(kv.Key, out DocumentFile file))
                            {
                                json[nameof(Document.ContentHash)] = file.ContentHash;
                            }

                            list.Add(json.ToObject(itemType));
                            sent++;
                        }
                    }

                    job?.SetProgress(sent, 0, sent);
                    var run = LastRunLocked(user, db.Id);
                    if (run != null)
                    {
                        run.Status = SyncStatus.Ok;
                        Save();
                    }
                }

                return container;
            }
        }

        /// <summary>
        /// The caller's database holding the document: its FamilyDB, else the one whose records or
        /// files have that Id.
        /// </summary>
        private FamilyDbRecord DocumentDbLocked(UserRecord user, Guid familyDb, Guid docId)
        {
            if (familyDb != Guid.Empty)
            {
                return GetOwnDbLocked(user, familyDb, null);
            }

            foreach (var db in _data.FamilyDbs.Where(d => d.UserId == user.Id))
            {
                if (_data.Sync.TryGetValue(db.Id, out FamilyDbSyncData data)
                    && (data.Files.ContainsKey(docId)
                        || (data.Lists.TryGetValue(DocumentsList, out var docs) && docs.ContainsKey(docId))))
                {
                    return db;
                }
            }

            throw new ApiException(404, "unknown_document", "Nieznany dokument " + docId);
        }

        /// <summary>
        /// api/CheckDocumentsToCopy: the same list, Status 1 on each document with a hash whose
        /// file the server lacks or holds with another hash, 0 on the others.
        /// </summary>
        public DocumentContentList CheckDocumentsToCopy(UserRecord user, DocumentContentList list)
        {
            if (list == null)
            {
                throw ApiException.BadRequest("Brak listy dokumentów");
            }

            lock (_lock)
            {
                var result = new DocumentContentList { FamilyDB = list.FamilyDB, ListDoc = new List<DocumentContent>() };
                foreach (var doc in list.ListDoc ?? new List<DocumentContent>())
                {
                    if (doc == null)
                    {
                        continue;
                    }

                    var db = GetOwnDbLocked(user, doc.FamilyDB != Guid.Empty ? doc.FamilyDB : list.FamilyDB, null);
                    bool needed = false;
                    if (!string.IsNullOrEmpty(doc.ContentHash))
                    {
                        needed = !(_data.Sync.TryGetValue(db.Id, out FamilyDbSyncData data)
                            && data.Files.TryGetValue(doc.Id, out DocumentFile file)
                            && string.Equals(file.ContentHash, doc.ContentHash.Trim(), StringComparison.OrdinalIgnoreCase));
                    }

                    result.ListDoc.Add(new DocumentContent
                    {
                        Id = doc.Id,
                        TransactionId = doc.TransactionId,
                        Name = doc.Name,
                        FamilyDB = doc.FamilyDB,
                        ContentHash = doc.ContentHash,
                        Content = string.Empty,
                        Status = needed ? 1 : 0,
                        Synchronization = doc.Synchronization,
                    });
                }

                return result;
            }
        }

        /// <summary>
        /// Checks, before a job is queued, that the document's database is the caller's.
        /// </summary>
        public void CheckDocument(UserRecord user, DocumentContent doc)
        {
            if (doc == null || doc.Id == Guid.Empty)
            {
                throw ApiException.BadRequest("Brak dokumentu");
            }

            lock (_lock)
            {
                DocumentDbLocked(user, doc.FamilyDB, doc.Id);
            }
        }

        /// <summary>
        /// api/UpdateDocContent (run as a job): stores the file (Content = JSON of its byte[]).
        /// False, and nothing stored, when the bytes do not match the hash sent with them. The
        /// document's record is marked as received again, so devices that already have it get it
        /// with the hash and download the file.
        /// </summary>
        public bool UpdateDocContent(UserRecord user, string sessionId, DocumentContent doc)
        {
            byte[] bytes;
            try
            {
                bytes = JsonConvert.DeserializeObject<byte[]>(doc?.Content ?? string.Empty);
            }
            catch (JsonException)
            {
                bytes = null;
            }

            if (doc == null || bytes == null)
            {
                throw ApiException.BadRequest("Brak treści dokumentu");
            }

            string hash = StringHashing.GetHash(bytes);
            if (!string.IsNullOrEmpty(doc.ContentHash) && !StringHashing.VerifyHash(bytes, doc.ContentHash))
            {
                return false;
            }

            lock (_lock)
            {
                var db = DocumentDbLocked(user, doc.FamilyDB, doc.Id);
                var data = SyncDataLocked(db.Id);
                DateTime now = DateTime.Now;
                data.Files[doc.Id] = new DocumentFile
                {
                    Id = doc.Id,
                    TransactionId = doc.TransactionId,
                    Name = doc.Name,
                    ContentHash = hash,
                    Content = doc.Content,
                    Received = now,
                };

                if (data.Lists.TryGetValue(DocumentsList, out var docs) && docs.TryGetValue(doc.Id, out SyncRecord rec))
                {
                    rec.Received = now;
                }

                Save();
                return true;
            }
        }

        /// <summary>
        /// api/GetDocContent (run as a job): the stored Content, the JSON of the file's byte[].
        /// </summary>
        public string GetDocContent(UserRecord user, DocumentContent doc)
        {
            if (doc == null)
            {
                throw ApiException.BadRequest("Brak dokumentu");
            }

            lock (_lock)
            {
                var db = DocumentDbLocked(user, doc.FamilyDB, doc.Id);
                if (_data.Sync.TryGetValue(db.Id, out FamilyDbSyncData data) && data.Files.TryGetValue(doc.Id, out DocumentFile file))
                {
                    return file.Content;
                }

                throw new ApiException(404, "unknown_document", "Brak pliku dokumentu " + doc.Id);
            }
        }
    }
}
