using evsaNor.Sync.ConstantValues;

namespace landavik.Common.Models
{
    /// <summary>
    /// Extends IF4FTreeViewItem, so every entity model also carries a tree level, a delete flag and
    /// a child count.
    /// </summary>
    public interface IEntityModel: IF4FTreeViewItem
    {
        /// <summary>Возвращает путь к объекту. Например: Категория -> Подкатегория -> Саб-подкатегория2</summary>
        string FriendlyName { get; }

        /// <summary>
        /// Read-only here.
        /// </summary>
        bool IsActive { get; }
    }
}
