/*
 * Adds a name and a byte Active flag to auditable entities; ICRUDRepository accepts only types
 * meeting this contract.
 */
using evsaNor.Repository.Entities;

namespace evsaNor.Repository.Entities
{
    public interface INamedEntity : IAuditableBaseEntity, IBaseEntity
    {
        string Name
        {
            get;
            set;
        }

        byte Active
        {
            get;
            set;
        }
    }
}
