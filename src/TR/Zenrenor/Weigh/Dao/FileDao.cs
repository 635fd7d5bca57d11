/*
 * Stores and reads file records in the tcFile table of the local SQLite database at
 * Common.DATABASE_PATH. saveFile chooses between updateFile and createFile by first asking
 * existFile whether the object's idFile already has a row. getIdFile and getImage read single
 * values back, by filename and by id. Each method opens its own connection, so the only shared
 * state is the database file. Errors raised inside each try block are shown in a message box
 * instead of being thrown, and callers get the method's starting value (false, 0 or an empty
 * string).
 */
using System;
using System.Windows;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using Microsoft.Data.Sqlite;


namespace TR.Zenrenor.Weigh.Dao
{
    public class FileDao
    {
        /// <summary>
        /// Upsert keyed on idFile. A record whose idFile matches no row is inserted. Because
        /// createFile ignores file.idFile, a caller that needs the stored id must look it up
        /// afterwards, for example with getIdFile.
        /// </summary>
        public void saveFile(Models.File file)
        {
            if (existFile(file))
                updateFile(file);
            else
                createFile(file);
        }

        public bool existFile(Models.File file)
        {
            bool exist = false;
            try
            {
                SqliteConnection cn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                cn.Open();
                // The rows are read only to set the flag. Any matching row at all makes exist
                // true.
                string sql = @"SELECT * FROM tcFile WHERE idFile = " + file.idFile + ";";
                var reader = new SqliteCommand(sql, cn).ExecuteReader();
                while (reader.Read())
                {
                    exist = true;
                }
                cn.Close();
            }
            catch (Exception e)
            {
                // exist stays false after an error, so saveFile then falls through to createFile.
                MessageBox.Show(e.Message, "", MessageBoxButton.OK);
            }
            return exist;
        }

        public void updateFile(Models.File file)
        {
            // Every column except dtCreation is rewritten, so the creation stamp written by
            // createFile survives later updates.
            string sql = @"UPDATE tcFile SET idFileType = @idFileType,vFilename = @vFilename,vPath = @vPath,iStatus = @iStatus,dtLastUpdate = @dtLastUpdate WHERE idFile = @idFile;";
            try
            {
                SqliteConnection cn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                cn.Open();
                SqliteCommand cmd = cn.CreateCommand();
                cmd.CommandText = sql;
                cmd.Parameters.AddWithValue("@idFileType", file.idFileType);
                // Null strings are stored as empty strings rather than as NULL. The same applies
                // to vPath and dtLastUpdate.
                cmd.Parameters.AddWithValue("@vFilename", file.vFilename ?? "");
                cmd.Parameters.AddWithValue("@vPath", file.vPath ?? "");
                cmd.Parameters.AddWithValue("@iStatus", file.iStatus);
                cmd.Parameters.AddWithValue("@dtLastUpdate", file.dtLastUpdate ?? "");
                cmd.Parameters.AddWithValue("@idFile", file.idFile);
                cmd.ExecuteNonQuery();
                cn.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "", MessageBoxButton.OK);
            }
        }

        public void createFile(Models.File file)
        {
            // idFile is written as a literal NULL rather than bound from the object, so
            // file.idFile plays no part in the insert.
            string sql = @"INSERT INTO tcFile (idFile, idFileType,vFilename,vPath,iStatus,dtCreation,dtLastUpdate) VALUES(NULL,@idFileType,@vFilename,@vPath,@iStatus,@dtCreation,@dtLastUpdate);";
            try
            {
                SqliteConnection cn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                cn.Open();
                SqliteCommand cmd = cn.CreateCommand();
                cmd.CommandText = sql;
                cmd.Parameters.AddWithValue("@idFileType", file.idFileType);
                cmd.Parameters.AddWithValue("@vFilename", file.vFilename ?? "");
                cmd.Parameters.AddWithValue("@vPath", file.vPath ?? "");
                cmd.Parameters.AddWithValue("@iStatus", file.iStatus);
                cmd.Parameters.AddWithValue("@dtCreation", file.dtCreation ?? "");
                cmd.Parameters.AddWithValue("@dtLastUpdate", file.dtLastUpdate ?? "");
                cmd.ExecuteNonQuery();
                cn.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Looks the id up by vFilename alone. When several rows share a name, each read overwrites
        /// idFile, so the last row returned wins. A result of 0 means no match.
        /// </summary>
        public static int getIdFile(Models.File file)
        {
            int idFile = 0;
            using SqliteConnection cn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
            // Open sits outside the try, so a failure to open the database reaches the caller
            // instead of showing a message box. The using declaration disposes the connection when
            // the method returns.
            cn.Open();
            try
            {
                string sql = @"SELECT idFile FROM tcFile WHERE vFilename = @vFilename;";
                SqliteCommand cmd = new SqliteCommand(sql, cn);
                cmd.Parameters.AddWithValue("@vFilename", file.vFilename ?? "");
                var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    idFile = int.Parse(reader["idFile"].ToString());
                }
                return idFile;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "", MessageBoxButton.OK);
                return idFile;
            }
        }

        public static string getImage(int idFile)
        {
            string image = "";
            using SqliteConnection cn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
            cn.Open();
            try
            {
                // Returns the stored vPath for the id, or an empty string when no row has that id.
                string sql = @"SELECT vPath FROM tcFile WHERE idFile = " + idFile + ";";
                var reader = new SqliteCommand(sql, cn).ExecuteReader();
                while (reader.Read())
                {
                    image = reader["vPath"].ToString();
                }
                return image;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "", MessageBoxButton.OK);
                return image;
            }
        }
    }
}
