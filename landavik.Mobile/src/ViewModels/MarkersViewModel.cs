/*
 * Lists markers and builds their edit form. For an existing item, the list model in the parameters
 * is replaced by a MarkerEntity constructed from it before the page is created.
 */
using System;
using landavik.Common.Models;
using landavik.Common.Managers.DataManagers;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.ViewModels.BaseViewModels;
using landavik.Common;
using landavik.Mobile.Views;
using evsaNor.Repository.Entities;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels
{
    public class MarkersViewModel : BaseListViewModel<Marker, MarkerEntity, IMarkerManager>
    {
        public MarkersViewModel() : base()
        {
        }

        protected override Page GetEditFormPage(InitParamBundle parameters, Action<MarkerEntity> funcAdded)
        {
            if (parameters.TryGetValue("Entity", out var item) &&
                item is Marker markerModel)
            {
                // Bedziemy edytować nową wersję encji
                var newMarker = new MarkerEntity(markerModel);

                // Zamieniamy encję do edycji na nową wersję
                parameters["Entity"] = newMarker;
            }

            // The callback is handed to the page as AddedEntityAction.
            return new MarkerEditFormPage(parameters)
            {
                AddedEntityAction = funcAdded,
            };
        }
    }
}
