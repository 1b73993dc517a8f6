/*
 * Stores task recurrence definitions in SQLite and maps them field by field to and from the
 * TaskCycle sync type. Each CRUD method wraps its work in Task.Run and returns a task, so an
 * exception appears when the caller awaits that task rather than at the call. Add and the two
 * reads take the shared static database lock, while delete and update call the base helpers
 * directly. Failures are logged and rethrown, except in update, which rethrows without logging.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Sync.Types.LANDAVIKDb;

namespace evsaNor.Repository.Repositories.TaskRepository
{
    public class TaskCycleSqlLiteRepository : SQLiteSynchBaseRepository<TaskCycle, TaskCycleEntity>
    {


        public TaskCycleSqlLiteRepository()
            : base()
        { }

        /// <summary>
        /// Runs the insert on the thread pool. The returned task completes with the entity's Id as
        /// it stands after AddEntityBase returns.
        /// </summary>
        public Task<Guid> AddEntity(TaskCycleEntity taskCycle)
        {
            return Task.Run(() =>
            {
                try
                {
                    // Taking the lock inside the background delegate means the pool thread, not
                    // the caller, waits for the database.
                    lock (SQLiteBaseRepository._dbLock)
                    {
                        this.AddEntityBase<TaskCycleEntity>(taskCycle);
                        return taskCycle.Id;
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "TaskCycleSqlLiteRepository", "AddEntity", "");
                    // The rethrown exception faults the returned task instead of escaping to the
                    // caller synchronously.
                    throw ex;
                }
            });
        }

        public Task DeleteEntity(Guid idTaskCycle)
        {
            return Task.Run(() =>
            {
                try
                {
                    this.DeleteEntiyBase<TaskCycleEntity>(idTaskCycle);
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "TaskCycleSqlLiteRepository", "DeleteEntity", "");
                    throw ex;
                }
            });
        }

        /// <summary>
        /// Reads the list under the lock, so it is taken while no other locked operation runs.
        /// </summary>
        public Task<List<TaskCycleEntity>> GetEntities()
        {
            return Task.Run<List<TaskCycleEntity>>(() =>
            {
                try
                {
                    lock (SQLiteBaseRepository._dbLock)
                    {
                        return this.GetEntityList<TaskCycleEntity>();
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "TaskCycleSqlLiteRepository", "GetEntities", "");
                    throw ex;
                }
            });
        }

        public Task<TaskCycleEntity> GetEntityById(Guid idTaskCycle)
        {
            return Task.Run<TaskCycleEntity>(() =>
            {
                try
                {
                    lock (SQLiteBaseRepository._dbLock)
                    {
                        // Returns the result of GetEntityByIdBase for this id unchanged.
                        return this.GetEntityByIdBase<TaskCycleEntity>(idTaskCycle);
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "TaskCycleSqlLiteRepository", "GetEntityById", "");
                    throw ex;
                }
            });
        }

        public Task UpdateEntity(TaskCycleEntity taskCycle)
        {
            return Task.Run(() =>
                {
                    try
                    {
                        this.UpdateEntityBase<TaskCycleEntity>(taskCycle);
                    }
                    catch (Exception ex)
                    {
                        // Update errors are passed on without being logged.
                        throw ex;
                    }
                });
        }

        /// <summary>
        /// Copies every recurrence field after the base conversion. None of these fields needs a
        /// foreign-key lookup.
        /// </summary>
        protected override TaskCycleEntity ToMobileConvert(TaskCycle recSynch)
        {
            TaskCycleEntity taskCycleEntity = base.ToMobileConvert(recSynch);
            taskCycleEntity.Type = recSynch.Type;
            taskCycleEntity.DateStart = recSynch.DateStart;
            taskCycleEntity.DateEnd = recSynch.DateEnd;
            taskCycleEntity.Count = recSynch.Count;
            taskCycleEntity.Kind = recSynch.Kind;
            taskCycleEntity.WhatHowMuch = recSynch.WhatHowMuch;
            taskCycleEntity.DaysOfTheWeek = recSynch.DaysOfTheWeek;
            taskCycleEntity.DayOfTheMonth = recSynch.DayOfTheMonth;
            taskCycleEntity.DayNumberOfTheMonth = recSynch.DayNumberOfTheMonth;
            taskCycleEntity.DayInMonth = recSynch.DayInMonth;
            taskCycleEntity.MonthOfTheYear = recSynch.MonthOfTheYear;
            taskCycleEntity.Exceptions = recSynch.Exceptions;
            return taskCycleEntity;
        }

        /// <summary>
        /// Mirrors ToMobileConvert field for field. A field added in one direction has to be added
        /// in the other, or it will not survive a round trip through sync.
        /// </summary>
        protected override TaskCycle ToSynchConvert(TaskCycleEntity recMobile)
        {
            TaskCycle taskCycle = base.ToSynchConvert(recMobile);
            taskCycle.Type = recMobile.Type;
            taskCycle.DateStart = recMobile.DateStart;
            taskCycle.DateEnd = recMobile.DateEnd;
            taskCycle.Count = recMobile.Count;
            taskCycle.Kind = recMobile.Kind;
            taskCycle.WhatHowMuch = recMobile.WhatHowMuch;
            taskCycle.DaysOfTheWeek = recMobile.DaysOfTheWeek;
            taskCycle.DayOfTheMonth = recMobile.DayOfTheMonth;
            taskCycle.DayNumberOfTheMonth = recMobile.DayNumberOfTheMonth;
            taskCycle.DayInMonth = recMobile.DayInMonth;
            taskCycle.MonthOfTheYear = recMobile.MonthOfTheYear;
            taskCycle.Exceptions = recMobile.Exceptions;
            return taskCycle;
        }
    }
}
