/*
 * Exposes the transaction marker element SQLite repository as a manager type; its only addition is
 * a parameterless constructor that calls the base constructor.
 */
using landavik.Common.Models;
using landavik.Common.Tools;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.TransactionsRepository;

namespace landavik.Common.Managers.DataManagers
{
    public class TransactionMarkerElemManager : TransactionsMarkElemSqlLiteRepository
    {
        public TransactionMarkerElemManager() : base() { }
    }
}
