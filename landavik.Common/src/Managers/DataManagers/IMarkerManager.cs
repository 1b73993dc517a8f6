/*
 * Declares the marker data manager by joining the marker repository, CRUD and Marker model
 * mapping. It adds fetching the MarkerElemEntity rows tied to one transaction id as a list, along
 * with language-based seeding and language switching.
 */
using System;
using System.Collections.Generic;
using landavik.Common.Models;
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.Base;
using evsaNor.Repository.Repositories.MarkersRepository;
using evsaNor.Sync.ConstantValues;

namespace landavik.Common.Managers.DataManagers
{
    public interface IMarkerManager : IMarkerRepository, ICRUDRepository<MarkerEntity>, ISqlDataManager<Marker, MarkerEntity>
    {
        List<MarkerElemEntity> GetMarkerElemsByTransactionId(Guid idTransaction);
        void SeedData(string currLang);
        void ChangeDictionaryLanguage(string fromLang, string toLang);
    }
}
