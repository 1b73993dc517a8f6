namespace evsaNor.Repository.Entities
{
    /// <summary>
    /// Stored codes of entity fields, for comparisons with the raw int columns.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Values of TransactionEntity.Operation (see evsaNor.Sync.ConstantValues.OperationType).
        /// </summary>
        public static class OperationType
        {
            public const int t_BetweenAccount = (int)evsaNor.Sync.ConstantValues.OperationType.Transfer;
        }
    }
}
