/*
 * Keeps error log entries in the local SQLite database, returns the entries not yet sent to the
 * cloud, and marks entries as sent. Each method catches its own exceptions and reports failure
 * through its return value instead of throwing.
 */
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Sync.Types;
using System;
using System.Collections.Generic;

namespace evsaNor.Repository.Repositories.LogRepositories
{
    public class LogSqlLiteRepository : SQLiteBaseRepository
    {
        public LogSqlLiteRepository() : base()
        {

        }

        public bool TryLogErrors(List<LogEntity> errors)
        {
            try
            {
                foreach (var err in errors)
                {
                    // Each entry is written as a copy with a fresh Guid, so the Id of the incoming
                    // object is never reused.
                    this.Connection.InsertAsync(new LogEntity
                    {
                        Id = Guid.NewGuid(),
                        Value = err.Value,
                        Date = err.Date,
                        SendedToCloude = err.SendedToCloude

                    });
                }
                return true;
            }
            catch 
            {
                return false;
            }
        }

        public List<LogEntity> GetLocalLogs()
        {
            try
            {
                // Returns only entries whose SendedToCloude is false; any failure yields an empty
                // list instead of an exception.
                var resTask = this.Connection.Table<LogEntity>().Where(w => !w.SendedToCloude).ToListAsync();
                resTask.Wait();
                return resTask.Result;
            }
            catch
            {
                return new List<LogEntity>();
            }
        }

        public bool MarkLogsAsSendedToCloude(List<LogEntity> entities)
        {
            try
            {
                foreach (var log in entities)
                {
                    // The flag is set on the object that was passed in, before the update call, so
                    // the caller's list also shows these entries as sent.
                    log.SendedToCloude = true;
                    this.Connection.UpdateAsync(log);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
