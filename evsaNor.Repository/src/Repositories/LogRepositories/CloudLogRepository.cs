/*
 * Sends locally collected log entries to the web API as app log records. Each record is tagged
 * with the given device id, a user id read from the parameter store, and the current family
 * database id.
 */
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.ApiRepository;
using evsaNor.Sync.Types;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace evsaNor.Repository.Repositories.LogRepositories
{
    public class CloudLogRepository : ApiBaseRepository
    {
        public CloudLogRepository() : base()
        {

        }

        /// <summary>
        /// Returns false if any step throws, because every exception is swallowed here; otherwise
        /// it returns the result of PostBaseDataToApi. An empty list still causes a post of an
        /// empty array.
        /// </summary>
        public async Task<bool> TryLogErrors(List<LogEntity> errors, string devId)
        {
            var ret = false;
            try
            {
                var userId = paramRepository.GetParamGuid(ParamRepository.eParam.eB2bUserId);
                var dbId = paramRepository.CurrentFamilyDbId;
                var entities = new List<AppLogData>();
                foreach (var err in errors)
                {
                    entities.Add(new AppLogData { Date = err.Date, LogContent = err.Value, LogDevice = devId, LogUser = userId, LogDb = dbId });
                }

                ret = await PostBaseDataToApi("mobileapplogs", entities.ToArray()).ConfigureAwait(false);

            }
            catch
            {
            }
            return ret;
        }
    }
}
