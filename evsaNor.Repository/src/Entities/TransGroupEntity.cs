/*
 * Maps one row of the SQLite table TransGrupa to a Guid-keyed record with an amount, free-text
 * remarks and the audit fields of IAuditableBaseEntity. The parameterless constructor prepares a
 * new, not-yet-stored row, while the copy constructor and Copy duplicate an existing row property
 * by property.
 */
using System;
using evsaNor.Repository.Types;
using SQLite;

namespace evsaNor.Repository.Entities
{
    [Table("TransGrupa")]
    public class TransGroupEntity : IAuditableBaseEntity
    {
        // ---- [CDVTABLE: transgrupa] ----
        [PrimaryKey]
        [Column("ID_TRANS_GRUPA")]
        public Guid Id { get; set; }

        [Column("TG_KWOTA")]
        public decimal Amount { get; set; }

        [Column("TG_UWAGI"),MaxLength(4000)]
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
        [Indexed("IX_Transakcja_RECORD_DELETED", 0)]
        public ObjectStateEnum ObjectState { get; set; }

        [Column("FAMILY_DB"), Indexed("IX_Transakcja_FAMILY_DB", 0)]
        public Guid FamilyDb { get; set; }
        // ---- [/IBaseEntity] ----
        public TransGroupEntity()
        {
            // A fresh Guid becomes the key; when sqlite-net loads a row it calls this constructor
            // and then overwrites Id and ObjectState with the stored values.
            Id = Guid.NewGuid();
            ObjectState = (ObjectStateEnum.unsaved);
        }

        public TransGroupEntity(TransGroupEntity other)
        {
            // This does not chain to the parameterless constructor, so the copy keeps other's Id
            // instead of a new Guid; a null other throws NullReferenceException.
            Copy(other);
        }

        public void Copy(TransGroupEntity other)
        {
            Id = other.Id;
            Amount = other.Amount;
            Comments = other.Comments;
            Created = other.Created;
            Updated = other.Updated;
            CreatedBy= other.CreatedBy;
            UpdatedBy = other.UpdatedBy;
            ObjectState = other.ObjectState;
            FamilyDb = other.FamilyDb;
        }



    }
}
