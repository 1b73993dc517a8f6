/*
 * Lists marker elements, optionally limited to one marker passed in the init parameters, and opens
 * the edit form. The edit form receives a new entity built from the selected model, plus the same
 * marker.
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
    public class MarkerElemSelectionViewModel : BaseListViewModel<MarkerElem, MarkerElemEntity, IMarkerElemManager>
    {
        private MarkerEntity _marker;

        public MarkerElemSelectionViewModel() : base()
        {
        }

        public override void InitializeViewModel(InitParamBundle parameters)
        {
            base.InitializeViewModel(parameters);

            if (parameters.TryGetValue("Marker", out var marker))
            {
                if (marker is MarkerEntity markerEntity)
                {
                    _marker = markerEntity;
                }
            }
        }

        /// <summary>
        /// An element is kept only if the base filter accepts it and, when a marker is set, its
        /// MarkerId equals the marker's Id. Example: with marker Id 5, an element with MarkerId 3
        /// is filtered out.
        /// </summary>
        protected override bool CheckFilter(MarkerElemEntity markerElem)
        {
            var res = base.CheckFilter(markerElem);
            if (res && _marker != null)
            {
                res = markerElem.MarkerId == _marker.Id;
            }

            return res;
        }

        protected override Page GetEditFormPage(InitParamBundle parameters, Action<MarkerElemEntity> funcAdded)
        {
            if (parameters.TryGetValue("Entity", out var item) &&
                item is MarkerElem elementModel)
            {
                // Bedziemy edytować nową wersję encji
                var newEntity = new MarkerElemEntity(elementModel)
                {
                };

                // Zamieniamy encję do edycji na nową wersję
                parameters["Entity"] = newEntity;
            }

            // parametr przekazywany do nowej strony
            parameters["Marker"] = _marker;

            return new MarkerElemEditFormPage(parameters)
            {
                AddedEntityAction = funcAdded,
            };
        }
    }
}
