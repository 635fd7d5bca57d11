/*
 * Reads and writes rows of the TdInventoryItems table in the SQLite database at
 * Common.Common.DATABASE_PATH. saveInventoryItems checks whether a row with the record's
 * InventoryItemId exists and then inserts or updates it. The write methods report their outcome as
 * a JSON string with a code and a message instead of throwing. The three getters find a row by the
 * product's idProduct and InventoryId and return one column as an int, with 0 when there is no
 * match or any error. Each method opens its own connection, so calls share no state.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Dao
{
    public class InventoryItemsDao
    {

        /// <summary>
        /// This is an upsert keyed on InventoryItemId: a matching row is overwritten, and any other
        /// id becomes a new row. An existence check that fails with an error also leads to an
        /// insert.
        /// </summary>
        public static async Task<string> saveInventoryItems(InventoryItems inventoryItems)
        {

            if (await existInventoryItems(inventoryItems))
            {

                return await updateInventoryItems(inventoryItems);

            }
            else
            {

                return await createInventoryItems(inventoryItems);
            }

        }


        /// <summary>
        /// Returns true when at least one row has the id; extra matching rows only set the flag
        /// again. Any exception, such as a missing table or file, is caught and reported as false,
        /// the same as a missing row.
        /// </summary>
        public static async Task<bool> existInventoryItems(InventoryItems inventoryItems)
        {
            bool exist = false;

            try
            {
                SqliteConnection conn = new SqliteConnection($"Data Source={Common.Common.DATABASE_PATH};");
                conn.Open();

                SqliteCommand query = new SqliteCommand("SELECT * FROM TdInventoryItems WHERE InventoryItemId = @InventoryItemId;", conn);
                query.Parameters.AddWithValue("@InventoryItemId", inventoryItems.InventoryItemId);

                SqliteDataReader reader = query.ExecuteReader();

                while (reader.Read())
                {
                    exist = true;
                }

                conn.Close();

            }
            catch (Exception)
            {

                exist = false;
            }

            return exist;
        }


        public static async Task<string> createInventoryItems(InventoryItems inventoryItems)
        {


            try
            {

                SqliteConnection conn = new SqliteConnection($"Data Source={Common.Common.DATABASE_PATH};");
                conn.Open();

                SqliteCommand query = conn.CreateCommand();

                // InventoryItemId is bound to NULL, so the id held in the record is not used here
                // and the value is left to the database.
                query.CommandText = "INSERT INTO TdInventoryItems (InventoryItemId,InventoryId,ProductId,QuantityOnHand,QuantityAvailable,Status,Creation,LastUpdate) " +
                    "VALUES(NULL,@InventoryId,@ProductId,@QuantityOnHand,@QuantityAvailable," +
                                "@Status,@Creation,@LastUpdate);";
                query.Parameters.AddWithValue("@InventoryId", inventoryItems.InventoryId);
                query.Parameters.AddWithValue("@ProductId", inventoryItems.ProductId);
                query.Parameters.AddWithValue("@QuantityOnHand", inventoryItems.QuantityOnHand);
                query.Parameters.AddWithValue("@QuantityAvailable", inventoryItems.QuantityAvailable);
                query.Parameters.AddWithValue("@Status", inventoryItems.Status);
                // The timestamps are stored as interpolated text, so their stored form is whatever
                // string the values format to.
                query.Parameters.AddWithValue("@Creation", $"{inventoryItems.Creation}");
                query.Parameters.AddWithValue("@LastUpdate", $"{inventoryItems.LastUpdate}");

                query.ExecuteNonQuery();
                conn.Close();

                // Success is reported after ExecuteNonQuery without checking the affected row
                // count. Unlike LocationDao.createLocation, the new id is not returned.
                return JsonConvert.SerializeObject(new
                {

                    code = Common.Common.CODE_SUCCESS,
                    message = "InventoryItems was saved",

                });


            }
            catch (Exception)
            {


                // Any exception during open, binding or execution ends here. Its details are
                // dropped, and only the fixed error code and message reach the caller.
                return JsonConvert.SerializeObject(new
                {

                    code = Common.Common.CODE_ERROR,
                    message = "Error in InventoryItems",

                });
            }

        }

        /// <summary>
        /// Overwrites InventoryId, both quantities, Status and LastUpdate in the row matched by
        /// InventoryItemId; ProductId and Creation keep their stored values. If no row matches,
        /// nothing changes and the success JSON is still returned.
        /// </summary>
        public static async Task<string> updateInventoryItems(InventoryItems inventoryItems)
        {

            try
            {

                SqliteConnection conn = new SqliteConnection($"Data Source={Common.Common.DATABASE_PATH};");
                conn.Open();

                SqliteCommand query = conn.CreateCommand();
                query.CommandText = "UPDATE TdInventoryItems SET InventoryId = @InventoryId,QuantityOnHand = @QuantityOnHand,QuantityAvailable = @QuantityAvailable,Status = @Status,LastUpdate = @LastUpdate " +
                     "WHERE InventoryItemId = @InventoryItemId;";
                query.Parameters.AddWithValue("@InventoryId", inventoryItems.InventoryId);
                query.Parameters.AddWithValue("@QuantityOnHand", inventoryItems.QuantityOnHand);
                query.Parameters.AddWithValue("@QuantityAvailable", inventoryItems.QuantityAvailable);
                query.Parameters.AddWithValue("@Status", inventoryItems.Status);
                query.Parameters.AddWithValue("@LastUpdate", $"{inventoryItems.LastUpdate}");
                query.Parameters.AddWithValue("@InventoryItemId", inventoryItems.InventoryItemId);

                query.ExecuteNonQuery();
                conn.Close();

                return JsonConvert.SerializeObject(new
                {

                    code = Common.Common.CODE_SUCCESS,
                    message = "Inventories was saved",

                });


            }
            catch (Exception)
            {


                return JsonConvert.SerializeObject(new
                {

                    code = Common.Common.CODE_ERROR,
                    message = "Error in Inventories",

                });
            }
        }

        /// <summary>
        /// Rows are matched on the (idProduct, InventoryId) pair. If several rows match, each read
        /// overwrites the value, so the last row's InventoryItemId is returned. With no match, or
        /// on any error, the result is 0.
        /// </summary>
        public static async Task<int> getId(Product product)
        {

            int inventoryItemId = 0;

            try
            {
                SqliteConnection conn = new SqliteConnection($"Data Source={Common.Common.DATABASE_PATH};");
                conn.Open();
                SqliteCommand sqliteCommand = new SqliteCommand("SELECT * FROM TdInventoryItems WHERE ProductId = @ProductId AND InventoryId = @InventoryId;", conn);
                sqliteCommand.Parameters.AddWithValue("@ProductId", product.idProduct);
                sqliteCommand.Parameters.AddWithValue("@InventoryId", product.InventoryId);
                SqliteDataReader reader = sqliteCommand.ExecuteReader();


                while (reader.Read())
                {
                    inventoryItemId = int.Parse(reader["InventoryItemId"].ToString());
                }

                conn.Close();

            }
            catch (Exception)
            {

                inventoryItemId = 0;
            }

            return inventoryItemId;

        }


        /// <summary>
        /// Uses the same lookup as getId but reads QuantityAvailable. Because 0 is also the
        /// fallback, a stored 0 cannot be told apart from a missing row or a failed read.
        /// </summary>
        public static async Task<int> getQuantityAvailable(Product product)
        {

            int quantityAvailable = 0;

            try
            {
                SqliteConnection conn = new SqliteConnection($"Data Source={Common.Common.DATABASE_PATH};");
                conn.Open();
                SqliteCommand sqliteCommand = new SqliteCommand("SELECT * FROM TdInventoryItems WHERE ProductId = @ProductId AND InventoryId = @InventoryId;", conn);
                sqliteCommand.Parameters.AddWithValue("@ProductId", product.idProduct);
                sqliteCommand.Parameters.AddWithValue("@InventoryId", product.InventoryId);
                SqliteDataReader reader = sqliteCommand.ExecuteReader();


                while (reader.Read())
                {
                    quantityAvailable = int.Parse(reader["QuantityAvailable"].ToString());
                }

                conn.Close();

            }
            catch (Exception)
            {

                quantityAvailable = 0;
            }

            return quantityAvailable;

        }
        /// <summary>
        /// Follows the same rules for QuantityOnHand: the last matching row wins, and a missing row
        /// or an error gives 0. For example, a stored 12 returns 12, while a stored 12.5 makes
        /// int.Parse throw, so the result is 0.
        /// </summary>
        public static async Task<int> getQuantityOnHand(Product product)
        {

            int quantityOnHand = 0;

            try
            {
                SqliteConnection conn = new SqliteConnection($"Data Source={Common.Common.DATABASE_PATH};");
                conn.Open();
                SqliteCommand sqliteCommand = new SqliteCommand("SELECT * FROM TdInventoryItems WHERE ProductId = @ProductId AND InventoryId = @InventoryId;", conn);
                sqliteCommand.Parameters.AddWithValue("@ProductId", product.idProduct);
                sqliteCommand.Parameters.AddWithValue("@InventoryId", product.InventoryId);
                SqliteDataReader reader = sqliteCommand.ExecuteReader();


                while (reader.Read())
                {
                    quantityOnHand = int.Parse(reader["QuantityOnHand"].ToString());
                }

                conn.Close();

            }
            catch (Exception)
            {

                quantityOnHand = 0;
            }

            return quantityOnHand;

        }

        /// <summary>
        /// Unlike updateInventoryItems, this targets rows by InventoryId and ProductId, the same
        /// pair the getters query on, so every row sharing that pair is updated. The record's
        /// InventoryItemId, QuantityOnHand and Creation are not used.
        /// </summary>
        public static async Task<string> updateQuantityAvailable(InventoryItems inventoryItems)
        {

            try
            {

                SqliteConnection conn = new SqliteConnection($"Data Source={Common.Common.DATABASE_PATH};");
                conn.Open();

                SqliteCommand query = conn.CreateCommand();
                query.CommandText = "UPDATE TdInventoryItems SET QuantityAvailable = @QuantityAvailable,Status = @Status,LastUpdate = @LastUpdate " +
                     "WHERE InventoryId = @InventoryId AND ProductId = @ProductId;";
                query.Parameters.AddWithValue("@QuantityAvailable", inventoryItems.QuantityAvailable);
                query.Parameters.AddWithValue("@Status", inventoryItems.Status);
                query.Parameters.AddWithValue("@LastUpdate", $"{inventoryItems.LastUpdate}");
                query.Parameters.AddWithValue("@InventoryId", inventoryItems.InventoryId);
                query.Parameters.AddWithValue("@ProductId", inventoryItems.ProductId);

                query.ExecuteNonQuery();
                conn.Close();

                return JsonConvert.SerializeObject(new
                {

                    code = Common.Common.CODE_SUCCESS,
                    message = "InventoryItems was saved",

                });


            }
            catch (Exception)
            {


                return JsonConvert.SerializeObject(new
                {

                    code = Common.Common.CODE_ERROR,
                    message = "Error in InventoryItems",

                });
            }
        }

    }
}
