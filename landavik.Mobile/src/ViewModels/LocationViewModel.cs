/*
 * Edits a place made of a name, an address, a comma-separated type list and a "lat;long" text, and
 * keeps them in step with a map control that the page assigns to MapCtr. MapCtr must be set before
 * InitializeData runs, because positioning reads its VisibleRegion. A parsable GeoLocation updates
 * _positionMap and moves the map, with moves throttled to one per two seconds. A search command
 * lists places around the visible map centre, and a pick fills all fields. GetPlaceEventArgs
 * writes the fields back into the same Place and returns it.
 */
using landavik.Common;
using landavik.Common.Managers.DataManagers;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Views;
using evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Sync.Exceptions;
using evsaNor.Sync.Types.GoogleApi.Places;
using Plugin.Geolocator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using CommonResources = landavik.Common.Resources.CommonResources;

namespace landavik.Mobile.ViewModels
{
    /// <summary>
    /// Lokalizacja miejsca
    /// </summary>
    public class LocationViewModel : BaseViewModel
    {
        public LocationViewModel() : base()
        {

        }

        public override void InitializeViewModel(InitParamBundle parameters)
        {
            base.InitializeViewModel(parameters);

            // czy bierzemy pod uwage kontrahentow
            IParamManager paramManager = landavik.Common.AFContainer.ParamManager;
            // Read once here; ContractorVisible combines it with a non-empty name.
            contractorVisible = paramManager.GetParamBool(eParam.ContractorInEvents);

            //polozenie
            if (parameters.TryGetDouble("Latitude", out double latitude) && parameters.TryGetDouble("Longitude", out double longitude))
                _positionMap = new Position(latitude, longitude);
        }

        protected override void InitializeData(InitParamBundle parameters)
        {
            base.InitializeData(parameters);

            // A bundle is required. Without a SelectedPlace entry, an empty Place is edited
            // instead.
            if (parameters == null)
                throw new Exception("InitializeData - no entity");

            _place = null;
            if (parameters.TryGetValue("SelectedPlace", out object obj) && obj is Place pl)
                _place = pl;
            if (_place == null)
                _place = new Place();

            Name = _place.Name;
            PlaceAddress = _place.Address;

            // Formats the start position as "lat;long" in the current culture's number format. The
            // backing field is set directly, so the setter's parsing and map move do not run.
            _geoLocation = _positionMap != null ? $"{_positionMap.Value.Latitude};{_positionMap.Value.Longitude}" : string.Empty;
            OnPropertyChanged(nameof(GeoLocation));

            SetMapLocationAsync();

            // Types are joined with commas, the form that GetPlaceEventArgs splits again.
            Types = (_place != null && _place.Types != null && _place.Types.Count() > 0) ? string.Join(",", _place.Types) : string.Empty;
        }

        /// <summary>
        /// Acts when a position is given or the map has no visible region yet; with no position, a
        /// fixed default centre is used. The pin goes at _positionMap rather than pos, and only
        /// when a name exists. The map is centred on pos with a 100 m radius, and exceptions from
        /// the map calls are caught and ignored.
        /// </summary>
        private void SetMapLocation(Position? pos)
        {
            if (pos.HasValue || this.MapCtr.VisibleRegion == null)
            {
                if (!pos.HasValue)
                    pos = new Position(50.037523, 22.004868);

                try
                {
                    this.MapCtr.Pins.Clear();
                    if (!string.IsNullOrWhiteSpace(Name) && _positionMap != null)
                    {
                        var customPin = new Pin
                        {
                            Type = PinType.Generic,
                            Position = _positionMap.Value,
                            Label = Name,
                            Address = PlaceAddress
                        };

                        this.MapCtr.Pins.Add(customPin);
                    }

                    this.MapCtr.MoveToRegion(MapSpan.FromCenterAndRadius(pos.Value, Distance.FromMeters(100)));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Must be assigned by the page before data initialisation, because positioning reads
        /// VisibleRegion.
        /// </summary>
        public Map MapCtr;

        /// <summary>
        /// taskDelay marks the two-second window after each map move; taskWait marks that one
        /// deferred move is already queued.
        /// </summary>
        Task taskDelay;
        bool taskWait;

        /// <summary>
        /// Outside the window, the map moves at once and a new window starts. Inside it, one
        /// deferred move is queued; it waits for the window to end, parses GeoLocation again and
        /// moves only if that succeeds. Further calls while a move is queued are dropped. With no
        /// position, the device position is also requested and the map centred there.
        /// </summary>
        private void SetMapLocationAsync()
        {
            if (_positionMap != null || this.MapCtr.VisibleRegion == null)
            {
                if (taskDelay == null || taskDelay.IsCompleted)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SetMapLocation(_positionMap);
                    });

                    taskDelay = Task.Delay(2000);
                }
                else if (!taskWait)
                {
                    taskWait = true;

                    Task.Run(() =>
                    {
                        // czeka na odmalowanie po zmianie GeoLocation
                        if (taskDelay != null && !taskDelay.IsCompleted)
                            Task.WhenAll(new Task[] { taskDelay }).Wait();

                        // Parsing again lets the deferred move use text typed during the wait.
                        if (SavePosition(this.GeoLocation))
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                SetMapLocation(_positionMap);
                            });
                        }

                        taskWait = false;
                    });
                }


