/*
 * Receives a list of places through the navigation parameters and exposes it through Places, which
 * raises a change notification for bindings.
 */
using System.Collections.Generic;
using landavik.Common.ViewModels;
using evsaNor.Sync.Types.GoogleApi.Places;

namespace landavik.Mobile.ViewModels
{
    public class PlacesChooserViewModel : BaseViewModel
    {
        #region Fields
        List<Place> _places;
        #endregion

        #region Public methods
        public PlacesChooserViewModel():base()
        {
        }

        /// <summary>
        /// Initializes the view model, receiving the parameters from the previous page
        /// </summary>
        public override void InitializeViewModel(Common.ViewModels.Base.InitParamBundle parameters)
        {
            base.InitializeViewModel(parameters);
            // Places is set only when the value under AParameters.Places is a List<Place>;
            // otherwise it stays null.
            if (parameters.TryGetValue(AParameters.Places, out var placesResponse))
            {
                if (placesResponse is List<Place> places)
                {
                    Places = places;
                }
            }
        }
		#endregion

		#region Properties

		public List<Place> Places
        {
            get => _places;
            set => SetProperty(ref _places, value);
        }

        #endregion
    }
}
