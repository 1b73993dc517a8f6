/*
 * Maps one row of the Majatek table for sqlite-net, holding a name, a description, an active flag
 * and a decimal value. New instances receive a fresh Guid key and the unsaved state. The copy
 * constructor clones all mapped properties, Id included, so both objects describe the same row.
 */
using SQLite;
using evsaNor.Repository.Types;
using System;

namespace evsaNor.Repository.Entities
{
	///<summary>
	/// Wealth repository entity
	///</summary>
	[Table("Majatek")]
	public class WealthEntity : INamedEntity
	{
		public WealthEntity()
		{
			Id = Guid.NewGuid();
			this.ObjectState = ObjectStateEnum.unsaved;
		}
		
		public WealthEntity(WealthEntity other)
		{
			this.Id = other.Id;
			this.Created = other.Created;
			this.Updated = other.Updated;
			this.CreatedBy = other.CreatedBy;
			this.UpdatedBy = other.UpdatedBy;
			this.Active = other.Active;
			this.Description = other.Description;
			this.Name = other.Name;
			this.Value = other.Value;
			this.ObjectState = other.ObjectState;
			this.FamilyDb = other.FamilyDb;
		}

		[PrimaryKey]
		[Column("ID_MAJATEK")]
		public Guid Id { get; set; }

		[Column("MAJ_AKTYWNY")]
		[Indexed("IX_Majatek_MAJ_AKTYWNY", 0)]
		public byte Active { get; set; }

		[Column("MAJ_OPIS")]
		[MaxLength(2000)]
		public string Description { get; set; }

		/// <summary>
		/// MaxLength 200 sets the declared column size only, because SQLite does not enforce it.
		/// </summary>
		[Column("MAJ_NAZWA")]
		[MaxLength(200)]
		[Indexed("IX_Majatek_MAJ_NAZWA", 0)]
		public string Name { get; set; }

		[Column("MAJ_WARTOSC")]
		public decimal Value { get; set; }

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
		/// Mapped under its property name, because no Column attribute is given.
		/// </summary>
		[Indexed("IX_Majatek_RECORD_DELETED", 0)]
		public ObjectStateEnum ObjectState { get; set; }

		[Column("FAMILY_DB")]
		[Indexed("IX_Majatek_FAMILY_DB", 0)]
		public Guid FamilyDb { get; set; }
	}
}
