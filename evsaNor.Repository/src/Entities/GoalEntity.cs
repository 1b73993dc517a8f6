/*
 * Maps one row of the CelOszczedzania table: a name, a start date, an optional target date, three
 * decimal amounts (Amount, AmountMonth and AmountPostponed), a description, an active flag and the
 * shared audit and state columns. A new goal receives a fresh Guid and the unsaved state. The copy
 * constructor duplicates all fifteen properties, Id included.
 */
using System;
using SQLite;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Types;

namespace evsaNor.Repository.Entities
{
    /// <summary>
    /// The Table attribute binds the class to CelOszczedzania, and only the name, the state and
    /// FamilyDb are indexed.
    /// </summary>
    [Table( "CelOszczedzania" )]
    public class GoalEntity : INamedEntity
    {
        /// <summary>
        /// The constructor assigns the Guid key on the client rather than leaving it to the
        /// database.
        /// </summary>
        [PrimaryKey]
        [Column( "ID_CEL_OSZCZEDZANIA" )]
        public Guid Id { get; set; }

        // N'CEL_Nazwa nvarchar(250), 
        [Column( "CEL_NAZWA" )]
        [MaxLength( 250 )]
        [Indexed( "IX_CelOszczedzania_CEL_NAZWA", 0 )]
        public string Name { get; set; }

        // N'CEL_Data_Rozp datetime, 
        [Column( "CEL_DATA_ROZP" )]
        public DateTime DateStart { get; set; }

        // N'CEL_Data datetime, 
        [Column( "CEL_DATA" )]
        public DateTime? Date { get; set; }

        // N'CEL_Kwota numeric(18, 2), 
        [Column( "CEL_KWOTA" )]
        public decimal Amount { get; set; }

        // N'CEL_Kwota_Miesiac numeric(18, 2), 
        [Column( "CEL_KWOTA_MIESIAC" )]
        public decimal AmountMonth { get; set; }

        // N'CEL_Odlozone numeric(18, 2), 
        [Column( "CEL_ODLOZONE" )]
        public decimal AmountPostponed { get; set; }

        // N'CEL_Opis nvarchar(4000), (1
        [Column( "CEL_OPIS" )]
        [MaxLength( 4000 )]
        public string Description { get; set; }

        // N'CEL_Aktywny smallint, 
        [Column( "CEL_AKTYWNY" )]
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
        [Indexed( "IX_CelOszczedzania_RECORD_DELETED", 0 )]
        public ObjectStateEnum ObjectState { get; set; }

        /// <summary>
        /// FamilyDb has its own index, so filtering goals by it can use that index.
        /// </summary>
        [Column( "FAMILY_DB" )]
        [Indexed( "IX_CelOszczedzania_FAMILY_DB", 0 )]
        public Guid FamilyDb { get; set; }

        #endregion

        /// <summary>
        /// Active is not set here, so a new goal starts at 0, DateStart starts at DateTime.MinValue
        /// and all three amounts start at zero.
        /// </summary>
        public GoalEntity()
        {
            Id = Guid.NewGuid();
            ObjectState = ObjectStateEnum.unsaved;
        }

        /// <summary>
        /// Copies all properties one by one, so the copy keeps the source's Id and ObjectState.
        /// </summary>
        public GoalEntity( GoalEntity other )
        {
            Id = other.Id;
            Name = other.Name;
            DateStart = other.DateStart;
            // Date is nullable, so a goal with no target date keeps null in the copy.
            Date = other.Date;
            Amount = other.Amount;
            AmountMonth = other.AmountMonth;
            AmountPostponed = other.AmountPostponed;
            Description = other.Description;
            Active = other.Active;
            Created = other.Created;
            Updated = other.Updated;
            CreatedBy = other.CreatedBy;
            UpdatedBy = other.UpdatedBy;
            ObjectState = other.ObjectState;
            FamilyDb = other.FamilyDb;
        }
    }
}
