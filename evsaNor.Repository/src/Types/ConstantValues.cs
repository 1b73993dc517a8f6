using System;

namespace evsaNor.Repository.Types
{
    /// <summary>
    /// Fixed values the code names as ConstantValues.X: the ids of the built-in account groups
    /// (as seeded from evsaNor.Sync.Types.LANDAVIKDb.AccountGroup.InitData) and the operation
    /// kinds of the reports.
    /// </summary>
    public static class ConstantValues
    {
        /// <summary>
        /// The cash group ("Gotówka").
        /// </summary>
        public static readonly Guid idKontoGrupaGotowka = new Guid("9c1f0a10-5d3b-4c6e-9a01-000000000001");

        /// <summary>
        /// The bank-accounts group ("Rachunki bankowe").
        /// </summary>
        public static readonly Guid idKontoGrupaRachunkiBankowe = new Guid("9c1f0a10-5d3b-4c6e-9a01-000000000002");

        /// <summary>
        /// Same numbers as evsaNor.Sync.ConstantValues.OperationType (TransactionEntity.Operation).
        /// </summary>
        public enum OperationType
        {
            Income = (int)evsaNor.Sync.ConstantValues.OperationType.Income,
            Expense = (int)evsaNor.Sync.ConstantValues.OperationType.Expense,
        }
    }
}
