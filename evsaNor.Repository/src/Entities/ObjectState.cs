using evsaNor.Repository.Types;

namespace evsaNor.Repository.Entities
{
    /// <summary>
    /// ObjectState.Deleted as some callers write it: the stored ObjectStateEnum value, so it
    /// compares with entity ObjectState fields and casts to the number kept in the tables.
    /// </summary>
    public static class ObjectState
    {
        public const ObjectStateEnum Deleted = ObjectStateEnum.deleted;
    }
}
