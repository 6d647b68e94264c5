// Stand-in for the DBQueryEngine of the host's common library (Intel.SUR.Common): runs statements on one SQLite file.
using System;
using System.Data;
using System.Data.SQLite;

namespace Intel.SUR.Common
{
    public class DBQueryEngine : IDisposable
    {
        private SQLiteConnection connection;

        public void InitDBConnection(string dbPath, SvcLogger logger)
        {
            connection = new SQLiteConnection("Data Source=" + dbPath);
            connection.Open();
        }

        // Runs a statement with parameters bound to its ? placeholders in order, and returns its rows.
        public DataTable RunQuery(string query, object[] parameters)
        {
            using (SQLiteCommand command = new SQLiteCommand(query, connection))
            {
                foreach (object parameter in parameters ?? new object[0])
                {
                    command.Parameters.Add(new SQLiteParameter { Value = parameter });
                }
                DataTable result = new DataTable();
                result.Load(command.ExecuteReader());
                return result;
            }
        }

        // Inserts each row of data on the connection that InitDBConnection opened on dbPath.
        public void InsertDataTableInto(string dbPath, DataTable data, string insertStatement)
        {
            foreach (DataRow row in data.Rows)
            {
                RunQuery(insertStatement, row.ItemArray);
            }
        }

        public void Dispose()
        {
            connection?.Dispose();
        }
    }
}
