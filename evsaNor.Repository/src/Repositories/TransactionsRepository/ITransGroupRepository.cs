namespace evsaNor.Repository.Repositories.TransactionsRepository
{
    /// <summary>
    /// Store of transaction groups; they are only synchronized, so it adds no members.
    /// </summary>
    public interface ITransGroupRepository
    {
    }
}
