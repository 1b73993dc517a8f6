using evsaNor.Repository.Repositories.DocumentRepository;

namespace landavik.Common.Managers.DataManagers
{
    /// <summary>
    /// Documents (photos) stored for transactions.
    /// </summary>
    public interface IDocumentManager : IDocumentRepository
    {
    }
}
