/*
 * Maps one row of the KontoGrupa table, the record that AccountEntity.GroupId refers to. It holds
 * byte flags, a form number, a sort order, audit columns and an object state. Construction assigns
 * a fresh Guid and the unsaved state, and the copy constructor clones every property, Id included.
 */
using evsaNor.Repository.Types;
using SQLite;
using System;

namespace evsaNor.Repository.Entities
{
    /// <summary>
    /// Unlike the other entities here, FamilyDb carries Ignore, so sqlite-net creates no column for
    /// it. A row read back from the table leaves FamilyDb at its default value.
    /// </summary>
    [Table("KontoGrupa")]
    public class AccountGroupEntity : INamedEntity, IAuditableBaseEntity, IBaseEntity
    {
        //ID_KONTO_GRUPA
        [PrimaryKey, Column("ID_KONTO_GRUPA")]
        public Guid Id { get; set; }

        //KOG_NAZWA
        [MaxLength(100), Column("KOG_NAZWA"), Indexed("IX_KontoGrupa_KOG_NAZWA", 0)]
        public string Name { get; set; }

        //KOG_GOTOWKA
        [Column("KOG_GOTOWKA")]
        public byte Cash { get; set; }

        //KOG_DOSTEPNOSC
        [Column("KOG_DOSTEPNOSC")]
        public byte Availability { get; set; }

        //KOG_KREDYT
        [Column("KOG_KREDYT")]
        public byte Credit { get; set; }

        //KOG_FORM
        [Column("KOG_FORM")]
        public int Form { get; set; }

        //KOG_OPIS
        [MaxLength(2000), Column("KOG_OPIS")]
        public string Description { get; set; }

        //KOG_AKTYWNY
        [Column("KOG_AKTYWNY")]
        public Byte Active { get; set; }

        //KOG_LP
        [Column("KOG_LP")]
        public Byte Order { get; set; }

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

        /// <summary>
        /// RECORD_DELETED 
        /// </summary>
        [Indexed("IX_KontoGrupa_RECORD_DELETED", 0)]
        public ObjectStateEnum ObjectState { get; set; }

        /// <summary>
        /// Właściciel rekordu
        /// </summary>
        [Ignore]
        public Guid FamilyDb { get; set; }


        /// <summary>
        /// No other defaults are set: Cash, Availability, Credit, Active, Form and Order start at
        /// zero, and Name and Description start at null.
        /// </summary>
        public AccountGroupEntity()
        {
            Id = Guid.NewGuid();
            ObjectState = ObjectStateEnum.unsaved;
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="other"></param>
        public AccountGroupEntity(AccountGroupEntity other)
        {
            Id = other.Id;
            Created = other.Created;
            Updated = other.Updated;
            CreatedBy = other.CreatedBy;
            UpdatedBy = other.UpdatedBy;
            Name = other.Name;
            Cash = other.Cash;
            Availability = other.Availability;
            Credit = other.Credit;
            Form = other.Form;
            Description = other.Description;
            Active = other.Active;
            Order = other.Order;
            ObjectState = other.ObjectState;
            // FamilyDb is copied even though it is not persisted, so an owner value set in memory
            // survives cloning.
            FamilyDb = other.FamilyDb;
        }
    }
}
