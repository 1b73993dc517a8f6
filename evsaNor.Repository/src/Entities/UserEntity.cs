/*
 * Maps one row of the Uzytkownik table for sqlite-net. The parameterless constructor assigns a new
 * Guid key and the unsaved state. The copy constructor clones every mapped property, key included.
 * Name maps to the indexed column UZ_LOGIN, and Active is indexed as well, so lookups by either
 * column avoid a full scan.
 */
using SQLite;
using evsaNor.Repository.Types;
using System;

namespace evsaNor.Repository.Entities
{
	///<summary>
	/// User repository entity
	///</summary>
	[Table("Uzytkownik")]
	public class UserEntity : INamedEntity
	{
		public UserEntity()
		{
			Id = Guid.NewGuid();
			ObjectState = ObjectStateEnum.unsaved;
		}
		
		/// <summary>
		/// A property added to the class must be copied here too, or copies will lose it.
		/// </summary>
		public UserEntity(UserEntity other)
		{
			this.Id = other.Id;
			this.Created = other.Created;
			this.Updated = other.Updated;
			this.CreatedBy = other.CreatedBy;
			this.UpdatedBy = other.UpdatedBy;
			this.Name = other.Name;
			this.FirstName = other.FirstName;
			this.SurName = other.SurName;
			this.Starting = other.Starting;
			this.Active = other.Active;
			this.License = other.License;
			this.Internal = other.Internal;
			this.Email = other.Email;
			this.Description = other.Description;
			this.ObjectState = other.ObjectState;
			this.FamilyDb = other.FamilyDb;
		}

		[PrimaryKey]
		[Column("ID_UZYTKOWNIK")]
		public Guid Id { get; set;}
		
		[Column("UZ_LOGIN")]
		[MaxLength(100)]
		[Indexed("IX_Uzytkownik_UZ_LOGIN", 0)]
		public string Name { get; set;}

		[Column("UZ_IMIE")]
		[MaxLength(50)]
		public string FirstName { get; set;}

		[Column("UZ_NAZWISKO")]
		[MaxLength(100)]
		public string SurName { get; set;}

		/// <summary>
		/// sqlite-net stores the three bool columns as the integers 0 or 1, while Active is kept as
		/// a byte.
		/// </summary>
		[Column("UZ_STARTOWY")]
		public bool Starting { get; set; }

		[Column("UZ_AKTYWNY")]
		[Indexed("IX_Uzytkownik_UZ_AKTYWNY", 0)]
		public byte Active { get; set;}

		[Column("UZ_LICENCJA")]
		public bool License { get; set;}

		[Column("UZ_WEW")]
		public bool Internal { get; set;}

		[Column("UZ_EMAIL")]
		[MaxLength(100)]
		public string Email { get; set;}

		[Column("UZ_UWAGI")]
		[MaxLength(2000)]
		public string Description { get; set;}

		[Column("CREATE_TIME")]
		public DateTime Created { get; set;}

		[Column("UPDATE_TIME")]
		public DateTime Updated { get; set;}

		[Column("CREATE_USER")]
		[MaxLength(100)]
		public string CreatedBy { get; set;}

		[Column("UPDATE_USER")]
		[MaxLength(100)]
		public string UpdatedBy { get; set;}

		/// <summary>
		/// Has no Column attribute, so the column is named after the property.
		/// </summary>
		[Indexed("IX_Uzytkownik_RECORD_DELETED", 0)]
		public ObjectStateEnum ObjectState { get; set; }

		[Column("FAMILY_DB")]
		[Indexed("IX_Uzytkownik_FAMILY_DB", 0)]
		public Guid FamilyDb { get; set; }
	}
}
