/*
 * Holds one process-wide SQLite connection to a relative database path, opened lazily the first
 * time Instance is read. Its static create method builds a database from a schema script only when
 * the file is missing.
 */
using Microsoft.Data.Sqlite;

namespace TR.Zenrenor.Weigh.Dao
{
    public class ZenrenorWeighDataBase
    {
        public static ZenrenorWeighDataBase instance = null;
        public static readonly object padlock = new object();
        private SqliteConnection conn = new SqliteConnection("Data Source=Dao/zenrenor_weigh.db;");

        public SqliteConnection Connection { get; set; }

        private ZenrenorWeighDataBase() {
            conn.Open();
            Connection = conn;
        }
        public static ZenrenorWeighDataBase Instance
        {
            get
            {
                // The lock ensures that threads racing on the first read construct a single
                // instance, which opens the connection once.
                lock (padlock)
                {
                    if (instance == null)
                        instance = new ZenrenorWeighDataBase();
                    return instance;
                }
            }
        }

        public SqliteConnection Open()
        {
            conn.Open();
            return conn;
        }

        public SqliteConnection Close()
        {
            conn.Close();
            return conn;

        }

        /// <summary>
        /// Creates the database at databasePath from the schema file when the database does not exist yet.
        /// </summary>
        public static void create(string databasePath, string schemaPath)
        {
            // Only the file's presence is checked, so an existing file is never re-initialised,
            // even if empty.
            if (System.IO.File.Exists(databasePath))
                return;
            using (var connection = new SqliteConnection("Data Source=" + databasePath + ";"))
            {
                connection.Open();
                // The entire schema file runs as one command text.
                new SqliteCommand(System.IO.File.ReadAllText(schemaPath), connection).ExecuteNonQuery();
            }
        }
    }
}
