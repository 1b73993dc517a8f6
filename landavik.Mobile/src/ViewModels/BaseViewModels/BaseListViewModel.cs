/*
 * Backs a searchable, sorted flat list of named entities of one type, with optional row selection,
 * opening of an edit form and deletion. LoadData runs on a background task, fetches the models
 * from the resolved data manager into entitiesListAll and then calls FilterChanged, which rebuilds
 * EntitiesList and raises notifications for it and for its tree-shaped view. Toggling ShowActive
 * and confirming a delete both start another reload. The delete flow keeps the chosen row in the
 * record field between the confirmation popup and the DeleteEntity callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using landavik.Common;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Models;
using landavik.Common.ViewModels.Base;
using evsaNor.Repository.Entities;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels.BaseViewModels
{
    public abstract class
        BaseListViewModel<TModel, TEntity, TDataManager> : BaseEntityViewModel<TModel, TEntity, TDataManager>
        where TModel : class, IEntityModel, INamedEntity
        where TEntity : class, INamedEntity, new()
        where TDataManager : class, ISqlDataManager<TModel, TEntity>
    {
        /// <summary>
        /// Passed to GetModelEntities on every load; starts true.
        /// </summary>
        private bool _showActive = true;
        private bool _addVisible = true;

        /// <summary>
        /// Full result of the last load, before text filtering; FilterChanged filters and sorts
        /// this list and expects it to have been loaded.
        /// </summary>
        protected List<TModel> entitiesListAll { get; set; }

        public BaseListViewModel()
        {
        }

        public override void InitializeViewModel(InitParamBundle parameters = null)
        {
            // Resolved before the base initialization runs so that _dataManager is already set
            // during it.
            _dataManager = AFContainer.Resolve<TDataManager>();
            // The "AddVisible" parameter is optional; when it is missing, the add action stays
            // visible.
            if (parameters != null && parameters.TryGetBool("AddVisible", out var addVisible))
            {
                _addVisible = addVisible;
            }

            base.InitializeViewModel(parameters);
        }

        /// <summary>
        /// LoadData is synchronous, so it is wrapped in Task.Run to keep the data manager query off
        /// the calling thread.
        /// </summary>
        protected override Task ReloadDataTask() => Task.Run(LoadData);

        protected virtual void LoadData()
        {
            try
            {
                entitiesListAll = _dataManager.GetModelEntities(_showActive, CheckFilter);
                // Any filter text entered before the reload is dropped, and the full sorted list
                // is shown again.
                FilterChanged(string.Empty);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Per-entity predicate handed to the data manager; the default keeps every entity, and
        /// subclasses override it to narrow the list.
        /// </summary>
        protected virtual bool CheckFilter(TEntity entity)
        {
            return true;
        }

        protected virtual IEnumerable<TModel> Sort(IEnumerable<TModel> entities)
        {
            return entities.OrderBy(s => s.FriendlyName);
        }


        /// <summary>
        /// The match ignores case because both sides are upper-cased, and it searches for a
        /// substring of Name; sorting happens after filtering. For example, "ab" keeps "Cable" and
        /// "Tab" but drops "Door". A null or empty text shows every loaded entity.
        /// </summary>
        public void FilterChanged(string filterTxt)
        {
            IEnumerable<TModel> filtered;
            if (string.IsNullOrEmpty(filterTxt))
            {
                filtered = entitiesListAll;
            }
            else
            {
                string filterTxtUpper = filterTxt.ToUpper();
                filtered = entitiesListAll.Where(p => p.Name.ToUpper().Contains(filterTxtUpper));
            }

            // A new collection is assigned rather than the old one being changed, so both
            // properties are announced explicitly.
            EntitiesList = new ObservableCollection<TModel>(Sort(filtered));
            OnPropertyChanged(nameof(EntitiesList));
            OnPropertyChanged(nameof(EntitiesList4Tree));
        }

        public ObservableCollection<TModel> EntitiesList { get; set; }

        /// <summary>
        /// Flat view for the tree control. Every entity is marked as top level; TModel is an
        /// IEntityModel, so it is always an IF4FTreeViewItem. The collection is rebuilt on every
        /// read.
        /// </summary>
        public ObservableCollection<IF4FTreeViewItem> EntitiesList4Tree
        {
            get
            {
                var items = new ObservableCollection<IF4FTreeViewItem>();
                if (EntitiesList != null)
                {
                    foreach (TModel itm in EntitiesList)
                    {
                        // This writes to the shared model instance, so every item in EntitiesList
                        // ends up at Level1.
                        itm.Level = TreeLevel.Level1;
                        items.Add(itm);
                    }
                }

                return items;
            }
        }

        public bool ShowActive
        {
            get => _showActive;
            set
            {
                _showActive = value;
                // The reload is started without being awaited, so the change notification below is
                // raised before the new data arrives.
                Task.Run(async () => await ReloadData());
                OnPropertyChanged(nameof(ShowActive));
            }
        }

        public bool AddVisible => _addVisible;

        #region Commands

        private ICommand onFilterChanged;

        public ICommand OnFilterChanged
        {
            get
            {
                // Created lazily once; parameters that are not strings are ignored.
                if (onFilterChanged == null)
                    onFilterChanged = new Command(p =>
                    {
                        if (p is string txt)
                        {
                            FilterChanged(txt);
                        }
                    });
                return onFilterChanged;
            }
        }

        private ICommand subItemTapCommand;

        public ICommand SubItemTapCommand
        {
            get { return subItemTapCommand ?? (subItemTapCommand = new Command(OnSubItem)); }
        }

        /// <summary>
        /// With a SelectEntityAction set, the page works as a picker: it hands back the tapped
        /// entity and closes. Otherwise it opens the edit form for that entity in a modal
        /// NavigationPage.
        /// </summary>
        private async void OnSubItem(object p)
        {
            if (p is TModel entity)
            {
                if (SelectEntityAction != null)
                {
                    SelectEntityAction?.Invoke(entity);
                    await NavigationPopAsync();
                }
                else
                {
                    var parameters = new InitParamBundle()
                    {
                        {"Entity", entity}
                    };
                    var formPage = GetEditFormPage(parameters);
                    await NavigationPushModalAsync(new NavigationPage(formPage));
                }
            }
        }

        private ICommand deleteEntityCommand;

        public ICommand DeleteEntityCommand
        {
            get { return deleteEntityCommand ?? (deleteEntityCommand = new Command(OnDeleteEntity)); }
        }

        /// <summary>
        /// Runs as the popup's "yes" callback and deletes whatever record OnDeleteEntity stored;
        /// any exception from the delete or the reload shows the error popup instead.
        /// </summary>
        private async void DeleteEntity()
        {
            try
            {
                _dataManager.DeleteEntity(record.Id);
                await ReloadData();
            }
            catch
            {
                await AFContainer.PopupService.ShowInformation(AppResources.Deleting, AppResources.ErrorDelete,
                    AppResources.OKText);
            }
        }

        /// <summary>
        /// The row chosen for deletion, kept until the confirmation callback runs.
        /// </summary>
        INamedEntity record;

        private void OnDeleteEntity(object p)
        {
            record = p as INamedEntity;

            // The data manager decides whether the item is still in use; if it is, only an
            // information popup naming the item is shown, and nothing is deleted.
            if (_dataManager.CanDeleteEntity(record.Id))
            {
                AFContainer.PopupService.Show(AppResources.Deleting, string.Format(AppResources.DeleteQuestion, record.Name), AppResources.BtnYes, DeleteEntity, AppResources.BtnNo);
            }
            else
            {
                AFContainer.PopupService.ShowInformation(AppResources.Deleting, string.Format(AppResources.DeleteItemUsed, record.Name), AppResources.OKText);
            }
        }

        #endregion
    }
}
