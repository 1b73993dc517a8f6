namespace evsaNor.Sync.ConstantValues
{
    /// <summary>
    /// Kind of a transaction, stored as TransactionEntity.Operation (TR_OPERACJA). Revenue is
    /// another name for Income.
    /// </summary>
    public enum OperationType
    {
        Income = 1,
        Revenue = Income,
        Expense = 2,
        Transfer = 3,
    }
}
