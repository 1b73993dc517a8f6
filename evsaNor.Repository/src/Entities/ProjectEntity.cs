/*
 * Maps one row of the Projekt table: a name, non-nullable status and currency ids, and optional
 * account, contractor and user ids. It also holds three time values as doubles, an integration
 * flag, a description, remarks and the shared audit and state columns. Every id column is indexed,
 * and Active lives only in memory. A new project gets a fresh Guid and the unsaved state, and the
 * copy constructor copies all nineteen stored properties.
 */
using System;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Types;
using SQLite;

namespace evsaNor.Repository.Entities
{
    /// <summary>
    /// The Table attribute binds the class to Projekt, and each Column attribute gives the stored
    /// column name.
    /// </summary>
    [Table( "Projekt" )]
    public class ProjectEntity : INamedEntity
    {
        /// <summary>
        /// The constructor creates this Guid key, so a project is identifiable before it is saved.
        /// </summary>
        [PrimaryKey]
        [Column( "ID_PROJEKT" )]
        public Guid Id { get; set; }

        // N'PR_Nazwa nvarchar(100), 
        [Column( "PR_NAZWA" )]
        [MaxLength( 100 )]
        [Indexed( "IX_Projekt_PR_NAZWA", 0 )]
        public string Name { get; set; }

        // N'PR_ID_Status uniqueidentifier, 
        [Column( "PR_ID_STATUS" )]
        [Indexed( "iPR_ID_STATUS_Projekt", 0 )]
        public Guid StatusId { get; set; }

        // N'PR_ID_Waluta uniqueidentifier, 
        [Column( "PR_ID_WALUTA" )]
        [Indexed( "iPR_ID_WALUTA_Projekt", 0 )]
        public Guid CurrencyId { get; set; }

        // N'PR_ID_Konto uniqueidentifier, 
        [Column( "PR_ID_KONTO" )]
        [Indexed( "iPR_ID_KONTO_Projekt", 0 )]
        public Guid? AccountId { get; set; }

        // N'PR_ID_Kontrahent uniqueidentifier, 
        [Column( "PR_ID_KONTRAHENT" )]
        [Indexed( "iPR_ID_KONTRAHENT_Projekt", 0 )]
        public Guid? ContractorId { get; set; }

        // N'PR_ID_Uzytkownik uniqueidentifier, 
        [Column( "PR_ID_UZYTKOWNIK" )]
        [Indexed( "iPR_ID_UZYTKOWNIK_Projekt", 0 )]
        public Guid? UserId { get; set; }

        // N'PR_Czas_Plan numeric(18, 0), 
        [Column( "PR_CZAS_PLAN" )]
        public double TimePlan { get; set; }

        // N'PR_Czas_NEW_Plan numeric(18, 0), 
        [Column( "PR_CZAS_NEW_PLAN" )]
        public double TimeNewPlan { get; set; }

        // N'PR_Czas_Rozlicz numeric(18, 0), 
        [Column( "PR_CZAS_ROZLICZ" )]
        public double TimeSettled { get; set; }

        // N'PR_Integracja smallint, 
        [Column( "PR_INTEGRACJA" )]
        public byte Integration { get; set; }

        // N'PR_Opis nvarchar(2000), 
        [Column( "PR_OPIS" )]
        [MaxLength( 2000 )]
        public string Description { get; set; }

        // N'PR_Uwagi nvarchar(2000), 
        [Column( "PR_UWAGI" )]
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
        [Indexed( "IX_Projekt_RECORD_DELETED", 0 )]
        public ObjectStateEnum ObjectState { get; set; }

        /// <summary>
        /// FamilyDb is indexed like the id columns above, so filtering by it can use an index.
        /// </summary>
        [Column( "FAMILY_DB" )]
        [Indexed( "IX_Projekt_FAMILY_DB", 0 )]
        public Guid FamilyDb { get; set; }

        /// <summary>
        /// Ignore keeps Active out of the table, and neither constructor sets it, so it stays 0
        /// unless a caller assigns it.
        /// </summary>
        [Ignore]
        public byte Active { get; set; }

        #endregion

        /// <summary>
        /// Leaves the status and currency ids at their defaults, the three optional ids null and
        /// the time values at 0, for callers to fill.
        /// </summary>
        public ProjectEntity() : base()
        {
            Id = Guid.NewGuid();
            ObjectState = ObjectStateEnum.unsaved;
        }

        /// <summary>
        /// Copies the stored properties one by one, Id included, so the copy keeps the source's
        /// primary key and ObjectState.
        /// </summary>
        public ProjectEntity( ProjectEntity other ) : base()
        {
            this.Id = other.Id;
            this.Description = other.Description;
            this.Comments = other.Comments;
            this.Name = other.Name;
            this.StatusId = other.StatusId;
            this.CurrencyId = other.CurrencyId;
            // The account, contractor and user ids are nullable, so a missing link stays null in
            // the copy.
            this.AccountId = other.AccountId;
            this.ContractorId = other.ContractorId;
            this.UserId = other.UserId;
            this.TimePlan = other.TimePlan;
            this.TimeNewPlan = other.TimeNewPlan;
            this.TimeSettled = other.TimeSettled;
            this.Integration = other.Integration;
            this.Created = other.Created;
            this.Updated = other.Updated;
            this.CreatedBy = other.CreatedBy;
            this.UpdatedBy = other.UpdatedBy;
            this.ObjectState = other.ObjectState;
            this.FamilyDb = other.FamilyDb;
        }
    }
}
