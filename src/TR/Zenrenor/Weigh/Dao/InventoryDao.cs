/*
 * Keeps inventory records in the TdInventories table of the local SQLite database and fetches
 * inventory data from a remote REST service. saveInventory picks updateInventory or
 * createInventory depending on whether existInventory finds the InventoryId. The write, list and
 * remote methods hand their outcome back as a JSON string with a code and a message taken from
 * Common, plus a data field when there is a payload. getAllInventories limits its query to the
 * user id held in the session. The remote calls build their URLs through Common.getUrlService.
 * Each database method opens its own connection.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using Microsoft.Data.Sqlite;


namespace TR.Zenrenor.Weigh.Dao
{
    public class InventoryDao
    {
        /// <summary>
        /// method that saves a inventory
        /// </summary>
        /// <param name="inventory">Inventory object with form data</param>
        /// <returns></returns>
        public static async Task<string> saveInventory(Models.Inventory inventory)
        {
            // Lookup errors never reach the user here, because existInventory turns them into
            // false. So a failed lookup leads to an insert.
            if (await InventoryDao.existInventory(inventory) == true)
                return await InventoryDao.updateInventory(inventory);
            else
                return await InventoryDao.createInventory(inventory);
        }

        /// <summary>
        /// Method to determine if a Inventory exists.
        /// </summary>
        /// <param name="inventory">Inventory object with form data</param>
        /// <returns></returns>
        public static async Task<bool> existInventory(Models.Inventory inventory)
        {
            bool exist = false;
            try
            {
                SqliteConnection cn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                cn.Open();
                // Any matching row makes exist true, so duplicates give the same result as a
                // single row.
                string sql = @"SELECT * FROM TdInventories WHERE InventoryId = " + inventory.InventoryId + ";";
                var reader = new SqliteCommand(sql, cn).ExecuteReader();
                while (reader.Read())
                {
                    exist = true;
                }
                cn.Close();
            }
            catch (Exception)
            {
                // A failed query counts as "not found", which sends saveInventory down the insert
                // path.
                exist = false;
            }
            return exist;
        }

        /// <summary>
        /// method to insert a Inventory to the database
        /// </summary>
        /// <param name="inventory">Inventory object with form data</param>
        /// <returns></returns>
        public static async Task<string> createInventory(Models.Inventory inventory)
        {
            try
            {
                SqliteConnection cn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                cn.Open();
                SqliteCommand cmd = cn.CreateCommand();
                // InventoryId is written as a literal NULL, so the caller's InventoryId is
                // ignored. The id actually stored is read back next.
                cmd.CommandText = @"INSERT INTO TdInventories (InventoryId,UserId,InventoryName,Status,Creation,LastUpdate) VALUES(NULL,@UserId,@InventoryName,@Status,@Creation,@LastUpdate);";
                cmd.Parameters.AddWithValue("@UserId", inventory.UserId);
                cmd.Parameters.AddWithValue("@InventoryName", inventory.InventoryName ?? "");
                cmd.Parameters.AddWithValue("@Status", inventory.Status);
                cmd.Parameters.AddWithValue("@Creation", inventory.Creation ?? "");
                cmd.Parameters.AddWithValue("@LastUpdate", inventory.LastUpdate ?? "");
                cmd.ExecuteNonQuery();
                cmd = cn.CreateCommand();
                // last_insert_rowid() is tracked per connection, so it has to run on the same
                // connection as the INSERT and before Close. If the new row got rowid 7, the
                // scalar is 7 and inventoryId becomes "7".
                cmd.CommandText = "SELECT last_insert_rowid();";
                string inventoryId = cmd.ExecuteScalar().ToString();
                cn.Close();
                // The new id travels back as a string in data, such as data "7", next to the
                // success code.
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Inventory was saved", data = inventoryId });
            }
            catch (Exception e)
            {
                // The exception text is dropped. Callers only see the generic error code and
                // message.
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in Inventory" });
            }
        }

        /// <summary>
        /// method to update a inventory in the database
        /// </summary>
        /// <param name="inventory">Inventory object with form data</param>
        /// <returns></returns>
        public static async Task<string> updateInventory(Models.Inventory inventory)
        {
            
            try
            {
                SqliteConnection cn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                cn.Open();
                SqliteCommand cmd = cn.CreateCommand();
                // The row is matched by InventoryId, as existInventory found it, so a rename is
                // kept and other rows with the same name are untouched. UserId and Creation are
                // never touched.
                cmd.CommandText = @"UPDATE TdInventories SET InventoryName = @InventoryName,Status = @Status,LastUpdate = @LastUpdate WHERE InventoryId = @InventoryId;";
                cmd.Parameters.AddWithValue("@InventoryId", inventory.InventoryId);
                cmd.Parameters.AddWithValue("@InventoryName", inventory.InventoryName ?? "");
                cmd.Parameters.AddWithValue("@Status", inventory.Status);
                cmd.Parameters.AddWithValue("@LastUpdate", inventory.LastUpdate ?? "");
                cmd.ExecuteNonQuery();
                cn.Close();
                // Unlike createInventory, there is no data field, since the caller already holds
                // the id.
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Inventory was saved" });
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in Inventory" });
            }
        }

        /// <summary>
        /// method that gets a list of all the Inventories in the database
        /// </summary>
        /// <returns></returns>
        public static async Task<string> getAllInventories()
        {
            // The list is built from the session user's rows and returned as the data field of a
            // success payload. Any exception, including a failed parse, is turned into the error
            // payload.
            List<Models.Inventory> list = new List<Models.Inventory>();
            using SqliteConnection cn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
            cn.Open();
            try
            {
                // Starts from the session user in TcUsers and left-joins that user's inventories.
                // A user with no inventory still yields one row, whose ifnull defaults give
                // InventoryId 1 and InventoryName 'My Inventory'. Status, Creation and LastUpdate
                // come from the TcUsers columns. int.Parse on the session value throws when the
                // value is not numeric, which lands in the catch.
                string sql = @"SELECT TcUsers.UserId, TcUsers.Name, TcUsers.Email, TcUsers.Status, TcUsers.Creation, TcUsers.LastUpdate, ifnull(TdInventories.InventoryId, 1) As 'InventoryId',ifnull(TdInventories.InventoryName, 'My Inventory') As 'InventoryName', ifnull(TdUserGroup.UserAdminId, TcUsers.UserId) As 'UserAdminId' FROM TcUsers LEFT JOIN TdInventories ON TcUsers.UserId = TdInventories.UserId LEFT JOIN TdUserGroup ON TdUserGroup.UserId = TcUsers.UserId WHERE TcUsers.UserId = " + int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER)) + " ORDER BY InventoryName;";
                var reader = new SqliteCommand(sql, cn).ExecuteReader();
                while (reader.Read())
                {  
                    // Every column is read through ToString, and the numeric ones through
                    // int.Parse, so a NULL Status would throw here and end in the error payload.
                    list.Add(new Models.Inventory(int.Parse(reader["InventoryId"].ToString()), int.Parse(reader["UserId"].ToString()), reader["InventoryName"].ToString(), int.Parse(reader["Status"].ToString()), reader["Creation"].ToString(), reader["LastUpdate"].ToString()));
                }
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Products were retrieved", data = list });
            }
            catch (Exception e)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in products" });
            }
        }

        /// <summary>
        /// method that gets the id the database
        /// </summary>
        /// <returns></returns>
        public static async Task<int> getId(Models.Inventory inventory)
        {
            // Finds the id by owner and name together. With duplicates, the last row read wins. A
            // result of 0 means no match or an error.
            int id = 0;
            try
            {
                SqliteConnection cn = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                cn.Open();
                string sql = @"SELECT * FROM TdInventories WHERE UserId = @UserId AND InventoryName = @InventoryName;";
                SqliteCommand cmd = new SqliteCommand(sql, cn);
                cmd.Parameters.AddWithValue("@UserId", inventory.UserId);
                cmd.Parameters.AddWithValue("@InventoryName", inventory.InventoryName ?? "");
                var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    id = int.Parse(reader["InventoryId"].ToString());
                }
                cn.Close();
            }
            catch (Exception)
            {
                id = 0;
            }
            return id;
        }

        public static async Task<string> inventories()
        {
            try
            {
                // RestSharp's synchronous Execute is used. Any response body is returned as it is,
                // whatever the status, and only a null Content is replaced by the connection-error
                // payload.
                var response = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_INVENTORIES)).Execute(new RestRequest());
                return response.Content ?? Common.Common.requestErrorConnection();
            }
            catch (System.Net.WebException u)
            {
                // Both catch clauses return the same connection-error payload, so a WebException
                // is not reported differently from any other failure.
                return Common.Common.requestErrorConnection();
            }
            catch
            {
                return Common.Common.requestErrorConnection();
            }
        }
        
        public static async Task<string> searchInventories(int id)
        {
            try
            {
                // Appends the id and the warehouses segment to the inventories endpoint, so id 3
                // asks for that endpoint followed by /3/warehouses.
                var response = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_INVENTORIES) + "/" + id + "/warehouses").Execute(new RestRequest());
                return response.Content ?? Common.Common.requestErrorConnection();
            }
            catch (Exception e)
            {
                // Unlike inventories, an exception here yields a generic error JSON instead of
                // requestErrorConnection.
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in Inventories" });
            }
        }
    }
}
