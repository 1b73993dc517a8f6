using Autofac;
using landavik.Common.Managers.DataManagers;
using landavik.Common.Managers.GooglePlacesManager;
using landavik.Common.Managers.PictureManager;
using landavik.Common.Managers.UsersApiManager;
using landavik.Common.Services;
using evsaNor.Repository.Repositories.TaskRepository;
using landavik.Mobile.Services;


namespace landavik.Common
{
    public class AFContainer
    {
        /// <summary>
        /// This stays null until Initialize runs, and every accessor below resolves through it.
        /// </summary>
        private static IContainer _container;

        /// <summary>
        /// Servicio para servicio fotos o camara.
        /// 
        /// </summary>
        /// <value>
        /// The picture service.
        /// </value>
        public static IPicturesService PicturesService => _container.Resolve<IPicturesService>();

        /// <summary>
        /// Servicio de llamadas, SMS, Waze y otros
        /// </summary>
        public static IDeviceService DeviceService => _container.Resolve<IDeviceService>();

        /// <summary>
        /// The message service
        /// </summary>
        public static IBroadcastService BroadcastService => _container.Resolve<IBroadcastService>();

        /// <summary>
        /// Obtiene o asigna el servicio de notificaciones.
        /// </summary>
        /// <value>
        /// MessageService
        /// </value>
        public static INotificationHubService NotificationHubService => _container.Resolve<INotificationHubService>();        

        /// <summary>
        /// The web service
        /// </summary>
        public static IWebService WebService => _container.Resolve<IWebService>();

        /// <summary>
        /// Obtiene o asigna el servicio de localización.
        /// </summary>
        /// <value>
        /// LocationService
        /// </value>
        public static ILocationService LocationService => _container.Resolve<ILocationService>();     

        /// <summary>
        /// Mostrar/ocultar teclado
        /// </summary>
        public static IKeyboardService KeyboardService => _container.Resolve<IKeyboardService>();

        /// <summary>
        /// The Firebase analytics service
        /// </summary>
        public static IFirebaseAnalyticsService FirebaseAnalyticsService => _container.Resolve<IFirebaseAnalyticsService>();

        /// <summary>
        /// The popup service
        /// </summary>
        public static IPopupService PopupService => _container.Resolve<IPopupService>();

        /// <summary>
        /// The PictureManager
        /// </summary>
        /// <value>
        /// The PictureManager.
        /// </value>
        public static IPictureManager PictureManager => _container.Resolve<IPictureManager>();

        /// <summary>
        /// The GooglePlacesManager
        /// </summary>
        /// <value>
        /// The GooglePlacesManager.
        /// </value>
        public static IGooglePlacesManager GooglePlacesManager => _container.Resolve<IGooglePlacesManager>();

        /// <summary>
        /// The UsersApiManager
        /// </summary>
        /// <value>
        /// The UsersApiManager.
        /// </value>
        public static IUsersApiManager UsersApiManager => _container.Resolve<IUsersApiManager>();

        /// <summary>
        /// The DataBaseManager
        /// </summary>
        /// <value>
        /// The DataBaseManager.
        /// </value>
        public static IDataBaseManager DataBaseManager => _container.Resolve<IDataBaseManager>();

        /// <summary>
        /// The ParamManager
        /// </summary>
        /// <value>
        /// The ParamManager.
        /// </value>
        public static IParamManager ParamManager => _container.Resolve<IParamManager>();

        /// <summary>
        /// The CurrencyManager
        /// </summary>
        /// <value>
        /// The CurrencyManager.
        /// </value>
        public static ICurrencyManager CurrencyManager => _container.Resolve<ICurrencyManager>();

        /// <summary>
        /// The AccountsGroupManager
        /// </summary>
        /// <value>
        /// The AccountsGroupManager.
        /// </value>
        public static IAccountsGroupManager AccountsGroupManager => _container.Resolve<IAccountsGroupManager>();

        /// <summary>
        /// The AccountManager
        /// </summary>
        /// <value>
        /// The AccountManager.
        /// </value>
        public static IAccountManager AccountManager => _container.Resolve<IAccountManager>();

        /// <summary>
        /// The CategoryManager
        /// </summary>
        /// <value>
        /// The CategoryManager.
        /// </value>
        public static ICategoryManager CategoryManager => _container.Resolve<ICategoryManager>();

