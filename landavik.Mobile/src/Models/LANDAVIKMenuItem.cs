namespace landavik.Mobile.Models
{
    /// <summary>
    /// A menu entry keyed by a MenuItemType, where a set ParentId places it under another entry.
    /// </summary>
    public class LANDAVIKMenuItem
    {
        public MenuItemType Id { get; set; }

        public string ImageName { get; set; }
        public string Name { get; set; }

        public MenuItemType? ParentId { get; set; }
    }
}
