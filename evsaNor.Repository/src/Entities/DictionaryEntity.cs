/*
 * Maps one entry of the Slownik table. Each entry belongs to a group through GroupId and carries a
 * sort order, a default flag, a value in Name, a short name, optional fore and back colour
 * integers, a description, an active flag and the shared audit and state columns. GetGroup returns
 * GroupId as text. A new entry gets a fresh Guid and the unsaved state, and the copy constructor
 * duplicates every property.
 */
using System;
using SQLite;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Types;

namespace evsaNor.Repository.Entities
{
    /// <summary>
    /// The Table attribute binds the class to Slownik, and the column names in the Column
    /// attributes are what the stored schema uses.
    /// </summary>
    [Table( "Slownik" )]
    public class DictionaryEntity : INamedGroupedEntity
    {
        /// <summary>
        /// The constructor assigns this Guid key, not the database, so an entry has its id before
        /// insert.
        /// </summary>
        [PrimaryKey]
        [Column( "ID_SLOWNIK" )]
        public Guid Id { get; set; }

        // N'SL_ID_TYP uniqueidentifier, 
        [Column( "SL_ID_TYP" )]
        [Indexed( "iSL_ID_TYP_Slownik", 0 )]
        public Guid GroupId { get; set; }

        // N'SL_LP int, 
        [Column( "SL_LP" )]
        [Indexed( "IX_Slownik_SL_LP", 0 )]
        public int Order { get; set; }

        // N'SL_Domyslna smallint, 
        [Column( "SL_DOMYSLNA" )]
        public byte DefaultVal { get; set; }

        // N'SL_Wartosc varchar(255), 
        [Column( "SL_WARTOSC" )]
        [MaxLength( 255 )]
        [Indexed( "IX_Slownik_SL_WARTOSC", 0 )]
        public string Name { get; set; }

        // N'SL_Skrot nvarchar(50), 
        [Column( "SL_SKROT" )]
        [MaxLength( 50 )]
        public string ShortName { get; set; }

        // N'SL_ForeColor int, 
        [Column( "SL_FORECOLOR" )]
        public int? ForeColor { get; set; }

        // N'SL_BackColor int, 
        [Column( "SL_BACKCOLOR" )]
        public int? BackColor { get; set; }

        // N'SL_Uwagi nvarchar(2000), 
        [Column( "SL_UWAGI" )]
        [MaxLength( 2000 )]
        public string Description { get; set; }

        // N'SL_Aktywny smallint, (1
        [Column( "SL_AKTYWNY" )]
        [Indexed( "IX_Slownik_SL_AKTYWNY", 0 )]
        public byte Active { get; set; }

        #region BaseEntity

        // N'Create_Time datetime, 
        [Column( "CREATE_TIME" )]
        public DateTime Created { get; set; }

        // N'Update_Time datetime, 
        [Column( "UPDATE_TIME" )]
        public DateTime Updated { get; set; }

        // N'Create_User nvarchar(100), 
        [Column( "CREATE_USER" )]
        [MaxLength( 100 )]
        public string CreatedBy { get; set; }

        // N'Update_User nvarchar(100), 
        [Column( "UPDATE_USER" )]
        [MaxLength( 100 )]
        public string UpdatedBy { get; set; }

        // N'Record_Deleted smallint, (1
        [Indexed( "IX_Slownik_RECORD_DELETED", 0 )]
        public ObjectStateEnum ObjectState { get; set; }

        /// <summary>
        /// FamilyDb gets its own index, separate from the GroupId and Order indexes above.
        /// </summary>
        [Column( "FAMILY_DB" )]
        [Indexed( "IX_Slownik_FAMILY_DB", 0 )]
        public Guid FamilyDb { get; set; }

        #endregion

        /// <summary>
        /// Leaves Order, DefaultVal and Active at 0 and both colours null, so a new entry stays
        /// inactive until Active is set.
        /// </summary>
        public DictionaryEntity() : base()
        {
            Id = Guid.NewGuid();
            ObjectState = ObjectStateEnum.unsaved;
        }

        /// <summary>
        /// Converts GroupId with the default Guid format of hyphenated hex digits, so two entries
        /// of the same group yield equal strings.
        /// </summary>
        public string GetGroup()
        {
            return GroupId.ToString();
        }

        /// <summary>
        /// Copies all sixteen properties, Id included, so the copy keeps the source's key. The
        /// nullable colours are copied as they are, null included.
        /// </summary>
        public DictionaryEntity( DictionaryEntity other ) : base()
        {
            this.Id = other.Id;
            this.GroupId = other.GroupId;
            this.Name = other.Name;
            this.ShortName = other.ShortName;
            this.Description = other.Description;
            this.ForeColor = other.ForeColor;
            this.BackColor = other.BackColor;
            this.Order = other.Order;
            this.DefaultVal = other.DefaultVal;
            this.Active = other.Active;
            this.Created = other.Created;
            this.Updated = other.Updated;
            this.CreatedBy = other.CreatedBy;
            this.UpdatedBy = other.UpdatedBy;
            this.ObjectState = other.ObjectState;
            this.FamilyDb = other.FamilyDb;
        }
    }
}
