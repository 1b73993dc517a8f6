/*
 * Maps one row of the SQLite table Konto through sqlite-net attributes, including audit columns,
 * an object-state flag and a FamilyDb owner key. New instances get a fresh Guid, the unsaved state
 * and a few defaults. The copy constructor clones every property, Id included, so the copy carries
 * the same primary key as its source. GetGroup resolves GroupId against the KontoGrupa table
 * through the global async connection and blocks the calling thread until that lookup ends.
 */
using evsaNor.Repository.Types;
using SQLite;
using System;
using Newtonsoft.Json;

namespace evsaNor.Repository.Entities
{
    /// <summary>
    /// Every Indexed attribute in this class has its own index name, so each indexed column gets a
    /// single-column index and none are composite. MaxLength only shapes the declared column type,
    /// because SQLite itself does not enforce text length.
    /// </summary>
    [Table("Konto")]
    public class AccountEntity : INamedGroupedEntity
    {
        //ID_KONTO
        [PrimaryKey, Column("ID_KONTO")]
        public Guid Id { get; set; }

        //KNT_ID_GRUPA
        [Column("KNT_ID_GRUPA"), Indexed("iKNT_ID_GRUPA_Konto", 0)]
        public Guid GroupId { get; set; }

        //KNT_NAZWA
        [MaxLength(50), Column("KNT_NAZWA"), Indexed("IX_Konto_KNT_NAZWA", 0)]
        public string Name { get; set; }

        //KNT_DATA_ZAL
        [Column("KNT_DATA_ZAL")]
        public DateTime DateOfCreation { get; set; }

        //KNT_ID_WALUTA
        [Column("KNT_ID_WALUTA"), Indexed("iKNT_ID_WALUTA_Konto", 0)]
        public Guid CurrencyId { get; set; }

        //KNT_ID_KONTRAHENT
        [Column("KNT_ID_KONTRAHENT"), Indexed("iKNT_ID_KONTRAHENT_Konto", 0)]
        public Guid? ContractorId { get; set; }

        //KNT_ID_UZYTKOWNIK
        [Column("KNT_ID_UZYTKOWNIK"), Indexed("iKNT_ID_UZYTKOWNIK_Konto", 0)]
        public Guid? UserId { get; set; }

        //KNT_NR_KONTA
        [MaxLength(50), Column("KNT_NR_KONTA")]
        public string AccountNr { get; set; }

        //KNT_LIMIT
        [Column("KNT_LIMIT")]
        public decimal Limit { get; set; }

        //KNT_OPIS
        [MaxLength(2000), Column("KNT_OPIS")]
        public string Description { get; set; }

        //KNT_OPIS2
        [Column("KNT_OPIS2")]
        public String Description2 { get; set; }

        //KNT_LP
        [Column("KNT_LP"), Indexed("IX_Konto_KNT_LP", 0)]
        public int OrderNumber { get; set; }

        //KNT_DATA_WER
        [Column("KNT_DATA_WER")]
        public DateTime? DateOfWer { get; set; }

        //KNT_SALDO
        [Column("KNT_SALDO")]
        public decimal Balance { get; set; }

        //KNT_SALDO_WALUTA
        [Column("KNT_SALDO_WALUTA")]
        public decimal BalanceCurrency { get; set; }

        //KNT_AKTYWNY
        [Column("KNT_AKTYWNY"), Indexed("IX_Konto_KNT_AKTYWNY", 0)]
        public Byte Active { get; set; }

        //KNT_DOSTEPNOSC
        [Column("KNT_DOSTEPNOSC")]
        public Byte Availability { get; set; }

        //CREATE_TIME  
        [Column("CREATE_TIME")]
        public DateTime Created { get; set; }

        //UPDATE_TIME
        [Column("UPDATE_TIME")]
        public DateTime Updated { get; set; }

        //CREATE_USER
        [MaxLength(100), Column("CREATE_USER")]
        public string CreatedBy { get; set; }

        //UPDATE_USER
        [MaxLength(100), Column("UPDATE_USER")]
        public string UpdatedBy { get; set; }

        // RECORD_DELETED 
        [Indexed("IX_Konto_RECORD_DELETED", 0)]
        public ObjectStateEnum ObjectState { get; set; }

        /// <summary>
        /// To którego ID_PHP należy rekord
        /// </summary>
        [Column("FAMILY_DB"), Indexed("IX_Konto_FAMILY_DB", 0)]
        public Guid FamilyDb { get; set; }
                

        /// <summary>
        /// sqlite-net also uses this parameterless constructor when it materialises rows, and then
        /// overwrites these defaults with the stored column values.
        /// </summary>
        public AccountEntity()
        {
            Id = Guid.NewGuid();
            // Local time, not UTC, so the stored creation date follows the device's time zone.
            DateOfCreation = System.DateTime.Now;
            // Defaults of OrderNumber 1000 and Availability 1 stay in effect only until a caller
            // sets them or a loaded row replaces them.
            OrderNumber = 1000;
            Availability = 1;
            // Starts unsaved. Created and Updated stay at DateTime.MinValue, and CreatedBy and
            // UpdatedBy stay null, until something else assigns them.
            ObjectState = ObjectStateEnum.unsaved;
        }

        /// <summary>
        /// Zwraca nazwę grupy konta
        /// </summary>
        /// <returns></returns>
        public string GetGroup()
        {
            // FindAsync looks the group up by primary key and yields null when no KontoGrupa row
            // has that Id.
            var groupTask = DataAccess.Global.landavikConnection.FindAsync<AccountGroupEntity>(this.GroupId);

            // Wait blocks the current thread until the query completes. A database failure
            // surfaces here wrapped in an AggregateException.
            groupTask.Wait();

            // The null-conditional returns null instead of throwing when the group is missing.
            // ContractorEntity.GetGroup returns an empty string in the same case.
            return groupTask.Result?.Name;
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="other"></param>
        public AccountEntity(AccountEntity other)
        {
            // All 23 properties are copied, Id included. Every field is a value type or an
            // immutable string, so the copy shares no mutable state with its source.
            Id = other.Id;
            Created = other.Created;
            Updated = other.Updated;
            CreatedBy = other.CreatedBy;
            UpdatedBy = other.UpdatedBy;
            GroupId = other.GroupId;
            DateOfCreation = other.DateOfCreation;
            ContractorId = other.ContractorId;
            UserId = other.UserId;
            Name = other.Name;
            AccountNr = other.AccountNr;
            Limit = other.Limit;
            Description = other.Description;
            Description2 = other.Description2;
            OrderNumber = other.OrderNumber;
            DateOfWer = other.DateOfWer;
            Balance = other.Balance;
            BalanceCurrency = other.BalanceCurrency;
            Active = other.Active;
            Availability = other.Availability;
            ObjectState = other.ObjectState;
            FamilyDb = other.FamilyDb;
            CurrencyId = other.CurrencyId;
        }
    }
}
