using evsaNor.Repository.Entities;

namespace landavik.Common.Models
{
    /// <summary>
    /// All three members are settable, so list code can change them after loading.
    /// </summary>
    public interface IF4FTreeViewItem
    {
        TreeLevel Level { get; set; }

        /// <summary>
        /// Флаг может ли объект быть удален из справочника
        /// </summary>
        bool CanDelete { get; set; }

        int ChildrenCount { get; set; }
    }
}
