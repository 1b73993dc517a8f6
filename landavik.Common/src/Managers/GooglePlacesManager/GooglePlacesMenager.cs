/*
 * Gets nearby places for a coordinate from the web API wrapped by WebApiManager. It sends the
 * coordinates, a fixed radius and a language to the "nearbysearch" endpoint and deserializes the
 * reply into a list of Place. Any failure is logged and then passed on to the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using landavik.Common.Services;
using landavik.Common.Managers.BaseManagers;
using landavik.Common.Logging;

using evsaNor.Sync.Types.GoogleApi.Places;

namespace landavik.Common.Managers.GooglePlacesManager
{
    public class GooglePlacesMenager : WebApiManager, IGooglePlacesManager
    {
        public GooglePlacesMenager() : base()
        {
        }

        public async Task<List<Place>> GetPlaces(double latitude, double longitude, string lang)
        {
            try
            {
                // Invariant culture makes the coordinates always use '.' as the decimal separator,
                // whatever the device locale. For example, 52.5 stays "52.5" instead of "52,5".
                Dictionary<string, string> parameters = 
                    new Dictionary<string, string>
                    {
                        { "latitude", latitude.ToString(CultureInfo.InvariantCulture) },
                        { "longitude", longitude.ToString(CultureInfo.InvariantCulture) },
                        { "radius", "0" }, { "lang", lang }
                    };

                return (await GetDataFromApi<List<Place>>("nearbysearch", parameters));
            }
            catch (Exception ex)
            {
                LogErrorManager.LogError(ex, "PlacesGooleRepository", nameof(GetPlaces));
                throw ex;
            }
        }
    }
}
