/*
 * Carries the data of one synchronization run. Header fields hold the family database, device
 * name, cut-off time and SyncStatus, and one list holds each record kind.
 * OrderedSyncService.CreateContainer fills the header. FillContainer overwrites every list and
 * sets Status. RunSyncMobile reads the lists in its parent-first order.
 */
using System;
using System.Collections.Generic;
using evsaNor.Sync.Types.LANDAVIKDb;

namespace evsaNor.Sync.Types
{
    /// <summary>
    /// The synchronization payload of one family database: a header and one list per record kind.
    /// The lists hold the records changed since LastSync (sent) or to be applied (received).
    /// </summary>
    public class SyncObjectContainer
    {
        /// <summary>
        /// CreateContainer copies familyDbId here. The container FillContainer creates when none
        /// exists leaves this field at its default.
        /// </summary>
        public Guid FAMILY_DB { get; set; }
        public string FamilyDbName { get; set; }
        public string DeviceName { get; set; }
        /// <summary>
        /// Passed as the cut-off to every Manager.Fill. It is DateTime.MinValue in a container
        /// FillContainer creates for itself.
        /// </summary>
        public DateTime LastSync { get; set; }
        /// <summary>
        /// Defaults to NotExecuted, the enum's zero value, when never set.
        /// </summary>
        public SyncStatus Status { get; set; }

        /// <summary>
        /// Every list starts empty rather than null, so a kind that was never filled yields zero
        /// records. A list set to null explicitly is skipped by Apply.
        /// </summary>
        public List<UserDb> Users { get; set; } = new List<UserDb>();
        public List<ParamDb> Params { get; set; } = new List<ParamDb>();
        public List<Dictionary> Dictionaries { get; set; } = new List<Dictionary>();
        public List<CategoryGroup> CategoryGroups { get; set; } = new List<CategoryGroup>();
        public List<SubCategory> SubCategories { get; set; } = new List<SubCategory>();
        public List<ContractorGroup> ContractorGroups { get; set; } = new List<ContractorGroup>();
        public List<Contractor> Contractors { get; set; } = new List<Contractor>();
        public List<CurrencyDb> Currencies { get; set; } = new List<CurrencyDb>();
        public List<Account> Accounts { get; set; } = new List<Account>();
        public List<Marker> Markers { get; set; } = new List<Marker>();
        public List<MarkerElem> MarkerElems { get; set; } = new List<MarkerElem>();
        public List<Wealth> Wealths { get; set; } = new List<Wealth>();
        public List<Project> Projects { get; set; } = new List<Project>();
        public List<TransactionGroup> TransactionGroups { get; set; } = new List<TransactionGroup>();
        public List<Transaction> Transactions { get; set; } = new List<Transaction>();
        public List<TransactionMarkerElem> TransactionMarkerElems { get; set; } = new List<TransactionMarkerElem>();
        public List<Document> Documents { get; set; } = new List<Document>();
        public List<Goal> Goals { get; set; } = new List<Goal>();
        public List<GoalPayment> GoalPayments { get; set; } = new List<GoalPayment>();
        public List<Budget> Budgets { get; set; } = new List<Budget>();
        public List<BudgetElem> BudgetElems { get; set; } = new List<BudgetElem>();
        public List<TaskCycle> TaskCycles { get; set; } = new List<TaskCycle>();
        public List<TaskDb> Tasks { get; set; } = new List<TaskDb>();
    }
}
