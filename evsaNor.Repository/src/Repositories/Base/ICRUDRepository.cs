/*
 * Generic contract shared by the named-entity repositories: list entities, optionally active only;
 * fetch one by Id; add one and get its new Guid; update; delete; and check whether a delete is
 * allowed.
 */
using System.Collections.Generic;
using System;
using evsaNor.Repository.Repositories;
using evsaNor.Repository.Entities;

namespace evsaNor.Repository.Repositories.Base
{
    public interface ICRUDRepository<TEntity> where TEntity : INamedEntity, new()
    {
        List<TEntity> GetEntities(bool activeOnly);

        TEntity GetEntityById(Guid id);

        Guid AddEntity(TEntity entity);

        void UpdateEntity(TEntity entity);

        void DeleteEntity(Guid idEntity);

        bool CanDeleteEntity(Guid id);
    }
}
