/*
 * Wire form of a task or reminder. CycleId and TransactionId are bare nullable Guids, not
 * ForeignKeyInfo links, so they carry no name to match by. Markers is a single string, and
 * InstanceNr is an integer kept beside the reminder dates.
 */
using System;
using evsaNor.Sync.Types;

namespace evsaNor.Sync.Types.LANDAVIKDb
{
    /// <summary>Task or reminder (twin of TaskEntity).</summary>
    public class TaskDb : BaseItem
    {
        public Guid? CycleId { get; set; }
        public Guid? TransactionId { get; set; }
        public DateTime Date { get; set; }
        public DateTime? DateReminder { get; set; }
        public DateTime? DateReminderDelayed { get; set; }
        public string Description { get; set; }
        public string Title { get; set; }
        public string Markers { get; set; }
        public byte Generate { get; set; }
        public byte Status { get; set; }
        public byte Type { get; set; }
        public int InstanceNr { get; set; }
    }
}
