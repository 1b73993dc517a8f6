/*
 * Maps one row of the KontrahentGrupa table through sqlite-net attributes: a Guid key, a name, an
 * active flag, a description, a form value and the shared audit and state columns. A new instance
 * gets a fresh Guid, starts in the unsaved state and takes Form 1. The copy constructor duplicates
 * every property of another instance, Id included, so both objects carry the same primary key.
 */
using System;
using SQLite;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Types;

namespace evsaNor.Repository.Entities
{
    /// <summary>
    /// The Table attribute names the SQLite table that sqlite-net creates and queries for this
    /// class, and each Column attribute fixes a column name apart from its property name.
    /// </summary>
    [Table( "KontrahentGrupa" )]
    public class ContractorGroupEntity : INamedEntity
    {

        /// <summary>
        /// The constructor creates the Guid key on the client, so a row has its identity before it
        /// is ever inserted.
        /// </summary>
        [PrimaryKey]
        [Column( "ID_KONTR_GRUPA" )]
        public Guid Id { get; set; }

        // N'KNG_Nazwa nvarchar(50), 
        [Column( "KNG_NAZWA" )]
        [MaxLength( 50 )]
        [Indexed( "IX_KontrahentGrupa_KNG_NAZWA", 0 )]
        public string Name { get; set; }

        // N'KNG_Aktywny smallint, (1
        [Column( "KNG_AKTYWNY" )]
        [Indexed( "IX_KontrahentGrupa_KNG_AKTYWNY", 0 )]
        public byte Active { get; set; }

        // N'KNG_Opis nvarchar(2000), 
        [Column( "KNG_OPIS" )]
        [MaxLength( 2000 )]
        public string Comments { get; set; }

        // N'KNG_Form smallint, (2
        [Column( "KNG_FORM" )]
        public byte Form { get; set; }

        #region BaseEntity implementation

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
        [Indexed( "IX_KontrahentGrupa_RECORD_DELETED", 0 )]
        public ObjectStateEnum ObjectState { get; set; }

        /// <summary>
        /// FamilyDb has an index of its own, so queries that filter by it can use that index.
        /// </summary>
        [Column( "FAMILY_DB" )]
        [Indexed( "IX_KontrahentGrupa_FAMILY_DB", 0 )]
        public Guid FamilyDb { get; set; }

        #endregion

        public ContractorGroupEntity()
        {
            Id = Guid.NewGuid();
            ObjectState = ObjectStateEnum.unsaved;
            // Form starts at 1 while Active is left at 0, so a new group is inactive until a
            // caller sets Active.
            Form = 1;
        }

        /// <summary>
        /// Copies all eleven properties, Id and ObjectState among them, so the copy keeps the
        /// source's key and save state.
        /// </summary>
        public ContractorGroupEntity(ContractorGroupEntity other)
        {
            this.Id = other.Id;
            this.ObjectState = other.ObjectState;
            this.Active = other.Active;
            this.Comments = other.Comments;
            this.Created = other.Created;
            this.CreatedBy = other.CreatedBy;
            this.Name = other.Name;
            this.Updated = other.Updated;
            this.UpdatedBy = other.UpdatedBy;
            this.Form = other.Form;
            this.FamilyDb = other.FamilyDb;
        }
    }
}
