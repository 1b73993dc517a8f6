/*
 * Both LogError overloads pass the error to the base log manager with the device identifier from
 * AFContainer.DeviceService added. TrySendLogsToCloude runs in the background. It reads the
 * locally stored logs, sends them to CloudLogRepository together with the device identifier, and
 * marks them as sent only when the upload succeeds.
 */
using System;
using System.Collections.Generic;
using evsaNor.Sync.Communication;
using System.Threading.Tasks;
using evsaNor.Repository.Repositories.LogRepositories;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.ApiRepository;

namespace landavik.Common.Logging
{
    public class LogErrorManager : evsaNor.Repository.LogManager
    {

        /// <summary>
        /// Exceptions from GetDevIdent or from the base call are not caught here, unlike in the
        /// message overload.
        /// </summary>
        public static new void LogError(Exception exception, string className, string methodName)
        {
            string sDevIdent = AFContainer.DeviceService.GetDevIdent();

            evsaNor.Repository.LogManager.LogError(exception, className, methodName, sDevIdent);
        }


        public static new void LogError(string message)
        {
            // The empty catch discards any failure, including failing to get the device
            // identifier, so logging a message cannot throw to the caller.
            try
            {
                string sDevIdent = AFContainer.DeviceService.GetDevIdent();

                evsaNor.Repository.LogManager.LogError(message, sDevIdent);

            }
            catch
            {
            }
        }
        /// <summary>
        /// Wysyła do chmury logi z błędami
        /// </summary>
        public static void TrySendLogsToCloude()
        {
            // The task is not awaited, so the caller returns at once and any exception inside ends
            // in the empty catch.
            Task.Run(async () =>
            {
                try
                {
                    var localRepository = evsaNor.Repository.LogManager.GetLocalLogRepository();

                    List<LogEntity> localErrors = localRepository.GetLocalLogs();

                    if (localErrors.Count == 0)
                        return;

                    var cloudRepository = new CloudLogRepository();

                    var devIdent = AFContainer.DeviceService.GetDevIdent();

                    var isSendedToCloude = await cloudRepository.TryLogErrors(localErrors, devIdent);
                    // When the upload fails, the logs are left unmarked in the local repository.
                    if (isSendedToCloude)
                    {
                        localRepository.MarkLogsAsSendedToCloude(localErrors);
                    }

                }
                catch
                {
                }
            });
        }
    }
}
