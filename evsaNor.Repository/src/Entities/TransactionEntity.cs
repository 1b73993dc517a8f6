/*
 * Maps one row of the SQLite table Transakcja: a dated operation with paired has/owed amounts and
 * currency amounts, and optional Guid links to a group, subcategory, accounts, contractor,
 * project, wealth item and task. It also holds imported bank text, location data and the audit
 * fields of IAuditableBaseEntity. Each Indexed attribute has its own name, so every index covers
 * one column and lets queries filter by date, operation, plan, a link or FamilyDb without a full
 * table scan. New instances get a fresh key and the unsaved state, while Copy and the copy
 * constructor duplicate every property of an existing row.
 */
using System;
using evsaNor.Repository.Types;
using SQLite;

namespace evsaNor.Repository.Entities
{
    [Table("Transakcja")]
    public class TransactionEntity : IAuditableBaseEntity
    {
        // ---- [CDVTABLE: transakcja] ----
        [PrimaryKey]
        [Column("ID_TRANSAKCJA")]
        public Guid Id { get; set; }
        [Column("TR_DATA"), Indexed("IX_Transakcja_TR_DATA", 0)]
        public DateTime Date { get; set; }
        [Column("TR_OPERACJA"), Indexed("IX_Transakcja_TR_OPERACJA", 0)]
        public int Operation { get; set; }
        [Column("TR_PLAN"), Indexed("IX_Transakcja_TR_PLAN", 0)]
        public int Plan { get; set; }

        /// <summary>
        /// Nullable, so a transaction can be stored with no group; the Guid type matches
        /// TransGroupEntity.Id.
        /// </summary>
        [Column("TR_ID_GRUPA"), Indexed("iTR_ID_GRUPA_Transakcja", 0)]
        public Guid? IdGroup { get; set; }
        [Column("TR_ID_PODKATEG"), Indexed("iTR_ID_PODKATEG_Transakcja", 0)]
        public Guid? IdSubCategory { get; set; }
        /// <summary>
        /// Each has/owed pair is nullable, so either side of the pair can be stored as NULL.
        /// </summary>
        [Column("TR_KWOTA_MA")]
        public decimal? AmountHas { get; set; }
        [Column("TR_KWOTA_WN")]
        public decimal? AmountOwed { get; set; }
        [Column("TR_WALUTA_MA")]
        public decimal? AmountCurrencyHas { get; set; }
        [Column("TR_WALUTA_WN")]
        public decimal? AmountCurrencyOwed { get; set; }

        [Column("TR_ID_KONTO_MA"), Indexed("iTR_ID_KONTO_MA_Transakcja", 0)]
        public Guid? IdAccountHas { get; set; }
        [Column("TR_ID_KONTO_WN"), Indexed("iTR_ID_KONTO_WN_Transakcja", 0)]
        public Guid? IdAccountOwed { get; set; }

        [Column("TR_ID_KONTRAHENT"), Indexed("iTR_ID_KONTRAHENT_Transakcja", 0)]
        public Guid? IdContractor { get; set; }

        [Column("TR_ID_PROJEKT"), Indexed("iTR_ID_PROJEKT_Transakcja", 0)]
        public Guid? IdProject { get; set; }
        [Column("TR_ID_PROJEKT_ROZLICZ")]
        public Guid? IdProjectSettled { get; set; }

        [Column("TR_ID_MAJATEK"), Indexed("iTR_ID_MAJATEK_Transakcja", 0)]
        public Guid? IdWealth { get; set; }
        [Column("TR_ID_ZADANIE")]
        public Guid? IdTask { get; set; }

        /// <summary>
        /// MaxLength sets the declared column size, but SQLite does not enforce declared lengths,
        /// so longer strings are still stored.
        /// </summary>
        [Column("TR_BANK_DANE"),MaxLength(2000)]
        public string BankData { get; set; }
        [Column("TR_BANK_KONTRAHENT"),MaxLength(500)]
        public string BankKontrahent { get; set; }
        [Column("TR_BANK_TYTUL"),MaxLength(500)]
        public string BankTytul { get; set; }

