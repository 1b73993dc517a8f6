// Stand-in for the unserved package Xamarin.Forms.Maps: Map, a View with the members the app uses
// (Pins, IsShowingUser, MapType, VisibleRegion, MoveToRegion). No tiles are drawn headless: with no
// renderer to report the shown region, MoveToRegion makes the requested span the visible one.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }

    public class Map : View
    {
        public static readonly BindableProperty IsShowingUserProperty =
            BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public static readonly BindableProperty MapTypeProperty =
            BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        private readonly ObservableCollection<Pin> _pins = new ObservableCollection<Pin>();
        private MapSpan _visibleRegion;

        public bool IsShowingUser
        {
            get => (bool)GetValue(IsShowingUserProperty);
            set => SetValue(IsShowingUserProperty, value);
        }

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public IList<Pin> Pins => _pins;

        /// <summary>
        /// The region shown; null until the map has been moved to one.
        /// </summary>
        public MapSpan VisibleRegion
        {
            get => _visibleRegion;
            private set
            {
                if (_visibleRegion == value)
                    return;
                _visibleRegion = value;
                OnPropertyChanged(nameof(VisibleRegion));
            }
        }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
        }
    }
}
