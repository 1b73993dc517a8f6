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
        deleted,

        // Other names the code uses for the same stored values: a new entity not saved yet
        // (Added; LocalOnly for seed rows, which the insert turns into saved), a stored and
        // unedited one (Unchanged), a deleted one (Deleted).
        Added = unsaved,
        LocalOnly = unsaved,
        Unchanged = saved,
        Deleted = deleted
    }
}