        /// <summary>
        /// The SubCategoryManager
        /// </summary>
        /// <value>
        /// The SubCategoryManager.
        /// </value>
        public static ISubCategoryManager SubCategoryManager => _container.Resolve<ISubCategoryManager>();

        /// <summary>
        /// The ContractorsGroupManager
        /// </summary>
        /// <value>
        /// The ContractorsGroupManager.
        /// </value>
        public static IContractorsGroupManager ContractorsGroupManager => _container.Resolve<IContractorsGroupManager>();

        /// <summary>
        /// The ContractorManager
        /// </summary>
        /// <value>
        /// The ContractorManager.
        /// </value>
        public static IContractorManager ContractorManager => _container.Resolve<IContractorManager>();

        /// <summary>
        /// The MarkerManager
        /// </summary>
        /// <value>
        /// The MarkerManager.
        /// </value>
        public static IMarkerManager MarkerManager => _container.Resolve<IMarkerManager>();

        /// <summary>
        /// The MarkerElemManager
        /// </summary>
        /// <value>
        /// The MarkerElemManager.
        /// </value>
        public static IMarkerElemManager MarkerElemManager => _container.Resolve<IMarkerElemManager>();

        /// <summary>
        /// The TransactionManager
        /// </summary>
        /// <value>
        /// The TransactionManager.
        /// </value>
        public static ITransactionManager TransactionManager => _container.Resolve<ITransactionManager>();

        /// <summary>
        /// The DocumentManager
        /// </summary>
        /// <value>
        /// The DocumentManager.
        /// </value>
        public static IDocumentManager DocumentManager => _container.Resolve<IDocumentManager>();

        /// <summary>
        /// The TaskRepository
        /// </summary>
        public static ITaskRepository TaskRepository => _container.Resolve<ITaskRepository>();

        /// <summary>
        /// Resolves the specified type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T Resolve<T>()
        {
            // Resolving a type that RegisterTypes did not register throws, and so does calling
            // this before Initialize.
            return _container.Resolve<T>();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // The container is built only once for the whole process, so a second AFContainer or a
            // later call to Initialize keeps the first registrations.
            if (_container == null)
            {
                var builder = new ContainerBuilder();

                // This is virtual so that platform subclasses can add their own registrations,
                // such as the device, picture and location services, before the container is
                // built.
                RegisterTypes(builder);
                _container = builder.Build();
            }
        }

        /// <summary>
        /// Registers the types in the container.
        /// </summary>
        /// <param name="builder">The builder.</param>
        protected virtual void RegisterTypes(ContainerBuilder builder)
        {
            // Services
            builder.RegisterType<PopupService>().As<IPopupService>().SingleInstance();

            // Managers
            builder.RegisterType<DataBaseManager>().As<IDataBaseManager>().SingleInstance();
            // Every registration is SingleInstance, so each interface resolves to one shared
            // object for the life of the container.
            builder.RegisterType<ParamManager>().As<IParamManager>().SingleInstance();
            builder.RegisterType<UsersApiManager>().As<IUsersApiManager>().SingleInstance();
            builder.RegisterType<CurrencyManager>().As<ICurrencyManager>().SingleInstance();
            builder.RegisterType<ContractorsGroupManager>().As<IContractorsGroupManager>().SingleInstance();
            builder.RegisterType<ContractorManager>().As<IContractorManager>().SingleInstance();
            builder.RegisterType<AccountsGroupManager>().As<IAccountsGroupManager>().SingleInstance();
            builder.RegisterType<AccountManager>().As<IAccountManager>().SingleInstance();
            builder.RegisterType<CategoryManager>().As<ICategoryManager>().SingleInstance();
            builder.RegisterType<SubCategoryManager>().As<ISubCategoryManager>().SingleInstance();
            builder.RegisterType<TransactionManager>().As<ITransactionManager>().SingleInstance();
            builder.RegisterType<MarkerManager>().As<IMarkerManager>().SingleInstance();
            builder.RegisterType<MarkerElemManager>().As<IMarkerElemManager>().SingleInstance();
            builder.RegisterType<DocumentManager>().As<IDocumentManager>().SingleInstance();
            builder.RegisterType<TaskSqlLiteRepository>().As<ITaskRepository>().SingleInstance();
            builder.RegisterType<GooglePlacesMenager>().As<IGooglePlacesManager>().SingleInstance();
            builder.RegisterType<PictureManager>().As<IPictureManager>().SingleInstance();

            // Services
            builder.RegisterType<BroadcastService>().As<IBroadcastService>().SingleInstance();
        }
    }
}