        [Column("TR_LATITUDE")]
        public double? Latitude { get; set; }
        [Column("TR_LONGITUDE")]
        public double? Longitude { get; set; }
        [Column("TR_PLACES_JSON")]
        public string Places { get; set; }
        [Column("TR_PLACES_INDEX")]
        public string SelectedPlace { get; set; }

        /// <summary>
        /// Warranty and Return are non-nullable ints, so a default-constructed row stores 0 for
        /// each.
        /// </summary>
        [Column("TR_GWARANCJA")]
        public int Warranty { get; set; }
        [Column("TR_ZWROT")]
        public int Return { get; set; }

        [Column("TR_UWAGI"),MaxLength(4000)]
        public string Comments { get; set; }
        // ---- [/CDVTABLE] ----
        // ---- [+IBaseEntity] ----
        [Column("CREATE_TIME")]
        public DateTime Created { get; set; }
        [Column("UPDATE_TIME")]
        public DateTime Updated { get; set; }
        [Column("CREATE_USER"), MaxLength(100)]
        public string CreatedBy { get; set; }
        [Column("UPDATE_USER"), MaxLength(100)]
        public string UpdatedBy { get; set; }
        /// <summary>
        /// With no Column attribute, the column takes the property name, and sqlite-net stores the
        /// enum as its integer value.
        /// </summary>
        [Indexed("IX_Transakcja_RECORD_DELETED", 0)]
        public ObjectStateEnum ObjectState { get; set; }

        [Column("FAMILY_DB"),Indexed("IX_Transakcja_FAMILY_DB", 0)]
        public Guid FamilyDb { get; set; }
        // ---- [/IBaseEntity] ----

        public TransactionEntity()
        {
            // A fresh Guid becomes the key; when sqlite-net materializes a row it calls this
            // constructor first, and then the stored Id and ObjectState replace these values.
            Id = Guid.NewGuid();
            ObjectState = (ObjectStateEnum.unsaved);
        }

        public TransactionEntity(TransactionEntity other)
        {
            // This does not chain to the parameterless constructor, so the copy keeps other's Id
            // rather than a new Guid; a null other throws NullReferenceException.
            Copy(other);
        }

        public void Copy(TransactionEntity other)
        {
            // All 33 mapped properties are copied one by one; strings are immutable and the rest
            // are value types, so the result shares no mutable state with other.
            Id = other.Id;
            Created = other.Created;
            Updated = other.Updated;
            CreatedBy = other.CreatedBy;
            UpdatedBy = other.UpdatedBy;
            Comments = other.Comments;
            Date = other.Date;
            Operation = other.Operation;
            IdGroup = other.IdGroup;
            IdSubCategory = other.IdSubCategory;
            AmountHas = other.AmountHas;
            AmountOwed = other.AmountOwed;
            AmountCurrencyHas = other.AmountCurrencyHas;
            AmountCurrencyOwed = other.AmountCurrencyOwed;
            IdAccountHas = other.IdAccountHas;
            IdAccountOwed = other.IdAccountOwed;
            IdContractor = other.IdContractor;
            IdProject = other.IdProject;
            IdProjectSettled = other.IdProjectSettled;
            IdWealth = other.IdWealth;
            IdTask = other.IdTask;
            BankData = other.BankData;
            BankKontrahent = other.BankKontrahent;
            BankTytul = other.BankTytul;
            Plan = other.Plan;
            ObjectState = other.ObjectState;
            FamilyDb = other.FamilyDb;
            Latitude = other.Latitude;
            Longitude = other.Longitude;
            Places = other.Places;
            SelectedPlace = other.SelectedPlace;
            Warranty = other.Warranty;
            Return = other.Return;
        }
    }
}
