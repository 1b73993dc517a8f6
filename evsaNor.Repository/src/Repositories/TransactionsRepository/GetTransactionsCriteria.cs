/*
 * Holds query criteria for transactions. Each nullable id names one related record to narrow the
 * search, alongside a date range and a TransactionFilterInfo of further conditions.
 */
using evsaNor.Repository.Types;
using System;

namespace evsaNor.Repository.Repositories.TransactionsRepository
{
    public class GetTransactionsCriteria
    {
        public Guid? AccountId { get; set; }
        public Guid? SubCategoryId { get; set; }
        public Guid? CategoryId { get; set; }
        public Guid? ContractorId { get; set; }
        public Guid? ProjectId { get; set; }
        public Guid? WealthId { get; set; }
        public TransactionFilterInfo FilterInfo { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
    }
}
