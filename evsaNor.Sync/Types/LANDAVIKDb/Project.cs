/*
 * Wire form of a project: account, contractor, currency, user and status are all ForeignKeyInfo
 * links, time is held in three doubles (TimePlan, TimeNewPlan, TimeSettled), and Integration is a
 * byte.
 */
using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Project (twin of ProjectEntity).</summary>
    public class Project : NamedBaseItem
    {
        public ForeignKeyInfo AccountInfo { get; set; }
        public ForeignKeyInfo ContractorInfo { get; set; }
        public ForeignKeyInfo CurrencyInfo { get; set; }
        public ForeignKeyInfo UserInfo { get; set; }
        public ForeignKeyInfo StatusInfo { get; set; }
        public string Comments { get; set; }
        public string Description { get; set; }
        public byte Integration { get; set; }
        public double TimePlan { get; set; }
        public double TimeNewPlan { get; set; }
        public double TimeSettled { get; set; }
    }
}
