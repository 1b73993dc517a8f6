// Stand-in for the web API's job queue (stubs/WebApi): long calls answer at once with a JobId
// header; the client polls api/jobs/{id} for a JobQueueContext and fetches api/jobresult/{id}
// (see WebApiManager.PostDataLongTime in landavik.Common).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using evsaNor.Sync.ConstantValues;
using evsaNor.Sync.Types;

namespace WebApi
{
    public class JobQueue
    {
        /// <summary>
        /// A job nobody fetched is dropped after this time.
        /// </summary>
        public static readonly TimeSpan JobLifetime = TimeSpan.FromHours(1);

        private readonly ConcurrentDictionary<Guid, Job> _jobs = new ConcurrentDictionary<Guid, Job>();

        public class Job
        {
            public Guid Id { get; } = Guid.NewGuid();
            public Guid UserId { get; set; }
            public string Name { get; set; }
            public DateTime Created { get; } = DateTime.UtcNow;
            public CancellationTokenSource Cancel { get; } = new CancellationTokenSource();
            public Task<object> Work { get; set; }
            private int _value, _min, _max;

            public void SetProgress(int value, int min, int max)
            {
                _value = value;
                _min = min;
                _max = max;
            }

            /// <summary>
            /// Status as TaskStatus: Running until the work ends, then RanToCompletion, Faulted
            /// (ErrMessage/ErrCode from the error) or Canceled (KillJob).
            /// </summary>
            public JobQueueContext Context()
            {
                var ctx = new JobQueueContext { ProgressValue = _value, ProgressMin = _min, ProgressMax = _max, ErrCode = LANDAVIKApplicationError.NoFailure };
                switch (Work.Status)
                {
                    case TaskStatus.RanToCompletion:
                        ctx.Status = TaskStatus.RanToCompletion;
                        break;
                    case TaskStatus.Canceled:
                        ctx.Status = TaskStatus.Canceled;
                        break;
                    case TaskStatus.Faulted:
                        Exception ex = Work.Exception?.GetBaseException();
                        if (ex is OperationCanceledException)
                        {
                            ctx.Status = TaskStatus.Canceled;
                            break;
                        }

                        ctx.Status = TaskStatus.Faulted;
                        ctx.ErrMessage = ApiException.CleanText(ex?.Message);
                        ctx.ErrCode = ex is ApiException aex ? aex.ErrorCode : LANDAVIKApplicationError.WebApiUndefined;
                        break;
                    default:
                        ctx.Status = TaskStatus.Running;
                        break;
                }

                return ctx;
            }
        }

        /// <summary>
        /// Queues work for a user; the work gets its job (for progress) and a token that KillJob
        /// cancels.
        /// </summary>
        public Job Start(Guid userId, string name, Func<Job, CancellationToken, object> work)
        {
            foreach (var old in _jobs.Values.Where(j => DateTime.UtcNow - j.Created > JobLifetime).ToList())
            {
                _jobs.TryRemove(old.Id, out _);
            }

            var job = new Job { UserId = userId, Name = name };
            job.Work = Task.Run(() =>
            {
                job.Cancel.Token.ThrowIfCancellationRequested();
                return work(job, job.Cancel.Token);
            }, job.Cancel.Token);
            _jobs[job.Id] = job;
            return job;
        }

        /// <summary>
        /// The caller's job, or 404 (unknown id or another user's job).
        /// </summary>
        public Job Get(Guid userId, Guid id)
        {
            if (_jobs.TryGetValue(id, out Job job) && job.UserId == userId)
            {
                return job;
            }

            throw new ApiException(404, "unknown_job", "Nieznane zadanie " + id);
        }

        /// <summary>
        /// api/jobresult/{id}: the finished job's result; fetching it removes the job.
        /// </summary>
        public object TakeResult(Guid userId, Guid id)
        {
            var job = Get(userId, id);
            if (!job.Work.IsCompleted)
            {
                throw ApiException.BadRequest("Zadanie " + id + " jeszcze trwa");
            }

            _jobs.TryRemove(id, out _);
            if (job.Work.Status != TaskStatus.RanToCompletion)
            {
                var ctx = job.Context();
                throw new ApiException(400, ctx.ErrCode.ToString(), ctx.ErrMessage ?? ("Zadanie " + id + " przerwane"));
            }

            return job.Work.Result;
        }

        /// <summary>
        /// api/KillJob/{id}: cancels a running job (a finished one stays as it ended).
        /// </summary>
        public void Kill(Guid userId, Guid id)
        {
            Get(userId, id).Cancel.Cancel();
        }
    }
}
