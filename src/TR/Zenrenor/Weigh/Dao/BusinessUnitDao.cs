/*
 * Reads business units from the local SQLite database and fetches them from the web service. Each
 * local method opens its own connection from Common.DATABASE_PATH, and because Open runs before
 * the try, a failure to open throws to the caller. getBusinessUnit wraps its rows in a JSON
 * envelope of code, message and data. getIdBusinessUnit maps a name to its id, and businessUnits
 * returns the service's raw response body.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using RestSharp;
using System.Net;
using System.Windows;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Dao
{
    public class BusinessUnitDao
    {
        /// <summary>
        /// If any row's idBusinessUnit isn't an integer, int.Parse throws and the whole call yields
        /// the error JSON with no data. An empty table yields success with an empty array.
        /// </summary>
        public static async Task<string> getBusinessUnit()
        {
            var businessUnits = new List<BusinessUnit>();
            using SqliteConnection cnn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
            cnn.Open();
            try
            {
                SqliteCommand createCommand = new SqliteCommand("SELECT * FROM tcBusinessUnit;", cnn);
                SqliteDataReader query = createCommand.ExecuteReader();
                while (query.Read())
                {
                    businessUnits.Add(new BusinessUnit(int.Parse(query["idBusinessUnit"].ToString()), query["vBusinessUnit"].ToString()));
                }
                cnn.Close();
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Business units were retrieved", data = businessUnits });
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in Business units" });
            }
        }
        public static int getIdBusinessUnit(string vBusinessUnit)
        {
            int idBusinessUnit = 0;
            using SqliteConnection cnn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
            cnn.Open();
            try
            {
                SqliteCommand createCommand = new SqliteCommand("SELECT * FROM tcBusinessUnit WHERE vBusinessUnit = @vBusinessUnit;", cnn);
                // A null name is matched as an empty string.
                createCommand.Parameters.AddWithValue("@vBusinessUnit", vBusinessUnit ?? "");
                SqliteDataReader query = createCommand.ExecuteReader();
                // If several rows share the name, the loop keeps the last id it reads; with no
                // match the result stays 0.
                while (query.Read())
                {
                    idBusinessUnit = int.Parse(query["idBusinessUnit"].ToString());
                }
                return idBusinessUnit;
            }
            catch (Exception e)
            {
                // Errors are shown to the user instead of being thrown, and the id read so far is
                // still returned.
                MessageBox.Show(e.Message, "", MessageBoxButton.OK);
                return idBusinessUnit;
            }
        }

        public static async Task<string> businessUnits()
        {
            string json;
            try
            {
                RestClient service = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_BUSINESS_UNITS));
                RestRequest request = new RestRequest();
                // A failed request throws here or leaves the content unset; either is turned into
                // the connection error JSON.
                json = service.Execute(request).Content ?? Common.Common.requestErrorConnection();
            }
            catch (WebException)
            {
                json = Common.Common.requestErrorConnection();
            }
            catch
            {
                json = Common.Common.requestErrorConnection();
            }
            return json;
        }
    }
}
