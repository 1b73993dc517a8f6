/*
 * Polled job state: Status reuses the TPL TaskStatus values, ErrCode and ErrMessage describe a
 * failure, and the three Progress fields carry the job's progress as plain integers.
 */
using System.Threading.Tasks;
using evsaNor.Sync.ConstantValues;

namespace evsaNor.Sync.Types
{
    /// <summary>
    /// State of a long-running server job (api/jobs/{id}).
    /// </summary>
    public class JobQueueContext
    {
        public TaskStatus Status { get; set; }
        public string ErrMessage { get; set; }
        public LANDAVIKApplicationError ErrCode { get; set; }
        public int ProgressValue { get; set; }
        public int ProgressMin { get; set; }
        public int ProgressMax { get; set; }
    }
}
