/*
 * Opens the program's SQLite file through sqlite-net's SQLiteAsyncConnection and creates its
 * tables. Init must be called first: it builds the path, opens the connection, turns on
 * write-ahead logging, creates every table, and only then sets the flag behind IsDbInit. If a
 * table creation throws, the connection is kept but IsDbInit stays false. Connection throws
 * DatabaseNotInitException while no connection exists, so a missing Init shows up at once rather
 * than as a null.
 */
using System.IO;
using evsaNor.Repository.Entities;
using SQLite;

namespace evsaNor.DataAccess
{
    public class Database
    {
        private string _dbFileName = string.Empty;
        private SQLiteAsyncConnection _connection = null;
        private bool bInit = false;

        public bool IsDbInit { get { return bInit; } }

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

        public void Init(string dbPath)
        {
            // Joins the fixed file name onto dbPath; calling Init again replaces _connection with
            // a new connection.
            _dbFileName = Path.Combine(dbPath, "landavikSQLite.db");
            // The false argument turns off sqlite-net's storing of DateTime values as ticks, so
            // they are written as text.
            _connection = new SQLiteAsyncConnection(_dbFileName, false);
            // Waiting here means WAL mode is on before any table is created.
            _connection.EnableWriteAheadLoggingAsync().Wait();
            this.CreateTables();
            bInit = true;
        }

        /// <summary>
        /// Each create call is waited for, so every table exists when Init returns.
        /// </summary>
        private void CreateTables()
        {
            // In sqlite-net, CreateTableAsync creates a missing table and adds columns missing
            // from an existing one; tables are made one after another in this order.
            _connection.CreateTableAsync<UserEntity>().Wait();
            _connection.CreateTableAsync<ParamEntity>().Wait();
            _connection.CreateTableAsync<TransGroupEntity>().Wait();
            _connection.CreateTableAsync<TransactionEntity>().Wait();
            _connection.CreateTableAsync<MarkerEntity>().Wait();
            _connection.CreateTableAsync<MarkerElemEntity>().Wait();
            _connection.CreateTableAsync<TransactionMarkerElemLinkEntity>().Wait();
            _connection.CreateTableAsync<ContractorEntity>().Wait();
            _connection.CreateTableAsync<AccountEntity>().Wait();
            _connection.CreateTableAsync<CategoryEntity>().Wait();
            _connection.CreateTableAsync<SubCategoryEntity>().Wait();
            _connection.CreateTableAsync<AccountGroupEntity>().Wait();
            _connection.CreateTableAsync<ContractorGroupEntity>().Wait();
            _connection.CreateTableAsync<LogEntity>().Wait();
            _connection.CreateTableAsync<CurrencyEntity>().Wait();
            _connection.CreateTableAsync<DocumentEntity>().Wait();
            _connection.CreateTableAsync<DictionaryEntity>().Wait();
            _connection.CreateTableAsync<ProjectEntity>().Wait();
            _connection.CreateTableAsync<WealthEntity>().Wait();
            _connection.CreateTableAsync<BudgetEntity>().Wait();
            _connection.CreateTableAsync<BudgetElemEntity>().Wait();
            _connection.CreateTableAsync<GoalEntity>().Wait();
            _connection.CreateTableAsync<GoalPaymentEntity>().Wait();
            _connection.CreateTableAsync<TaskEntity>().Wait();
            _connection.CreateTableAsync<TaskCycleEntity>().Wait();
        }
    }
}
