/*
 * Extends the base entity contract with creation and update timestamps and the names of who
 * created the record and who last updated it.
 */
using System;

namespace evsaNor.Repository.Entities
{
    public interface IAuditableBaseEntity : IBaseEntity
    {
        System.DateTime Created
        {
            get;
            set;
        }

        System.DateTime Updated
        {
            get;
            set;
        }

        string CreatedBy
        {
            get;
            set;
        }

        string UpdatedBy
        {
            get;
            set;
        }
    }
}
