/*
 * Numbers the three write kinds: insert 0, update 1, delete 2.
 */
namespace evsaNor.Repository.Repositories.Base
{
    public enum OperationTypeEnum : int
    {
        insert = 0,
        update = 1,
        delete = 2
    }
}
