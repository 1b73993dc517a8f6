namespace evsaNor.Repository.Types
{
    /// <summary>
    /// Authors of records the program writes itself; the name is stored in CreatedBy/UpdatedBy.
    /// </summary>
    public enum SysUserType
    {
        System,
    }
}
