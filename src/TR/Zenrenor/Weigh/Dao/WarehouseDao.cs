/*
 * Stores warehouse records in two places: the local SQLite table TcWarehouses, opened fresh at
 * Common.DATABASE_PATH by each local method, and the remote service, reached through URLs from
 * Common.getUrlService. The string-returning methods report their outcome as JSON with a code
 * field (Common.CODE_SUCCESS, Common.CODE_ERROR or the connection-error code) and catch most
 * failures, so callers parse the string and check code. saveWarehouse is the local entry point: it
 * asks existWarehouse whether the id already has a row, then calls updateWarehouse or
 * createWarehouse. Apart from saveWarehouse, none of these async methods awaits anything, so each
 * runs to completion on the calling thread before its Task is returned.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Dao
{
    public class WarehouseDao
    {

        /// <summary>
        /// This method save an Warehouse (Create or Update)
        /// </summary>
        /// <param name="warehouse"></param>
        /// <returns></returns>
        public static async Task<string> saveWarehouse(Warehouse warehouse)
        {
            // Because existWarehouse returns false on a database error as well as on a missing
            // row, a failed lookup sends the record to createWarehouse, which inserts a new row.
            if (await existWarehouse(warehouse))
                return await updateWarehouse(warehouse);
            else
                return await createWarehouse(warehouse);
        }

        /// <summary>
        /// This method is used to check if an warehouse exists
        /// </summary>
        /// <param name="warehouse"></param>
        /// <returns></returns>
        public static async Task<bool> existWarehouse(Warehouse warehouse)
        {
            var returnValue = false;
            try
            {
                SqliteConnection mConnection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                mConnection.Open();
                // Existence is decided by WarehouseId alone; any row read sets true, and zero rows
                // leave false.
                var sql = "SELECT * FROM TcWarehouses WHERE WarehouseId = " +
                    warehouse.WarehouseId.ToString() + ";";

                var sqliteCommand = new SqliteCommand(sql, mConnection);

                SqliteDataReader reader = sqliteCommand.ExecuteReader();
                while (reader.Read())
                {
                    returnValue = true;
                }
                mConnection.Close();
            }
            catch (Exception e)
            {
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Create an Warehouse
        /// </summary>
        /// <param name="warehouse"></param>
        /// <returns></returns>
        public static async Task<string> createWarehouse(Warehouse warehouse)
        {
            try
            {
                SqliteConnection mConnection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                //Open the connection to the database to insert individual values
                mConnection.Open();

                SqliteCommand cmd = mConnection.CreateCommand();

                // WarehouseId is written as NULL, so the id in warehouse is ignored and the new
                // row's rowid is read back below; the name is bound as a parameter, with null
                // stored as an empty string.
                var sql = "INSERT INTO TcWarehouses (WarehouseId, InventoryId,WarehouseName) VALUES(NULL," +
                       warehouse.InventoryId.ToString() + ",@warehouseName);";

                cmd.CommandText = sql;
                cmd.Parameters.AddWithValue("@warehouseName", warehouse.WarehouseName ?? "");
                cmd.ExecuteNonQuery();
                cmd = mConnection.CreateCommand();

                // last_insert_rowid() belongs to the connection, so it has to run on this same
                // connection after the insert and before Close; the id is returned as a string in
                // data, e.g. data = "7".
                cmd.CommandText = "SELECT last_insert_rowid();";

                string WarehouseId = cmd.ExecuteScalar().ToString();
                mConnection.Close();

                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_SUCCESS,
                    message = "Warehouse was saved",
                    data = WarehouseId
                });
            }
            catch (Exception e)
            {
                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_ERROR,
                    message = "Error in Warehouse",
                });
            }
        }

        /// <summary>
        /// Update an Warehouse
        /// </summary>
        /// <param name="warehouse"></param>
        /// <returns></returns>
        public static async Task<string> updateWarehouse(Warehouse warehouse)
        {
            try
            {
                SqliteConnection mConnection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                //Open the connection to the database to insert individual values
                mConnection.Open();

                SqliteCommand cmd = mConnection.CreateCommand();

                // Success means the statement ran: the affected-row count is not read, so an id
                // with no row still returns CODE_SUCCESS.
                var sql = "UPDATE TcWarehouses SET InventoryId = " +
                    warehouse.InventoryId.ToString() + ",WarehouseName = @warehouseName" +
                    " WHERE WarehouseId = " + warehouse.WarehouseId.ToString() + ";";

                cmd.CommandText = sql;
                cmd.Parameters.AddWithValue("@warehouseName", warehouse.WarehouseName ?? "");
                cmd.ExecuteNonQuery();
                mConnection.Close();

                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_SUCCESS,
                    message = "Warehouse was saved"
                });
            }
            catch (Exception e)
            {
                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_ERROR,
                    message = "Error in Warehouse",
                });
            }
        }


        /// <summary>
        /// Get all warehouses
        /// </summary>
        /// <returns></returns>
        public static async Task<string> getAllWarehouses(int inventoryId)
        {
            var lWarehouses = new List<Warehouse>();
            // The connection is opened before the try, so a failure to open faults the returned
            // Task instead of producing the CODE_ERROR JSON.
            SqliteConnection mConnection = new SqliteConnection("Data Source=" + 
                Common.Common.DATABASE_PATH + ";");
            mConnection.Open();


            try
            {
                // An inventory with no warehouses still returns CODE_SUCCESS with an empty data
                // list.
                var sql = "SELECT * FROM TcWarehouses WHERE InventoryId = " + inventoryId.ToString() + ";";
                var sqliteCommand = new SqliteCommand(sql, mConnection);
                var reader = sqliteCommand.ExecuteReader();

                while (reader.Read())
                {
                    // int.Parse on each id column means a NULL column, which reads as an empty
                    // string, throws and turns the whole result into CODE_ERROR.
                    lWarehouses.Add(new Warehouse(
                        int.Parse(reader["WarehouseId"].ToString()),
                        int.Parse(reader["InventoryId"].ToString()),
                        reader["WarehouseName"].ToString()
                    ));
                }
                mConnection.Close();
                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_SUCCESS,
                    message = "Warehouse were retrieved",
                    data = lWarehouses,
                });
            }
            catch
            {
                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_ERROR,
                    message = "Error in Warehouse",
                });
            }
        }

        /// <summary>
        /// get warehouse id 
        /// </summary>
        /// <param name="warehouse"></param>
        /// <returns></returns>
        public static async Task<int> getId(Warehouse warehouse)
        {
            var warehouseId = 0;
            try
            {
                SqliteConnection mConnection = new SqliteConnection("Data Source=" + 
                    Common.Common.DATABASE_PATH + ";");
                mConnection.Open();

                // Matches inventory and exact name; with duplicates the loop keeps the id of the
                // last row read, and no match leaves 0.
                var sql = "SELECT * FROM TcWarehouses WHERE InventoryId = " + 
                    warehouse.InventoryId.ToString() + 
                    " AND WarehouseName = @warehouseName;";

                var sqliteCommand = new SqliteCommand(sql, mConnection);
                sqliteCommand.Parameters.AddWithValue("@warehouseName", warehouse.WarehouseName ?? "");
                SqliteDataReader reader = sqliteCommand.ExecuteReader();
                while (reader.Read())
                {
                    warehouseId = int.Parse(reader["WarehouseId"].ToString());
                }
                mConnection.Close();
            }
            catch (Exception e)
            {
                // 0 therefore means both "not found" and "lookup failed".
                warehouseId = 0;
            }
            return warehouseId;
        }

        /// <summary>
        /// get warehouse
        /// </summary>
        /// <returns></returns>
        public static async Task<string> warehouses(int inventoryId)
        {
            int everyOne = Common.Common.ID_ONE;
            try
            {
                // Builds getUrlService("/v1/inventories") + "/1/warehouses", since everyOne holds
                // Common.ID_ONE, giving the service base followed by /v1/inventories/1/warehouses.
                var client = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_INVENTORIES) + "/" + (everyOne).ToString() + "/warehouses");
                var request = new RestRequest();
                var response = client.Execute(request);

                // The body is returned unparsed; only a null Content is replaced by the
                // connection-error JSON.
                return response.Content ?? Common.Common.requestErrorConnection();
            }
            catch (WebException ex)
            {
                return Common.Common.requestErrorConnection();
            }
            catch
            {
                return Common.Common.requestErrorConnection();
            }
        }

        /// <summary>
        /// Save a warehouse
        /// </summary>
        /// <param name="warehouse"></param>
        /// <returns></returns>
        public static async Task<string> save(Warehouse warehouse)
        {
            try
            {
                // A positive WarehouseId selects a PUT to the path plus "/" + id, e.g. id 4 gives
                // .../4; 0 or below falls through to the POST further down.
                if(warehouse.WarehouseId > 0)
                {
                    var request = HttpWebRequest.CreateHttp(Common.Common.getUrlService(Common.Common.API_POST_TARES)+"/"+warehouse.WarehouseId);
                    request.ContentType = Common.Common.CONTENT_TYPE;
                    request.Method = Common.Common.METHOD_PUT;

                    // The body must be written and flushed before GetResponse sends the request;
                    // StreamWriter encodes UTF-8, matching the charset in CONTENT_TYPE.
                    using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                    {
                        var dataPost = JsonConvert.SerializeObject(new
                        {
                            warehouseId = warehouse.WarehouseId,
                            inventoryId = warehouse.InventoryId,
                            warehouseName = warehouse.WarehouseName
                        });

                        streamWriter.Write(dataPost);
                        streamWriter.Flush();
                    }
                    // GetResponse throws WebException for error statuses as well as network
                    // failures, so any server error body is replaced by the connection-error JSON
                    // from the catch below.
                    using (var streamReader = new StreamReader(request.GetResponse().GetResponseStream()))
                    {
                        return streamReader.ReadToEnd();
                    }
                }

                var requestC = HttpWebRequest.CreateHttp(Common.Common.getUrlService(Common.Common.API_POST_TARES));
                //POST METHOD
                requestC.ContentType = Common.Common.CONTENT_TYPE;
                requestC.Method = Common.Common.METHOD_POST;

                using (var streamWriter = new StreamWriter(requestC.GetRequestStream()))
                {
                    // The POST body has the same fields, including the non-positive warehouseId.
                    var dataPost = JsonConvert.SerializeObject(new
                    {
                        warehouseId = warehouse.WarehouseId,
                        inventoryId = warehouse.InventoryId,
                        warehouseName = warehouse.WarehouseName
                    });

                    streamWriter.Write(dataPost);
                    streamWriter.Flush();
                }
                using (var streamReader = new StreamReader(requestC.GetResponse().GetResponseStream()))
                {
                    return streamReader.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                return Common.Common.requestErrorConnection();
            }
            catch
            {
                return Common.Common.requestErrorConnection();
            }

        }
    }
}
