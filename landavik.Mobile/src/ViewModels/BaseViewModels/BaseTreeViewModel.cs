/*
 * Builds a two-level tree of parent groups and their child entities for a tree control, with text
 * search, expand and collapse, selection, editing and deletion. LoadData fetches every parent and
 * every child through two data managers, keeps each parent's expanded state across reloads, and
 * calls FilterChanged. FilterChanged wraps each sorted parent in a TreeItem and fills in its
 * children only when the group is expanded or a filter is active. EntitiesList4Tree then flattens
 * that tree into one list for display. The commands change expansion, open edit forms or delete
 * items, sending each request to the parent manager or the child manager depending on the item's
 * type. The last filter text is kept in _filterText so that groups expanded later use the same
 * filter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using landavik.Common;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Models;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Models;
using evsaNor.Repository.Entities;

namespace landavik.Mobile.ViewModels.BaseViewModels
{
    /// <summary>
    /// The base class is typed on the child types, so the inherited _dataManager serves the
    /// children; the parent manager is held separately.
    /// </summary>
    public abstract class BaseTreeViewModel<TParentModel, TParentEntity, TParentDataManager,
            TChildModel, TChildEntity, TChildDataManager>
        : BaseEntityViewModel<TChildModel, TChildEntity, TChildDataManager>
        where TParentModel : class, IEntityModel, INamedEntity, IParentEntityModel
        where TParentEntity : class, INamedEntity, new()
        where TParentDataManager : class, ISqlDataManager<TParentModel, TParentEntity>
        where TChildModel : class, INamedEntity, IEntityModel, IChildEntityModel
        where TChildEntity : class, INamedEntity, new()
        where TChildDataManager : class, ISqlDataManager<TChildModel, TChildEntity>
    {
        protected TParentDataManager _parentDataManager;

        /// <summary>
        /// The previous parent list is kept so that the next load can copy each group's IsExpanded
        /// flag by Id.
        /// </summary>
        private List<TParentModel> _parentEntitiesAll;
        private List<TChildModel> _childEntitiesAll;

        private ICommand groupTapCommand;
        private ICommand groupItemEditCommand;
        private ICommand subItemTapCommand;
        private ICommand _subItemEditCommand;
        private ICommand deleteEntityCommand;

        private bool _showActive = true;
        private bool _addVisible = true;

        /// <summary>
        /// Set by the OnFilterChanged command and read when a group is expanded by tap; LoadData
        /// clears it.
        /// </summary>
        private string _filterText;

        public BaseTreeViewModel()
        {
        }

        public override void InitializeViewModel(InitParamBundle parameters = null)
        {
            // Both managers are resolved before the base initialization, so neither is null while
            // it runs.
            _parentDataManager = AFContainer.Resolve<TParentDataManager>();
            _dataManager = AFContainer.Resolve<TChildDataManager>();
            // An optional "AddVisible" parameter can hide the add action; when it is missing, the
            // action stays visible.
            if (parameters != null && parameters.TryGetBool("AddVisible", out var addVisible))
            {
                _addVisible = addVisible;
            }

            base.InitializeViewModel(parameters);
        }

        protected override Task ReloadDataTask() => Task.Run(LoadData);

        public virtual void LoadData()
        {
            try
            {
                var parentEntities = _parentDataManager.GetModelEntities(_showActive, ParentCheckFilter);
                // On the first load there is no previous list, so the models keep whatever
                // IsExpanded they arrived with. On later loads, a parent with no match by Id in
                // the old list is set to collapsed.
                if (_parentEntitiesAll != null)
                {
                    foreach (var p in parentEntities)
                    {
                        var old = _parentEntitiesAll.FirstOrDefault(x => x.Id == p.Id);
                        p.IsExpanded = old?.IsExpanded ?? false;
                    }
                }

                _parentEntitiesAll = parentEntities;
                _childEntitiesAll = _dataManager.GetModelEntities(_showActive, ChildCheckFilter);
                // A reload resets the search, so the tree is rebuilt unfiltered.
                _filterText = string.Empty;
                FilterChanged(string.Empty);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// The default predicates keep every entity; subclasses override them to restrict what the
        /// managers return.
        /// </summary>
        protected virtual bool ParentCheckFilter(TParentEntity entity)
        {
            return true;
        }

        protected virtual bool ChildCheckFilter(TChildEntity entity)
        {
            return true;
        }

        protected virtual IEnumerable<TParentModel> SortParent(IEnumerable<TParentModel> entities)
        {
            return entities.OrderBy(s => ((IEntityModel)s).FriendlyName);
        }

        protected virtual IEnumerable<TChildModel> SortChild(IEnumerable<TChildModel> entities)
        {
            return entities.OrderBy(s => s.FriendlyName);
        }

        /// <summary>
        /// filterTxt must not be null, because it is upper-cased before any check. The search only
        /// matches child FriendlyName values, never parent names. With a filter, every parent
        /// receives its matching children and parents left without any are removed. For example,
        /// with "AB", a group holding "Cable" and "Door" shows only "Cable", and a group holding
        /// only "Door" disappears.
        /// </summary>
        public void FilterChanged(string filterTxt)
        {

            string filterTxtUpper = filterTxt.ToUpper();
            var treeItems = new List<TreeItem<TParentModel, TChildModel>>();
            foreach (var p in SortParent(_parentEntitiesAll))
            {
                var tree = new TreeItem<TParentModel, TChildModel>(p);
                // Counted against the full child list, so ChildrenCount ignores the filter and
                // whether the group is expanded.
                tree.ChildrenCount = CountChildItems(tree);
                // Only a group with no children at all can be deleted.
                tree.CanDelete = tree.ChildrenCount == 0;
                if (p.IsExpanded || !string.IsNullOrWhiteSpace(filterTxtUpper))
                {

                    AddChildren(tree, filterTxtUpper);
                }
                treeItems.Add(tree);
            }

            if (!string.IsNullOrEmpty(filterTxt))
            {
                // Count is the number of children added to the TreeItem, so this removes groups
                // where the filter matched nothing.
                treeItems = treeItems.Where(p => p.Count > 0).ToList();
            }

            EntitiesList = new ObservableCollection<TreeItem<TParentModel, TChildModel>>(treeItems);
            OnPropertyChanged(nameof(EntitiesList));
            OnPropertyChanged(nameof(EntitiesList4Tree));
        }

        private int CountChildItems(TreeItem<TParentModel, TChildModel> parent)
        {
            return _childEntitiesAll.Count(x => x.ParentId == parent.ParentItem.Id);
        }

        /// <summary>
        /// Adds the parent's children in SortChild order, limited to those whose FriendlyName
        /// contains the upper-cased filter when one is given.
        /// </summary>
        private void AddChildren(TreeItem<TParentModel, TChildModel> parent, string filterTxtUpper)
        {
            IEnumerable<TChildModel> childern;

            if (string.IsNullOrEmpty(filterTxtUpper))
            {
                childern = _childEntitiesAll.Where(x => x.ParentId == parent.ParentItem.Id);
            }
            else
            {
                childern = _childEntitiesAll.Where(x =>
                    x.ParentId == parent.ParentItem.Id && x.FriendlyName.ToUpper().Contains(filterTxtUpper));
            }


            childern = SortChild(childern);

            foreach (var itm in childern)
            {
                parent.Add(itm);
            }

            // A group whose filter leaves it no children is marked collapsed even if it was just
            // tapped open.
            parent.Expanded = childern.Count() > 0;
        }

        public ObservableCollection<TreeItem<TParentModel, TChildModel>> EntitiesList { get; set; }

        /// <summary>
        /// Rebuilt on every read: each group is followed by its children only while it is expanded,
        /// so collapsed groups show as single rows.
        /// </summary>
        public ObservableCollection<IF4FTreeViewItem> EntitiesList4Tree
        {
            get
            {
                var items = new ObservableCollection<IF4FTreeViewItem>();
                if (EntitiesList != null)
                {
                    foreach (TreeItem<TParentModel, TChildModel> itm in EntitiesList)
                    {
                        items.Add(itm);
                        if (itm.Expanded)
                        {
                            if (itm.Any())
                            {
                                foreach (TChildModel p in itm)
                                {
                                    items.Add(p);
                                }
                            }
                        }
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
                // The reload is not awaited, so the notification below is raised before the new
                // data is loaded.
                Task.Run(() => ReloadData());
                OnPropertyChanged(nameof(ShowActive));
            }
        }

        public bool AddVisible => _addVisible;

        #region Commands

        /// <summary>
        /// Tapping a group flips Expanded. Opening it loads its children using the stored filter
        /// text, although AddChildren can set it back to collapsed when none match; closing it
        /// empties the TreeItem. Only TreeItem parameters have any effect.
        /// </summary>
        public ICommand GroupTapCommand
        {
            get
            {
                if (groupTapCommand == null)
                    groupTapCommand = new Command(p =>
                    {
                        if (p is TreeItem<TParentModel, TChildModel> entity)
                        {
                            entity.Expanded = !entity.Expanded;
                            if (entity.Expanded)
                            {
                                AddChildren(entity, _filterText?.ToUpper());
                            }
                            else
                            {
                                entity.Clear();
                            }


                            OnPropertyChanged(nameof(EntitiesList));
                            OnPropertyChanged(nameof(EntitiesList4Tree));
                        }
                    });
                return groupTapCommand;
            }
        }

        /// <summary>
        /// Fetches the parent model again by Id from the parent manager and opens the edit form
        /// with "Open4Group" set, so the form can tell it was opened for a group rather than a
        /// child.
        /// </summary>
        public ICommand GroupItemEditCommand
        {
            get
            {
                if (groupItemEditCommand == null)
                    groupItemEditCommand = new Command(async p =>
                    {
                        if (p is TreeItem<TParentModel, TChildModel> item)
                        {
                            if (item.ParentItem != null)
                            {
                                Guid? id = item.ParentItem.Id;
                                if (id.HasValue)
                                {
                                    var entity = _parentDataManager.GetModelById(id.Value);
                                    var parameters = new InitParamBundle()
                                    {
                                        {"Entity", entity},
                                        {"Open4Group", true},
                                    };
                                    var formPage = GetEditFormPage(parameters);
                                    await NavigationPushModalAsync(new NavigationPage(formPage));
                                }
                            }
                        }
                    });
                return groupItemEditCommand;
            }
        }

        public ICommand SubItemTapCommand
        {
            get { return subItemTapCommand ?? (subItemTapCommand = new Command(OnSubItem)); }
        }

        public ICommand SubItemEditCommand
        {
            get { return _subItemEditCommand ?? (_subItemEditCommand = new Command(OnSubItemEdit)); }
        }

        /// <summary>
        /// Tapping a child only serves selection: it passes the child to SelectEntityAction when
        /// one is set, and it pops the page whether or not one is set.
        /// </summary>
        private async void OnSubItem(object p)
        {
            if (p is TChildModel em)
            {
                SelectEntityAction?.Invoke(em);
                await NavigationPopAsync();
            }
        }

        /// <summary>
        /// Opens the child's edit form in a modal NavigationPage.
        /// </summary>
        private async void OnSubItemEdit(object p)
        {
            if (p is TChildModel em)
            {
                var parameters = new InitParamBundle()
                {
                    {"Entity", em}
                };
                var formPage = GetEditFormPage(parameters);
                await NavigationPushModalAsync(new NavigationPage(formPage));
            }
        }

        public ICommand DeleteEntityCommand
        {
            get { return deleteEntityCommand ?? (deleteEntityCommand = new Command(OnDeleteEntity)); }
        }

        /// <summary>
        /// The stored record's runtime type decides which manager deletes it; any failure in the
        /// delete or the reload shows the error popup.
        /// </summary>
        private async void DeleteEntity()
        {
            try
            {
                if (record is TParentModel)
                {
                    _parentDataManager.DeleteEntity(record.Id);
                }
                else
                {
                    _dataManager.DeleteEntity(record.Id);
                }
                
                await ReloadData();
            }
            catch
            {
                await AFContainer.PopupService.ShowInformation(AppResources.Deleting, AppResources.ErrorDelete,
                    AppResources.OKText);
            }
        }

        /// <summary>
        /// The item chosen in OnDeleteEntity, kept until the confirmation callback DeleteEntity
        /// runs.
        /// </summary>
        INamedEntity record;

        /// <summary>
        /// A TreeItem stands for its parent model; any other argument is treated as an
        /// INamedEntity, which is normally a child. If no record can be found, nothing happens.
        /// </summary>
        private void OnDeleteEntity(object p)
        {
            record = null;
            if (p is TreeItem<TParentModel, TChildModel> item)
            {
                if (item != null)
                {
                    if (item.ParentItem != null)
                    {
                        record = item.ParentItem;
                    }
                }
            }
            else
            {
                record = p as INamedEntity;
            }

            if (record != null)
            {
                var canBeDeleted = false;
                // The ability check goes to the same manager that DeleteEntity will later use for
                // this record.
                if (record is TParentModel)
                {
                    canBeDeleted = _parentDataManager.CanDeleteEntity(record.Id);
                }
                else
                {
                    canBeDeleted = _dataManager.CanDeleteEntity(record.Id);
                }

                if (canBeDeleted)
                {
                    AFContainer.PopupService.Show(AppResources.Deleting,
                        string.Format(AppResources.DeleteQuestion, record.Name), AppResources.BtnYes, DeleteEntity,
                        AppResources.BtnNo);
                }
                else
                {
                    AFContainer.PopupService.ShowInformation(AppResources.Deleting,
                        string.Format(AppResources.DeleteItemUsed, record.Name), AppResources.OKText);
                }
            }
        }


        /// <summary>
        /// The text is applied first and then stored, so groups expanded later by tap use the same
        /// filter.
        /// </summary>
        public ICommand OnFilterChanged
        {
            get
            {
                if (onFilterChanged == null)
                    onFilterChanged = new Command(p =>
                    {
                        if (p is string txt)
                        {
                            FilterChanged(txt);
                            _filterText = txt;
                        }
                    });
                return onFilterChanged;
            }
        }

        private ICommand onFilterChanged;

        #endregion
    }
}
