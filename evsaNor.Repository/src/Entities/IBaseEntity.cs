/*
 * Defines the members every stored entity shares: a Guid key, a save state from ObjectStateEnum,
 * and a FamilyDb Guid.
 */
using System;

using evsaNor.Repository.Types;

namespace evsaNor.Repository.Entities
{
    public interface IBaseEntity
    {
        Guid Id
        {
            get;
            set;
        }

        ObjectStateEnum ObjectState
        {
            get;
            set;
        }

        Guid FamilyDb
        {
            get;
            set;
        }
    }
}
