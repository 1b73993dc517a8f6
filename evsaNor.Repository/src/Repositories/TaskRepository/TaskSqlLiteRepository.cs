/*
 * Persists tasks in SQLite and maps them to and from the TaskDb sync type. The CRUD methods run
 * inside Task.Run and return tasks, and the add and read methods take the shared static lock.
 * Deleting a task first deletes the transaction it points to, when that id is set and not empty.
 * When a task id changes, UpdateChildren passes the ZAD_ID_TRANSAKCJA column of the Transaction
 * table to UpdateChildrenTable.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Sync.Types.LANDAVIKDb;

namespace evsaNor.Repository.Repositories.TaskRepository
{
    public class TaskSqlLiteRepository : SQLiteSynchBaseRepository<TaskDb, TaskEntity>, ITaskRepository
    {


        public TaskSqlLiteRepository()
            : base()
        { }

        /// <summary>
        /// Inserts on the thread pool under the shared lock. The returned task completes with the
        /// task's Id after the insert.
        /// </summary>
        public Task<Guid> AddEntity(TaskEntity task)
        {
            return Task.Run(() =>
            {
                try
                {
                    lock (SQLiteBaseRepository._dbLock)
                    {
                        this.AddEntityBase<TaskEntity>(task);
                        return task.Id;
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "TaskSqlLiteRepository", "AddEntity", "");
                    // Logged and rethrown inside the delegate, so the returned task faults.
                    throw ex;
                }
            });
        }

        public Task DeleteEntity(Guid idTask)
        {

            return Task.Run(() =>
                {
                    try
                    {
                        // The task is read first because its TransactionId is needed before the
                        // row is removed. When the task is not found, the code goes straight to
                        // the task delete.
                        TaskEntity taskEntity = this.GetEntityByIdBase<TaskEntity>(idTask);
                        if (taskEntity != null)
                        {
                            if (taskEntity.TransactionId != null)
                            {
                        // Both null and Guid.Empty mean no linked transaction. For example, a task
                        // whose TransactionId is Guid.Empty deletes only itself.
                        if (taskEntity.TransactionId.Value != Guid.Empty )
                        { 
                                // The linked transaction is removed before the task itself.
                                this.DeleteEntiyBase<TransactionEntity>(taskEntity.TransactionId.Value);
                            }
                        }
                        }
                        this.DeleteEntiyBase<TaskEntity>(idTask);


                    }
                    catch (Exception ex)
                    {
                        LogManager.LogError(ex, "TaskSqlLiteRepository", "DeleteEntity", "");
                        throw ex;
                    }
                });
        }

        public Task<List<TaskEntity>> GetEntities()
        {
            return Task.Run<List<TaskEntity>>(() =>
            {
                try
                {
                    lock (SQLiteBaseRepository._dbLock)
                    {
                        return this.GetEntityList<TaskEntity>();
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "TaskSqlLiteRepository", "GetEntities", "");
                    throw ex;
                }
            });
        }

        public Task<TaskEntity> GetEntityById(Guid idTask)
        {
            return Task.Run<TaskEntity>(() =>
            {
                try
                {
                    lock (SQLiteBaseRepository._dbLock)
                    {
                        // Returns the result of GetEntityByIdBase for this id unchanged.
                        return this.GetEntityByIdBase<TaskEntity>(idTask);
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "TaskSqlLiteRepository", "GetEntityById", "");
                    throw ex;
                }
            });
        }


        public Task UpdateEntity(TaskEntity task)
        {
            return Task.Run(() =>
                {
                    try
                    {
                        this.UpdateEntityBase<TaskEntity>(task);
                    }
                    catch (Exception ex)
                    {
                        // Update errors are passed on without being logged.
                        throw ex;
                    }
                });
        }



        /// <summary>
        /// TransactionId and CycleId are copied as stored, with no family-database key lookup.
        /// </summary>
        protected override TaskEntity ToMobileConvert(TaskDb recSynch)
        {
            TaskEntity taskEntity = base.ToMobileConvert(recSynch);
            taskEntity.Title = recSynch.Title;
            taskEntity.Type = recSynch.Type;
            taskEntity.TransactionId = recSynch.TransactionId;
            taskEntity.CycleId = recSynch.CycleId;
            taskEntity.Date = recSynch.Date;
            taskEntity.Status = recSynch.Status;
            taskEntity.Description = recSynch.Description;
            taskEntity.Generate = recSynch.Generate;
            taskEntity.InstanceNr = recSynch.InstanceNr;
            taskEntity.DateReminder = recSynch.DateReminder;
            taskEntity.DateReminderDelayed = recSynch.DateReminderDelayed;
            taskEntity.Markers = recSynch.Markers;

            return taskEntity;
        }

        /// <summary>
        /// Mirrors ToMobileConvert. Keep both field lists in step so every field survives a round
        /// trip through sync.
        /// </summary>
        protected override TaskDb ToSynchConvert(TaskEntity recMobile)
        {
            TaskDb taskDb = base.ToSynchConvert(recMobile);
            taskDb.Title = recMobile.Title;
            taskDb.Type = recMobile.Type;
            taskDb.TransactionId = recMobile.TransactionId;
            taskDb.CycleId = recMobile.CycleId;
            taskDb.Date = recMobile.Date;
            taskDb.Status = recMobile.Status;
            taskDb.Description = recMobile.Description;
            taskDb.Generate = recMobile.Generate;
            taskDb.InstanceNr = recMobile.InstanceNr;
            taskDb.DateReminder = recMobile.DateReminder;
            taskDb.DateReminderDelayed = recMobile.DateReminderDelayed;
            taskDb.Markers = recMobile.Markers;

            return taskDb;

        }


        /// <summary>
        /// Passes the Transaction table and its ZAD_ID_TRANSAKCJA column to UpdateChildrenTable, so
        /// references move from idOld to idNew.
        /// </summary>
        protected override void UpdateChildren(Guid idOld, Guid idNew)
        {
            UpdateChildrenTable("Transaction", "ZAD_ID_TRANSAKCJA", idOld, idNew);
        }
    }



}