                if (_positionMap == null)
                {
                    Task.Run(async () =>
                    {
                        Plugin.Geolocator.Abstractions.Position geopos = await CrossGeolocator.Current.GetPositionAsync();

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            SetMapLocation(new Position(geopos.Latitude, geopos.Longitude));
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Copies the edited fields into the Place passed in, or into the empty one made in
        /// InitializeData. Types must not be null; empty entries are dropped, so "a,,b" gives two
        /// types.
        /// </summary>
        public PlaceEventArgs GetPlaceEventArgs()
        {
            _place.Name = Name;
            _place.Address = PlaceAddress;
            _place.Types = Types.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);


            PlaceEventArgs placeEventArgs = new PlaceEventArgs()
            {
                Place = _place
            };

            // Parses the latest GeoLocation text once more. Unparsable text keeps the previous
            // position, and Geo stays unchanged when there is no position at all.
            SavePosition(GeoLocation);
            if (_positionMap != null)
                placeEventArgs.Place.Geo = new Geometry() { Location = new Location() { Latitude = _positionMap.Value.Latitude, Longitude = _positionMap.Value.Longitude } };

            return placeEventArgs;
        }


        /// <summary>
        /// Only exactly two non-empty parts that both parse update _positionMap. For example, with
        /// a dot-decimal culture "50.1;22.2" succeeds, while "50.1" or "a;b" returns false and
        /// keeps the old position.
        /// </summary>
        private bool SavePosition(string geoLocation)
        {
            bool isCorrect = false;

            if (!string.IsNullOrWhiteSpace(geoLocation))
            {
                var geoloc = geoLocation.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                if (geoloc.Count() == 2 && double.TryParse(geoloc[0], out double lat) && double.TryParse(geoloc[1], out double longitude))
                {
                    _positionMap = new Position(lat, longitude);

                    isCorrect = true;
                }
            }

            return isCorrect;
        }

        #region Properties


        /// <summary>
        /// Also refreshes ContractorVisible and DeleteLocationVisible, which both read the name.
        /// </summary>
        public string Name { get { return _name; } set { SetProperty(ref _name, value); OnPropertyChanged(nameof(ContractorVisible)); OnPropertyChanged(nameof(this.DeleteLocationVisible));} }
        string _name;

        public string PlaceAddress { get { return _placeAddress; } set { SetProperty(ref _placeAddress, value); OnPropertyChanged(nameof(this.DeleteLocationVisible));} }
        string _placeAddress;

        /// <summary>
        /// lat;long
        /// </summary>
        public string GeoLocation
        {
            get { return _geoLocation; }
            set
            {
                // Raises the change before parsing; only a parsable value moves the map, so
                // partial input while typing leaves the map alone.
                SetProperty(ref _geoLocation, value);
                OnPropertyChanged(nameof(this.DeleteLocationVisible));

                if (SavePosition(_geoLocation))
                {
                    SetMapLocationAsync();
                }
            }
        }
        string _geoLocation = string.Empty;

        public string Types { get { return _types; } set { SetProperty(ref _types, value); OnPropertyChanged(nameof(this.DeleteLocationVisible)); } }
        string _types;


        /// <summary>
        /// Obsługa kontrahent
        /// </summary>
        public bool ContractorVisible { get { return contractorVisible && !string.IsNullOrWhiteSpace(_name); } }
        bool contractorVisible;


        /// <summary>
        /// True when at least one of name, coordinates, types or address contains non-whitespace
        /// text.
        /// </summary>
        public bool DeleteLocationVisible 
        { 
            get 
            { 
                return !(string.IsNullOrWhiteSpace(_name) && string.IsNullOrWhiteSpace(_geoLocation) && string.IsNullOrWhiteSpace(_types) && string.IsNullOrWhiteSpace(_placeAddress)); 
            } 
        }

        Place _place;

        #endregion


        #region Commands

        /// <summary>
        /// Komenda do pobrania danych
        /// </summary>
        public ICommand SearchPlacesCommand
        {
            get
            {
                // Searches around the centre of the map's visible region and passes the app
                // culture name. The fetch runs on a worker thread while progress is shown, and a
                // non-empty result opens a chooser page whose pick goes to PagePlaces_SelectPlace.
                // A places-limit error gets its own message; any other error gets a generic one.
                if (_searchPlacesCommand == null)
                    _searchPlacesCommand = new Command(async () =>
                     {
                         if (MapCtr != null)
                         {

                             try
                             {
                                 var taskGetData = Task.Run(async () =>
                                 {
                                     return await AFContainer.GooglePlacesManager.GetPlaces(MapCtr.VisibleRegion.Center.Latitude, MapCtr.VisibleRegion.Center.Longitude, landavik.Common.LANDAVIKCommon.AppCurrentCulture.Name);
                                 });

                                 await this.ShowProgressTask(taskGetData, CommonResources.DataPreparation).ConfigureAwait(true);

                                 List<Place> listPlaces = taskGetData.Result;

                                 if (listPlaces != null && listPlaces.Count() > 0)
                                 {
                                     PlacesChooserPage pagePlaces = new PlacesChooserPage(new InitParamBundle("Places", listPlaces));

                                     await NavigationPushAsync(pagePlaces).ConfigureAwait(true);
                                     // The selection handler is attached only after the push has
                                     // completed.
                                     pagePlaces.SelectEntityAction = PagePlaces_SelectPlace;
                                 }

                             }
                             catch (Exception ex)
                             {
                                  string msg = ex is LANDAVIKApplicationException f4fex && (int)f4fex.InternalErrorCode == (int)LANDAVIKApplicationException.eInternalAppError.GooglePlacesLimit ? AppResources.ERR_GooglePlacesLimit : AppResources.ERR_GetPlaces;
                                 await AFContainer.PopupService.ShowInformation(AppResources.Error,msg , AppResources.Close ).ConfigureAwait(true);
                             }
                         }
                     });

                return _searchPlacesCommand;
            }
        }
        Position? _positionMap;
        ICommand _searchPlacesCommand;

        /// <summary>
        /// Coordinates go through the GeoLocation setter, so a picked place without a location
        /// leaves GeoLocation empty.
        /// </summary>
        private void PagePlaces_SelectPlace(Place place)
        {
            if (place != null)
            {
                this.Name = place.Name;
                this.PlaceAddress = place.Address;
                this.Types = (place != null && place.Types != null && place.Types.Count() > 0) ? string.Join(",", place.Types) : string.Empty;

                var loc = place.Geo?.Location;
                if (loc != null)
                    _positionMap = new Position(loc.Latitude, loc.Longitude);
                else
                    _positionMap = null;
                // The setter parses the text and moves the map only when it is non-empty; the
                // explicit call below also covers the empty case.
                this.GeoLocation = _positionMap != null ? $"{_positionMap.Value.Latitude};{_positionMap.Value.Longitude}":string.Empty;

                SetMapLocationAsync();
            }
        }


        /// <summary>
        /// Komenda pokaz mapy
        /// </summary>
        public ICommand ShowMaps
        {
            get
            {
                // Opens the external map app at the parsed position, or at the Place's stored
                // location when there is none; a latitude or longitude of exactly zero counts as
                // no location.
                return new Command(() =>
                {
                    SavePosition(GeoLocation);
                    var loc = _positionMap != null ? new Location() { Latitude = _positionMap.Value.Latitude, Longitude = _positionMap.Value.Longitude } : _place?.Geo?.Location;
                    if (loc != null && loc.Latitude != 0 && loc.Longitude != 0)
                    {
                        AFContainer.LocationService.OpenMapApplication(loc.Latitude, loc.Longitude, Name);
                    }
                });
            }
        }
        #endregion
    }
}
