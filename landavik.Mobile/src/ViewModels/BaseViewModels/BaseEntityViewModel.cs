/*
 * Base for list screens of named entities that open an edit form modally. One command adds a plain
 * new entity. The other passes a suggested name and hands the added entity back to the caller as a
 * model. Subclasses supply the form through GetEditFormPage; while it returns null, as in this
 * base, both commands do nothing.
 */
using System;
using System.Windows.Input;
using landavik.Common;
using landavik.Common.Models;
using landavik.Common.Managers.DataManagers;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using evsaNor.Repository.Entities;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels.BaseViewModels
{
    public class BaseEntityViewModel<TModel, TEntity, TDataManager> : BaseViewModel
          where TModel : class, IEntityModel, INamedEntity
          where TEntity : class, INamedEntity, new()
          where TDataManager : class, ISqlDataManager<TModel, TEntity>
    {
        /// <summary>
        /// Not assigned in this class; EntityAddedAction uses it to build the model, so a subclass
        /// has to set it.
        /// </summary>
        protected TDataManager _dataManager;        

        /// <summary>
        /// Optional callback that receives the model built from a newly added entity.
        /// </summary>
        public Action<TModel> SelectEntityAction;

        public BaseEntityViewModel()
        {
        }

        ICommand addEntityCommand;
        public ICommand AddEntityCommand =>
           addEntityCommand ?? (addEntityCommand = new Command<object>(async p =>
           {
               var bundle = new InitParamBundle("AddEntity", true);
               var page = GetEditFormPage(bundle);
               if (page != null)
               {
                   await this.NavigationPushModalAsync(new NavigationPage(page));
               }

           }));

        ICommand addAndSelectEntityCommand;
        public ICommand AddAndSelectEntityCommand =>
           addAndSelectEntityCommand ?? (addAndSelectEntityCommand = new Command<object>(async p =>
           {
               var bundle = new InitParamBundle("AddEntity", true);

               // The command parameter becomes the suggested name only when it is a string; any
               // other value is ignored.
               string newName = p as string;

               if (newName != null)
                   bundle.Add("NewNameEntity", newName);

               // EntityAddedAction is passed so the form can report the saved entity back to this
               // view model.
               var page = GetEditFormPage(bundle, EntityAddedAction);
               if (page != null)
               {
                   await this.NavigationPushModalAsync(new NavigationPage(page));
               }

           }));

        protected virtual Page GetEditFormPage(InitParamBundle parameters, Action<TEntity> funcAdded = null)
        {

            return null;
        }
        /// <summary>
        /// Converts the entity to a model for SelectEntityAction when a callback is set, then pops
        /// the current page in either case.
        /// </summary>
        private async void EntityAddedAction(TEntity entity)
        {
            if (this.SelectEntityAction != null)
                this.SelectEntityAction(this._dataManager.CreateModelFromEntity(entity));

            await this.NavigationPopAsync();
        }

    }
}
