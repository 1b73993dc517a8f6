/*
 * Copies records between per-kind local stores and a SyncObjectContainer. CreateContainer sets up
 * a header with a LastSync cut-off. FillContainer passes that cut-off to each store's Manager.Fill
 * and sets Status to Ok. RunSyncMobile hands each non-empty list to its Manager's SynchToDb in a
 * fixed order. Container is the only state these calls share, so both methods act on whichever
 * container the constructor, CreateContainer or the FillContainer fallback last set. A service or
 * Manager that is not set does not stop the run: Fill returns an empty list and Apply returns
 * without writing.
 */
using System;
using System.Collections.Generic;
using evsaNor.Sync.Types.LANDAVIKDb;

namespace evsaNor.Sync.Types
{
    /// <summary>
    /// Moves records between the local stores (one SyncService_* per record kind, set by the
    /// derived class) and a SyncObjectContainer. Records are applied parents first, so every
    /// foreign key finds its target.
    /// </summary>
    public class OrderedSyncService
    {
        /// <summary>
        /// Set by the constructor, by CreateContainer or by the FillContainer fallback; the
        /// protected setter lets only this class and derived classes replace it.
        /// </summary>
        public SyncObjectContainer Container { get; protected set; }

        /// <summary>
        /// Any service may stay null. Its kind is then skipped in both directions: it gets an empty
        /// list on fill and no write on apply.
        /// </summary>
        public SyncServiceNamedBase<UserDb> SyncService_User { get; set; }
        public SyncServiceBase<ParamDb> SyncService_Param { get; set; }
        public SyncServiceNamedGroupedBase<Dictionary> SyncService_Dictionary { get; set; }
        public SyncServiceNamedGroupedBase<CategoryGroup> SyncService_CategoryGroup { get; set; }
        public SyncServiceNamedGroupedBase<SubCategory> SyncService_SubCategory { get; set; }
        public SyncServiceNamedBase<ContractorGroup> SyncService_ContractorGroup { get; set; }
        public SyncServiceNamedGroupedBase<Contractor> SyncService_Contractor { get; set; }
        public SyncServiceNamedBase<CurrencyDb> SyncService_Currency { get; set; }
        public SyncServiceNamedGroupedBase<Account> SyncService_Account { get; set; }
        public SyncServiceNamedBase<Marker> SyncService_Marker { get; set; }
        public SyncServiceNamedGroupedBase<MarkerElem> SyncService_MarkerElem { get; set; }
        public SyncServiceNamedBase<Wealth> SyncService_Wealth { get; set; }
        public SyncServiceNamedBase<Project> SyncService_Project { get; set; }
        public SyncServiceBase<TransactionGroup> SyncService_TransactionGroup { get; set; }
        public SyncServiceBase<Transaction> SyncService_Transaction { get; set; }
        public SyncServiceBase<TransactionMarkerElem> SyncService_LinkMarkerElemTransaction { get; set; }
        public SyncServiceBase<Document> SyncService_Document { get; set; }
        public SyncServiceNamedBase<Goal> SyncService_Goal { get; set; }
        public SyncServiceBase<GoalPayment> SyncService_GoalPayment { get; set; }
        public SyncServiceBase<Budget> SyncService_Budget { get; set; }
        public SyncServiceBase<BudgetElem> SyncService_BudgetElem { get; set; }
        public SyncServiceBase<TaskCycle> SyncService_TaskCycle { get; set; }
        public SyncServiceBase<TaskDb> SyncService_Task { get; set; }

        /// <summary>
        /// A null container is allowed. FillContainer then creates its own container, while
        /// RunSyncMobile returns without doing anything.
        /// </summary>
        public OrderedSyncService(SyncObjectContainer cont = null)
        {
            Container = cont;
        }

        /// <summary>
        /// Starts a new, empty container for the given family database; FillContainer fills it.
        /// </summary>
        public SyncObjectContainer CreateContainer(DateTime lastSync, Guid familyDbId, string familyDbName, string devName)
        {
            // Replaces any earlier Container. Status stays NotExecuted until FillContainer
            // finishes.
            Container = new SyncObjectContainer()
            {
                FAMILY_DB = familyDbId,
                FamilyDbName = familyDbName,
                DeviceName = devName,
                LastSync = lastSync,
                Status = SyncStatus.NotExecuted
            };
            return Container;
        }

