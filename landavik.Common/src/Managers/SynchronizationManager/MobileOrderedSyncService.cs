/*
 * Gives the mobile app an ordered synchronization service by filling each per-entity sync slot
 * inherited from OrderedSyncService with a wrapper holding a concrete local manager or SQLite
 * repository. Construction has two paths. The connection-taking constructor first runs the
 * parameterless one to create all 23 managers. It then hands the SQLiteConnection to each manager
 * that implements ISyncMode. Managers without ISyncMode keep working without receiving the
 * connection.
 */
using landavik.Common.Managers.DataManagers;
using evsaNor.DataAccess.Repositories.Base;
using evsaNor.Repository.Repositories;
using evsaNor.Repository.Repositories.BudgetRepository;
using evsaNor.Repository.Repositories.DictionaryRepository;
using evsaNor.Repository.Repositories.GoalRepository;
using evsaNor.Repository.Repositories.ProjectRepository;
using evsaNor.Repository.Repositories.TaskRepository;
using evsaNor.Repository.Repositories.TransactionsRepository;
using evsaNor.Repository.Repositories.UserRepository;
using evsaNor.Repository.Repositories.WealthRepository;
using evsaNor.Repository.Types;
using evsaNor.Sync;
using evsaNor.Sync.Types;
using evsaNor.Sync.Types.LANDAVIKDb;
using SQLite;

namespace landavik.Common.Managers.SynchronizationManager
{
    public class MobileOrderedSyncService : OrderedSyncService
    {
        /// <summary>
        /// Chains to the other constructor through this(cont), so every SyncService_* slot and its
        /// Manager already exist when the calls below read them. Without that order these Manager
        /// reads would depend on whatever the base constructor had set.
        /// </summary>
        public MobileOrderedSyncService(SQLiteConnection cn, SyncObjectContainer cont = null)
            : this(cont)
        {
            // There are 23 calls covering the same slots assigned in the other constructor, in the
            // same order. A slot added there needs a matching call here, or its manager never
            // receives the connection.
            SetSyncModeInternally(this.SyncService_User.Manager, cn);
            SetSyncModeInternally(this.SyncService_Param.Manager, cn);
            SetSyncModeInternally(this.SyncService_Dictionary.Manager, cn);
            SetSyncModeInternally(this.SyncService_CategoryGroup.Manager, cn);
            SetSyncModeInternally(this.SyncService_SubCategory.Manager, cn);
            SetSyncModeInternally(this.SyncService_ContractorGroup.Manager, cn);
            SetSyncModeInternally(this.SyncService_Contractor.Manager, cn);
            SetSyncModeInternally(this.SyncService_Currency.Manager, cn);
            SetSyncModeInternally(this.SyncService_Account.Manager, cn);
            SetSyncModeInternally(this.SyncService_Marker.Manager, cn);
            SetSyncModeInternally(this.SyncService_MarkerElem.Manager, cn);
            SetSyncModeInternally(this.SyncService_Wealth.Manager, cn);
            SetSyncModeInternally(this.SyncService_Project.Manager, cn);
            SetSyncModeInternally(this.SyncService_TransactionGroup.Manager, cn);
            SetSyncModeInternally(this.SyncService_Transaction.Manager, cn);
            SetSyncModeInternally(this.SyncService_LinkMarkerElemTransaction.Manager, cn);
            SetSyncModeInternally(this.SyncService_Document.Manager, cn);
            SetSyncModeInternally(this.SyncService_Goal.Manager, cn);
            SetSyncModeInternally(this.SyncService_GoalPayment.Manager, cn);
            SetSyncModeInternally(this.SyncService_Budget.Manager, cn);
            SetSyncModeInternally(this.SyncService_BudgetElem.Manager, cn);
            SetSyncModeInternally(this.SyncService_TaskCycle.Manager, cn);
            SetSyncModeInternally(this.SyncService_Task.Manager, cn);
        }

        /// <summary>
        /// The generic parameter only lets any typed manager be passed. The work is done through
        /// the non-generic ISyncMode interface.
        /// </summary>
        private void SetSyncModeInternally<T>(ISyncCRUD<T> cRUD, SQLiteConnection cn)
        {
            // Managers that do not implement ISyncMode are skipped without error. A null manager
            // also fails the type test and returns here instead of throwing.
            if (!(cRUD is ISyncMode syncMode))
            {
                return;
            }

            syncMode.SetSyncMode(cn);
        }

