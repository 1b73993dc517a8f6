/*
 * Carries one transaction record for synchronization, built on BaseItem. Links to accounts,
 * category, contractor, project and asset are ForeignKeyInfo values, while the task, group and
 * settled-project links are bare nullable Guids. OrderedSyncService applies these records after
 * TransactionGroups and before TransactionMarkerElems.
 */
using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Income, expense or transfer (twin of TransactionEntity).</summary>
    public class Transaction : BaseItem
    {
        public ForeignKeyInfo AccountPositiveInfo { get; set; }
        public ForeignKeyInfo AccountNegativeInfo { get; set; }
        public ForeignKeyInfo CategoryInfo { get; set; }
        public ForeignKeyInfo ContractorInfo { get; set; }
        public ForeignKeyInfo ProjectInfo { get; set; }
        public ForeignKeyInfo WealthInfo { get; set; }
        /// <summary>
        /// The amounts and currency values are nullable decimals, so a missing value stays distinct
        /// from zero.
        /// </summary>
        public decimal? AmountPositive { get; set; }
        public decimal? AmountNegative { get; set; }
        public decimal? CurrencyPositive { get; set; }
        public decimal? CurrencyNegative { get; set; }
        public string BankContractor { get; set; }
        public string BankInfo { get; set; }
        public string BankTitle { get; set; }
        public string Comments { get; set; }
        public string Places { get; set; }
        public DateTime Date { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public evsaNor.Sync.ConstantValues.OperationType Operation { get; set; }
        public byte Plan { get; set; }
        public int Return { get; set; }
        public int Warranty { get; set; }
        /// <summary>
        /// These three links may be null; unlike the ForeignKeyInfo fields above, they carry only
        /// an id.
        /// </summary>
        public Guid? TaskId { get; set; }
        public Guid? TransactionGroupId { get; set; }
        public Guid? ProjectSettledId { get; set; }
    }
}
