/*
 * Maps one row of the CelWplata table that ties an amount on a date to a goal id and an account
 * id, with remarks and the shared audit and state columns. Both ids are indexed, so lookups by
 * either can use an index. A new payment gets a fresh Guid and the unsaved state, and the copy
 * constructor duplicates all twelve properties.
 */
using System;
using SQLite;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Types;

namespace evsaNor.Repository.Entities
{
    /// <summary>
    /// The Table attribute binds the class to CelWplata, and each Column attribute sets the stored
    /// column name.
    /// </summary>
    [Table( "CelWplata" )]
    public class GoalPaymentEntity : IAuditableBaseEntity
    {
        /// <summary>
        /// The constructor assigns this Guid key, so a payment has its id before insert.
        /// </summary>
        [PrimaryKey]
        [Column( "ID_CEL_WPLATA" )]
        public Guid Id { get; set; }

        // N'CWP_ID_CEL uniqueidentifier, 
        [Column( "CWP_ID_CEL" )]
        [Indexed( "iCWP_ID_CEL_CelWplata", 0 )]
        public Guid GoalId { get; set; }

        // N'CWP_ID_KONTO uniqueidentifier, 
        [Column( "CWP_ID_KONTO" )]
        [Indexed( "iCWP_ID_KONTO_CelWplata", 0 )]
        public Guid AccountId { get; set; }

        // N'CWP_Data datetime, 
        [Column( "CWP_DATA" )]
        public DateTime Date { get; set; }

        // N'CWP_Kwota numeric(18, 2), 
        [Column( "CWP_KWOTA" )]
        public decimal Amount { get; set; }

        // N'CWP_Uwagi nvarchar(2000), 
        [Column( "CWP_UWAGI" )]
        [MaxLength( 2000 )]
        public string Comments { get; set; }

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
        [Indexed( "IX_CelWplata_RECORD_DELETED", 0 )]
        public ObjectStateEnum ObjectState { get; set; }

        [Column( "FAMILY_DB" )]
        [Indexed( "IX_CelWplata_FAMILY_DB", 0 )]
        public Guid FamilyDb { get; set; }

        #endregion

        /// <summary>
        /// Leaves GoalId, AccountId, Date and Amount at their defaults for the caller to fill.
        /// </summary>
        public GoalPaymentEntity()
        {
            this.Id = Guid.NewGuid();
            ObjectState = ObjectStateEnum.unsaved;
        }

        /// <summary>
        /// Copies every property, Id included, so the copy carries the same primary key and state
        /// as the source.
        /// </summary>
        public GoalPaymentEntity( GoalPaymentEntity other )
        {
            this.Id = other.Id;
            this.GoalId = other.GoalId;
            this.AccountId = other.AccountId;
            this.Date = other.Date;
            // Amount is a decimal, so the copy holds exactly the same value.
            this.Amount = other.Amount;
            this.Comments = other.Comments;
            this.Created = other.Created;
            this.Updated = other.Updated;
            this.CreatedBy = other.CreatedBy;
            this.UpdatedBy = other.UpdatedBy;
            this.ObjectState = other.ObjectState;
            this.FamilyDb = other.FamilyDb;
        }
    }
}
