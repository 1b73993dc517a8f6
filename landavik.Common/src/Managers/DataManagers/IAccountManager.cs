/*
 * Declares the account data manager by joining the account repository, CRUD over AccountEntity and
 * the Account/AccountEntity model mapping into one contract. It adds switching the dictionary
 * language between two language codes, changing the primary currency without arguments, and a
 * yes/no check for transactions on one account id.
 */
using System;
using landavik.Common.Models;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.AccountRepository;
using evsaNor.Repository.Repositories.Base;

namespace landavik.Common.Managers.DataManagers
{
    public interface IAccountManager : IAccountRepository, ICRUDRepository<AccountEntity>, ISqlDataManager<Account, AccountEntity>
    {
        void ChangeDictionaryLanguage(string fromLang, string toLang);
        void ChangePrimaryCurrency();

        /// <summary>
        /// Проверка есть ли транзакции по указанному счету
        /// </summary>
        /// <param name="id">Идентификатор счета</param>
        /// <returns></returns>
        bool HasAccountTransaction(Guid id);
    }
}
