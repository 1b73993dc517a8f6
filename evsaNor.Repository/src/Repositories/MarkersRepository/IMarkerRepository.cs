/*
 * Marker store: the shared CRUD operations plus add and update calls that take the marker together
 * with its list of elements.
 */
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using System;
using System.Collections.Generic;

namespace evsaNor.Repository.Repositories.MarkersRepository
{
    public interface IMarkerRepository : ICRUDRepository<MarkerEntity>
    {
        Guid AddMarker(MarkerEntity marker, List<MarkerElemEntity> elems);

        void UpdateMarker(MarkerEntity marker, List<MarkerElemEntity> elems);
    }
}
