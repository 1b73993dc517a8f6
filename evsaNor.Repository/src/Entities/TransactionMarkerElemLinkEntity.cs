/*
 * Maps one row of the TransZnacznikElem table, which pairs a transaction id with a marker element
 * id. Each id has its own index, so links can be looked up from either side.
 */
using SQLite;
using evsaNor.Repository.Types;
using System;

namespace evsaNor.Repository.Entities
{
	///<summary>
	/// Transactions markers links repository entity
	///</summary>
	[Table("TransZnacznikElem")]
	public class TransactionMarkerElemLinkEntity : IAuditableBaseEntity
	{
		public TransactionMarkerElemLinkEntity()
		{
			Id = Guid.NewGuid();
			ObjectState = ObjectStateEnum.unsaved;
		}

		/// <summary>
		/// Gives the link a fresh Guid key and sets both ids. The audit fields are left for the
		/// caller to fill.
		/// </summary>
		public TransactionMarkerElemLinkEntity(Guid transactionId, Guid markerElemId)
		{
			Id = Guid.NewGuid();
			TransactionId = transactionId;
			MarkerElemId = markerElemId;
		}

		[PrimaryKey]
		[Column("ID_TRANS_ZNACZNIK_ELEM")]
		public Guid Id { get; set;}
			
		[Column("TZE_ID_TRANSAKCJA")]
		[Indexed("iTZE_ID_TRANSAKCJA_TransZnacznikElem", 0)]
		public Guid TransactionId { get; set;}

		[Column("TZE_ID_ZNACZNIK_ELEM")]
		[Indexed("iTZE_ID_ZNACZNIK_ELEM_TransZnacznikElem", 0)]
		public Guid MarkerElemId { get; set; }

		[Column("CREATE_TIME")]
		public DateTime Created { get; set;}

		[Column("UPDATE_TIME")]
		public DateTime Updated { get; set;}

		[Column("CREATE_USER")]
		[MaxLength(100)]
		public string CreatedBy { get; set;}

		[Column("UPDATE_USER")]
		[MaxLength(100)]
		public string UpdatedBy { get; set;}

		[Indexed("IX_TransZnacznikElem_RECORD_DELETED", 0)]
		public ObjectStateEnum ObjectState { get; set; }

		[Column("FAMILY_DB")]
		[Indexed("IX_TransZnacznikElem_FAMILY_DB", 0)]
		public Guid FamilyDb { get; set; }
	}
}
