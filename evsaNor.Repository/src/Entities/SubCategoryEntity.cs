/*
 * Maps one row of the Podkateg table through sqlite-net attributes and adds a lookup of the parent
 * category's name. New instances get a fresh Guid key and the unsaved state. The copy constructor
 * clones every mapped property, Id included, so the copy refers to the same row. CategoryName and
 * GetGroup read a CategoryEntity through Global.landavikConnection by CategoryId.
 */
using SQLite;
using evsaNor.Repository.Types;
using evsaNor.DataAccess;
using System;

namespace evsaNor.Repository.Entities
{
	///<summary>
	/// Category of goods, expenses and incomes repository entity
	///</summary>
	[Table("Podkateg")]
	public class SubCategoryEntity : INamedGroupedEntity
	{
		public SubCategoryEntity()
		{
			Id = Guid.NewGuid();
			this.ObjectState = ObjectStateEnum.unsaved;
		}
		
		/// <summary>
		/// Copies the key as well, so the copy keeps the original's identity instead of getting a
		/// new Guid; a property added to the class must also be added here or copies will drop it.
		/// </summary>
		public SubCategoryEntity(SubCategoryEntity other)
		{
			this.Id = other.Id;
			this.Created = other.Created;
			this.Updated = other.Updated;
			this.CreatedBy = other.CreatedBy;
			this.UpdatedBy = other.UpdatedBy;
			this.Active = other.Active;
			this.Description = other.Description;
			this.Name = other.Name;
			this.CategoryId = other.CategoryId;
			this.SubcatColor = other.SubcatColor;
			this.ObjectState = other.ObjectState;
			this.FamilyDb = other.FamilyDb;
		}
		
		[PrimaryKey]
		[Column("ID_PODKATEG")]
		public Guid Id { get; set;}
		
		[Column("PKT_NAZWA")]
		[MaxLength(100)]
		[Indexed("IX_Podkateg_PKT_NAZWA", 0)]
		public string Name { get; set;}

		[Column("PKT_AKTYWNY")]
		[Indexed("IX_Podkateg_PKT_AKTYWNY", 0)]
		public byte Active { get; set;}

		[Column("PKT_OPIS")]
		[MaxLength(2000)]
		public string Description { get; set;}

		[Column("PKT_ID_KATEG")]
		[Indexed("iPKT_ID_KATEG_Podkateg", 0)]
		public Guid CategoryId { get; set;}

		[Column("PKT_KOLOR")]
		public int? SubcatColor { get; set;}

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
		/// Has no Column attribute, so sqlite-net names the column after the property.
		/// </summary>
		[Indexed("IX_Podkateg_RECORD_DELETED", 0)]
		public ObjectStateEnum ObjectState { get; set; }

		[Column("FAMILY_DB")]
		[Indexed("IX_Podkateg_FAMILY_DB", 0)]
		public Guid FamilyDb { get; set; }

		/// <summary>
		/// Name of the parent category (see GetGroup); not a column.
		/// </summary>
		[Ignore]
		public string CategoryName
		{
			// Runs a database lookup on every read, because nothing is cached.
			get { return GetGroup(); }
		}

		public string GetGroup()
		{
			// Blocks until the async find finishes, and a failure surfaces from Wait as an
			// AggregateException. A missing category gives a null result, which becomes an empty
			// string below.
			var taskCategory = Global.landavikConnection.FindAsync<CategoryEntity>(this.CategoryId);
			taskCategory.Wait();

			return taskCategory.Result?.Name ?? string.Empty;
		}
	}
}
