/*
 * Stores Locations records in the TdLocations table of the SQLite database at
 * Common.Common.DATABASE_PATH. saveLocation checks for a row with the record's LocationId and then
 * calls updateLocation or createLocation. Both return a JSON string with a code and a message
 * instead of throwing, and createLocation also returns the new row's id. Each call opens its own
 * connection.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Dao
{
    public class LocationDao
    {
        /// <summary>
        /// This is an upsert on LocationId. An existence check that throws counts as absent, so the
        /// record is then inserted as a new row.
        /// </summary>
        public static async Task<string> saveLocation(Locations location)
        {

            if (await existLocation(location))
            {
                return await updateLocation(location);
            }
            else
            {
                return await createLocation(location);
            }

        }

        /// <summary>
        /// Returns true when any row has the LocationId; any exception is caught and gives false.
        /// </summary>
        public static async Task<bool> existLocation(Locations location)
        {
            bool exist = false;

            try
            {
                using SqliteConnection conn = new SqliteConnection($"Data Source={Common.Common.DATABASE_PATH};");
                conn.Open();

                SqliteCommand query = new SqliteCommand("SELECT * FROM TdLocations WHERE LocationId = @LocationId;", conn);
                query.Parameters.AddWithValue("@LocationId", location.LocationId);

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


        public static async Task<string> createLocation(Locations location)
        {


            try
            {

                SqliteConnection conn = new SqliteConnection($"Data Source={Common.Common.DATABASE_PATH};");
                conn.Open();

                SqliteCommand query = conn.CreateCommand();
                // LocationId is bound to NULL, so the id in the record is ignored; the value the
                // database assigns is read back below.
                query.CommandText = "INSERT INTO TdLocations(LocationId,WarehouseId, LocationName,Description,Code) VALUES(NULL,@WarehouseId,@LocationName,@Description,@Code);";
                query.Parameters.AddWithValue("@WarehouseId", location.WarehouseId);
                // The text fields are interpolated, so a null name, description or code is stored
                // as an empty string, not NULL.
                query.Parameters.AddWithValue("@LocationName", $"{location.LocationName}");
                query.Parameters.AddWithValue("@Description", $"{location.Description}");
                query.Parameters.AddWithValue("@Code", $"{location.Code}");

                query.ExecuteNonQuery();


                // last_insert_rowid() is tracked per connection, so this query has to run on the
                // same connection right after the insert. On a connection with no inserts it
                // returns 0.
                query = conn.CreateCommand();
                query.CommandText = "SELECT last_insert_rowid();";

                // The id is returned as a string in data, for example "42", not as a number.
                string id = query.ExecuteScalar().ToString();

                conn.Close();

                return JsonConvert.SerializeObject(new
                {

                    code = Common.Common.CODE_SUCCESS,
                    message = "Locations was saved",
                    data = id

                });


            }
            catch (Exception)
            {


                return JsonConvert.SerializeObject(new
                {

                    code = Common.Common.CODE_ERROR,
                    message = "Error in Locations",

                });
            }

        }

        public static async Task<string> updateLocation(Locations location)
        {

            try
            {

                SqliteConnection conn = new SqliteConnection($"Data Source={Common.Common.DATABASE_PATH};");
                conn.Open();

                SqliteCommand query = conn.CreateCommand();
                // Rewrites all four columns of the row with this LocationId. If no row matches,
                // nothing changes and success is still reported.
                query.CommandText = "UPDATE TdLocations SET WarehouseId = @WarehouseId,LocationName = @LocationName, Description = @Description, Code = @Code WHERE LocationId = @LocationId;";
                query.Parameters.AddWithValue("@WarehouseId", location.WarehouseId);
                query.Parameters.AddWithValue("@LocationName", $"{location.LocationName}");
                query.Parameters.AddWithValue("@Description", $"{location.Description}");
                query.Parameters.AddWithValue("@Code", $"{location.Code}");
                query.Parameters.AddWithValue("@LocationId", location.LocationId);

                query.ExecuteNonQuery();
                conn.Close();

                return JsonConvert.SerializeObject(new
                {

                    code = Common.Common.CODE_SUCCESS,
                    message = "Locations was saved",

                });


            }
            catch (Exception)
            {


                return JsonConvert.SerializeObject(new
                {

                    code = Common.Common.CODE_ERROR,
                    message = "Error in Locations",

                });
            }
        }

    }
}
