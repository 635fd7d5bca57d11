/*
 * Keeps tare records both in a local SQLite table and on a remote HTTP service, and the two sides
 * never call each other. The local methods each open their own connection from Common's database
 * path. saveTare chains existTare and then either updateTare or createTare. The remote methods
 * build URLs from Common's service settings. Failures, including a database that cannot be
 * reached, come back as Common's connection-error text or as an error-coded JSON string, so
 * callers must parse the result to tell success from failure.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using RestSharp;
using System.IO;
using System.Net;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Dao
{
    /// <summary>
    /// Data access for tare records: a local SQLite table tcTare plus a remote service. Every
    /// method answers with a JSON string holding code and message, and data on a successful read,
    /// instead of throwing.
    /// </summary>
    public class TareDao
    {
        /// <summary>
        /// Acts as an upsert keyed on idTare: if a row with id 7 exists, it updates that row;
        /// otherwise it inserts a new row. The check and the write use separate connections, so the
        /// choice reflects the table as it was at check time.
        /// </summary>
        public static async Task<string> saveTare(Tare tare)
        {
            if (await existTare(tare))
            {
                return await updateTare(tare);
            }
            else
            {
                return await createTare(tare);
            }
        }

        /// <summary>
        /// Runs synchronously despite the async signature, since nothing is awaited. Any exception,
        /// such as a missing table, yields false, which sends saveTare down the insert path.
        /// </summary>
        public static async Task<bool> existTare(Tare tare)
        {
            bool resp = false;
            try
            {
                var connection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connection.Open();
                var command = new SqliteCommand("SELECT * FROM tcTare WHERE idTare = $idTare;", connection);
                command.Parameters.AddWithValue("$idTare", Convert.ToString(tare.idTare));
                var data = command.ExecuteReader();
                // Only the presence of a row matters; the number of matching rows is ignored.
                while (data.Read())
                {
                    resp = true;
                }
                connection.Close();
            }
            catch (Exception)
            {
                resp = false;
            }
            return resp;
        }

        /// <summary>
        /// The database assigns the key, because idTare is passed as NULL. Both timestamps come
        /// from the caller and are not generated here. Every value except iStatus is bound as text
        /// through Convert.ToString.
        /// </summary>
        public static async Task<string> createTare(Tare tare)
        {
            try
            {
                var connection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "INSERT INTO tcTare (idTare, idMaterialType,fTare,vSize,vDescription,iStatus,dtCreation,dtLastUpdate) " +
                    "VALUES(NULL,$idMaterialType,$fTare,$vSize,$vDescription,$iStatus,$dtCreation,$dtLastUpdate);";
                command.Parameters.AddWithValue("$idMaterialType", Convert.ToString(tare.idMaterialType));
                command.Parameters.AddWithValue("$fTare", Convert.ToString(tare.fTare));
                command.Parameters.AddWithValue("$vSize", Convert.ToString(tare.vSize));
                command.Parameters.AddWithValue("$vDescription", Convert.ToString(tare.vDescription));
                command.Parameters.AddWithValue("$iStatus", tare.iStatus);
                command.Parameters.AddWithValue("$dtCreation", Convert.ToString(tare.dtCreation));
                command.Parameters.AddWithValue("$dtLastUpdate", Convert.ToString(tare.dtLastUpdate));
                command.ExecuteNonQuery();
                connection.Close();
                // The message matches updateTare's, so the result does not say whether a row was
                // inserted or updated.
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Tare was saved" });
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in Tare" });
            }
        }

        /// <summary>
        /// dtCreation is left out of the SET list, so the original creation time survives an
        /// update. The affected-row count is discarded, so an idTare that matches no row still
        /// reports success.
        /// </summary>
        public static async Task<string> updateTare(Tare tare)
        {
            try
            {
                var connection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = "UPDATE tcTare SET idMaterialType = $idMaterialType,fTare = $fTare,vSize = $vSize,vDescription = $vDescription,iStatus = $iStatus,dtLastUpdate = $dtLastUpdate WHERE idTare = $idTare;";
                command.Parameters.AddWithValue("$idMaterialType", Convert.ToString(tare.idMaterialType));
                command.Parameters.AddWithValue("$fTare", Convert.ToString(tare.fTare));
                command.Parameters.AddWithValue("$vSize", Convert.ToString(tare.vSize));
                command.Parameters.AddWithValue("$vDescription", Convert.ToString(tare.vDescription));
                command.Parameters.AddWithValue("$iStatus", tare.iStatus);
                command.Parameters.AddWithValue("$dtLastUpdate", Convert.ToString(tare.dtLastUpdate));
                command.Parameters.AddWithValue("$idTare", Convert.ToString(tare.idTare));
                command.ExecuteNonQuery();
                connection.Close();
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Tare was saved" });
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in Tare" });
            }
        }

        /// <summary>
        /// The connection is opened before the try, so a failure to open it propagates as an
        /// exception rather than becoming error JSON.
        /// </summary>
        public static async Task<string> getAllTare()
        {
            var tares = new List<Tare>();

            using var connection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
            connection.Open();
            try
            {
                var materialTypes = new SqliteCommand("SELECT * FROM tcTare;", connection).ExecuteReader();
                while (materialTypes.Read())
                {
                    // Each Tare is built from six columns read as strings, and iStatus and
                    // dtLastUpdate are not read back.
                    tares.Add(new Tare(materialTypes["idTare"].ToString(), materialTypes["idMaterialType"].ToString(), materialTypes["fTare"].ToString(), materialTypes["vSize"].ToString(), materialTypes["vDescription"].ToString(), materialTypes["dtCreation"].ToString()));
                }

                // On an exception the using declaration still closes the connection.
                connection.Close();
                // An empty table still yields the success code, with data as an empty array.
                string jsonResult = JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Tares were retrieved", data = tares });
                return jsonResult;

            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in tares" });
            }

        }

        /// <summary>
        /// Returns an anonymous object of six strings rather than a Tare. A missing row and a
        /// thrown exception give the same "not found" error JSON. As in getAllTare, opening the
        /// connection sits outside the try.
        /// </summary>
        public static async Task<string> getTareDetail(int id)
        {
            var materialTypes = new List<Tare>();
            bool exist = false;
            string idTare = "", idMaterialType = "", fTare = "", vSize = "", vDescription = "", dtCreation = "";
            using var connection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
            connection.Open();
            try
            {
                var materials = new SqliteCommand("SELECT tcTare.idTare,tcTare.idMaterialType,tcTare.fTare,tcTare.vSize,tcTare.vDescription,tcTare.dtCreation FROM tcTare WHERE idTare = " + id.ToString() + ";", connection).ExecuteReader();
                // If several rows matched, the last one read wins, because each pass overwrites
                // the locals.
                while (materials.Read())
                {
                    idTare = materials["idTare"].ToString();
                    idMaterialType = materials["idMaterialType"].ToString();
                    fTare = materials["fTare"].ToString();
                    vSize = materials["vSize"].ToString();
                    vDescription = materials["vDescription"].ToString();
                    dtCreation = materials["dtCreation"].ToString();
                    exist = true;
                }
                // exist separates a found row from an empty result, since the locals start as
                // empty strings either way.
                if (exist)
                {
                    var tare = new { idTare = idTare, idMaterialType = idMaterialType, fTare = fTare, vSize = vSize, vDescription = vDescription, dtCreation = dtCreation };
                    string jsonResult = JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Tare was found", data = tare });
                    return jsonResult;
                }
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Tare was not found" });
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Tare was not found" });
            }
        }

        /// <summary>
        /// Returns the raw response body from the remote tares endpoint. A failed HTTP status still
        /// returns its body here, and a failure that leaves Content null returns the connection-error
        /// JSON.
        /// </summary>
        public static async Task<string> tares()
        {
            try
            {
                // RestSharp sends a GET by default, and Execute blocks until the response arrives.
                var client = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_TARES));
                var request = new RestRequest();
                var response = client.Execute(request).Content ?? Common.Common.requestErrorConnection();
                return response;
            }
            catch (WebException we)
            {
                return Common.Common.requestErrorConnection();
            }
            catch (Exception e)
            {
                return Common.Common.requestErrorConnection();
            }
        }

        /// <summary>
        /// Works like tares but appends the id as a path segment: for id 12 the URL is the tares
        /// endpoint followed by "/12". A null Content becomes the connection-error JSON.
        /// </summary>
        public static async Task<string> tareDetail(int id)
        {
            try
            {
                var client = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_TARES) + "/" + id.ToString());
                var request = new RestRequest();
                var response = client.Execute(request).Content ?? Common.Common.requestErrorConnection();
                return response;
            }
            catch (WebException we)
            {
                return Common.Common.requestErrorConnection();
            }
            catch (Exception e)
            {
                return Common.Common.requestErrorConnection();
            }
        }

        /// <summary>
        /// Chooses the verb from idTare parsed as an int. A value above zero sends a PUT to the
        /// endpoint plus "/" + idTare, and zero or a negative value sends a POST to the bare
        /// endpoint. A non-numeric idTare makes int.Parse throw, so nothing is sent and the
        /// connection-error text is returned.
        /// </summary>
        public static async Task<string> save(Tare tare)
        {
            string body;
            try
            {
                if (int.Parse(tare.idTare) > 0)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.CreateHttp(Common.Common.getUrlService(Common.Common.API_POST_TARES) + "/" + tare.idTare);
                    request.ContentType = Common.Common.CONTENT_TYPE;
                    request.Method = Common.Common.METHOD_PUT;

                    using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                    {
                        // The id travels only in the URL, and no timestamps are sent. The body
                        // holds the same five fields as the POST branch.
                        var dataArr = new
                        {
                            idMaterialType = tare.idMaterialType,
                            fTare = tare.fTare,
                            vSize = tare.vSize,
                            vDescription = tare.vDescription,
                            iStatus = tare.iStatus,
                        };

                        string objectMaterial = JsonConvert.SerializeObject(dataArr);
                        streamWriter.Write(objectMaterial);
                        // Leaving the using block disposes the writer and closes the request
                        // stream before GetResponse is called.
                        streamWriter.Flush();
                    }

                    // For an error status, GetResponse throws WebException, so the caller gets the
                    // connection-error text instead of the server's body, unlike tares.
                    var response = (HttpWebResponse)request.GetResponse();

                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        body = streamReader.ReadToEnd();
                    }
                }
                else
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.CreateHttp(Common.Common.getUrlService(Common.Common.API_POST_TARES));
                    request.ContentType = Common.Common.CONTENT_TYPE;
                    request.Method = Common.Common.METHOD_POST;

                    using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                    {
                        var dataArr = new
                        {
                            idMaterialType = tare.idMaterialType,
                            fTare = tare.fTare,
                            vSize = tare.vSize,
                            vDescription = tare.vDescription,
                            iStatus = tare.iStatus,
                        };

                        string objectMaterial = JsonConvert.SerializeObject(dataArr);
                        streamWriter.Write(objectMaterial);
                        streamWriter.Flush();
                    }

                    var response = (HttpWebResponse)request.GetResponse();

                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        body = streamReader.ReadToEnd();
                    }
                }

                // body has been assigned in both branches by this point.
                return body;
            }
            catch (WebException we)
            {
                return Common.Common.requestErrorConnection();
            }
            catch (Exception)
            {
                return Common.Common.requestErrorConnection();
            }
        }
    }
}
