namespace landavik.Mobile.Models
{
    /// <summary>
    /// Identifies a menu entry and the page it opens (MainPage.NavigateFromMenu).
    /// </summary>
    public enum MenuItemType
    {
        Home,
        Accounts,
        Summary,
        Reports,
        Sync,
        SyncComp,
        SyncCloud,
        More,
        SubCategories,
        Contractors,
        Markers,
        Settings,
        About,
        Login,
        Logout
    }
}
