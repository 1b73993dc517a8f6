/*
 * Edit screen for markers and their elements. After the base sets the entity, InitializeData
 * copies its name and byte flags into bool-backed properties. Their setters write back to the
 * entity as 1/0 and stamp ExpenseUpdate or IncomeUpdate when those flags actually change. The
 * elements of a saved marker are loaded from the element repository, sorted by name and shown as
 * tree items. Adding, editing and deleting elements go through modal MarkerElemEditFormPage pages
 * or popups and end by reloading the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using landavik.Common;
using landavik.Common.Logging;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Models;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.ViewModels.BaseViewModels;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using landavik.Mobile.Views;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels.Markers
{
    public class MarkerEditViewModel : BaseEditEntityViewModel<MarkerEntity, IMarkerManager>
    {
        /// <summary>
        /// Taken from the container in the constructor; used for loading, checking and deleting
        /// elements.
        /// </summary>
        readonly IMarkerElemManager _markerElemManager;
        private string name;

        private bool isActive;

        private bool expense;

        private bool income;
        private ObservableCollection<Common.Models.MarkerElem> markerElems;


        public MarkerEditViewModel()
        {
            _markerElemManager = AFContainer.MarkerElemManager;
        }

        public override void InitializeViewModel(InitParamBundle parameters = null)
        {
            base.InitializeViewModel(parameters);
            this.Title = this.IsAdd ? AppResources.NewMarker : AppResources.EditMarker;
        }

        protected override void InitializeData(InitParamBundle parameters)
        {
            base.InitializeData(parameters);
            // Assigned through the property so the entity's NameWys receives the same value as
            // Name.
            Name = this.Entity.Name;


            // The fields are set directly, bypassing the setters, so loading does not stamp
            // ExpenseUpdate or IncomeUpdate; the notifications are raised by hand instead.
            this.income = this.Entity.Income == 1;
            this.OnPropertyChanged("Income");
            this.expense = this.Entity.Expense == 1;
            this.OnPropertyChanged("Expense");
            // Goes through the setter, which writes Active back as 1 or 0. A stored value other
            // than 1, such as 2, is therefore rewritten as 0.
            this.IsActive = this.Entity.Active == 1;

            this.LoadMarkerElems();
        }

        private void LoadMarkerElems()
        {
            try
            {
                // A marker with a Guid.Empty Id has no stored elements, so an empty list is used.
                if (this.Entity != null && this.Entity.Id != Guid.Empty)
                {

                    var storedElems = _markerElemManager.GetMarkerElems(this.Entity.Id, false);
                    // Each stored element is wrapped with a Marker built from the current entity,
                    // and the list is ordered by name.
                    this.MarkerElems = new ObservableCollection<Common.Models.MarkerElem>(storedElems.OrderBy(o => o.Name).Select(s => new Common.Models.MarkerElem(s, new Marker(this.Entity))).ToList());
                }
                else
                {
                    this.MarkerElems = new ObservableCollection<Common.Models.MarkerElem>();
                }
                // EntitiesList4Tree is derived from MarkerElems, so it is re-announced after every
                // reload.
                this.OnPropertyChanged("EntitiesList4Tree");
            }
            catch (Exception ex)
            {
                LogErrorManager.LogError(ex, "MarkerEditViewModel", "InitializeMarkerElemsList");
                // Logged and then rethrown, so the caller still sees the failure.
                throw ex;
            }
        }


        public ObservableCollection<IF4FTreeViewItem> EntitiesList4Tree
        {

            // Builds a new collection on every read and marks each element as a leaf
            // (TreeLevel.Item); later changes to MarkerElems show only after the next
            // notification.
            get
            {
                ObservableCollection<IF4FTreeViewItem> iitems = new ObservableCollection<IF4FTreeViewItem>();
                if (MarkerElems != null)
                {
                    foreach (var item in MarkerElems)
                    {
                        item.Level = TreeLevel.Item;
                        iitems.Add(item);
                    }
                }
                return iitems;

            }

        }

        public async Task EditMarkerElem(MarkerElemEntity markerElem)
        {

            // The page receives a new MarkerElemEntity built from the tapped element, together
            // with the owning marker.
            MarkerElemEntity newMarkerElemEntity = new MarkerElemEntity(markerElem);

            var bundle = new InitParamBundle
             {
                {"Entity", newMarkerElemEntity },
                 {"Marker", this.Entity }
             };

            var page = new MarkerElemEditFormPage(bundle);
            // Edits reuse the same reload handler as additions, so the list is refreshed after the
            // form reports back.
            page.EditedEntityAction = MarkerElemAddedAction;
            await NavigationPushModalAsync(new NavigationPage(page)).ConfigureAwait(false);


        }

        #region Properties

        public string Name
        {
            get { return this.name; }
            set
            {
                // The entity is updated only when present, but the backing field and the
                // notification change either way.
                if (this.Entity != null)
                {
                    this.Entity.Name = value;
                    this.Entity.NameWys = value;
                }
                SetProperty<string>(ref this.name, value, "Name");
            }
        }

        public bool IsActive
        {
            get { return this.isActive; }
            set
            {
                if (this.Entity != null)
                    this.Entity.Active = value ? (byte)1 : (byte)0;
                SetProperty(ref this.isActive, value, "IsActive");
            }
        }

        public bool Expense
        {
            get { return this.expense; }
            set
            {
                // Compared with the current value so that setting the same flag again does not
                // touch ExpenseUpdate.
                if (this.Entity != null && value != this.expense)
                {
                    this.Entity.Expense = value ? (byte)1 : (byte)0;
                    this.Entity.ExpenseUpdate = DateTime.Now;
                }

                SetProperty(ref this.expense, value, "Expense");
            }
        }

        public bool Income
        {
            get { return this.income; }
            set
            {
                // As with Expense, only a real change updates the entity and stamps IncomeUpdate.
                if (this.Entity != null && value != this.income)
                {
                    this.Entity.Income = value ? (byte)1 : (byte)0;
                    this.Entity.IncomeUpdate = DateTime.Now;
                }
                SetProperty(ref this.income, value, "Income");
            }
        }

        public ObservableCollection<Common.Models.MarkerElem> MarkerElems
        {
            get
            {
                // Never returns null: a missing collection is replaced by an empty one on first
                // read.
                if (this.markerElems == null)
                    this.markerElems = new ObservableCollection<Common.Models.MarkerElem>();

                return this.markerElems;
            }
            set => SetProperty<ObservableCollection<Common.Models.MarkerElem>>(ref this.markerElems, value, "MarkerElems");
        }

        #endregion Properties

        #region Fields
        ICommand addMarkerCommand;
        public ICommand AddMarkerCommand =>
           addMarkerCommand ?? (addMarkerCommand = new Command(async () =>
           {
               // The new-element form gets the add flag and the owning marker.
               var bundle = new InitParamBundle()
               {
                    { "AddEntity", true },
                    { "Marker",  this.Entity }
               };

                 
               var page = new MarkerElemEditFormPage(bundle);
             page.AddedEntityAction = MarkerElemAddedAction;
               await this.NavigationPushModalAsync(new NavigationPage(page)).ConfigureAwait(false);

           }));

        private void MarkerElemAddedAction(MarkerElemEntity markerElemEntity)
        {
            this.LoadMarkerElems();
        }


        ICommand subItemTapCommand;
        public ICommand SubItemTapCommand =>
           subItemTapCommand ?? (subItemTapCommand = new Command<object>(async p =>
           {
               var subitem = p as Common.Models.MarkerElem;
               if (subitem != null)
                   await this.EditMarkerElem(subitem);


           }));


        ICommand deleteEntityCommand;
        public ICommand DeleteEntityCommand =>
           deleteEntityCommand ?? (deleteEntityCommand = new Command<object>(p =>
           {
               var record = p as INamedEntity;
               // CanDeleteEntity decides whether the element may be removed; elements still in use
               // only get an information popup.
               if (this._markerElemManager.CanDeleteEntity(record.Id))
               {
                   // Deletion and reload happen only in the Yes callback. An exception from either
                   // step shows the error popup instead.
                   AFContainer.PopupService.Show(AppResources.Deleting, string.Format(AppResources.DeleteQuestion, record.Name), AppResources.BtnYes, () =>
                   {
                       try
                       {
                           this._markerElemManager.DeleteEntity(record.Id);
                           this.LoadMarkerElems();

                       }
                       catch
                       {
                           AFContainer.PopupService.ShowInformation(AppResources.Deleting, AppResources.ErrorDelete, AppResources.OKText);

                       }
                   }, AppResources.BtnNo);


               }
               else
               {
                   AFContainer.PopupService.ShowInformation(AppResources.Deleting, String.Format(AppResources.DeleteItemUsed, record.Name), AppResources.OKText);

               }

           }));

        #endregion

    }
}
