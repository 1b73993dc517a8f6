/*
 * Generic base for add/edit screens of named entities. InitializeViewModel resolves the repository
 * type from the container and then runs base initialization. InitializeData reads the bundle and
 * either builds a fresh entity or takes the one passed in. SaveEntity validates, then
 * SaveItemAsync adds or updates through the repository on a worker task, broadcasts the change,
 * and turns any failure into a popup. The _addNew flag, set from the bundle, decides both the
 * add-versus-update path and the IsAdd/IsNotAdd bindings.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using landavik.Common;
using landavik.Common.Models;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using evsaNor.DataAccess.Exceptions;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using Xamarin.Forms;

namespace landavik.Mobile.ViewModels.BaseViewModels
{
    public class BaseEditEntityViewModel<TEntity, TDataManager> : BaseViewModel
        where TEntity : class, INamedEntity, new()
        where TDataManager : class, ICRUDRepository<TEntity>
    {
        /// <summary>
        /// Resolved in InitializeViewModel and null before it, so saving only works after
        /// initialization.
        /// </summary>
        protected TDataManager _dataManager;

        /// <summary>
        /// Set from the bundle's "AddEntity" flag; SaveItemAsync uses it to choose AddEntity over
        /// UpdateEntity.
        /// </summary>
        private bool _addNew;
        private TEntity _entity;


        public BaseEditEntityViewModel()
        {
        }

        public override void InitializeViewModel(InitParamBundle parameters = null)
        {
            // Assigned before the base call, so any override reached during that call already
            // finds the repository set.
            this._dataManager = AFContainer.Resolve<TDataManager>();
            base.InitializeViewModel(parameters);
        }

        protected override void InitializeData(InitParamBundle parameters)
        {
            base.InitializeData(parameters);

            // A bundle is required, because without one the screen has neither an add flag nor an
            // entity to edit.
            if (parameters == null)
                throw new Exception("InitializeData - no entity");

            _addNew = parameters.GetBool("AddEntity");

            if (_addNew)
            {
                string newName = parameters.GetString("NewNameEntity");
                // New records start active (Active = 1) with the name given under "NewNameEntity".
                // InitNewEntity then lets subclasses fill in further fields before the record
                // becomes Entity.
                TEntity newRec = new TEntity() { Active = 1, Name = newName };
                this.Entity = InitNewEntity(newRec);
                return;
            }

            object oEntity;
            // In edit mode, Entity is set only if the bundle holds a TEntity under "Entity";
            // otherwise it keeps its previous value.
            if (parameters.TryGetValue("Entity", out oEntity))
            {
                if (oEntity is TEntity en)
                {
                    this.Entity = en;
                }
            }
        }

        /// <summary>
        /// Hook for subclasses to adjust a newly created entity before it is assigned; the base
        /// returns it unchanged.
        /// </summary>
        public virtual TEntity InitNewEntity(TEntity entity)
        {
            return entity;
        }


        public TEntity Entity
        {
            get => _entity;
            set
            {
                _entity = value;
                this.OnPropertyChanged(nameof(Entity));
            }
        }

        public bool IsAdd => this._addNew;

        public bool IsNotAdd => !this._addNew;

        /// <summary>
        /// Adds a non-empty name rule on top of the base checks. msg keeps whatever the base set,
        /// so the name error reaches the user only through the popup.
        /// </summary>
        public override bool Validate(out string msg)
        {
            var ret = base.Validate(out msg);
            if (String.IsNullOrEmpty(this.Entity.Name))
            {
                ret = false;
                AFContainer.PopupService.ShowInformation(AppResources.Fin4Family, AppResources.ERR_NameCannotBeEmpty, AppResources.OK);// show msg    
            }
            return ret;
        }

        /// <summary>
        /// Returns false both when validation fails and when saving fails. The validation message
        /// is dropped here because Validate shows its own popup.
        /// </summary>
        public async Task<bool> SaveEntity()
        {
            bool ret = false;

            if (this.Validate(out string msg))
            {
                ret = await SaveItemAsync(this.Entity);
            }

            return ret;
        }


        /// <summary>
        /// Runs the repository call on a thread-pool task and records which kind of failure
        /// occurred. After the try/catch it shows the matching popup. Returns true only when no
        /// exception was caught.
        /// </summary>
        public async Task<bool> SaveItemAsync(TEntity item)
        {
            const Int32 MES_NO_EXCEPTIONS = 0;
            const Int32 MES_EXISTS_NAME_EXCEPTION = 1;
            const Int32 MES_GENERAL_EXCEPTION = 2;
            Int32 mes = MES_NO_EXCEPTIONS;
            try
            {
                if (_addNew)
                    await System.Threading.Tasks.Task.Run(() => this._dataManager.AddEntity(item));
                else
                    await System.Threading.Tasks.Task.Run(() => this._dataManager.UpdateEntity(item));
                // Sent only after a successful add or update, so listeners for
                // msgDictionaryElemChanged receive the saved item.
                MessagingCenter.Send<INamedEntity>(item, LANDAVIKMessages.msgDictionaryElemChanged);

            }
            catch (NameAlreadyExistsException)
            {
                // This handler sits before the general Exception handler because C# requires the
                // more specific catch to come first; name clashes therefore get their own message.
                mes = MES_EXISTS_NAME_EXCEPTION;
            }
            catch (Exception)
            {
                mes = MES_GENERAL_EXCEPTION;
            }

            switch (mes)
            {
                case MES_GENERAL_EXCEPTION:
                    await AFContainer.PopupService.ShowInformation(AppResources.Fin4Family, AppResources.ERR_Save, AppResources.OK);// show msg     
                    return false;
                case MES_EXISTS_NAME_EXCEPTION:
                    await AFContainer.PopupService.ShowInformation(AppResources.Fin4Family, AppResources.ERR_EntityNameAlreadyExists, AppResources.OK);// show msg      
                    return false;
                case MES_NO_EXCEPTIONS:
                // MES_NO_EXCEPTIONS falls through to default, so any code not listed above also
                // counts as success.
                default: return true;

            }
        }


    }
}
