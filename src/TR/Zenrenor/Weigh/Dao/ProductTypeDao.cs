/*
 * Reads product types from a local SQLite database at Common.DATABASE_PATH and also fetches them
 * from a remote service, returning JSON text or a single id. The list reader wraps the rows in a
 * code/message/data envelope, and the name lookup returns a plain int. Each local method opens its
 * own connection before its try block, so a database that cannot be opened throws to the caller
 * instead of giving the error reply. The remote method passes the response body through unchanged,
 * or falls back to the text from Common.requestErrorConnection.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using RestSharp;
using System.Net;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Dao
{
    public class ProductTypeDao
    {
        /// <summary>
        /// Reads every local product type and wraps the list in a JSON envelope with code, message
        /// and data.
        /// </summary>
        public static async Task<string> getProductType()
        {
            // Marked async but awaits nothing, so it runs synchronously and returns an already
            // completed task.
            var productTypes = new List<ProductType>();
            SqliteConnection cnn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
            cnn.Open();
            try
            {
                SqliteCommand createCommand = new SqliteCommand("SELECT * FROM tcProductType;", cnn);
                SqliteDataReader query = createCommand.ExecuteReader();
                while (query.Read())
                {
                    // A non-numeric idProductType makes int.Parse throw, and the catch then
                    // replaces the whole list with the error envelope.
                    productTypes.Add(new ProductType(int.Parse(query["idProductType"].ToString()), query["vProductType"].ToString()));
                }
                cnn.Close();
                // An empty table still gives the success code, with data serialized as [].
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Product types were retrieved", data = productTypes });
            }
            catch (Exception)
            {
                // The error envelope carries no data field.
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in Product types" });
            }
        }

        /// <summary>
        /// Returns the id of the product type with this name, or 0 when none matches or the read fails.
        /// </summary>
        public static int getIdProductType(string vProductType)
        {
            int idProductType = 0;
            SqliteConnection cnn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
            cnn.Open();
            try
            {
                SqliteCommand createCommand = new SqliteCommand("SELECT * FROM tcProductType WHERE vProductType = @vProductType;", cnn);
                // A null name is bound as an empty string, so it only matches rows whose
                // vProductType is empty.
                createCommand.Parameters.AddWithValue("@vProductType", vProductType ?? "");
                SqliteDataReader query = createCommand.ExecuteReader();
                while (query.Read())
                {
                    // When several rows share the name, the last row read wins.
                    idProductType = int.Parse(query["idProductType"].ToString());
                }
                cnn.Close();
                return idProductType;
            }
            catch (Exception)
            {
                // Returns the id read before the failure, or 0 if none was read.
                return idProductType;
            }
        }

        /// <summary>
        /// Fetches product types from the remote service and returns the raw response body.
        /// </summary>
        public static async Task<string> productTypes()
        {
            string json;
            try
            {
                RestClient service = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_PRODUCTS_TYPES));
                RestRequest request = new RestRequest();
                // A body is returned whatever its HTTP status. Only a null Content is swapped for
                // the connection-error text.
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
