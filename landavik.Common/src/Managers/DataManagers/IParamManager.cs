using landavik.Common.Tools;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.ParamRepository;


namespace landavik.Common.Managers.DataManagers
{
    /// <summary>
    /// Adds only period data to the param repository.
    /// </summary>
    public interface IParamManager : IParamRepository
    {
        /// <summary>
        /// Получить данные периода (аналог рег пер дефакто)
        /// </summary>
        PeriodData GetPeriodData();
    }
}
