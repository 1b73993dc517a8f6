/*
 * Named, auditable entities that also report a group key through GetGroup.
 */
namespace evsaNor.Repository.Entities
{
    public interface INamedGroupedEntity : INamedEntity, IAuditableBaseEntity, IBaseEntity
    {
        string GetGroup();
    }
}
