/*
 * Edit form model for one marker element: it picks up an optional parent MarkerEntity from the
 * init parameters, sets the page title from add or edit mode, and links the edited entity to that
 * marker.
 */
using landavik.Common.ViewModels.Base;
using landavik.Mobile.ViewModels.BaseViewModels;
using landavik.Common;
using landavik.Common.Managers.DataManagers;
using evsaNor.Repository.Entities;

namespace landavik.Mobile.ViewModels
{
    public class MarkerElemEditViewModel : BaseEditEntityViewModel<MarkerElemEntity, IMarkerElemManager>
    {
        private MarkerEntity _marker;

        public MarkerElemEditViewModel() : base()
        {
        }

        public override void InitializeViewModel(InitParamBundle parameters = null)
        {
            // The marker is captured before base initialisation, so it is already set when
            // InitializeData reads it.
            if (parameters.TryGetValue("Marker", out var marker))
            {
                if (marker is MarkerEntity markerEntity)
                {
                    _marker = markerEntity;
                }
            }

            base.InitializeViewModel(parameters);
            Title = IsAdd ? AppResources.NewMarkerElem : AppResources.EditMarkerElem;
        }

        protected override void InitializeData(InitParamBundle parameters)
        {
            base.InitializeData(parameters);

            // Binds the element to its tag; if no MarkerEntity was passed, the element keeps its
            // own tag.
            if (_marker != null)
                Entity.MarkerId = _marker.Id;
        }

        #region Private property methods

        /// <summary>
        /// Null when no marker was passed in, thanks to the null-conditional access.
        /// </summary>
        public string MarkerName => _marker?.Name;

        #endregion
    }
}
