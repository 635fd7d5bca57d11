/*
 * Stores users in a local SQLite database, links them to the admin who is signed in, and also
 * sends user requests to a remote HTTP service. saveUser decides between update and insert by
 * checking whether the email already exists. Inserting an admin-profile user then creates a
 * default inventory, warehouse and location chain through the repositories, with each step getting
 * the id parsed from the previous step's response. The group methods take the admin id from the
 * session value SESSION_ID_USER. Most methods report their result as a JSON string with code and
 * message rather than throwing, and the remote calls return either the raw response body or
 * Common.requestErrorConnection().
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using RestSharp;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;

namespace TR.Zenrenor.Weigh.Dao
{
    public class UserDao
    {
        /// <summary>
        /// Upsert keyed by email. When existUser finds a row, the record is updated; otherwise it
        /// is inserted. Because existUser returns false on any database error, an error during the
        /// check leads to an insert attempt. The returned string is the JSON built by updateUser or
        /// createUser.
        /// </summary>
        public static async Task<string> saveUser(User user)
        {
            bool isCreate = await UserDao.existUser(user);
            
            if (isCreate)
            {
                return await UserDao.updateUser(user);
            }
            else
            {
                return await UserDao.createUser(user);
            }
        }   
        
        /// <summary>
        /// Reports true as soon as at least one TcUsers row has the given email, counting every
        /// matching row the same. A null email is compared as an empty string. Any exception, such
        /// as the database file not opening, yields false rather than propagating.
        /// </summary>
        public static async Task<bool> existUser(User user)
        {
            bool is_count = false;
            try
            {
                var connectdb = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connectdb.Open();
                SqliteCommand cmd = new SqliteCommand("SELECT * FROM TcUsers WHERE Email = @email;", connectdb);
                cmd.Parameters.AddWithValue("@email", user.Email ?? "");
                SqliteDataReader reader = cmd.ExecuteReader();

                // The loop only records that a row was read; no column values are used.
                while (reader.Read())
                {
                    is_count = true;
                }

                connectdb.Close();
            }
            catch (Exception e)
            {
                is_count = false;
            }

            return is_count;
        }
        
        /// <summary>
        /// Inserts a new TcUsers row and, for admin profiles, builds that admin's default inventory
        /// tree. The result is the success JSON whenever the insert and id lookup succeed, whatever
        /// the inventory chain returns. Any database exception gives the CODE_ERROR JSON with the
        /// localized "message_not_save" text.
        /// </summary>
        public static async Task<string> createUser(User user)
        {
            // Initializes the SQLitePCL native provider before the first connection is opened.
            SQLitePCL.Batteries.Init();

            try
            {
                var connectdb = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connectdb.Open();
                
                SqliteCommand cmd = connectdb.CreateCommand();
                // UserId is passed as NULL so SQLite assigns the key. Profile id and status are
                // numeric and go straight into the SQL text, while the string fields are bound as
                // parameters.
                cmd.CommandText = "INSERT INTO TcUsers (UserId,UserProfileId,Name,Password,Email,Token,Status,Creation,LastUpdate) VALUES(NULL," + user.UserProfileId.ToString() + ",@name,@password,@email,@token," + user.Status.ToString() + ",@creation,@lastUpdate);";
                cmd.Parameters.AddWithValue("@name", user.Name ?? "");
                cmd.Parameters.AddWithValue("@password", user.Password ?? "");
                cmd.Parameters.AddWithValue("@email", user.Email ?? "");
                cmd.Parameters.AddWithValue("@token", user.Token ?? "");
                cmd.Parameters.AddWithValue("@creation", user.Creation ?? "");
                cmd.Parameters.AddWithValue("@lastUpdate", user.LastUpdate ?? "");
                cmd.ExecuteNonQuery();
                // last_insert_rowid() is tracked per connection, so it must run on this same
                // connection, after the insert and before Close, to return the new user's id.
                cmd = connectdb.CreateCommand(); 
                cmd.CommandText = "SELECT last_insert_rowid();"; 
                string v1 = cmd.ExecuteScalar().ToString(); 
                connectdb.Close();
                
                // The scalar result is parsed as the new id, for example "42" becomes 42. This id
                // is what links the inventory chain to the user.
                int id = v1 == null ? 0 : int.Parse(v1);
                
                if (user.UserProfileId == Common.Common.ID_USER_PROFILE_ADMIN)
                {
                    // The result of the inventory chain is discarded, so a failed chain does not
                    // change the success reply below.
                    await UserDao.createInventoryWarehouseLocation(id);   
                }

                return JsonConvert.SerializeObject(new {code = Common.Common.CODE_SUCCESS, message = Language.getInfo("user_created_successfully")});
            }
            catch (Exception e)
            {
                return JsonConvert.SerializeObject(new {code = Common.Common.CODE_ERROR, message = Language.getInfo("message_not_save")});
            }
        }

        /// <summary>
        /// Creates three linked records in order: inventory for the user, then warehouse for that
        /// inventory, then location for that warehouse. Each helper returns 0 instead of throwing,
        /// so a failure earlier in the chain still lets the later steps run, with 0 as their parent
        /// id. The reply reports success in that case as well.
        /// </summary>
        public static async Task<string> createInventoryWarehouseLocation(int idUser)
        {
            try
            {
                int id = await UserDao.inventory(idUser);
                int idWarehouse = await UserDao.warehouse(id);
                int idLocation = await UserDao.location(idWarehouse);

                return JsonConvert.SerializeObject(new {code = Common.Common.CODE_SUCCESS, message = "Inventory was saved"}); 
            }
            catch (Exception e)
            {
                return JsonConvert.SerializeObject(new {code = Common.Common.CODE_ERROR, message = "Error in Inventory"});
            }
        }

        /// <summary>
        /// Saves a default inventory owned by the user through InventoryRepository and returns the
        /// new inventory id. It returns 0 when the response code is not CODE_SUCCESS, when the JSON
        /// cannot be read, or when data is not an integer.
        /// </summary>
        public static async Task<int> inventory(int id)
        {
            try
            {
                // ID_ZERO marks the record as new. Creation and LastUpdate use the local clock in
                // the "yyyy-MM-dd HH:mm:ss" format, a 19-character text timestamp.
                string response = await InventoryRepository.save(new Inventory(){InventoryId = Common.Common.ID_ZERO, UserId = id, InventoryName = Common.Common.NAME_INVENTORY_DEFAULT, Status = Common.Common.STATUS_SUCCESS, Creation = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), LastUpdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")});
                ResponseData? responseData = JsonConvert.DeserializeObject<ResponseData>(response);
                int inventoryId = 0;
                // The null-conditional check treats an unreadable or empty response the same as a
                // failure code, leaving inventoryId at 0.
                if (responseData?.code == Common.Common.CODE_SUCCESS)
                {
                    // On success the repository puts the new id in data as text, for example "7"
                    // becomes 7. A non-numeric value throws here and is turned into 0 by the
                    // catch.
                    inventoryId = int.Parse(responseData.data);        
                }
                return inventoryId;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        
        /// <summary>
        /// Same pattern as inventory: saves a default warehouse under the given inventory id and
        /// returns the new warehouse id parsed from data, or 0 on any failure.
        /// </summary>
        public static async Task<int> warehouse(int id)
        {
            try
            {
                string response = await WarehouseRepository.save(new Warehouse(){WarehouseId = Common.Common.ID_ZERO, InventoryId = id, WarehouseName = Common.Common.NAME_WAREHOUSE_DEFAULT});
                ResponseData? responseData = JsonConvert.DeserializeObject<ResponseData>(response);
                int warehouseId = 0;
                if (responseData?.code == Common.Common.CODE_SUCCESS)
                {
                    warehouseId = int.Parse(responseData.data);        
                }
                return warehouseId;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        
        /// <summary>
        /// Saves a default location with an empty Code under the given warehouse id and returns its
        /// new id parsed from data, or 0 on any failure or non-success code.
        /// </summary>
        public static async Task<int> location(int id)
        {
            try
            {
                string response = await LocationRepository.save(new Locations(){LocationId = Common.Common.ID_ZERO, WarehouseId = id, LocationName = Common.Common.NAME_LOCATION_DEFAULT, Code = ""});
                ResponseData? responseData = JsonConvert.DeserializeObject<ResponseData>(response);
                int locationId = 0;
                if (responseData?.code == Common.Common.CODE_SUCCESS)
                {
                    locationId = int.Parse(responseData.data);        
                }
                return locationId;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        
        /// <summary>
        /// Updates the row whose Email matches, so the email itself cannot be changed through this
        /// method. Creation and Token are left untouched. Profile, name, password, status and
        /// LastUpdate are overwritten, with null strings stored as empty strings. When no row
        /// matches, the statement changes nothing and the success JSON is still returned.
        /// </summary>
        public static async Task<string> updateUser(User user)
        {
            try
            {
                var connectdb = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connectdb.Open();
                SqliteCommand cmd = connectdb.CreateCommand();
                cmd.CommandText = "UPDATE TcUsers SET UserProfileId = " + user.UserProfileId.ToString() + ",Name = @name,Password = @password,Status = " + user.Status.ToString() + ",LastUpdate = @lastUpdate WHERE Email = @email;";
                cmd.Parameters.AddWithValue("@name", user.Name ?? "");
                cmd.Parameters.AddWithValue("@password", user.Password ?? "");
                cmd.Parameters.AddWithValue("@lastUpdate", user.LastUpdate ?? "");
                cmd.Parameters.AddWithValue("@email", user.Email ?? "");
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                cmd.CommandText = "SELECT last_insert_rowid();";
                cmd.ExecuteScalar();
                connectdb.Close();

                return JsonConvert.SerializeObject(new {code = Common.Common.CODE_SUCCESS, message = "User was saved"});
            }
            catch (Exception e)
            {
                return JsonConvert.SerializeObject(new {code = Common.Common.CODE_ERROR, message = "Error in User"});
            }   
        }
        
        /// <summary>
        /// First upserts the user row, discarding its JSON result. It then creates the link to the
        /// signed-in admin unless one already exists. The group check below uses user.UserId, while
        /// the insert path resolves the id by email.
        /// </summary>
        public static async Task<string> saveUserGroup(User user)
        {
            await UserDao.saveUser(user);

            bool isCreate = await UserDao.existUserGroup(user);
            
            if (isCreate)
            {
                return await UserDao.updateUserGroup(user);
            }
            else
            {
                return await UserDao.createUserGroup(user);
            }
        }   
        
        /// <summary>
        /// True when TdUserGroup already links this user id to the admin id parsed from the
        /// session. A missing or non-numeric session value makes int.Parse throw, which the catch
        /// turns into false. That leads saveUserGroup toward createUserGroup.
        /// </summary>
        public static async Task<bool> existUserGroup(User user)
        {
            bool is_count = false;
            try
            {
                var connectdb = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connectdb.Open();
                SqliteCommand cmd = new SqliteCommand("SELECT * FROM TdUserGroup WHERE UserId = " + user.UserId.ToString() + " AND UserAdminId = " + int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER)).ToString() + ";", connectdb);
                SqliteDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    is_count = true;
                }

                connectdb.Close();
            }
            catch (Exception e)
            {
                is_count = false;
            }

            return is_count;
        }
        
        /// <summary>
        /// Resolves the user's id from TcUsers by email, so a user inserted just before, whose
        /// object may not carry the generated id, is still linked correctly. It then inserts the
        /// admin-to-user row, with the admin id taken from the session.
        /// </summary>
        public static async Task<string> createUserGroup(User user)
        {
            try
            {
                int id = 0;
                var connectdb = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connectdb.Open();
                SqliteCommand cmd3 = new SqliteCommand("SELECT * FROM TcUsers WHERE Email = @email;", connectdb);
                cmd3.Parameters.AddWithValue("@email", user.Email ?? "");
                SqliteDataReader reader = cmd3.ExecuteReader();
                // If several rows share the email, the last one read wins. If none match, id stays
                // 0 and the link is written with UserId 0.
                while (reader.Read())
                {
                    id = int.Parse(reader["UserId"].ToString());
                }

                connectdb.Close();

                var connectdbGroup = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connectdbGroup.Open();
                SqliteCommand cmd = connectdbGroup.CreateCommand();
                // Both ids are integers formatted into the SQL text. UserGroupId is passed as NULL
                // for the database to assign.
                cmd.CommandText = "INSERT INTO TdUserGroup (UserGroupId,UserAdminId,UserId) VALUES(NULL," + int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER)).ToString() + "," + id.ToString() + ");";
                cmd.ExecuteNonQuery();
                connectdbGroup.Close();

                return JsonConvert.SerializeObject(new {code = Common.Common.CODE_SUCCESS, message = "User was added to Group"});
            }
            catch (Exception e)
            {
                return JsonConvert.SerializeObject(new {code = Common.Common.CODE_ERROR, message = "Error in UserGroup"});
            }
        }
        
        public static async Task<string> updateUserGroup(User user)
        {
            try
            {
                return JsonConvert.SerializeObject(new {code = Common.Common.CODE_SUCCESS, message = "UserGroup was update"});
            }
            catch (Exception e)
            {
                return JsonConvert.SerializeObject(new {code = Common.Common.CODE_ERROR, message = "Error in UserGroup"});
            }
        }
        
        
        /// <summary>
        /// Deletes by UserId only, so an object that carries just the email deletes nothing. Unlike
        /// the other local methods, it reports errors by showing a WPF message box with the
        /// exception text, and it returns nothing to the caller.
        /// </summary>
        public static void deleteUser(User user)
        {
            try
            {
                var connectdb = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connectdb.Open();
                SqliteCommand cmd = connectdb.CreateCommand();
                cmd.CommandText = "DELETE FROM TcUsers WHERE UserId = " + user.UserId.ToString() + ";";
                cmd.ExecuteNonQuery();
                connectdb.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        
        /// <summary>
        /// Local credential check that returns the UserId of the row matching both email and
        /// password. It returns 0 when nothing matches or on any database error, so callers can
        /// treat 0 as "not found".
        /// </summary>
        public static async Task<int> getId(User user)
        {
            int id = 0;
            try
            {
                var connectdb = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connectdb.Open();
                SqliteCommand cmd = new SqliteCommand("SELECT * FROM TcUsers WHERE Email = @email AND Password=@password;", connectdb);
                cmd.Parameters.AddWithValue("@email", user.Email ?? "");
                cmd.Parameters.AddWithValue("@password", user.Password ?? "");
                SqliteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    id = int.Parse(reader["UserId"].ToString());
                }

                connectdb.Close();
            }
            catch (Exception e)
            {
                id = 0;
            }

            return id;
        }
        
        /// <summary>
        /// Local sign-in. When a row matches the email and password, the reply is CODE_SUCCESS with
        /// a data object holding id, profile id, name and email, plus an empty vToken. Otherwise
        /// the reply is the "User login failed." error. The connection is opened outside the try,
        /// so a failure to open throws to the caller. The using declaration disposes the connection
        /// when the method exits.
        /// </summary>
        public static async Task<string> getUser(User user)
        {
            bool is_count = false;
            string id = "";
            string profile_id = "";
            string name = "";
            string email = "";
            
            using var connectdb = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
            connectdb.Open();

            try
            {
                SqliteCommand cmd = new SqliteCommand("SELECT * FROM TcUsers WHERE Email=@email AND Password=@password;", connectdb);
                cmd.Parameters.AddWithValue("@email", user.Email ?? "");
                cmd.Parameters.AddWithValue("@password", user.Password ?? "");
                SqliteDataReader reader = cmd.ExecuteReader();

                // If several rows match, the values from the last row read are the ones returned.
                while (reader.Read())
                {
                    is_count = true;
                    id = reader["UserId"].ToString();
                    profile_id = reader["UserProfileId"].ToString();
                    name = reader["Name"].ToString();
                    email = reader["Email"].ToString();
                }

                if (is_count)
                {
                    var data = new {
                        idUser = id, 
                        idUserProfile = profile_id, 
                        vName = name,
                        vEmail = email,
                        vToken = ""
                    };
                    return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "User is authenticated.", data});
                }
                else
                {
                    return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "User login failed."});
                }
            }
            catch (Exception e)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "User login failed."});
            }
        }
        
        /// <summary>
        /// Lists only the users linked to the signed-in admin in tdUserGroup. Because both joins
        /// are inner joins, users with no matching TcUsersProfiles row are left out. The column
        /// aliases match the User properties filled in below, and the password is not copied into
        /// the result.
        /// </summary>
        public static async Task<string> getAllUser()
        {
            List<User> list = new List<User>();
            var connectdb = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
            connectdb.Open();
            
            try
            {
                // The session admin id is parsed inside the try, so a missing session value
                // produces the "Error in Users" JSON. Opening the connection happens above the
                // try, so a failure there throws instead.
                SqliteCommand cmd = new SqliteCommand("SELECT TcUsers.UserId, TcUsers.UserProfileId, TcUsersProfiles.Profile AS 'vProfile' ,  TcUsers.Name AS 'vName',  TcUsers.Password, TcUsers.Email AS 'vEmail',  TcUsers.Token,  TcUsers.Status,  TcUsers.Creation AS 'dtCreation',  TcUsers.LastUpdate AS 'dtLastUpdate' FROM TcUsers JOIN tdUserGroup ON TcUsers.UserId = tdUserGroup.UserId JOIN TcUsersProfiles ON TcUsers.UserProfileId = TcUsersProfiles.UserProfileId WHERE tdUserGroup.userAdminId = " + int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER)).ToString() + ";", connectdb);
                SqliteDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    list.Add(new User()
                    {
                        idUser = reader["UserId"].ToString(),
                        vProfile = reader["vProfile"].ToString(),
                        vName = reader["vName"].ToString(),
                        vEmail = reader["vEmail"].ToString(),
                        dtLastUpdate = reader["dtLastUpdate"].ToString(),
                        dtCreation = reader["dtCreation"].ToString()
                    });
                }

                connectdb.Close();
                return JsonConvert.SerializeObject(new {code = Common.Common.CODE_SUCCESS, message = "Users were retrieved", data = list});
            }
            catch (Exception e)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in Users"});
            }
        }
        
        /// <summary>
        /// Reads one user by numeric id and returns every stored column as a string inside data,
        /// including the password, status and timestamps. When there is no row, or on a query
        /// error, the reply is the "User was not found" error. A failure to open the connection
        /// sits outside the try and propagates.
        /// </summary>
        public static async Task<string> getUserDetail(int id)
        {
            bool isFound = false;
            string id_user = "";
            string user_profile_id = "";
            string name = "";
            string password = "";
            string email = "";
            string token = "";
            string status = "";
            string creation = "";
            string last_update = "";
            
            using var connectdb = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
            connectdb.Open();
            
            try
            {
                SqliteCommand cmd = new SqliteCommand("SELECT UserId,TcUsers.UserProfileId,TcUsers.Name,TcUsers.Password,TcUsers.Email,TcUsers.Token,TcUsers.Status,TcUsers.Creation,TcUsers.LastUpdate FROM TcUsers WHERE UserId = " + id.ToString() + ";", connectdb);
                SqliteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    id_user = reader["UserId"].ToString();
                    user_profile_id = reader["UserProfileId"].ToString();
                    name = reader["Name"].ToString();
                    password = reader["Password"].ToString();
                    email = reader["Email"].ToString();
                    token = reader["Token"].ToString();
                    status = reader["Status"].ToString();
                    creation = reader["Creation"].ToString();
                    last_update = reader["LastUpdate"].ToString();
                    isFound = true;
                }

                if (isFound == true)
                {
                    var data = new
                    {
                        idUser = id_user, 
                        idUserProfile = user_profile_id, 
                        vName = name,
                        vPassword = password,
                        vEmail = email,
                        vToken = token,
                        iStatus = status,
                        dtCreation = creation,
                        dtLastUpdate = last_update
                    };
                    return JsonConvert.SerializeObject(new
                    {
                        code = Common.Common.CODE_SUCCESS, message = "User was found", data
                    });
                }
                else
                {
                    return JsonConvert.SerializeObject(new
                        { code = Common.Common.CODE_ERROR, message = "User was not found" });
                }
            }
            catch (Exception e)
            {
                return JsonConvert.SerializeObject(new
                    { code = Common.Common.CODE_ERROR, message = "User was not found" });
            }
        }

        /// <summary>
        /// Fetches the signed-in admin's users from the remote service at the API_GET_USERS_GROUPS
        /// URL plus "/{id}/groups". A RestRequest built without a method is sent as GET. The
        /// session id is parsed before the try, so a non-numeric session value throws to the
        /// caller.
        /// </summary>
        public static async Task<string> users()
        {
            int id = int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER));
            try
            {
                var cliente = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_USERS_GROUPS) + "/" + id.ToString() + "/groups");
                var request = new RestRequest();
                var response = cliente.Execute(request);
                // A response with null content is replaced by the standard connection-error JSON.
                // Otherwise the body is returned unchanged, whatever its status code.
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
        /// Reads the user from the local database through getUserDetail. Any exception that escapes
        /// it, such as a failure to open the connection, becomes the connection-error JSON.
        /// </summary>
        public static async Task<string> userDetail(int id)
        {
            try
            {
                return await UserDao.getUserDetail(id);
            }
            catch (Exception e)
            {
                return Common.Common.requestErrorConnection();       
            }
        }
        
        /// <summary>
        /// Remote sign-in: POSTs {email, password} as JSON and returns the response body as text.
        /// HttpWebRequest.GetResponse throws WebException for non-success HTTP status codes, so the
        /// server's own error body is replaced by requestErrorConnection(), just as for network
        /// failures.
        /// </summary>
        public static async Task<string> login(User user)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Common.Common.getUrlService(Common.Common.API_POST_USER_LOGIN));
                req.ContentType = Common.Common.CONTENT_TYPE;
                req.Method = Common.Common.METHOD_POST;

                // The request body must be written and the stream closed before GetResponse is
                // called. The using block closes the stream when it ends.
                using (var streamWriter = new StreamWriter(req.GetRequestStream()))
                {
                    var e = new
                    {
                        email = (user.Email),
                        password = (user.Password)
                    };

                    string json = JsonConvert.SerializeObject(e);
                    streamWriter.Write(json);
                    streamWriter.Flush();
                }

                var httpResponse = (HttpWebResponse)req.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    return streamReader.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                return Common.Common.requestErrorConnection();
            }
            catch (Exception e)
            {
                return Common.Common.requestErrorConnection();
            }
        }
        
        /// <summary>
        /// Registers a user on the remote service with a POST to API_POST_USERS. It always sends an
        /// empty token and includes the isMaster flag. On a success status the body is returned as
        /// is; every error becomes the connection-error JSON.
        /// </summary>
        public static async Task<string> save(User user)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Common.Common.getUrlService(Common.Common.API_POST_USERS));
                req.ContentType = Common.Common.CONTENT_TYPE;
                req.Method = Common.Common.METHOD_POST;

                using (var streamWriter = new StreamWriter(req.GetRequestStream()))
                {
                    var e = new 
                    { 
                        userProfileId = user.UserProfileId, 
                        name = user.Name, 
                        password = user.Password, 
                        email = user.Email, 
                        token = "",
                        status = user.Status,
                        isMaster = user.isMaster
                    };

                    string json = JsonConvert.SerializeObject(e);
                    streamWriter.Write(json);
                    streamWriter.Flush();
                }

                var httpResponse = (HttpWebResponse)req.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    return streamReader.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                return Common.Common.requestErrorConnection();
            }
            catch (Exception e)
            {
                return Common.Common.requestErrorConnection();
            }
        }
        
        /// <summary>
        /// Starts password recovery by sending the email under the key vEmail, with a PUT, to the
        /// API_POST_USERS_RECOVERY URL. The returned body is passed through unchanged.
        /// </summary>
        public static async Task<string> forgot(User user)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Common.Common.getUrlService(Common.Common.API_POST_USERS_RECOVERY));
                req.ContentType = Common.Common.CONTENT_TYPE;
                req.Method = Common.Common.METHOD_PUT;

                using (var streamWriter = new StreamWriter(req.GetRequestStream()))
                {
                    var e = new { vEmail = (user.Email) };

                    string json = JsonConvert.SerializeObject(e);
                    streamWriter.Write(json);
                    streamWriter.Flush();
                }

                var httpResponse = (HttpWebResponse)req.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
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
        
        /// <summary>
        /// Creates a user inside the signed-in admin's group remotely, with a POST to
        /// API_POST_USERS plus "/{id}/groups". The body matches save without isMaster. The session
        /// id is parsed before the try, so a bad session value throws instead of returning the
        /// error JSON.
        /// </summary>
        public static async Task<string> saveToGroup(User user)
        {
            int id = int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER));
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Common.Common.getUrlService(Common.Common.API_POST_USERS) + "/" + id.ToString() + "/groups");
                req.ContentType = Common.Common.CONTENT_TYPE;
                req.Method = Common.Common.METHOD_POST;

                using (var streamWriter = new StreamWriter(req.GetRequestStream()))
                {
                    var e = new
                    {
                        userProfileId = user.UserProfileId,
                        name = user.Name,
                        password = user.Password,
                        email = user.Email,
                        token = "",
                        status = user.Status
                    };

                    
                    string json = JsonConvert.SerializeObject(e);
                    streamWriter.Write(json);
                    streamWriter.Flush();
                }

                var httpResponse = (HttpWebResponse)req.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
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
