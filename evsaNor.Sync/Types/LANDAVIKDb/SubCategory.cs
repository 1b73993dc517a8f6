using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Subcategory (twin of SubCategoryEntity); ParentGroup is its category.</summary>
    public class SubCategory : NamedGroupedBaseItem
    {
        public bool Active { get; set; }
        public string Description { get; set; }
        public int? SubcatColor { get; set; }
    }
}
