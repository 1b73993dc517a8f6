using System;
using System.IO;
using evsaNor.DataAccess;
using evsaNor.DataAccess.Exceptions;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.AccountGroupRepository;
using evsaNor.Repository.Repositories.AccountRepository;
using evsaNor.Repository.Repositories.CurrencyRepository;
using evsaNor.Repository.Repositories.ParamRepository;
using evsaNor.Repository.Repositories.TransactionsRepository;
using Xunit;

namespace landavik.Tests
{
    /// <summary>The repositories of 006 on a real SQLite file made with Global.Init.</summary>
    public class DataLayerTests
    {
        public DataLayerTests()
        {
            var dir = Path.Combine(Path.GetTempPath(), "landavik-db-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Global.Init(dir);
        }

        static AccountEntity NewAccount(string name, Guid currencyId) => new AccountEntity
        {
            Id = Guid.NewGuid(), Name = name, CurrencyId = currencyId, Active = 1,
            GroupId = new AccountGroupSqlLiteRepository().AddEntity(new AccountGroupEntity { Id = Guid.NewGuid(), Name = "Grupa " + name }),
        };

        [Fact]
        public void AccountBalanceIsHeldLessOwedOfDoneTransactions()
        {
            var currencyId = new CurrencySqlLiteRepository().AddEntity(new CurrencyEntity { Id = Guid.NewGuid(), Name = "PLN" });
            new ParamSqlLiteRepository().SetParamString(eParam.ePrimaryCurrency, "PLN");
            var accounts = new AccountSqlLiteRepository();
            var account = NewAccount("Portfel", currencyId);
            accounts.AddEntity(account);
            var transactions = new TransactionsSqlLiteRepository();
            void Add(decimal? has, decimal? owed, int plan) => transactions.AddTransaction(new TransactionEntity
            {
                Id = Guid.NewGuid(), Date = DateTime.Today, Plan = plan,
                IdAccountHas = has != null ? account.Id : (Guid?)null, AmountHas = has,
                IdAccountOwed = owed != null ? account.Id : (Guid?)null, AmountOwed = owed,
            }, null, null);
            Add(300m, null, 0);
            Add(null, 120m, 0);
            Add(1000m, null, 1); // planned: not counted

            accounts.CalculateAccountBalance(account);

            Assert.Equal(180m, account.Balance);
        }

        [Fact]
        public void SecondAccountWithTheSameNameInTheGroupIsRefused()
        {
            var accounts = new AccountSqlLiteRepository();
            var first = NewAccount("Konto", Guid.NewGuid());
            accounts.AddEntity(first);
            var second = new AccountEntity { Name = " konto ", GroupId = first.GroupId, CurrencyId = first.CurrencyId };

            Assert.Throws<NameAlreadyExistsException>(() => accounts.AddEntity(second));
            Assert.Null(accounts.GetEntityById(second.Id));
        }

        [Fact]
        public void ParameterIsReadBackUnderEachOfItsNames()
        {
            var param = new ParamSqlLiteRepository();
            param.SetParamString(eParam.PDB_ViewToShow, "Accounts");
            param.SetParamBool(eParam.ContractorVisible, true);

            Assert.Equal("Accounts", new ParamSqlLiteRepository().GetParamString(eParam.eStartForm));
            Assert.True(new ParamSqlLiteRepository().GetParamBool(eParam.eContractorVisible));
        }
    }
}
