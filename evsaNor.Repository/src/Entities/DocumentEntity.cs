/*
 * Maps one row of the Dokument table: an integer type, an optional link to a transaction, a name
 * with a separate extension, a date, free-text remarks and the shared audit and state columns. The
 * class implements the auditable interface rather than a named one and has no Active property. A
 * new document gets a fresh Guid and the unsaved state, and the copy constructor duplicates all
 * thirteen properties.
 */
using System;
using SQLite;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Types;

namespace evsaNor.Repository.Entities
{
    /// <summary>
    /// The Table attribute binds the class to Dokument, and DK_DATA and DK_ID_TRANSAKCJA are
    /// indexed for lookups by date or transaction.
    /// </summary>
    [Table( "Dokument" )]
    public class DocumentEntity : IAuditableBaseEntity
    {

        /// <summary>
        /// The constructor generates the Guid key, so a document is identifiable before it is
        /// stored.
        /// </summary>
        [PrimaryKey]
        [Column( "ID_DOKUMENT" )]
        public Guid Id { get; set; }

        // N'DK_Typ int, 
        [Column( "DK_TYP" )]
        public int Type { get; set; }

        // N'DK_ID_Transakcja uniqueidentifier, 
        [Column( "DK_ID_TRANSAKCJA" )]
        [Indexed( "iDK_ID_TRANSAKCJA_Dokument", 0 )]
        public Guid? TransactionId { get; set; }

        // N'DK_Nazwa nvarchar(250), 
        [Column( "DK_NAZWA" )]
        [MaxLength( 250 )]
        public string Name { get; set; }

        // N'DK_Ext nvarchar(100), 
        [Column( "DK_EXT" )]
        [MaxLength( 100 )]
        public string Ext { get; set; }

        // N'DK_Data datetime, 
        [Column( "DK_DATA" )]
        [Indexed( "IX_Dokument_DK_DATA", 0 )]
        public DateTime Date { get; set; }

        // N'DK_Uwagi text, (1
        [Column( "DK_UWAGI" )]
        public string Comment { get; set; }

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
        [Indexed( "IX_Dokument_RECORD_DELETED", 0 )]
        public ObjectStateEnum ObjectState { get; set; }

        [Column( "FAMILY_DB" )]
        [Indexed( "IX_Dokument_FAMILY_DB", 0 )]
        public Guid FamilyDb { get; set; }

        #endregion

        /// <summary>
        /// Type stays 0, TransactionId null and Date at DateTime.MinValue until a caller sets them,
        /// so a document made here has no transaction link.
        /// </summary>
        public DocumentEntity()
        {
            this.Id = Guid.NewGuid();
            ObjectState = ObjectStateEnum.unsaved;
        }

        /// <summary>
        /// Copies every property, Id included, so the copy keeps the source's primary key.
        /// </summary>
        public DocumentEntity( DocumentEntity other )
        {
            this.Id = other.Id;
            this.Type = other.Type;
            // TransactionId is nullable, so a missing link stays null in the copy.
            this.TransactionId = other.TransactionId;
            this.Name = other.Name;
            this.Ext = other.Ext;
            this.Date = other.Date;
            this.Comment = other.Comment;
            this.Created = other.Created;
            this.Updated = other.Updated;
            this.CreatedBy = other.CreatedBy;
            this.UpdatedBy = other.UpdatedBy;
            this.ObjectState = other.ObjectState;
            this.FamilyDb = other.FamilyDb;
        }
    }
}
