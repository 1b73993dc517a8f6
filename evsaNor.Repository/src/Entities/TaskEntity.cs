/*
 * Maps one row of the Zadanie table through sqlite-net attributes. New instances get a fresh Guid
 * key and the unsaved state. The copy constructor clones all mapped properties, key included, so
 * it yields a second object for the same row. Indexes on the cycle id, date, status, object state
 * and FamilyDb columns let queries filter on them without a full scan.
 */
using SQLite;
using evsaNor.Repository.Types;
using System;

namespace evsaNor.Repository.Entities
{
	///<summary>
	/// Task repository entity
	///</summary>
	[Table("Zadanie")]
	public class TaskEntity : IAuditableBaseEntity
	{
		public TaskEntity()
		{
			Id = Guid.NewGuid();
			ObjectState = ObjectStateEnum.unsaved;
		}
		
		/// <summary>
		/// Clones field by field. Any new property must be added here, or it will not survive
		/// copying.
		/// </summary>
		public TaskEntity(TaskEntity other)
		{
			this.Id = other.Id;
			this.Title = other.Title;
			this.Type = other.Type;
			this.TransactionId = other.TransactionId;
			this.CycleId = other.CycleId;
			this.Date = other.Date;
			this.Status = other.Status;
			this.Description = other.Description;
			this.Generate = other.Generate;
			this.InstanceNr = other.InstanceNr;
			this.DateReminder = other.DateReminder;
			this.DateReminderDelayed = other.DateReminderDelayed;
			this.Created = other.Created;
			this.Updated = other.Updated;
			this.CreatedBy = other.CreatedBy;
			this.UpdatedBy = other.UpdatedBy;
			this.ObjectState = other.ObjectState;
			this.FamilyDb = other.FamilyDb;
			this.Markers = other.Markers;
		}

		[PrimaryKey]
		[Column("ID_ZADANIE")]
		public Guid Id { get; set; }

		[Column("ZAD_TYTUL")]
		[MaxLength(500)]
		public string Title { get; set;}

		[Column("ZAD_TYP")]
		public byte Type { get; set;}

		/// <summary>
		/// Nullable Guid, stored as NULL when the task has no linked transaction.
		/// </summary>
		[Column("ZAD_ID_TRANSAKCJA")]
		public Guid? TransactionId { get; set;}

		/// <summary>
		/// Also nullable. The named index serves lookups of tasks by this id.
		/// </summary>
		[Column("ZAD_ID_CYKL")]
		[Indexed("iZAD_ID_CYKL_Zadanie", 0)]
		public Guid? CycleId { get; set;}

		[Column("ZAD_DATA")]
		[Indexed("IX_Zadanie_ZAD_DATA", 0)]
		public DateTime Date { get; set;}

		[Column("ZAD_STATUS")]
		[Indexed("IX_Zadanie_ZAD_STATUS", 0)]
		public byte Status { get; set;}

		[Column("ZAD_OPIS")]
		[MaxLength(4000)]
		public string Description { get; set;}

		[Column("ZAD_GENERUJ")]
		public byte Generate { get; set;}

		[Column("ZAD_NR_WYSTAPIENIA")]
		public int InstanceNr { get; set;}

		/// <summary>
		/// Both reminder dates are nullable and are stored as NULL when unset.
		/// </summary>
		[Column("ZAD_DATA_PRZYP")]
		public DateTime? DateReminder { get; set; }

		[Column("ZAD_DATA_PRZYP_ODL")]
		public DateTime? DateReminderDelayed { get; set; }

		[Column("ZAD_ZNACZNIKI")]
		[MaxLength(1000)]
		public string Markers { get; set; }

		[Column("CREATE_TIME")]
		public DateTime Created { get; set; }

		[Column("UPDATE_TIME")]
		public DateTime Updated { get; set; }

		[Column("CREATE_USER")]
		[MaxLength(100)]
		public string CreatedBy { get; set;}

		[Column("UPDATE_USER")]
		[MaxLength(100)]
		public string UpdatedBy { get; set;}
		
		/// <summary>
		/// Has no Column attribute, so the column takes the property name.
		/// </summary>
		[Indexed("IX_Zadanie_RECORD_DELETED", 0)]
		public ObjectStateEnum ObjectState { get; set; }

		[Column("FAMILY_DB")]
		[Indexed("IX_Zadanie_FAMILY_DB", 0)]
		public Guid FamilyDb { get; set; }
	}
}
