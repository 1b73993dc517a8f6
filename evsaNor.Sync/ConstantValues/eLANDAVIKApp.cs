namespace evsaNor.Sync.ConstantValues
{
    /// <summary>
    /// Application a registration or activation mail is for.
    /// </summary>
    public enum eLANDAVIKApp
    {
        AFinance = 1,
    }
}
