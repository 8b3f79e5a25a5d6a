/*
 * Stand-in for SQL Server Compact's connection, which no package serves: it hands on to SQLite
 * through Mono.Data.Sqlite, so the connection string's Data Source names an SQLite database file.
 */
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : IDbConnection
    {
        private readonly SqliteConnection connection;

        public SqlCeConnection(string connectionString)
        {
            connection = new SqliteConnection(connectionString);
        }

        public void Open() { connection.Open(); }
        public void Close() { connection.Close(); }
        public IDbCommand CreateCommand() { return connection.CreateCommand(); }
        public void Dispose() { connection.Dispose(); }

        // The rest of IDbConnection, which the program does not call, hands on as well.
        public string ConnectionString { get { return connection.ConnectionString; } set { connection.ConnectionString = value; } }
        public int ConnectionTimeout { get { return connection.ConnectionTimeout; } }
        public string Database { get { return connection.Database; } }
        public ConnectionState State { get { return connection.State; } }
        public IDbTransaction BeginTransaction() { return connection.BeginTransaction(); }
        public IDbTransaction BeginTransaction(IsolationLevel il) { return connection.BeginTransaction(il); }
        public void ChangeDatabase(string databaseName) { connection.ChangeDatabase(databaseName); }
    }
}
