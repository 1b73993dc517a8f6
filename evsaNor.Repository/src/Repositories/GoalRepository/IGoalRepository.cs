using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;

namespace evsaNor.Repository.Repositories.GoalRepository
{
    /// <summary>
    /// Store of saving goals. Its methods are the asynchronous forms of the ICRUDRepository ones,
    /// which they hide (GoalSqlLiteRepository implements those only explicitly).
    /// </summary>
    public interface IGoalRepository : ICRUDRepository<GoalEntity>
    {
        new Task<Guid> AddEntity(GoalEntity goal);

        new Task UpdateEntity(GoalEntity goal);

        new Task DeleteEntity(Guid idGoal);

        new Task<List<GoalEntity>> GetEntities(bool activeOnly = true);

        new Task<GoalEntity> GetEntityById(Guid idGoal);
    }
}
