namespace Escales
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    /// <summary>
    /// The program's database access: one SQL Server connection, opened on first use and closed on
    /// Dispose.
    /// </summary>
    public class DBContext : IDisposable
    {
        private readonly SqlConnection _connection;

        public DBContext(string connection)
        {
            this._connection = new SqlConnection(connection);
        }

        /// <summary>
        /// One dictionary per row, from column name to value (DBNull for NULL).
        /// </summary>
        public List<Dictionary<string, object>> GetTableDictionary(string query, SqlParameter[] parameters)
        {
            var table = new List<Dictionary<string, object>>();
            using (var command = new SqlCommand(query, this.Open()))
            {
                if (parameters != null)
                    command.Parameters.AddRange(parameters);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new Dictionary<string, object>();
                        for (int i = 0; i < reader.FieldCount; i++)
                            row[reader.GetName(i)] = reader.GetValue(i);
                        table.Add(row);
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// The first column of each row becomes the key and the second its value.
        /// </summary>
        public Dictionary<TKey, TValue> GetDictionary<TKey, TValue>(string query)
        {
            var dictionary = new Dictionary<TKey, TValue>();
            using (var command = new SqlCommand(query, this.Open()))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                    dictionary[(TKey)Convert.ChangeType(reader.GetValue(0), typeof(TKey))] = (TValue)Convert.ChangeType(reader.GetValue(1), typeof(TValue));
            }
            return dictionary;
        }

        private SqlConnection Open()
        {
            if (this._connection.State != ConnectionState.Open)
                this._connection.Open();
            return this._connection;
        }

        public void Dispose()
        {
            this._connection.Dispose();
        }
    }
}
