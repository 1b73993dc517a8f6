/*
 * Plain data for a nearby-search result: a Place holds its name, address and type tags, and its
 * coordinates sit two levels down, in Geo.Location.
 */
namespace evsaNor.Sync.Types.GoogleApi.Places
{
    /// <summary>
    /// A place found near a position (api/nearbysearch).
    /// </summary>
    public class Place
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string[] Types { get; set; }
        public Geometry Geo { get; set; }
    }

    public class Geometry
    {
        public Location Location { get; set; }
    }

    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
