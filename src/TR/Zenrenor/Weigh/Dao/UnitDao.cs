/*
 * Reads the tcUnit table from the SQLite database at Common.Common.DATABASE_PATH: one method maps
 * every row to a Unit, the other finds the idUnit for a given vUnit text. Each call opens its own
 * connection, which is disposed when the method returns. Errors are shown in a message box, and
 * the method returns what it had gathered instead of throwing.
 */
using Microsoft.Data.Sqlite;

using System;
using System.Collections.Generic;
using System.Windows;

using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Dao
{
    public class UnitDao
    {
        ///<summary>
        /// Unit 정보 출력 
        ///</summary>
        public static List<Unit> getAllUnit()
        {
            // Returned from both paths, so a failure partway through gives back the rows already
            // read.
            List<Unit> units = new List<Unit>();
            using SqliteConnection conn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
            conn.Open();

            try
            {
                SqliteDataReader reader = new SqliteCommand("SELECT * FROM tcUnit;", conn).ExecuteReader();

                while (reader.Read())
                {
                    // A NULL column reads as an empty string, which int.Parse rejects and sends to
                    // the catch.
                    units.Add(new Unit(int.Parse(reader["idUnit"].ToString()),
                        reader["vUnit"].ToString(),
                        int.Parse(reader["iStatus"].ToString()),
                        reader["dtCreation"].ToString(),
                        reader["dtLastUpdate"].ToString()
                   ));
                }

                return units;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return units;
            }
        }

        ///<summary>
        /// Unit 정보 출력 
        ///</summary>
        public static int getIdUnit(string vUnit)
        {
            // Stays 0 when no row matches or the query fails.
            int units = 0;
            using SqliteConnection conn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
            conn.Open();

            try
            {
                SqliteCommand command = new SqliteCommand("SELECT * FROM tcUnit WHERE vUnit = @vUnit;", conn);
                // A null vUnit is sent as an empty string.
                command.Parameters.AddWithValue("@vUnit", vUnit ?? string.Empty);
                SqliteDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    // If several rows match, the last one read wins.
                    units = int.Parse(reader["idUnit"].ToString());
                }

                return units;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return units;
            }
        }
    }
}
