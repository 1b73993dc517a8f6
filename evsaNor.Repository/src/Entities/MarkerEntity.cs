/*
 * Maps one row of the Znacznik table: a name, a second name in NameWys, an active flag, Income and
 * Expense flags each with an optional update timestamp, and the shared audit and state columns. A
 * new marker gets a fresh Guid, the unsaved state and all three flags set to 1. The copy
 * constructor duplicates all fourteen properties.
 */
using System;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Types;
using SQLite;

namespace evsaNor.Repository.Entities
{
    /// <summary>
    /// The Table attribute binds the class to Znacznik, whose Name and Active columns are indexed.
    /// </summary>
    [Table( "Znacznik" )]
    public class MarkerEntity : INamedEntity
    {
        /// <summary>
        /// The constructor assigns the Guid key, so each marker has its id before insert.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        [Column( "ID_ZNACZNIK" )]
        public Guid Id { get; set; }

        // N'ZN_Nazwa nvarchar(50), 
        [Column( "ZN_NAZWA" )]
        [MaxLength( 50 )]
        [Indexed( "IX_Znacznik_ZN_NAZWA", 0 )]
        public string Name { get; set; }

        // N'ZN_Nazwa_Wys nvarchar(50), 
        [Column( "ZN_NAZWA_WYS" )]
        [MaxLength( 50 )]
        public string NameWys { get; set; }

        // N'ZN_Aktywny smallint, (1
        [Column( "ZN_AKTYWNY" )]
        [Indexed( "IX_Znacznik_ZN_AKTYWNY", 0 )]
        public byte Active { get; set; }

        // N'ZN_INCOME tinyint
        [Column( "ZN_INCOME" )]
        public byte Income { get; set; }

        // N'ZN_EXPENSE tinyint
        [Column( "ZN_EXPENSE" )]
        public byte Expense { get; set; }

        // N'ZN_INCOME_UPDATE datetime2
        [Column( "ZN_INCOME_UPDATE" )]
        public DateTime? IncomeUpdate { get; set; }

        // N'ZN_EXPENSE_UPDATE datetime2
        [Column( "ZN_EXPENSE_UPDATE" )]
        public DateTime? ExpenseUpdate { get; set; }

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
        [Indexed( "IX_Znacznik_RECORD_DELETED", 0 )]
        public ObjectStateEnum ObjectState { get; set; }

        /// <summary>
        /// FamilyDb has an index of its own, separate from the name and active indexes.
        /// </summary>
        [Column( "FAMILY_DB" )]
        [Indexed( "IX_Znacznik_FAMILY_DB", 0 )]
        public Guid FamilyDb { get; set; }

        #endregion

        /// <summary>
        /// Active, Income and Expense all start at 1, while IncomeUpdate and ExpenseUpdate start
        /// null.
        /// </summary>
        public MarkerEntity() : base()
        {
            Id = Guid.NewGuid();
            ObjectState = ObjectStateEnum.unsaved;
            Active = 1;
            Income = 1;
            Expense = 1;
        }

        /// <summary>
        /// Copies every property, Id included, so the copy keeps the source's key and state.
        /// </summary>
        public MarkerEntity( MarkerEntity other ) : base()
        {
            this.Id = other.Id;
            this.Created = other.Created;
            this.Updated = other.Updated;
            this.CreatedBy = other.CreatedBy;
            this.UpdatedBy = other.UpdatedBy;
            this.Name = other.Name;
            this.NameWys = other.NameWys;
            this.Active = other.Active;
            this.ObjectState = other.ObjectState;
            this.FamilyDb = other.FamilyDb;
            this.Income = other.Income;
            // Both update timestamps are nullable and copied as they are, so a null timestamp
            // stays null in the copy.
            this.IncomeUpdate = other.IncomeUpdate;
            this.Expense = other.Expense;
            this.ExpenseUpdate = other.ExpenseUpdate;
        }
    }
}
