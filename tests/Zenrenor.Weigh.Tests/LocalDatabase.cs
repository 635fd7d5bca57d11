/*
 * Gives each test its own throwaway SQLite database in a new temp folder, built from the schema
 * script the program ships through ZenrenorWeighDataBase.create. The constructor also points the
 * program's static DATABASE_PATH at that file and turns on local mode. Because those settings are
 * static and shared by every test, the assembly attribute turns off parallel test runs, so one
 * instance cannot swap the path out from under another. Execute and AddTransaction write rows
 * straight to whichever database DATABASE_PATH names when they are called. Dispose clears the
 * connection pools first, since pooled connections can keep the file open and block deleting the
 * folder.
 */
using Microsoft.Data.Sqlite;
using TR.Zenrenor.Weigh.Dao;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Zenrenor.Weigh.Tests
{
    /// <summary>
    /// A fresh local database made from the schema the program ships, in a temp folder, with the program in local mode.
    /// </summary>
    public class LocalDatabase : IDisposable
    {
        public string Folder { get; } = Directory.CreateTempSubdirectory("zenrenor-weigh-").FullName;

        public LocalDatabase()
        {
            TR.Zenrenor.Weigh.Common.Common.DATABASE_PATH = Path.Combine(Folder, "zenrenor_weigh.db");
            TR.Zenrenor.Weigh.Common.Common.MODE_LOCAL = true;
            ZenrenorWeighDataBase.create(TR.Zenrenor.Weigh.Common.Common.DATABASE_PATH, Path.Combine(AppContext.BaseDirectory, "Dao", "zenrenor_weigh.sql"));
        }

        public void Execute(string sql, params (string name, object value)[] parameters)
        {
            using var connection = new SqliteConnection("Data Source=" + TR.Zenrenor.Weigh.Common.Common.DATABASE_PATH + ";");
            connection.Open();
            var command = new SqliteCommand(sql, connection);
            foreach (var (name, value) in parameters)
                command.Parameters.AddWithValue(name, value);
            command.ExecuteNonQuery();
        }

        public void AddTransaction(int productId, string folio, int step, float netWeight, string creation)
        {
            // Each row gets user 2, type '1', Tare 0 and 3 pieces, so Weight and NetWeight both
            // hold netWeight, and the creation text fills both Creation and LastUpdate.
            Execute("INSERT INTO TdTransactions (UserId, ProductId, TransactionType, Weight, Tare, NetWeight, TotalPieces, Comment, Folio, Step, Status, Creation, LastUpdate) " +
                    "VALUES (2, $product, '1', $net, 0, $net, 3, '', $folio, $step, 1, $creation, $creation);",
                ("$product", productId), ("$net", netWeight), ("$folio", folio), ("$step", step), ("$creation", creation));
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            Directory.Delete(Folder, true);
        }
    }
}
