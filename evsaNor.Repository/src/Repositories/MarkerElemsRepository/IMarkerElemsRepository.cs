/*
 * Marker element store: the shared CRUD operations plus lists of elements by an optional marker Id
 * with an active-only switch, and by transaction Id.
 */
using System.Collections.Generic;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using System;

namespace evsaNor.Repository.Repositories.MarkerElemsRepository
{
    public interface IMarkerElemsRepository : ICRUDRepository<MarkerElemEntity>
    {
        List<MarkerElemEntity> GetMarkerElems(Guid? idMarker, bool onlyActive);

        List<MarkerElemEntity> GetMarkerElemsByTransactionId(Guid idTransaction);
    }
}
