using System;
using System.Collections.Generic;
using landavik.Common.Models;
using landavik.Common.Tools;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.TransactionsRepository;
using evsaNor.Sync.ConstantValues;

namespace landavik.Common.Managers.DataManagers
{
    /// <summary>
    /// Extends only the transactions repository, not the generic CRUD or model mapping contracts.
    /// </summary>
    public interface ITransactionManager : ITransactionsRepository
    {
        /// <summary>
        /// Returns ready Transaction models built from view flags, the primary currency code and
        /// criteria.
        /// </summary>
        List<Transaction> GetTransactionsByView(bool contractorVisible, bool planVisible, 
            string primaryCurrencyCode, int tsize, int tsort, GetTransactionsCriteria criteria);

        /// <summary>
        /// The bFirst flag selects which year is returned.
        /// </summary>
        int GetTransYear(bool bFirst);

        /// <summary>
        /// Найти предлагаемый счет для соотв операции
        /// </summary>
        /// <param name="oper"></param>
        Guid? FindSuggestedAccountId(OperationType oper);

        /// <summary>
        /// Получить данные по сумме транзакций за период (доход, расход, прибыль)
        /// </summary>
        /// <param name="period"></param>
        /// <returns>ar[0] - доход, ar[1] - расход, ar[2]  - профит</returns>
        decimal[] GetSum(PeriodData period);

        /// <summary>
        /// Таблица не содержит транзакций - пуста ?
        /// </summary>
        /// <returns></returns>
        bool IsEmptyTable();
    }
}
