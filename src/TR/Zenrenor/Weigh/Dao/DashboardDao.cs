/*
 * Builds dashboard data, namely counts of products, transactions and folios and the latest
 * inventory quantities per product. The local methods read these from SQLite and return JSON
 * envelopes of code, message and data. The two service methods return raw response bodies from web
 * endpoints. The local methods open the connection before their try block, so a failure to open
 * surfaces through the returned task instead of as error JSON.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using RestSharp;
using System.Net;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Dao
{
    public class DashboardDao
    {
        public static async Task<string> getTotals()
        {
            bool Found = false;
            string iTotalProducts = "";
            string iTotalTransactions = "";
            string iTotalFolios = "";
            SqliteConnection cnn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
            cnn.Open();
            try
            {
                // The subquery counts every product. The outer counts take the non-null
                // TransactionId and Folio values across the left join, so a product with no
                // transactions adds a row but nothing to either count.
                SqliteCommand createCommand = new SqliteCommand("SELECT (SELECT count(tcProduct.idProduct) FROM tcProduct)  As 'iTotalProducts', count(TdTransactions.TransactionId) As 'iTotalTransactions', count(TdTransactions.Folio) As 'iTotalFolios' FROM tcProduct LEFT JOIN TdTransactions ON tcProduct.idProduct = TdTransactions.ProductId; ", cnn);
                SqliteDataReader query = createCommand.ExecuteReader();
                while (query.Read())
                {
                    // Counts are kept in their text form and sent as strings in the data object.
                    iTotalProducts = query["iTotalProducts"].ToString()!;
                    iTotalTransactions = query["iTotalTransactions"].ToString()!;
                    iTotalFolios = query["iTotalFolios"].ToString()!;
                    Found = true;
                }
                cnn.Close();
                // Found records that the reader produced a row; only then are the totals returned
                // as a success.
                if (Found)
                {
                    var data = new { iTotalProducts = iTotalProducts, iTotalTransactions = iTotalTransactions, iTotalFolios = iTotalFolios };
                    return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Totals was found", data = data });
                }
                else
                {
                    return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Totals was not found" });
                }
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Totals in products" });
            }
        }

        public static async Task<string> getDashboards()
        {
            var dashboards = new List<Dashboard>();
            SqliteConnection cnn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
            cnn.Open();
            try
            {
                // Products without an inventory item still appear through the left join with empty
                // quantity text. SQLite orders NULL as smallest, so under DESC they sort after
                // dated rows, and only the first ten rows are kept.
                SqliteCommand createCommand = new SqliteCommand("SELECT tcProduct.vCode, tcProduct.vName AS 'vProductName', TdInventoryItems.QuantityAvailable AS 'iQuantityAvailable', datetime(TdInventoryItems.LastUpdate) As 'LastUpdate' FROM tcProduct LEFT JOIN TdInventoryItems ON tcProduct.idProduct = TdInventoryItems.ProductId ORDER BY datetime(TdInventoryItems.LastUpdate) DESC LIMIT 0, 10;", cnn);
                SqliteDataReader query = createCommand.ExecuteReader();
                while (query.Read())
                {
                    dashboards.Add(new Dashboard() { vCode = query["vCode"].ToString(), vProductName = query["vProductName"].ToString(), iQuantityAvailable = query["iQuantityAvailable"].ToString() });
                }
                cnn.Close();
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Dashboard were retrieved", data = dashboards });
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in Dashboard" });
            }
        }

        public static async Task<string> dashboards()
        {
            string json;
            try
            {
                // Sends a default GET to the products dashboard endpoint built by getUrlService; a
                // missing body becomes the connection error JSON.
                RestClient service = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_DASHBOARDS_PRODUCTS));
                RestRequest request = new RestRequest();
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

        public static async Task<string> totals()
        {
            string json;
            try
            {
                // Same pattern as dashboards, against the totals endpoint.
                RestClient service = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_DASHBOARDS_TOTALS));
                RestRequest request = new RestRequest();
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
