/*
 * Maps a row of the Kateg table: a named category with a Type byte, an optional colour value, an
 * Active flag, audit columns, an object state and the FamilyDb owner key. GetGroup meets the
 * grouped-entity contract by returning Type as text rather than querying the database, so
 * categories group by their type number. The copy constructor clones every property, Id included.
 */
using System;
using SQLite;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Types;

namespace evsaNor.Repository.Entities
{
    /// <summary>
    /// CatColor is a nullable int, so a category can store no colour at all.
    /// </summary>
    [Table("Kateg")]
    public class CategoryEntity : INamedGroupedEntity
    {
        //ID_KATEG
        [PrimaryKey, Column("ID_KATEG")]
        public Guid Id { get; set; }

        //KT_AKTYWNY
        [Column("KT_AKTYWNY"), Indexed("IX_Kateg_KT_AKTYWNY", 0)]
        public Byte Active { get; set; }

        //KT_OPIS
        [MaxLength(2000), Column("KT_OPIS")]
        public string Description { get; set; }

        //KT_NAZWA
        [MaxLength(50), Column("KT_NAZWA"), Indexed("IX_Kateg_KT_NAZWA", 0)]
        public string Name { get; set; }

        //KT_TYP
        [Column("KT_TYP"), Indexed("IX_Kateg_KT_TYP", 0)]
        public Byte Type { get; set; }

        //KT_KOLOR
        [Column("KT_KOLOR")]
        public int? CatColor { get; set; }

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
        [Indexed("IX_Kateg_RECORD_DELETED", 0)]
        public ObjectStateEnum ObjectState { get; set; }

        /// <summary>
        /// To którego ID_PHP należy rekord
        /// </summary>
        [Column("FAMILY_DB"), Indexed("IX_Kateg_FAMILY_DB", 0)]
        public Guid FamilyDb { get; set; }



        /// <summary>
        /// Only Id and ObjectState are set; Type and Active start at 0.
        /// </summary>
        public CategoryEntity()
        {
            Id = Guid.NewGuid();
            ObjectState = ObjectStateEnum.unsaved;
        }

        /// <summary>
        /// Byte.ToString gives plain decimal digits, so Type 2 yields "2". No database call is
        /// made, unlike the GetGroup methods of AccountEntity and ContractorEntity.
        /// </summary>
        public string GetGroup()
        {
            return Type.ToString(); ;
        }

        // copy constructor

        public CategoryEntity(CategoryEntity other)
        {
            // All twelve properties are copied, Id included, so the copy refers to the same Kateg
            // row.
            this.Id = other.Id;
            this.Created = other.Created;
            this.Updated = other.Updated;
            this.CreatedBy = other.CreatedBy;
            this.UpdatedBy = other.UpdatedBy;
            this.Active = other.Active;
            this.Description = other.Description;
            this.Name = other.Name;
            this.Type = other.Type;
            this.CatColor = other.CatColor;
            this.ObjectState = other.ObjectState;
            this.FamilyDb = other.FamilyDb;
        }
    }
}
