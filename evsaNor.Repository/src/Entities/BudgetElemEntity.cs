/*
 * Maps a row of the BudzetElem table: one limit line that belongs to a BudgetEntity through
 * BudgetId. It carries optional CategoryId, SubCategoryId and GoalId references, a Type byte,
 * audit columns, an object state and the FamilyDb owner key. The three references are nullable
 * Guids, so their columns accept NULL, and the entity itself does not check which combination is
 * set. New instances get a fresh Guid and the unsaved state, and the copy constructor clones all
 * thirteen properties, Id included.
 */
using evsaNor.Repository.Types;
using SQLite;
using System;

namespace evsaNor.Repository.Entities
{
    /// <summary>
    /// Element Budzetu
    /// </summary>
    [Table("BudzetElem")]
    public class BudgetElemEntity : IAuditableBaseEntity, IBaseEntity
    {
        //ID_BUDZET_ELEM
        [PrimaryKey, Column("ID_BUDZET_ELEM")]
        public Guid Id { get; set; }

        //BDE_ID_BUDZET
        [Column("BDE_ID_BUDZET"), Indexed("iBDE_ID_BUDZET_BudzetElem", 0)]
        public Guid BudgetId { get; set; }

        //BDE_TYP
        [Column("BDE_TYP")]
        public Byte Type { get; set; }

        //BDE_ID_KATEG
        [Column("BDE_ID_KATEG"), Indexed("iBDE_ID_KATEG_BudzetElem", 0)]
        public Guid? CategoryId { get; set; }

        //BDE_ID_PODKATEG
        [Column("BDE_ID_PODKATEG"), Indexed("iBDE_ID_PODKATEG_BudzetElem", 0)]
        public Guid? SubCategoryId { get; set; }

        //BDE_ID_CEL
        [Column("BDE_ID_CEL"), Indexed("iBDE_ID_CEL_BudzetElem", 0)]
        public Guid? GoalId { get; set; }

        //BDE_LIMIT
        [Column("BDE_LIMIT")]
        public decimal Limit { get; set; }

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
        [Indexed("IX_BudzetElem_RECORD_DELETED", 0)]
        public ObjectStateEnum ObjectState { get; set; }

        /// <summary>
        /// To którego ID_PHP należy rekord
        /// </summary>
        [Column("FAMILY_DB"), Indexed("IX_BudzetElem_FAMILY_DB", 0)]
        public Guid FamilyDb { get; set; }


        /// <summary>
        /// BudgetId, Type and Limit keep their default values until the caller assigns them. The
        /// optional references start as null.
        /// </summary>
        public BudgetElemEntity()
        {
            Id = Guid.NewGuid();
            ObjectState = ObjectStateEnum.unsaved;
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="other"></param>
        public BudgetElemEntity(BudgetElemEntity other)
        {
            // The copy keeps the source Id, so original and copy identify the same BudzetElem row.
            // Nullable references are copied as they are, nulls included.
            this.Id = other.Id;
            this.BudgetId = other.BudgetId;
            this.Type = other.Type;
            this.CategoryId = other.CategoryId;
            this.SubCategoryId = other.SubCategoryId;
            this.GoalId = other.GoalId;
            this.Limit = other.Limit;
            this.Created = other.Created;
            this.Updated = other.Updated;
            this.CreatedBy = other.CreatedBy;
            this.UpdatedBy = other.UpdatedBy;
            this.ObjectState = other.ObjectState;
            this.FamilyDb = other.FamilyDb;
        }
    }
}
