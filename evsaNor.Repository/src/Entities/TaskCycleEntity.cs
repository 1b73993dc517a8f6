/*
 * Maps one row of the ZadanieCykl table for sqlite-net and holds no logic beyond construction. The
 * parameterless constructor gives a new Guid key and marks the object unsaved. The copy
 * constructor clones every mapped property, Id and ObjectState included, so the copy stands for
 * the same row in the same state.
 */
using SQLite;
using evsaNor.Repository.Types;
using System;

namespace evsaNor.Repository.Entities
{
	///<summary>
	/// Task cycle entity
	///</summary>
	[Table("ZadanieCykl")]
	public class TaskCycleEntity : IAuditableBaseEntity
	{
		public TaskCycleEntity()
		{
			Id = Guid.NewGuid();
			ObjectState = ObjectStateEnum.unsaved;
		}

		/// <summary>
		/// Copies field by field. A property added to the class must be added here too, or copies
		/// will silently lose it.
		/// </summary>
		public TaskCycleEntity(TaskCycleEntity other)
		{
			this.Id = other.Id;
			this.Type = other.Type;
			this.DateStart = other.DateStart;
			this.DateEnd = other.DateEnd;
			this.Count = other.Count;
			this.Kind = other.Kind;
			this.WhatHowMuch = other.WhatHowMuch;
			this.DaysOfTheWeek = other.DaysOfTheWeek;
			this.DayInMonth = other.DayInMonth;
			this.DayNumberOfTheMonth = other.DayNumberOfTheMonth;
			this.DayOfTheMonth = other.DayOfTheMonth;
			this.MonthOfTheYear = other.MonthOfTheYear;
			this.Exceptions = other.Exceptions;
			this.Created = other.Created;
			this.Updated = other.Updated;
			this.CreatedBy = other.CreatedBy;
			this.UpdatedBy = other.UpdatedBy;
			this.ObjectState = other.ObjectState;
			this.FamilyDb = other.FamilyDb;
		}

		[PrimaryKey]
		[Column("ID_ZADANIE_CYKL")]
		public Guid Id { get; set;}

		[Column("ZDC_TYP")]
		public byte Type { get; set; }

		[Column("ZDC_DATA_ROZP")]
		public DateTime DateStart { get; set;}

		/// <summary>
		/// Nullable, so it is stored as NULL and a cycle may be saved with no end date.
		/// </summary>
		[Column("ZDC_DATA_ZAK")]
		public DateTime? DateEnd { get; set; }

		[Column("ZDC_ILOSC")]
		public int Count { get; set; }

		[Column("ZDC_RODZAJ")]
		public byte Kind { get; set;}

		[Column("ZDC_CO_ILE")]
		public byte WhatHowMuch { get; set;}

		[Column("ZDC_DNI_TYGODNIA")]
		public byte DaysOfTheWeek { get; set;}

		[Column("ZDC_DZIEN_MIESIACA")]
		public byte DayOfTheMonth { get; set; }

		[Column("ZDC_NR_DNIA_MIESIACA")]
		public byte DayNumberOfTheMonth { get; set; }

		[Column("ZDC_DZIEN_W_MIESIACU")]
		public byte DayInMonth { get; set;}

		[Column("ZDC_MIESIAC_W_ROKU")]
		public byte MonthOfTheYear { get; set; }

		/// <summary>
		/// Free text limited by MaxLength to 4000, which sqlite-net declares as varchar(4000);
		/// SQLite itself does not enforce the length.
		/// </summary>
		[Column("ZDC_WYJATKI")]
		[MaxLength(4000)]
		public string Exceptions { get; set;}

		[Column("CREATE_TIME")]
		public DateTime Created { get; set; }

		[Column("UPDATE_TIME")]
		public DateTime Updated { get; set; }

		[Column("CREATE_USER")]
		[MaxLength(100)]
		public string CreatedBy { get; set; }

		[Column("UPDATE_USER")]
		[MaxLength(100)]
		public string UpdatedBy { get; set; }

		/// <summary>
		/// Has no Column attribute, so the column takes the property name.
		/// </summary>
		[Indexed("IX_ZadanieCykl_RECORD_DELETED", 0)]
		public ObjectStateEnum ObjectState { get; set; }

		[Column("FAMILY_DB")]
		[Indexed("IX_ZadanieCykl_FAMILY_DB", 0)]
		public Guid FamilyDb { get; set; }
	}
}
