/*
 * Pairs a stored entity type with its view model, exposing the async SQLite connection and
 * building models from an entity, by id, or as a list.
 */
using evsaNor.Repository.Entities;
using System;
using System.Collections.Generic;
using evsaNor.Repository.Repositories.Base;
using landavik.Common.Models;
using SQLite;

namespace landavik.Common.Managers.DataManagers
{
    /// <summary>
    /// TEntity must be named and have a parameterless constructor; TModel must be named and
    /// implement IEntityModel, which makes it a tree-view item too.
    /// </summary>
    public interface ISqlDataManager<TModel, TEntity>: ICRUDRepository<TEntity>
        where TModel : INamedEntity, IEntityModel
        where TEntity : INamedEntity, new()
    {
        SQLiteAsyncConnection Connection { get; }
        TModel CreateModelFromEntity(TEntity entity);
        TModel GetModelById(Guid id);
        List<TModel> GetModelEntities(bool activeOnly, Func<TEntity, bool> CheckFilter = null);
    }
}
