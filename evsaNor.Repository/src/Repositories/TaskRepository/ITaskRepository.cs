/*
 * Task store with its own asynchronous contract: add a task and get its Guid back, or list all
 * tasks.
 */
using evsaNor.Repository.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace evsaNor.Repository.Repositories.TaskRepository
{
    public interface ITaskRepository
    {
        Task<Guid> AddEntity(TaskEntity task);

        Task<List<TaskEntity>> GetEntities();
    }
}
