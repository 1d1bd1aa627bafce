using System.Data;
using Npgsql;

namespace GLET_DataLayer.Utilities
{
    public class SqlConnectionFactory
    {
        private readonly string connectionString;

        public SqlConnectionFactory(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Hands out an open connection; the caller disposes it.
        /// </summary>
        public IDbConnection GetConnection()
        {
            var conn = new NpgsqlConnection(connectionString);
            conn.Open();
            return conn;
        }
    }
}
