using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Category (twin of CategoryEntity); ParentGroup names the category type.</summary>
    public class CategoryGroup : NamedGroupedBaseItem
    {
        public bool Active { get; set; }
        public int? CatColor { get; set; }
        public string Description { get; set; }
    }
}
