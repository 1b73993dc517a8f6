/*
 * Checks two repository rules against a real SQLite database. Each test instance gets its own
 * temporary folder, which is passed to Global.Init before any repository is created. One test
 * expects a second account to be refused with NameAlreadyExistsException, and nothing stored, when
 * its name differs from an existing account in the same group only by case and surrounding spaces.
 * The other expects a budget to be deletable until a budget line refers to it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using evsaNor.DataAccess;
using evsaNor.DataAccess.Exceptions;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.AccountGroupRepository;
using evsaNor.Repository.Repositories.AccountRepository;
using evsaNor.Repository.Repositories.BudgetRepository;
using Xunit;

namespace landavik.Tests
{
    /// <summary>The repositories of evsaNor.Repository on a real SQLite file made with Global.Init.</summary>
    public class DataLayerTests
    {
        public DataLayerTests()
        {
            // xUnit creates a new class instance for every test, so the new Guid in the folder
            // name gives every test a database file of its own.
            var dir = Path.Combine(Path.GetTempPath(), "landavik-db-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Global.Init(dir);
        }

        /// <summary>
        /// Each account built here also gets a new group of its own, added through the group
        /// repository. The entity therefore already carries a GroupId that exists in the database.
        /// </summary>
        static AccountEntity NewAccount(string name, Guid currencyId) => new AccountEntity
        {
            Id = Guid.NewGuid(), Name = name, CurrencyId = currencyId, Active = 1,
            GroupId = new AccountGroupSqlLiteRepository().AddEntity(new AccountGroupEntity { Id = Guid.NewGuid(), Name = "Grupa " + name }),
        };

        [Fact]
        public void SecondAccountWithTheSameNameInTheGroupIsRefused()
        {
            var accounts = new AccountSqlLiteRepository();
            var first = NewAccount("Konto", Guid.NewGuid());
            accounts.AddEntity(first);
            // The same group and currency as the first account, with a name that differs only in
            // case and the spaces around it. The Id is left at the entity's default.
            var second = new AccountEntity { Name = " konto ", GroupId = first.GroupId, CurrencyId = first.CurrencyId };

            Assert.Throws<NameAlreadyExistsException>(() => accounts.AddEntity(second));
            // The refused account must not have been written under its Id.
            Assert.Null(accounts.GetEntityById(second.Id));
        }

        [Fact]
        public async Task BudgetWithALineCannotBeDeleted()
        {
            var budgets = new BudgetSqlLiteRepository();
            var budget = new BudgetEntity { Id = Guid.NewGuid(), Year = 2026, Month = 12 };
            await budgets.AddEntity(budget);
            // A budget with no lines may be deleted. The same question is asked again below, after
            // one line refers to the budget.
            Assert.True(budgets.CanDeleteEntity(budget.Id));

            await new BudgetElemSqlLiteRepository().AddEntity(new BudgetElemEntity { Id = Guid.NewGuid(), BudgetId = budget.Id, Limit = 500m });
            Assert.False(budgets.CanDeleteEntity(budget.Id));
        }
    }
}