        /// <summary>
        /// Reads from every local store the records changed since the container's LastSync. A
        /// container not made by CreateContainer gets every record.
        /// </summary>
        public void FillContainer()
        {
            if (Container == null)
            {
                // With LastSync at DateTime.MinValue, the earliest possible cut-off is passed to
                // every Manager.Fill.
                Container = new SyncObjectContainer() { LastSync = DateTime.MinValue };
            }

            // The cut-off is read once and the same value is used for every kind.
            DateTime since = Container.LastSync;
            // Each assignment replaces the container's existing list, default or earlier. A kind
            // without a service or Manager gets a new empty list, never null.
            Container.Users = Fill(SyncService_User, since);
            Container.Params = Fill(SyncService_Param, since);
            Container.Dictionaries = Fill(SyncService_Dictionary, since);
            Container.CategoryGroups = Fill(SyncService_CategoryGroup, since);
            Container.SubCategories = Fill(SyncService_SubCategory, since);
            Container.ContractorGroups = Fill(SyncService_ContractorGroup, since);
            Container.Contractors = Fill(SyncService_Contractor, since);
            Container.Currencies = Fill(SyncService_Currency, since);
            Container.Accounts = Fill(SyncService_Account, since);
            Container.Markers = Fill(SyncService_Marker, since);
            Container.MarkerElems = Fill(SyncService_MarkerElem, since);
            Container.Wealths = Fill(SyncService_Wealth, since);
            Container.Projects = Fill(SyncService_Project, since);
            Container.TransactionGroups = Fill(SyncService_TransactionGroup, since);
            Container.Transactions = Fill(SyncService_Transaction, since);
            Container.TransactionMarkerElems = Fill(SyncService_LinkMarkerElemTransaction, since);
            Container.Documents = Fill(SyncService_Document, since);
            Container.Goals = Fill(SyncService_Goal, since);
            Container.GoalPayments = Fill(SyncService_GoalPayment, since);
            Container.Budgets = Fill(SyncService_Budget, since);
            Container.BudgetElems = Fill(SyncService_BudgetElem, since);
            Container.TaskCycles = Fill(SyncService_TaskCycle, since);
            Container.Tasks = Fill(SyncService_Task, since);
            // Reached only if every Fill returns. If a Manager throws, Status keeps its earlier
            // value, which is NotExecuted for a container made by CreateContainer.
            Container.Status = SyncStatus.Ok;
        }

        /// <summary>
        /// Writes the container's records to the local stores, parents before children: users,
        /// settings and dictionaries, categories, contractors, currencies, accounts, tags, assets,
        /// projects, transactions with their links and documents, goals, budgets, tasks.
        /// </summary>
        public void RunSyncMobile()
        {
            // Without a container, nothing is written and no error is raised.
            if (Container == null)
            {
                return;
            }

            // The order is fixed. For example, TransactionGroups and Transactions come before
            // TransactionMarkerElems, whose records hold IdTransaction. Moving a kind ahead of the
            // kinds it refers to would write child records before their parents.
            Apply(SyncService_User, Container.Users);
            Apply(SyncService_Param, Container.Params);
            Apply(SyncService_Dictionary, Container.Dictionaries);
            Apply(SyncService_CategoryGroup, Container.CategoryGroups);
            Apply(SyncService_SubCategory, Container.SubCategories);
            Apply(SyncService_ContractorGroup, Container.ContractorGroups);
            Apply(SyncService_Contractor, Container.Contractors);
            Apply(SyncService_Currency, Container.Currencies);
            Apply(SyncService_Account, Container.Accounts);
            Apply(SyncService_Marker, Container.Markers);
            Apply(SyncService_MarkerElem, Container.MarkerElems);
            Apply(SyncService_Wealth, Container.Wealths);
            Apply(SyncService_Project, Container.Projects);
            Apply(SyncService_TransactionGroup, Container.TransactionGroups);
            Apply(SyncService_Transaction, Container.Transactions);
            Apply(SyncService_LinkMarkerElemTransaction, Container.TransactionMarkerElems);
            Apply(SyncService_Document, Container.Documents);
            Apply(SyncService_Goal, Container.Goals);
            Apply(SyncService_GoalPayment, Container.GoalPayments);
            Apply(SyncService_Budget, Container.Budgets);
            Apply(SyncService_BudgetElem, Container.BudgetElems);
            Apply(SyncService_TaskCycle, Container.TaskCycles);
            Apply(SyncService_Task, Container.Tasks);
        }

        /// <summary>
        /// The null-conditional chain turns a null service, a null Manager or a null result from
        /// Manager.Fill into a new empty list. The named service types reach this method through
        /// their SyncServiceBase base class.
        /// </summary>
        private static List<T> Fill<T>(SyncServiceBase<T> service, DateTime since) where T : BaseItem
        {
            return service?.Manager?.Fill(since) ?? new List<T>();
        }

        /// <summary>
        /// Skips a null service, a null Manager, a null list and an empty list. As a result,
        /// SynchToDb is called only with at least one record.
        /// </summary>
        private static void Apply<T>(SyncServiceBase<T> service, IList<T> list) where T : BaseItem
        {
            if (service?.Manager == null || list == null || list.Count == 0)
            {
                return;
            }

            service.Manager.SynchToDb(list);
        }
    }
}
