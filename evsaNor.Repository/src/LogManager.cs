/*
 * Writes error messages to the logs in the background. Every overload ends in the message-only
 * LogError, which does nothing until the application database is initialised. Otherwise it starts
 * a worker task that first tries the cloud log repository and then writes a local SQLite entry
 * recording whether the cloud send succeeded. Exceptions are serialised to JSON before formatting,
 * and any exception inside the worker task is swallowed.
 */
using evsaNor.DataAccess;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.LogRepositories;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace evsaNor.Repository
{
    public class LogManager
    {
        /// <summary>
        /// If the exception is null or Json.NET fails to serialise it, the Exception part of the
        /// message is left empty and the error is still logged.
        /// </summary>
        public static void LogError(Exception exception, string className, string methodName, string devId = "")
        {
            string devInfo = string.Empty;
            try
            {
                if (exception != null)
                {
                    devInfo = JsonConvert.SerializeObject(exception);
                }
            }
            catch
            { }

            // Example: className "UserSqlLiteRepository" and methodName "AddEntity" give "Class:
            // UserSqlLiteRepository, Method: AddEntity, Exception: {json}".
            LogError(string.Format("Class: {0}, Method: {1}, Exception: {2}", className, methodName, devInfo), devId);
        }
        public static void LogError(string message, string className, string methodName, string devId = "")
        {
            LogError(string.Format("Class: {0}, Method: {1}, Exception: {2}", className, methodName, message), devId);
        }
        public static void LogError(string message, string devId = "")
        {
            //log dopiero po zainicjowaniu bazy
            if (!Global.landavikDB.IsDbInit)
                return;

            //zaloguj w tle sprawdzajac czy logować lokalnie 
            Task.Run(() =>
            {
                try
                {
                    // The cloud attempt comes first so that its outcome can be stored on the local
                    // entry. The result of the local write is ignored.
                    bool sended = TryLogToCloude(message, devId);
                    TryLogLocally(message, sended);
                }
                catch
                { }
            });
        }
        private static bool TryLogToCloude(string message, string devId)
        {
            var rep = new CloudLogRepository();
            // Result blocks until the cloud repository's task finishes. This runs on the Task.Run
            // worker, so the caller of LogError does not wait.
            return rep.TryLogErrors(new List<LogEntity>() { new LogEntity() { Date = DateTime.Now, Value = message } }, devId).Result;
        }
        private static bool TryLogLocally(string message, bool sended)
        {
            try
            {
                var rep = GetLocalLogRepository();
                // SendedToCloude keeps the cloud outcome with the local copy of the message.
                return rep.TryLogErrors(new List<LogEntity>() { new LogEntity() { Date = DateTime.Now, Value = message, SendedToCloude = sended } });
            }
            catch
            {
                return false;
            }
        }

        #region helpers
        /// <summary>
        /// A new repository object is created on every call.
        /// </summary>
        protected static LogSqlLiteRepository GetLocalLogRepository()
        {
            return new LogSqlLiteRepository();
        }
        #endregion
    }
}
