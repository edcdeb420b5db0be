// Replacement for SQL Server Compact (System.Data.SqlServerCe), which can't be had here.
// It hands the work on to SQLite through Mono.Data.Sqlite, so game database files are SQLite files.
// Only the members the program and RagsLib's loader call are here.
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>A connection to one database file, given as "Data Source=path".</summary>
    public class SqlCeConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        public SqlCeConnection(string connectionString)
        {
            // SQL Server Compact does not create a missing file on Open; neither does this.
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder(connectionString);
            builder.FailIfMissing = true;
            Inner = new SqliteConnection(builder.ToString());
        }

        /// <summary>Opens the file; a file that is missing or not a database throws, as with SQL Server Compact.</summary>
        public void Open()
        {
            Inner.Open();
            try
            {
                // SQLite reads the file header only on the first statement.
                using (SqliteCommand check = new SqliteCommand("select count(*) from sqlite_master", Inner))
                {
                    check.ExecuteScalar();
                }
            }
            catch
            {
                Inner.Close();
                throw;
            }
        }

        public void Close()
        {
            Inner.Close();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    /// <summary>A statement with named parameters (@name) on a connection.</summary>
    public class SqlCeCommand : IDisposable
    {
        private readonly SqliteCommand inner;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            inner = new SqliteCommand(commandText, connection.Inner);
            Parameters = new SqlCeParameterCollection(inner.Parameters);
        }

        public SqlCeParameterCollection Parameters { get; private set; }

        /// <summary>Several readers may be open on one connection at once.</summary>
        public SqlCeDataReader ExecuteReader()
        {
            return new SqlCeDataReader(inner.ExecuteReader());
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }

    public class SqlCeParameterCollection
    {
        private readonly SqliteParameterCollection inner;

        internal SqlCeParameterCollection(SqliteParameterCollection inner)
        {
            this.inner = inner;
        }

        public void AddWithValue(string parameterName, object value)
        {
            inner.AddWithValue(parameterName, value);
        }
    }

    /// <summary>Forward-only rows of a query; columns are read by name.</summary>
    public class SqlCeDataReader : IDisposable
    {
        private readonly SqliteDataReader inner;

        internal SqlCeDataReader(SqliteDataReader inner)
        {
            this.inner = inner;
        }

        public bool Read()
        {
            return inner.Read();
        }

        public object this[string name]
        {
            get { return inner[name]; }
        }

        public void Close()
        {
            inner.Close();
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }
}
