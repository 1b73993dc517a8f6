/*
 * Stores document records in the local SQLite database and converts them to and from the sync
 * Document record. Each public method runs its work on a thread-pool task, logs any exception with
 * the class and method name, and rethrows it. Add and both reads hold the shared _dbLock while
 * they call the base helpers. When a record is turned into its sync form, the document content and
 * its hash are sent empty. A document whose transaction is missing or marked deleted yields no
 * sync record.
 */
using evsaNor.Repository.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using evsaNor.Sync.Types.LANDAVIKDb;
using evsaNor.Repository.Repositories.Base;

namespace evsaNor.Repository.Repositories.DocumentRepository
{
    public class DocumentSqlLiteRepository : SQLiteSynchBaseRepository<Document, DocumentEntity>, IDocumentRepository
    {
        public DocumentSqlLiteRepository() : base()
        {
        }

        /// <summary>
        /// The result is doc.Id, read after AddEntityBase returns, so the caller receives whatever
        /// Id the base helper leaves on the entity.
        /// </summary>
        public Task<Guid> AddDocument(DocumentEntity doc)
        {
            return Task.Run(() =>
            {
                try
                {
                    lock (_dbLock)
                    {
                        AddEntityBase(doc, false);
                        return doc.Id;
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "DocumentSqlLiteRepository", "AddDocument");
                    throw ex;
                }
            });
        }

        public Task<DocumentEntity> GetDocumentById(Guid idDocument)
        {
            return Task.Run(() =>
            {
                try
                {
                    lock (_dbLock)
                    {
                        return GetEntityByIdBase<DocumentEntity>(idDocument, false);
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "DocumentSqlLiteRepository", "GetDocumentById");
                    throw ex;
                }
            });
        }

        /// <summary>
        /// Loads the whole document list through the base helper and filters it in memory.
        /// Documents with no TransactionId never match, and an Id with no documents gives an empty
        /// list.
        /// </summary>
        public Task<List<DocumentEntity>> GetDocumentByTransactionId(Guid idTrans)
        {
            return Task.Run(() =>
            {
                try
                {
                    lock (_dbLock)
                    {
                        return GetEntityList<DocumentEntity>().Where(w => w.TransactionId.HasValue && w.TransactionId.Value == idTrans).ToList();
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "DocumentSqlLiteRepository", "GetDocumentByTransactionId");
                    throw ex;
                }
            });
        }

        public Task UpdateDocument(DocumentEntity doc)
        {
            return Task.Run(() =>
            {
                try
                {
                    base.UpdateEntityBase(doc, false);
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "DocumentSqlLiteRepository", "UpdateDocument");
                    throw ex;
                }
            });
        }

        public Task DeleteDocument(Guid idDocument)
        {
            return Task.Run(() =>
            {
                try
                {
                    base.DeleteEntiyBase<DocumentEntity>(idDocument, false);
                }
                catch (Exception ex)
                {
                    LogManager.LogError(ex, "DocumentSqlLiteRepository", "DeleteDocument");
                    throw ex;
                }
            });
        }

        /// <summary>
        /// Copies the document-specific fields over the common fields that the base conversion has
        /// already filled.
        /// </summary>
        protected override DocumentEntity ToMobileConvert(Document recSynch)
        {
            var recMobile = base.ToMobileConvert(recSynch);
            recMobile.Type = recSynch.Type;
            recMobile.TransactionId = recSynch.TransactionId;
            recMobile.Date = recSynch.Date;
            recMobile.Name = recSynch.Name;
            recMobile.Ext = recSynch.Ext;
            recMobile.Comment = recSynch.Comment;
            return recMobile;
        }

        /// <summary>
        /// Builds the outgoing sync record from the local entity and can return null instead of a
        /// record, so any caller of this conversion must handle null.
        /// </summary>
        protected override Document ToSynchConvert(DocumentEntity recMobile)
        {
            var recSynch = base.ToSynchConvert(recMobile);
            recSynch.Type = recMobile.Type;
            recSynch.TransactionId = recMobile.TransactionId;
            recSynch.Date = recMobile.Date;
            recSynch.Name = recMobile.Name;
            recSynch.Ext = recMobile.Ext;
            recSynch.Comment = recMobile.Comment;
            // Content and hash are always set to empty strings, so the document body never travels
            // in this sync record.
            recSynch.ContentHash = string.Empty;
            recSynch.Content = string.Empty;

            // Looks up the owning transaction by its key and blocks on the async call, so this
            // conversion runs synchronously.
            var task = this.Connection.FindAsync<TransactionEntity>(recSynch.TransactionId);
            task.Wait();
            var transaction = task.Result;
            // If the transaction is absent, or its ObjectState is deleted, the record built above
            // is dropped and null is returned.
            if (transaction == null || transaction.ObjectState == Types.ObjectStateEnum.deleted)
            {
                recSynch = null;
            }
            return recSynch;
        }
    }
}
