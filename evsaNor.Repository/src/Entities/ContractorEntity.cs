/*
 * Maps a row of the Kontrahent table: a named counterparty within a group. It carries supplier and
 * customer flags, an account number, an optional subcategory, statistics fields, optional
 * coordinates and place data, audit columns, an object state and the FamilyDb owner key. New
 * instances start as both supplier and customer. GetGroup resolves GroupId against
 * ContractorGroupEntity through the global async connection, blocks until the query finishes and
 * always yields a string. The copy constructor clones all 22 properties, Id included.
 */
using System;
using SQLite;
using evsaNor.Repository.Types;

namespace evsaNor.Repository.Entities
{
    /// <summary>
    /// Latitude and Longitude are separate nullable doubles, so a row can hold one without the
    /// other, and nothing here keeps them paired. PlaceJson has no MaxLength.
    /// </summary>
    [Table("Kontrahent")]
    public class ContractorEntity : INamedGroupedEntity
    {
        //ID_KONTRAHENT
        [PrimaryKey, Column("ID_KONTRAHENT")]
        public Guid Id { get; set; }

        //KNH_ID_GRUPA
        [Column("KNH_ID_GRUPA"), Indexed("iKNH_ID_GRUPA_Kontrahent", 0)]
        public Guid GroupId { get; set; }

        //KNH_NAZWA
        [MaxLength(50), Column("KNH_NAZWA"), Indexed("IX_Kontrahent_KNH_NAZWA", 0)]
        public string Name { get; set; }

        //KNH_DOSTAWCA
        [Column("KNH_DOSTAWCA"), Indexed("IX_Kontrahent_KNH_DOSTAWCA", 0)]
        public byte Supplier { get; set; }

        //KNH_ODBIORCA
        [Column("KNH_ODBIORCA"), Indexed("IX_Kontrahent_KNH_ODBIORCA", 0)]
        public byte Customer { get; set; }

        //KNH_AKTYWNY
        [Column("KNH_AKTYWNY"), Indexed("IX_Kontrahent_KNH_AKTYWNY", 0)]
        public byte Active { get; set; }

        //KNH_NR_KONTA
        [MaxLength(50), Column("KNH_NR_KONTA")]
        public string AccountNumber { get; set; }

        //KNH_ID_PODKATEG
        [Column("KNH_ID_PODKATEG"), Indexed("iKNH_ID_PODKATEG_Kontrahent", 0)]
        public Guid? SubCategoryId { get; set; }

        //KNH_UWAGI
        [MaxLength(2000), Column("KNH_UWAGI")]
        public string Comments { get; set; }

        //KNH_ROK_UR
        [Column("KNH_ROK_UR")]
        public int BirdthYear { get; set; }

        //KNH_PLEC
        [Column("KNH_PLEC")]
        public Int32 Gender { get; set; }

        //KNH_KATEGORIA_STAT
        [Column("KNH_KATEGORIA_STAT")]
        public Int32 CategoryStat { get; set; }

        //KNH_LATITUDE
        [Column("KNH_LATITUDE")]
        public double? Latitude { get; set; }

        //KNH_LONGITUDE
        [Column("KNH_LONGITUDE")]
        public double? Longitude { get; set; }

        //KNH_PLACE_ID
        [MaxLength(100), Column("KNH_PLACE_ID")]
        public string PlaceId { get; set; }

        //KNH_PLACE_JSON
        [Column("KNH_PLACE_JSON")]
        public string PlaceJson { get; set; }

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
        [Indexed("IX_Kontrahent_RECORD_DELETED", 0)]
        public ObjectStateEnum ObjectState { get; set; }

        /// <summary>
        /// To którego ID_PHP należy rekord
        /// </summary>
        [Column("FAMILY_DB"), Indexed("IX_Kontrahent_FAMILY_DB", 0)]
        public Guid FamilyDb { get; set; }
        

        /// <summary>
        /// Supplier and Customer both start at 1, so a new contractor counts as both until a caller
        /// clears one. Active is not set and stays 0.
        /// </summary>
        public ContractorEntity()
        {
            Id = Guid.NewGuid();
            Supplier = 1;
            Customer = 1;
            ObjectState = ObjectStateEnum.unsaved;
        }

        /// <summary>
        /// Zwraca nazwę grupy kontrahenta
        /// </summary>
        /// <returns></returns>
        public string GetGroup()
        {
            // FindAsync looks the group up by primary key and yields null when no matching row
            // exists.
            var groupTask = DataAccess.Global.landavikConnection.FindAsync<ContractorGroupEntity>(GroupId);

            // Wait blocks the current thread. A database failure is thrown here wrapped in an
            // AggregateException.
            groupTask.Wait();

            // There are two fallbacks: both a missing group and a group with a null Name return
            // string.Empty, so this method never returns null.
            return groupTask.Result?.Name??string.Empty;
        }

        // copy constructor

        public ContractorEntity(ContractorEntity other)
        {
            // Only value fields and immutable strings are copied, so the copy shares no mutable
            // state with the source. PlaceJson is carried over as the same string reference.
            this.Id = other.Id;
            this.ObjectState = other.ObjectState;
            this.AccountNumber = other.AccountNumber;
            this.Active = other.Active;
            this.BirdthYear = other.BirdthYear;
            this.SubCategoryId = other.SubCategoryId;
            this.CategoryStat = other.CategoryStat;
            this.Comments = other.Comments;
            this.Created = other.Created;
            this.CreatedBy = other.CreatedBy;
            this.Customer = other.Customer;
            this.Gender = other.Gender;
            this.GroupId = other.GroupId;
            this.Name = other.Name;
            this.Supplier = other.Supplier;
            this.Latitude = other.Latitude;
            this.Longitude = other.Longitude;
            this.PlaceId = other.PlaceId;
            this.PlaceJson = other.PlaceJson;
            this.Updated = other.Updated;
            this.UpdatedBy = other.UpdatedBy;
            this.FamilyDb = other.FamilyDb;
        }
    }
}
