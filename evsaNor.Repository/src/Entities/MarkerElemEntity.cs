/*
 * Maps one element of the ZnacznikElem table. The element belongs to a marker through MarkerId and
 * carries a value in Name, an active flag and the shared audit and state columns. GetGroup looks
 * up the owning marker through the global connection and returns that marker's Name, so the group
 * text is a name and not an id. A new element gets a fresh Guid and the unsaved state, and the
 * copy constructor duplicates all ten properties.
 */
using System;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Types;
using SQLite;
using evsaNor.DataAccess;
using System.Threading.Tasks;

namespace evsaNor.Repository.Entities
{
    /// <summary>
    /// The Table attribute binds the class to ZnacznikElem, and ZNE_ID_ZNACZNIK is indexed for
    /// lookups by marker.
    /// </summary>
    [Table( "ZnacznikElem" )]
    public class MarkerElemEntity : INamedGroupedEntity
    {
        [PrimaryKey]
        [Column( "ID_ZNACZNIK_ELEM" )]
        public Guid Id { get; set; }

        // N'ZNE_ID_ZNACZNIK uniqueidentifier, 
        [Column( "ZNE_ID_ZNACZNIK" )]
        [Indexed( "iZNE_ID_ZNACZNIK_ZnacznikElem", 0 )]
        public Guid MarkerId { get; set; }

        // N'ZNE_Wartosc nvarchar(50), 
        [Column( "ZNE_WARTOSC" )]
        [MaxLength( 50 )]
        [Indexed( "IX_ZnacznikElem_ZNE_WARTOSC", 0 )]
        public string Name { get; set; }

        // N'ZNE_Aktywny smallint, (1
        [Column( "ZNE_AKTYWNY" )]
        [Indexed( "IX_ZnacznikElem_ZNE_AKTYWNY", 0 )]
        public byte Active { get; set; }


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
        [Indexed( "IX_ZnacznikElem_RECORD_DELETED", 0 )]
        public ObjectStateEnum ObjectState { get; set; }

        [Column( "FAMILY_DB" )]
        [Indexed( "IX_ZnacznikElem_FAMILY_DB", 0 )]
        public Guid FamilyDb { get; set; }

        #endregion

        /// <summary>
        /// Finds the marker by primary key and waits for the result. It falls back to an empty
        /// string when no marker comes back or its Name is null. Each call runs one database query.
        /// </summary>
        public string GetGroup()
        {
            Task<MarkerEntity> markerTask = Global.landavikConnection.FindAsync<MarkerEntity>( MarkerId );
            // Wait blocks the calling thread until FindAsync completes, and a failed query
            // surfaces here wrapped in an AggregateException.
            markerTask.Wait();
            return markerTask.Result?.Name ?? string.Empty;
        }

        /// <summary>
        /// Active stays 0 here, while MarkerEntity starts with Active 1.
        /// </summary>
        public MarkerElemEntity()
        {
            Id = Guid.NewGuid();
            ObjectState = ObjectStateEnum.unsaved;
        }

        /// <summary>
        /// Copies all properties, Id and MarkerId included, so the copy points at the same row and
        /// the same marker.
        /// </summary>
        public MarkerElemEntity( MarkerElemEntity other )
        {
            this.Id = other.Id;
            this.Created = other.Created;
            this.Updated = other.Updated;
            this.CreatedBy = other.CreatedBy;
            this.UpdatedBy = other.UpdatedBy;
            this.MarkerId = other.MarkerId;
            this.Name = other.Name;
            this.Active = other.Active;
            this.ObjectState = other.ObjectState;
            this.FamilyDb = other.FamilyDb;
        }
    }
}
