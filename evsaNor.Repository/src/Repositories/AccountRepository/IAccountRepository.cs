/*
 * Account store contract: it keeps the shared CRUD operations and adds filtering by criteria,
 * balance work for one account or for all accounts, and seeding.
 */
using System.Collections.Generic;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;

namespace evsaNor.Repository.Repositories.AccountRepository
{
    public interface IAccountRepository : ICRUDRepository<AccountEntity>
    {
        /// <summary>
        /// Overloads the base GetEntities(bool) with a criteria object.
        /// </summary>
        List<AccountEntity> GetEntities(GetAccountsCriteria criteria);

        void CalculateAccountBalance(AccountEntity account, bool externalTransaction = false, CurrencyEntity primaryCurrencyEntity = null);

        void UpdateAccountBalance(bool externalTransaction = false);

        void SeedData();
    }
}
