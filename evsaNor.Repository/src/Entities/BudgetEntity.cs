/*
 * Maps a row of the Budzet table, keyed by Id and described by Year and Month, plus audit columns,
 * an object state and the FamilyDb owner key. BudgetElemEntity rows point back to it through
 * BudgetId. Only Year has an index, so a query filtered on Month alone gets no index support. The
 * class does not check Year or Month ranges.
 */
using evsaNor.Repository.Types;
using SQLite;
using System;

namespace evsaNor.Repository.Entities
{
    /// <summary>
    /// Budżet
    /// </summary>
    [Table("Budzet")]
    public class BudgetEntity : IAuditableBaseEntity, IBaseEntity
    {
        //ID_BUDZET
        [PrimaryKey, Column("ID_BUDZET")]
        public Guid Id { get; set; }

        //BDZ_ROK
        [Column("BDZ_ROK"), Indexed("IX_Budzet_BDZ_ROK", 0)]
        public int Year { get; set; }

        //BDZ_MIESIAC
        [Column("BDZ_MIESIAC")]
        public int Month { get; set; }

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
        [Indexed("IX_Budzet_RECORD_DELETED", 0)]
        public ObjectStateEnum ObjectState { get; set; }

        /// <summary>
        /// To którego ID_PHP należy rekord
        /// </summary>
        [Column("FAMILY_DB"), Indexed("IX_Budzet_FAMILY_DB", 0)]
        public Guid FamilyDb { get; set; }


        /// <summary>
        /// Konstruktor.
        /// </summary>
        public BudgetEntity()
        {
            // Year and Month stay 0 until assigned, and 0 is not a calendar month.
            Id = Guid.NewGuid();
            ObjectState = ObjectStateEnum.unsaved;
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="other"></param>
        public BudgetEntity(BudgetEntity other)
        {
            // All nine properties are copied, Id included.
            this.Id = other.Id;
            this.Year = other.Year;
            this.Month = other.Month;
            this.Created = other.Created;
            this.Updated = other.Updated;
            this.CreatedBy = other.CreatedBy;
            this.UpdatedBy = other.UpdatedBy;
            this.ObjectState = other.ObjectState;
            this.FamilyDb = other.FamilyDb;
        }
    }
}
