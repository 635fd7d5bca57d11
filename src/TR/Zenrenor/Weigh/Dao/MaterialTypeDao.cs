/*
 * Manages material types in the tcMaterialType table and also fetches them from a remote service.
 * The instance methods saveMaterialType, existMaterialType, createMaterialType and
 * updateMaterialType form a synchronous upsert that shows errors in a WPF MessageBox instead of
 * returning them. The static getAllMaterialType returns the stored types as a JSON string with a
 * code, a message and the data. The static materialTypes passes the remote response body straight
 * through.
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
    public class MaterialTypeDao
    {

        /// <summary>
        /// This is an upsert on idMaterialType. If the existence check throws, its message is shown
        /// and it returns false, so an insert is attempted next and can show a second message.
        /// </summary>
        public void saveMaterialType(MaterialType materialType) {


            if(existMaterialType(materialType))
            {
                updateMaterialType(materialType);
            }
            else
            {
                createMaterialType(materialType);
            }


        }

        /// <summary>
        /// Selects every type sorted by name; vType is aliased to vMaterialType so both the ORDER
        /// BY and the reader use that name. An empty table gives success with an empty data list.
        /// </summary>
        public static async Task<string> getAllMaterialType()
        {

            List<MaterialType> materialTypes = new List<MaterialType>();

            using SqliteConnection conn = new SqliteConnection($"Data Source={Common.Common.DATABASE_PATH};");
            // The connection is opened before the try, so a failure to open faults the returned
            // task instead of producing the error JSON.
            conn.Open();
            try
            {
                SqliteCommand query = new SqliteCommand($"SELECT idMaterialType,vType AS 'vMaterialType' FROM tcMaterialType ORDER BY vMaterialType;", conn);

                SqliteDataReader reader = query.ExecuteReader();

                while (reader.Read())
                {

                    // Both columns are passed to the MaterialType constructor as strings, the id
                    // included.
                    materialTypes.Add(new MaterialType(reader["idMaterialType"].ToString(), reader["vMaterialType"].ToString()));
                }

                return JsonConvert.SerializeObject(new
                {

                    code = Common.Common.CODE_SUCCESS,
                    message = "Material types were retrieved",
                    data = materialTypes

                });
            }
            catch (Exception)
            {


                return JsonConvert.SerializeObject(new
                {

                    code = Common.Common.CODE_ERROR,
                    message = "Error in Material types",

                });
            }
        }

        /// <summary>
        /// Returns true when any row has the idMaterialType. On an exception the message is shown
        /// to the user and false is returned.
        /// </summary>
        public bool existMaterialType(MaterialType materialType)
        {
            bool exist = false;

            try
            {
                SqliteConnection conn = new SqliteConnection($"Data Source={Common.Common.DATABASE_PATH};");
                conn.Open();

                SqliteCommand query = new SqliteCommand("SELECT * FROM tcMaterialType WHERE idMaterialType = @idMaterialType;", conn);
                query.Parameters.AddWithValue("@idMaterialType", materialType.idMaterialType);

                SqliteDataReader reader = query.ExecuteReader();

                while (reader.Read())
                {
                    exist = true;
                }

                conn.Close();

            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message, "", MessageBoxButton.OK );
            }

            return exist;
        }
        public void createMaterialType(MaterialType materialType)
        {

            try
            {

                using SqliteConnection conn = new SqliteConnection($"Data Source={Common.Common.DATABASE_PATH};");
                conn.Open();
                SqliteCommand query = conn.CreateCommand();

                // idMaterialType is bound to NULL and the new id is not read back, so the caller's
                // record keeps whatever id it had.
                query.CommandText = "INSERT INTO tcMaterialType " +
                                    "(idMaterialType,vType,iStatus,dtCreation,dtLastUpdate) " +
                                    "VALUES(NULL,@vType,@iStatus,@dtCreation,@dtLastUpdate);";
                query.Parameters.AddWithValue("@vType", $"{materialType.vType}");
                query.Parameters.AddWithValue("@iStatus", materialType.iStatus);
                query.Parameters.AddWithValue("@dtCreation", $"{materialType.dtCreation}");
                query.Parameters.AddWithValue("@dtLastUpdate", $"{materialType.dtLastUpdate}");



                query.ExecuteNonQuery();
                conn.Close();

            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message, "", MessageBoxButton.OK );
            }

        }

        public void updateMaterialType(MaterialType materialType)
        {

            try
            {

                using SqliteConnection conn = new SqliteConnection($"Data Source={Common.Common.DATABASE_PATH};");
                conn.Open();
                SqliteCommand query = conn.CreateCommand();


                // dtCreation keeps its stored value; idMaterialType is used only to select the
                // row.
                query.CommandText = "UPDATE tcMaterialType SET vType = @vType,iStatus = @iStatus,dtLastUpdate = @dtLastUpdate " +
                     "WHERE idMaterialType = @idMaterialType;";
                query.Parameters.AddWithValue("@vType", $"{materialType.vType}");
                query.Parameters.AddWithValue("@iStatus", materialType.iStatus);
                query.Parameters.AddWithValue("@dtLastUpdate", $"{materialType.dtLastUpdate}");
                query.Parameters.AddWithValue("@idMaterialType", materialType.idMaterialType);


                query.ExecuteNonQuery();
                conn.Close();

            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message, "", MessageBoxButton.OK );
            }
        }

        /// <summary>
        /// Fetches material types from the remote service and returns the raw response body
        /// unchanged. RestSharp's Execute records failures on the response rather than throwing, so
        /// on an error Content may be an error body; a failure that leaves it null gives the
        /// connection-error JSON.
        /// </summary>
        public static async Task<string> materialTypes()
        {

            try
            {

                // The URL comes from Common.Common.getUrlService for the material-types endpoint.
                // A RestRequest created without a method is sent as GET.
                RestClient Client = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_MATERIALS_TYPES));
                var request = new RestRequest();
                var response = Client.Execute(request);

                return response.Content ?? Common.Common.requestErrorConnection();

            }
            catch (WebException)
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
