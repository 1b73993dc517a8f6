// Stand-in for the unserved package Xamarin.Forms.Maps: Pin and PinType, a marker on the Map.
namespace Xamarin.Forms.Maps
{
    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    public class Pin
    {
        public PinType Type { get; set; }

        public Position Position { get; set; }

        public string Label { get; set; }

        public string Address { get; set; }
    }
}