        /// <summary>
        /// Each slot gets a new manager instance per service, so two MobileOrderedSyncService
        /// objects share no manager objects created here. The wrapper type chosen for each slot
        /// (plain, named, or named and grouped) is paired with that entity's type. The container is
        /// passed to the base unchanged and may be null.
        /// </summary>
        public MobileOrderedSyncService(SyncObjectContainer cont = null)
            : base(cont)
        { 
            SyncService_User = new SyncServiceNamedBase<UserDb>()
            {
                Manager = new UserSqlLiteRepository(),
            };

            SyncService_Param = new SyncServiceBase<ParamDb>()
            {
                Manager = new ParamManager(),
            };

            SyncService_Dictionary = new SyncServiceNamedGroupedBase<Dictionary>()
            {
                Manager = new DictionarySqlLiteRepository(),
            };

            SyncService_CategoryGroup = new SyncServiceNamedGroupedBase<CategoryGroup>()
            {
                Manager = new CategoryManager(),
            };

            SyncService_SubCategory = new SyncServiceNamedGroupedBase<SubCategory>()
            {
                Manager = new SubCategoryManager(),
            };

            SyncService_ContractorGroup = new SyncServiceNamedBase<ContractorGroup>()
            {
                Manager = new ContractorsGroupManager(),
            };

            // The type name is fully qualified so that the Sync.Types.LANDAVIKDb Contractor is
            // used, whatever other Contractor types the imported namespaces contain.
            SyncService_Contractor = new SyncServiceNamedGroupedBase<evsaNor.Sync.Types.LANDAVIKDb.Contractor>()
            {
                Manager = new ContractorManager(),
            };

            SyncService_Currency = new SyncServiceNamedBase<CurrencyDb>()
            {
                Manager = new CurrencyManager(),
            };

            SyncService_Account = new SyncServiceNamedGroupedBase<Account>()
            {
                Manager = new AccountManager(),
            };

            SyncService_Marker = new SyncServiceNamedBase<Marker>()
            {
                Manager = new MarkerManager(),
            };

            SyncService_MarkerElem = new SyncServiceNamedGroupedBase<MarkerElem>()
            {
                Manager = new MarkerElemManager(),
            };

            SyncService_Wealth = new SyncServiceNamedBase<Wealth>()
            {
                Manager = new WealthSqlLiteRepository(),
            };

            SyncService_Project = new SyncServiceNamedBase<Project>()
            {
                Manager = new ProjectSqlLiteRepository(),
            };

            // From here on, every entity except Goal is wrapped in the plain SyncServiceBase
            // rather than a named variant.
            SyncService_TransactionGroup = new SyncServiceBase<TransactionGroup>()
            {
                Manager = new TransGroupSqlLiteRepository(),
            };

            SyncService_Transaction = new SyncServiceBase<Transaction>()
            {
                Manager = new TransactionManager(),
            };

            SyncService_LinkMarkerElemTransaction = new SyncServiceBase<TransactionMarkerElem>()
            {
                Manager = new TransactionMarkerElemManager(),
            };

            SyncService_Document = new SyncServiceBase<Document>()
            {
                Manager = new DocumentManager(),
            };

            SyncService_Goal = new SyncServiceNamedBase<Goal>()
            {
                Manager = new GoalSqlLiteRepository(),
            };

            SyncService_GoalPayment = new SyncServiceBase<GoalPayment>()
            {
                Manager = new GoalPaymentSqlLiteRepository(),
            };

            SyncService_Budget = new SyncServiceBase<Budget>()
            {
                Manager = new BudgetSqlLiteRepository(),
            };

            SyncService_BudgetElem = new SyncServiceBase<BudgetElem>()
            {
                Manager = new BudgetElemSqlLiteRepository(),
            };

            SyncService_TaskCycle = new SyncServiceBase<TaskCycle>()
            {
                Manager = new TaskCycleSqlLiteRepository(),
            };

            // The task slot is assigned last, matching the last SetSyncModeInternally call in the
            // connection constructor.
            SyncService_Task = new SyncServiceBase<TaskDb>()
            {
                Manager = new TaskSqlLiteRepository(),
            };
        }
    }
}
