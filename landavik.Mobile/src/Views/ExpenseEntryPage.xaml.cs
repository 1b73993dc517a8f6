/*
 * Event arguments that hand a Places place and a contractor entity to event handlers.
 */
using System;
using landavik.Mobile.Services;
using evsaNor.Repository.Entities;
using evsaNor.Sync.Types.GoogleApi.Places;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace landavik.Mobile.Views
{
    public class PlaceEventArgs : EventArgs
    {
        public Place Place { get; set; }
        /// <summary>
        /// Both properties stay null unless the raiser sets them.
        /// </summary>
        public ContractorEntity contractorEntity { get; set; }
    }
}
