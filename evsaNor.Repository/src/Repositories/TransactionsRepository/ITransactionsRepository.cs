/*
 * Transaction store: adding or updating a transaction passes its marker elements and documents
 * with it in one call, and lookups go by criteria or by Id. Deletion takes only the transaction
 * Id.
 */
using evsaNor.Repository.Entities;
using System;
using System.Collections.Generic;

namespace evsaNor.Repository.Repositories.TransactionsRepository
{
    public interface ITransactionsRepository
    {
        Guid AddTransaction(TransactionEntity transaction, List<MarkerElemEntity> markerElems, List<DocumentEntity> documents);

        void UpdateTransaction(TransactionEntity transaction, List<MarkerElemEntity> markerElems, List<DocumentEntity> documents);

        void DeleteTransaction(Guid idTransaction);

        List<TransactionEntity> GetTransactions(GetTransactionsCriteria criteria);

        TransactionEntity GetTransactionById(Guid transactionId);
    }
}
