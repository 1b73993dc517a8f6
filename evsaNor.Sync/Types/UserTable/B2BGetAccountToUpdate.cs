namespace evsaNor.Sync.Types.UserTable
{
    /// <summary>
    /// The logged-in user's account as api/GetUser returns it.
    /// </summary>
    public class B2BGetAccountToUpdate
    {
        /// <summary>
        /// The account is marked for deletion; logging in is refused.
        /// </summary>
        public bool DeleteRequest { get; set; }
    }
}
