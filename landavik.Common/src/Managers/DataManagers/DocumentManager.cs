/*
 * Exposes the document SQLite repository through the IDocumentManager interface without adding
 * members.
 */
using evsaNor.Repository.Entities;
using evsaNor.Repository.Repositories.DocumentRepository;

namespace landavik.Common.Managers.DataManagers
{
    public class DocumentManager : DocumentSqlLiteRepository, IDocumentManager
    {
       
    }
}
