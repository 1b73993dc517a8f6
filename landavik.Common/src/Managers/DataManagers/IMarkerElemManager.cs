using landavik.Common.Models;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.MarkerElemsRepository;

namespace landavik.Common.Managers.DataManagers
{
    /// <summary>
    /// Combines the marker element repository with CRUD and model mapping.
    /// </summary>
    public interface IMarkerElemManager : IMarkerElemsRepository, ICRUDRepository<MarkerElemEntity>, ISqlDataManager<MarkerElem, MarkerElemEntity>
    {
    }
}
