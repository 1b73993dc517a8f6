using System.IO;
using evsaNor.Repository.Entities;
using SQLite;

namespace evsaNor.DataAccess
{
    /// <summary>
    /// Owns the single on-device SQLite file and its async connection; Init must run before
    /// Connection is read.
    /// </summary>
    public class Database
    {
        private string _dbFileName = string.Empty;
        private SQLiteAsyncConnection _connection = null;
        private bool bInit = false;

        public bool IsDbInit { get { return bInit; } }

        /// <summary>
        /// Throws DatabaseNotInitException until Init has created the connection, so callers fail
        /// fast instead of getting null.
        /// </summary>
        public SQLiteAsyncConnection Connection
        {
            get
            {
                if (_connection == null)
                {
                    throw new Exceptions.DatabaseNotInitException();
                }

                return _connection;
            }
        }

        /// <summary>
        /// The file name is fixed, so every Init with the same folder opens the same database.
        /// </summary>
        public void Init(string dbPath)
        {
            _dbFileName = Path.Combine(dbPath, "landavikSQLite.db");
            _connection = new SQLiteAsyncConnection(_dbFileName, false);
            // Blocks until write-ahead logging is enabled, so the table creation that follows runs
            // with that journal mode.
            _connection.EnableWriteAheadLoggingAsync().Wait();
            this.CreateTables();
            bInit = true;
        }

        /// <summary>
        /// The create calls are not awaited, so they may still be running when Init returns and
        /// IsDbInit becomes true.
        /// </summary>
        private void CreateTables()
        {
            _connection.CreateTableAsync<UserEntity>();
            _connection.CreateTableAsync<ParamEntity>();
            _connection.CreateTableAsync<TransGroupEntity>();
            _connection.CreateTableAsync<TransactionEntity>();
            _connection.CreateTableAsync<MarkerEntity>();
            _connection.CreateTableAsync<MarkerElemEntity>();
            _connection.CreateTableAsync<TransactionMarkerElemLinkEntity>();
            _connection.CreateTableAsync<ContractorEntity>();
            _connection.CreateTableAsync<AccountEntity>();
            _connection.CreateTableAsync<CategoryEntity>();
            _connection.CreateTableAsync<SubCategoryEntity>();
            _connection.CreateTableAsync<AccountGroupEntity>();
            _connection.CreateTableAsync<ContractorGroupEntity>();
            _connection.CreateTableAsync<LogEntity>();
            _connection.CreateTableAsync<CurrencyEntity>();
            _connection.CreateTableAsync<DocumentEntity>();
            _connection.CreateTableAsync<DictionaryEntity>();
            _connection.CreateTableAsync<ProjectEntity>();
            _connection.CreateTableAsync<WealthEntity>();
            _connection.CreateTableAsync<BudgetEntity>();
            _connection.CreateTableAsync<BudgetElemEntity>();
            _connection.CreateTableAsync<GoalEntity>();
            _connection.CreateTableAsync<GoalPaymentEntity>();
            _connection.CreateTableAsync<TaskEntity>();
            _connection.CreateTableAsync<TaskCycleEntity>();
        }
    }
}
