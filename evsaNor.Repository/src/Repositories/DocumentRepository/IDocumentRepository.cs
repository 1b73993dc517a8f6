/*
 * Document store with its own fully asynchronous contract instead of the generic CRUD one; a
 * document is found by its own Id, or by its transaction's Id, which can return several documents.
 */
using evsaNor.Repository.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace evsaNor.Repository.Repositories.DocumentRepository
{
    public interface IDocumentRepository
    {
        Task<Guid> AddDocument(DocumentEntity doc);

        Task<DocumentEntity> GetDocumentById(Guid idDocument);

        Task<List<DocumentEntity>> GetDocumentByTransactionId(Guid idTrans);

        Task UpdateDocument(DocumentEntity doc);

        Task DeleteDocument(Guid idDocument);
    }
}
