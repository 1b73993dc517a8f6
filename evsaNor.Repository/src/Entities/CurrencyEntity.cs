/*
 * Maps one row of the Waluta table: NameLong maps to WAL_NAZWA, Name to WAL_KOD, and the row also
 * holds an exchange rate with an optional rate date, a language id, a sort order and the shared
 * audit and state columns. The parameterless constructor sets a fresh Guid, the unsaved state and
 * Active 1. The five-argument constructor builds on it to create a record with fixed audit stamps.
 * The copy constructor duplicates a currency's stored columns.
 */
using System;
using SQLite;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Types;

namespace evsaNor.Repository.Entities
{
    /// <summary>
    /// The Table attribute binds the class to Waluta, and every Column attribute gives the stored
    /// name that queries must use.
    /// </summary>
    [Table( "Waluta" )]
    public class CurrencyEntity : INamedEntity
    {
        [PrimaryKey]
        [Column( "ID_WALUTA" )]
        public Guid Id { get; set; }

        // N'WAL_Nazwa nvarchar(200), 
        [Column( "WAL_NAZWA" )]
        [MaxLength( 200 )]
        [Indexed( "IX_Waluta_WAL_NAZWA", 0 )]
        public string NameLong { get; set; }

        // N'WAL_Kod nvarchar(20), 
        [Column( "WAL_KOD" )]
        [MaxLength( 20 )]
        public string Name { get; set; }

        // N'WAL_Kurs numeric(18, 5), 
        [Column( "WAL_KURS" )]
        public decimal ExchangeRate { get; set; }

        // N'WAL_Kurs_Data datetime, 
        [Column( "WAL_KURS_DATA" )]
        public DateTime? ExchangeRateDate { get; set; }

        // N'WAL_LangID nvarchar(10), 
        [Column( "WAL_LANGID" )]
        [MaxLength( 10 )]
        public string LangId { get; set; }

        // N'WAL_LP int, 
        [Column( "WAL_LP" )]
        public int Order { get; set; }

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
        [Indexed( "IX_Waluta_RECORD_DELETED", 0 )]
        public ObjectStateEnum ObjectState { get; set; }

        [Column( "FAMILY_DB" )]
        [Indexed( "IX_Waluta_FAMILY_DB", 0 )]
        public Guid FamilyDb { get; set; }

        /// <summary>
        /// Ignore keeps Active out of the table, so its value is never stored and holds whatever
        /// the constructor or a caller set.
        /// </summary>
        [Ignore]
        public byte Active { get; set; }

        #endregion

        public CurrencyEntity() : base()
        {
            this.Id = System.Guid.NewGuid();
            this.ObjectState = ObjectStateEnum.unsaved;
            this.Active = 1;
        }

        /// <summary>
        /// Copies all thirteen mapped columns, Id included, so the copy keeps the source's primary
        /// key and ObjectState.
        /// </summary>
        public CurrencyEntity( CurrencyEntity other ) : base()
        {
            this.Id = other.Id;
            this.Created = other.Created;
            this.Updated = other.Updated;
            this.CreatedBy = other.CreatedBy;
            this.UpdatedBy = other.UpdatedBy;
            this.NameLong = other.NameLong;
            this.Name = other.Name;
            this.ExchangeRate = other.ExchangeRate;
            this.ExchangeRateDate = other.ExchangeRateDate;
            this.LangId = other.LangId;
            this.Order = other.Order;
            this.ObjectState = other.ObjectState;
            this.FamilyDb = other.FamilyDb;
        }

        /// <summary>
        /// Chains to this() first, so the record gets a new Guid and Active 1 before the given
        /// order, names, language id and family are applied. ExchangeRate stays 0 and
        /// ExchangeRateDate stays null until they are set elsewhere.
        /// </summary>
        public CurrencyEntity( int order, string nameLong, string name, 
            string langId, Guid familyDb ) : this()
        {
            this.Order = order;
            this.NameLong = nameLong;
            this.Name = name;
            this.LangId = langId;
            this.FamilyDb = familyDb;
            // Repeats the unsaved state that this() already set, so the record is treated as not
            // yet stored.
            this.ObjectState = ObjectStateEnum.unsaved;
            // Both timestamps are the same fixed constant rather than the current time, so every
            // record built this way carries identical audit values whenever it is made.
            this.Created = new DateTime( 2000, 1, 1 );
            this.CreatedBy = "System";
            this.Updated = new DateTime( 2000, 1, 1 );
            this.UpdatedBy = "System";
        }
    }
}
