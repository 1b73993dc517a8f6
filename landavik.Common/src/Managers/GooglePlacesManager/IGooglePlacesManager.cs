using System.Collections.Generic;
using System.Threading.Tasks;
using evsaNor.Sync.Types.GoogleApi.Places;


namespace landavik.Common.Managers.GooglePlacesManager
{
    /// <summary>
    /// Results come from a remote Google API call, so the task can fail or take long without a
    /// network.
    /// </summary>
    public interface IGooglePlacesManager
    {
        /// <summary>
        /// Вернуть значения мест допфа (через Google Api)
        /// </summary>
        /// <param name="latitude">Координаты</param>
        /// <param name="longitude">Координаты</param>
        /// <param name="lang">Язык, елси нул - берет текущий язык ресурсов</param>
        Task<List<Place>> GetPlaces(double latitude, double longitude, string lang);
    }
}
