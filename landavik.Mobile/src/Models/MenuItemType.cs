namespace landavik.Mobile.Models
{
    /// <summary>
    /// Identifies a menu entry and the page it opens (MainPage.NavigateFromMenu). The first value
    /// is the one MainPage starts with, so it is a menu group, not a page.
    /// </summary>
    public enum MenuItemType
    {
        More,
        Home,
        Accounts,
        Summary,
        Reports,
        Sync,
        SyncComp,
        SyncCloud,
        SubCategories,
        Contractors,
        Markers,
        Settings,
        About,
        Login,
        Logout
    }
}
