namespace evsaNor.Repository.Types
{
    /// <summary>
    /// Tracks whether an entity is new, saved or marked deleted; the values are implicit 0, 1 and
    /// 2.
    /// </summary>
    public enum ObjectStateEnum : int
    {
        unsaved,
        saved,
        deleted
    }
}
