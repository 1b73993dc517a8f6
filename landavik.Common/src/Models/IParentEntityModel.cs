using evsaNor.Repository.Entities;


namespace landavik.Common.Models
{
    /// <summary>
    /// FriendlyName and IsActive repeat IEntityModel by name without extending it, so a type must
    /// implement them for each interface.
    /// </summary>
    public interface IParentEntityModel
    {
        /// <summary>Возвращает путь к объекту. Например: Категория -> Подкатегория -> Саб-подкатегория2</summary>
        string FriendlyName { get; }

        bool IsActive { get; }
        /// <summary>
        /// Unlike the other members, this one is settable.
        /// </summary>
        bool IsExpanded { get; set; }
    }
}
