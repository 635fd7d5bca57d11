/*
 * Keeps products and their inventory quantities in a local SQLite database (tables tcProduct and
 * TdInventoryItems), and has matching calls that send the same operations to a remote HTTP
 * service. Most methods open their own connection or request and return a JSON string with code,
 * message and sometimes data; a few return a bool, a count, a list or nothing. Local saving runs
 * in this order: saveProduct fills a missing id through getId (lookup by code), uses existProduct
 * to choose updateProduct or createProduct, and then saves the inventory item through
 * InventoryItemsRepository; importProducts sends each product through that same path. The remote
 * methods build their URLs from Common.getUrlService, and saveTheoreticalWeight and activeFolios
 * choose local or remote by Common.MODE_LOCAL. Exceptions are caught inside each method and turned
 * into an error JSON, false, 0 or an empty list.
 */
using CsvHelper;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using RestSharp;
using System.Globalization;
using System.IO;
using System.Net;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;

namespace TR.Zenrenor.Weigh.Dao
{
    /// <summary>
    /// Data access for products: a tcProduct row plus its TdInventoryItems row (quantities) in the product's inventory,
    /// in the local SQLite database, or the remote service. Methods answer JSON with code, message and data.
    /// </summary>
    public class ProductDao
    {
        /// <summary>
        /// Upsert by idProduct. A product without an id takes the id of the product with its code, so a known code is
        /// updated. The inventory item with the quantities is saved after the product.
        /// </summary>
        public static async Task<string> saveProduct(Product product)
        {
            try
            {
                // TryParse leaves 0 when idProduct is null, empty or not numeric (for example ""
                // or "abc"), so such a product is treated as having no id.
                int idProduct = 0;
                int.TryParse(product.idProduct, out idProduct);
                // With no usable id, the product takes the id of the row that has the same vCode.
                // If no row has that code, getId answers 0 and idProduct becomes "0".
                if (idProduct <= 0)
                {
                    product.idProduct = (await getId(product)).ToString();
                }

                string response;
                // existProduct looks for a row with this id. createProduct writes the key SQLite
                // assigns back into product.idProduct, so the inventory item below always receives
                // the real id.
                if (await existProduct(product))
                {
                    response = await updateProduct(product);
                }
                else
                {
                    response = await createProduct(product);
                }
                // The helpers answer JSON. If the code is not success, or the text deserializes to
                // null, that reply is returned unchanged and no inventory item is written.
                if (JsonConvert.DeserializeObject<Response>(response)?.code != Common.Common.CODE_SUCCESS)
                {
                    return response;
                }

                // The product row is already written at this point. The item is saved as a
                // separate step, so if it fails the product row stays as saved.
                int idInventoryItem = await InventoryItemsRepository.getId(product);
                // Status is set to STATUS_SUCCESS in string form. Creation and LastUpdate both
                // take the current local time in "yyyy-MM-dd HH:mm:ss" format.
                string item = await InventoryItemsRepository.save(new InventoryItems
                {
                    InventoryItemId = idInventoryItem.ToString(),
                    InventoryId = product.InventoryId,
                    ProductId = product.idProduct,
                    QuantityOnHand = product.QuantityOnHand,
                    QuantityAvailable = product.QuantityAvailable,
                    Status = Common.Common.STATUS_SUCCESS.ToString(),
                    Creation = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    LastUpdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                });
                // If the item save reports an error, its JSON is returned to the caller as it is.
                if (JsonConvert.DeserializeObject<Response>(item)?.code != Common.Common.CODE_SUCCESS)
                {
                    return item;
                }
                // data carries the final id, which after an insert is the newly assigned key.
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Product was saved", data = product.idProduct });
            }
            catch (Exception)
            {
                // Any exception in the steps above, including reply text that cannot be parsed,
                // gives this generic error.
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in Product" });
            }
        }

        /// <summary>
        /// Answers true when tcProduct has a row whose idProduct equals product.idProduct. Any
        /// exception answers false, so saveProduct then takes the create branch.
        /// </summary>
        public static async Task<bool> existProduct(Product product)
        {
            bool resp = false;
            try
            {
                // Each call opens its own connection to the file at Common.DATABASE_PATH.
                var connection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connection.Open();
                var command = new SqliteCommand("SELECT * FROM tcProduct WHERE idProduct = $idProduct;", connection);
                command.Parameters.AddWithValue("$idProduct", product.idProduct);
                var data = command.ExecuteReader();
                // The loop only sets the flag, so one matching row or several give the same
                // answer.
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
        /// Inserts a new row; SQLite assigns the key, which is written back to product.idProduct.
        /// </summary>
        public static async Task<string> createProduct(Product product)
        {
            try
            {
                var connection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connection.Open();
                var command = connection.CreateCommand();
                // Passing NULL for idProduct lets SQLite assign the key. The SELECT
                // last_insert_rowid() in the same command text returns that key to ExecuteScalar.
                command.CommandText = "INSERT INTO tcProduct (idProduct,vCode,vName,idProductType,idBusinessUnit,idUnit,idTare,fTheoreticalWeight,fWidth,fHeight,fThickness,idWarehouse," +
                    "idFile,iCategory,vDescription,iStatus,dtCreation,dtLastUpdate) VALUES(NULL,$vCode,$vName,$idProductType,$idBusinessUnit,$idUnit,$idTare," +
                    "$fTheoreticalWeight,$fWidth,$fHeight,$fThickness,$idWarehouse,$idFile,$iCategory,$vDescription,$iStatus,$dtCreation,$dtLastUpdate);" +
                    "SELECT last_insert_rowid();";
                // Null text fields become "". The name falls back to vProductName, the unit to
                // ID_ONE, the dimensions to "0" and both timestamps to the current time. The other
                // ids are passed as they are.
                command.Parameters.AddWithValue("$vCode", product.vCode ?? "");
                command.Parameters.AddWithValue("$vName", product.vName ?? product.vProductName ?? "");
                command.Parameters.AddWithValue("$idProductType", product.idProductType);
                command.Parameters.AddWithValue("$idBusinessUnit", product.idBusinessUnit);
                command.Parameters.AddWithValue("$idUnit", product.idUnit ?? Common.Common.ID_ONE.ToString());
                command.Parameters.AddWithValue("$idTare", product.idTare);
                command.Parameters.AddWithValue("$fTheoreticalWeight", product.fTheoreticalWeight ?? "0");
                command.Parameters.AddWithValue("$fWidth", product.fWidth ?? "0");
                command.Parameters.AddWithValue("$fHeight", product.fHeight ?? "0");
                command.Parameters.AddWithValue("$fThickness", product.fThickness ?? "0");
                command.Parameters.AddWithValue("$idWarehouse", product.idWarehouse);
                command.Parameters.AddWithValue("$idFile", product.idFile);
                command.Parameters.AddWithValue("$iCategory", product.iCategory);
                command.Parameters.AddWithValue("$vDescription", product.vDescription ?? "");
                command.Parameters.AddWithValue("$iStatus", product.iStatus);
                command.Parameters.AddWithValue("$dtCreation", product.dtCreation ?? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                command.Parameters.AddWithValue("$dtLastUpdate", product.dtLastUpdate ?? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                // ExecuteScalar returns the first column of the first row, which is the
                // last_insert_rowid value. For example, a new row with key 42 sets idProduct to
                // "42".
                product.idProduct = Convert.ToString(command.ExecuteScalar());
                connection.Close();
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Product was saved" });
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in Product" });
            }
        }

        public static async Task<string> updateProduct(Product product)
        {
            try
            {
                var connection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connection.Open();
                var command = connection.CreateCommand();
                // dtCreation is not in the SET list, so the stored creation time is kept. Every
                // other column is overwritten with the product's values or the defaults below.
                command.CommandText = "UPDATE tcProduct SET vCode = $vCode,vName = $vName,idProductType = $idProductType,idBusinessUnit = $idBusinessUnit,idUnit = $idUnit," +
                    "idTare = $idTare,fTheoreticalWeight = $fTheoreticalWeight,fWidth = $fWidth,fHeight = $fHeight,fThickness = $fThickness,idWarehouse = $idWarehouse," +
                    "idFile = $idFile,iCategory = $iCategory,vDescription = $vDescription,iStatus = $iStatus,dtLastUpdate = $dtLastUpdate WHERE idProduct = $idProduct;";
                command.Parameters.AddWithValue("$vCode", product.vCode ?? "");
                command.Parameters.AddWithValue("$vName", product.vName ?? product.vProductName ?? "");
                command.Parameters.AddWithValue("$idProductType", product.idProductType);
                command.Parameters.AddWithValue("$idBusinessUnit", product.idBusinessUnit);
                command.Parameters.AddWithValue("$idUnit", product.idUnit ?? Common.Common.ID_ONE.ToString());
                command.Parameters.AddWithValue("$idTare", product.idTare);
                command.Parameters.AddWithValue("$fTheoreticalWeight", product.fTheoreticalWeight ?? "0");
                command.Parameters.AddWithValue("$fWidth", product.fWidth ?? "0");
                command.Parameters.AddWithValue("$fHeight", product.fHeight ?? "0");
                command.Parameters.AddWithValue("$fThickness", product.fThickness ?? "0");
                command.Parameters.AddWithValue("$idWarehouse", product.idWarehouse);
                command.Parameters.AddWithValue("$idFile", product.idFile);
                command.Parameters.AddWithValue("$iCategory", product.iCategory);
                command.Parameters.AddWithValue("$vDescription", product.vDescription ?? "");
                command.Parameters.AddWithValue("$iStatus", product.iStatus);
                command.Parameters.AddWithValue("$dtLastUpdate", product.dtLastUpdate ?? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                command.Parameters.AddWithValue("$idProduct", product.idProduct);
                // If no row has this id, zero rows change and the method still answers success.
                command.ExecuteNonQuery();
                connection.Close();
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Product was saved" });
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in Product" });
            }
        }

        /// <summary>
        /// The id of the product with this product's code, 0 when there is none.
        /// </summary>
        public static async Task<int> getId(Product product)
        {
            // Answers 0 when no row matches or when any step throws, so 0 always means "no usable
            // id".
            int idProduct = 0;
            try
            {
                var connection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connection.Open();
                // The code must match exactly here, unlike the LIKE match in getSearchProduct. A
                // null vCode is searched as "".
                var command = new SqliteCommand("SELECT idProduct FROM tcProduct WHERE vCode = $vCode;", connection);
                command.Parameters.AddWithValue("$vCode", product.vCode ?? "");
                var data = command.ExecuteReader();
                // Only the first row is read, so when several rows share a code, the first one
                // SQLite returns wins.
                if (data.Read())
                {
                    // If the stored id does not parse as int, the catch sets the result to 0.
                    idProduct = int.Parse(data["idProduct"].ToString());
                }
                connection.Close();
            }
            catch (Exception)
            {
                idProduct = 0;
            }
            return idProduct;
        }

        /// <summary>
        /// Runs synchronously and returns the Product objects directly instead of JSON.
        /// </summary>
        public static List<Product> getSearchProduct(string vCode)
        {
            var products = new List<Product>();
            try
            {
                var connection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connection.Open();
                // The LEFT JOIN keeps products that have no inventory item; their item columns are
                // DBNull, and ToString turns them into "". A product with several items appears
                // once for each item.
                var command = new SqliteCommand("SELECT tcProduct.idProduct,tcProduct.vCode,tcProduct.vName,tcProduct.fTheoreticalWeight,tcProduct.vDescription,tcProduct.dtCreation," +
                    "tcProduct.idTare,tcProduct.fThickness,tcProduct.fWidth,tcProduct.fHeight,tcProduct.idWarehouse,tcProduct.iCategory,tcProduct.idProductType,tcProduct.idBusinessUnit," +
                    "TdInventoryItems.InventoryItemId,TdInventoryItems.InventoryId,TdInventoryItems.QuantityAvailable,TdInventoryItems.QuantityOnHand " +
                    "FROM tcProduct LEFT JOIN TdInventoryItems ON TdInventoryItems.ProductId = tcProduct.idProduct WHERE tcProduct.vCode LIKE $vCode;", connection);
                // The search text is wrapped in %, so it matches any code that contains it. For
                // example, "12" matches "A123", and an empty search matches every row that has a
                // non-null code.
                command.Parameters.AddWithValue("$vCode", "%" + vCode + "%");
                var data = command.ExecuteReader();
                while (data.Read())
                {
                    // Each joined column is copied into both property names that carry it, so
                    // callers reading either name get the same value.
                    products.Add(new Product
                    {
                        idProduct = data["idProduct"].ToString(),
                        vCode = data["vCode"].ToString(),
                        vName = data["vName"].ToString(),
                        vProductName = data["vName"].ToString(),
                        fTheoreticalWeight = data["fTheoreticalWeight"].ToString(),
                        vDescription = data["vDescription"].ToString(),
                        dtCreation = data["dtCreation"].ToString(),
                        idTare = data["idTare"].ToString(),
                        fThickness = data["fThickness"].ToString(),
                        fWidth = data["fWidth"].ToString(),
                        fHeight = data["fHeight"].ToString(),
                        idWarehouse = data["idWarehouse"].ToString(),
                        iCategory = data["iCategory"].ToString(),
                        idProductType = data["idProductType"].ToString(),
                        idBusinessUnit = data["idBusinessUnit"].ToString(),
                        idInventoryItem = data["InventoryItemId"].ToString(),
                        InventoryItemId = data["InventoryItemId"].ToString(),
                        idInventory = data["InventoryId"].ToString(),
                        InventoryId = data["InventoryId"].ToString(),
                        iQuantityAvailable = data["QuantityAvailable"].ToString(),
                        QuantityAvailable = data["QuantityAvailable"].ToString(),
                        iQuantityOnHand = data["QuantityOnHand"].ToString(),
                        QuantityOnHand = data["QuantityOnHand"].ToString()
                    });
                }
                connection.Close();
            }
            catch (Exception)
            {
                // On an exception, the list holds only the rows read before the failure.
                return products;
            }
            return products;
        }

        public static bool existCodeProduct(string vCode)
        {
            // Blocks on getId through .Result. The answer is true only when a row has exactly this
            // code; a lookup error gives 0 and therefore false.
            return getId(new Product { vCode = vCode }).Result > 0;
        }

        /// <summary>
        /// Removes the listed products and their inventory items.
        /// </summary>
        public static async Task<string> deleteProduct(List<ProductList> productList)
        {
            try
            {
                // A single connection serves the whole list.
                var connection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connection.Open();
                foreach (ProductList product in productList)
                {
                    // For each id, the inventory items are deleted before the product row. Both
                    // statements run in one command with the same parameter.
                    var command = new SqliteCommand("DELETE FROM TdInventoryItems WHERE ProductId = $idProduct; DELETE FROM tcProduct WHERE idProduct = $idProduct;", connection);
                    command.Parameters.AddWithValue("$idProduct", product.idProduct);
                    // If one delete throws, the deletions before it stay done and the error reply
                    // is returned. An empty list answers success without touching the database.
                    command.ExecuteNonQuery();
                }
                connection.Close();
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Products were deleted" });
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in Product" });
            }
        }

        /// <summary>
        /// Sends DELETE ".../{idProduct}" for each listed product and answers the reply to the last one.
        /// </summary>
        public static async Task<string> delete(List<ProductList> productList)
        {
            // The success body is set first, so an empty list returns it without any request.
            string body = JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Products were deleted" });
            foreach (ProductList product in productList)
            {
                try
                {
                    // The URL is the API_GET_PRODUCTS address followed by "/" and the product id.
                    // The method comes from METHOD_DELETE.
                    HttpWebRequest request = (HttpWebRequest)WebRequest.CreateHttp(Common.Common.getUrlService(Common.Common.API_GET_PRODUCTS) + "/" + product.idProduct);
                    request.ContentType = Common.Common.CONTENT_TYPE;
                    request.Method = Common.Common.METHOD_DELETE;

                    var response = (HttpWebResponse)request.GetResponse();

                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        // body is overwritten for every product, so an error body from an earlier
                        // product is replaced by a later reply.
                        body = streamReader.ReadToEnd();
                    }
                }
                catch (WebException we)
                {
                    // HttpWebRequest.GetResponse throws WebException for error status codes as
                    // well as for network failures. Both cases, and any other exception, give the
                    // body from requestErrorConnection.
                    body = Common.Common.requestErrorConnection();
                }
                catch (Exception)
                {
                    body = Common.Common.requestErrorConnection();
                }
            }
            return body;
        }

        /// <summary>
        /// Stores the weight per piece of the product, locally or on the service; a failure leaves the stored weight as
        /// it was.
        /// </summary>
        public static void saveTheoreticalWeight(Product product)
        {
            // MODE_LOCAL decides whether the weight goes to SQLite or to the service. In both
            // branches the caller gets no result.
            if (Common.Common.MODE_LOCAL)
            {
                try
                {
                    var connection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                    connection.Open();
                    // Only fTheoreticalWeight and dtLastUpdate change; every other column keeps
                    // its value.
                    var command = new SqliteCommand("UPDATE tcProduct SET fTheoreticalWeight = $fTheoreticalWeight, dtLastUpdate = $dtLastUpdate WHERE idProduct = $idProduct;", connection);
                    command.Parameters.AddWithValue("$fTheoreticalWeight", product.fTheoreticalWeight);
                    command.Parameters.AddWithValue("$dtLastUpdate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    command.Parameters.AddWithValue("$idProduct", product.idProduct);
                    command.ExecuteNonQuery();
                    connection.Close();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                try
                {
                    // Sent as a PUT to the API_PUT_PRODUCTS address plus "/" and the id. This is
                    // the same endpoint save uses for existing products, but here the body holds
                    // only the weight.
                    HttpWebRequest request = (HttpWebRequest)WebRequest.CreateHttp(Common.Common.getUrlService(Common.Common.API_PUT_PRODUCTS) + "/" + product.idProduct);
                    request.ContentType = Common.Common.CONTENT_TYPE;
                    request.Method = Common.Common.METHOD_PUT;

                    using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                    {
                        // Serializes to {"fTheoreticalWeight": value}, so no other product field
                        // is sent.
                        var dataArr = new
                        {
                            fTheoreticalWeight = product.fTheoreticalWeight
                        };

                        streamWriter.Write(JsonConvert.SerializeObject(dataArr));
                        streamWriter.Flush();
                    }

                    // The reply body is not read; the response is only closed.
                    var response = (HttpWebResponse)request.GetResponse();
                    response.Close();
                }
                catch (WebException we)
                {
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The products of an inventory kept in a warehouse, with their quantities.
        /// </summary>
        public static async Task<string> getAllProducts(int InventoryId, int WarehouseId)
        {
            // The reply is success with an empty list when nothing matches.
            var products = new List<Product>();
            try
            {
                var connection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connection.Open();
                // The INNER JOIN drops products that have no item in this inventory. The warehouse
                // filter uses the product's own idWarehouse, and rows are sorted by code.
                var command = new SqliteCommand("SELECT tcProduct.idProduct,tcProduct.vCode,tcProduct.vName,tcProduct.fTheoreticalWeight,tcProduct.vDescription,tcProduct.dtCreation," +
                    "tcProduct.idTare,tcProduct.fThickness,tcProduct.fWidth,tcProduct.fHeight,tcProduct.idWarehouse,tcProduct.iCategory,tcProduct.idProductType,tcProduct.idBusinessUnit," +
                    "TdInventoryItems.InventoryItemId,TdInventoryItems.InventoryId,TdInventoryItems.QuantityAvailable,TdInventoryItems.QuantityOnHand " +
                    "FROM tcProduct INNER JOIN TdInventoryItems ON TdInventoryItems.ProductId = tcProduct.idProduct " +
                    "WHERE TdInventoryItems.InventoryId = $InventoryId AND tcProduct.idWarehouse = $WarehouseId ORDER BY tcProduct.vCode;", connection);
                // Both ids are bound as integers.
                command.Parameters.AddWithValue("$InventoryId", InventoryId);
                command.Parameters.AddWithValue("$WarehouseId", WarehouseId);
                var data = command.ExecuteReader();
                while (data.Read())
                {
                    products.Add(new Product
                    {
                        idProduct = data["idProduct"].ToString(),
                        vCode = data["vCode"].ToString(),
                        vName = data["vName"].ToString(),
                        vProductName = data["vName"].ToString(),
                        fTheoreticalWeight = data["fTheoreticalWeight"].ToString(),
                        vDescription = data["vDescription"].ToString(),
                        dtCreation = data["dtCreation"].ToString(),
                        idTare = data["idTare"].ToString(),
                        fThickness = data["fThickness"].ToString(),
                        fWidth = data["fWidth"].ToString(),
                        fHeight = data["fHeight"].ToString(),
                        idWarehouse = data["idWarehouse"].ToString(),
                        iCategory = data["iCategory"].ToString(),
                        idProductType = data["idProductType"].ToString(),
                        idBusinessUnit = data["idBusinessUnit"].ToString(),
                        idInventoryItem = data["InventoryItemId"].ToString(),
                        InventoryItemId = data["InventoryItemId"].ToString(),
                        idInventory = data["InventoryId"].ToString(),
                        InventoryId = data["InventoryId"].ToString(),
                        iQuantityAvailable = data["QuantityAvailable"].ToString(),
                        QuantityAvailable = data["QuantityAvailable"].ToString(),
                        iQuantityOnHand = data["QuantityOnHand"].ToString(),
                        QuantityOnHand = data["QuantityOnHand"].ToString()
                    });
                }
                connection.Close();
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Products were retrieved", data = products });
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in products" });
            }
        }

        public static async Task<string> products(int InventoryId, int WarehouseId)
        {
            try
            {
                // Both ids go into the query string as inventoryId and warehouseId.
                var client = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_PRODUCTS) + "?inventoryId=" + InventoryId + "&warehouseId=" + WarehouseId);
                var request = new RestRequest();
                // When the call produces no content, requestErrorConnection supplies the reply
                // instead. Otherwise the service's text is returned unchanged.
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

        public static async Task<string> getProductDetail(int id)
        {
            try
            {
                Product product = null;
                var connection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connection.Open();
                // This is the only product query that also selects idFile. The LEFT JOIN finds a
                // product even when it has no inventory item.
                var command = new SqliteCommand("SELECT tcProduct.idProduct,tcProduct.vCode,tcProduct.vName,tcProduct.fTheoreticalWeight,tcProduct.vDescription,tcProduct.dtCreation," +
                    "tcProduct.idTare,tcProduct.fThickness,tcProduct.fWidth,tcProduct.fHeight,tcProduct.idWarehouse,tcProduct.iCategory,tcProduct.idProductType,tcProduct.idBusinessUnit," +
                    "tcProduct.idFile,TdInventoryItems.InventoryItemId,TdInventoryItems.InventoryId,TdInventoryItems.QuantityAvailable,TdInventoryItems.QuantityOnHand " +
                    "FROM tcProduct LEFT JOIN TdInventoryItems ON TdInventoryItems.ProductId = tcProduct.idProduct WHERE tcProduct.idProduct = $idProduct;", connection);
                command.Parameters.AddWithValue("$idProduct", id);
                var data = command.ExecuteReader();
                // Only the first row is mapped, so for a product with several items, one item's
                // quantities are returned.
                if (data.Read())
                {
                    product = new Product
                    {
                        idProduct = data["idProduct"].ToString(),
                        vCode = data["vCode"].ToString(),
                        vName = data["vName"].ToString(),
                        vProductName = data["vName"].ToString(),
                        fTheoreticalWeight = data["fTheoreticalWeight"].ToString(),
                        vDescription = data["vDescription"].ToString(),
                        dtCreation = data["dtCreation"].ToString(),
                        idTare = data["idTare"].ToString(),
                        fThickness = data["fThickness"].ToString(),
                        fWidth = data["fWidth"].ToString(),
                        fHeight = data["fHeight"].ToString(),
                        idWarehouse = data["idWarehouse"].ToString(),
                        iCategory = data["iCategory"].ToString(),
                        idProductType = data["idProductType"].ToString(),
                        idBusinessUnit = data["idBusinessUnit"].ToString(),
                        idFile = data["idFile"].ToString(),
                        idInventoryItem = data["InventoryItemId"].ToString(),
                        InventoryItemId = data["InventoryItemId"].ToString(),
                        idInventory = data["InventoryId"].ToString(),
                        InventoryId = data["InventoryId"].ToString(),
                        iQuantityAvailable = data["QuantityAvailable"].ToString(),
                        QuantityAvailable = data["QuantityAvailable"].ToString(),
                        iQuantityOnHand = data["QuantityOnHand"].ToString(),
                        QuantityOnHand = data["QuantityOnHand"].ToString()
                    };
                }
                connection.Close();
                if (product != null)
                {
                    return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Product was found", data = product });
                }
                // A missing product and a database error both answer CODE_ERROR with the same
                // message.
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Product was not found" });
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Product was not found" });
            }
        }

        public static async Task<string> productDetail(int id)
        {
            try
            {
                // The URL is the API_GET_PRODUCTS address plus "/" and the id. The service's text
                // is returned as it is.
                var client = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_PRODUCTS) + "/" + id.ToString());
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
        /// Sends the product to the service: PUT ".../{idProduct}" for an existing one, POST for a new one.
        /// </summary>
        public static async Task<string> save(Product product)
        {
            string body;
            try
            {
                int idProduct = 0;
                // The id chooses the verb. For example, "15" gives PUT to ".../15", while "", "0"
                // or a non-numeric id gives POST to the API_POST_PRODUCTS address.
                int.TryParse(product.idProduct, out idProduct);
                HttpWebRequest request;
                if (idProduct > 0)
                {
                    request = (HttpWebRequest)WebRequest.CreateHttp(Common.Common.getUrlService(Common.Common.API_PUT_PRODUCTS) + "/" + idProduct);
                    request.Method = Common.Common.METHOD_PUT;
                }
                else
                {
                    request = (HttpWebRequest)WebRequest.CreateHttp(Common.Common.getUrlService(Common.Common.API_POST_PRODUCTS));
                    request.Method = Common.Common.METHOD_POST;
                }
                request.ContentType = Common.Common.CONTENT_TYPE;

                using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    // The whole Product object is serialized as the request body.
                    streamWriter.Write(JsonConvert.SerializeObject(product));
                    streamWriter.Flush();
                }

                // An error status throws WebException here and is answered with
                // requestErrorConnection.
                var response = (HttpWebResponse)request.GetResponse();

                using (var streamReader = new StreamReader(response.GetResponseStream()))
                {
                    body = streamReader.ReadToEnd();
                }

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

        /// <summary>
        /// The folios of the product that a step-1 transaction opened and no step-2 transaction closed yet.
        /// </summary>
        public static async Task<string> activeFolios(int id)
        {
            // MODE_LOCAL chooses between the SQL query and the remote folios endpoint.
            if (Common.Common.MODE_LOCAL)
            {
                var folios = new List<InfoProductFolios>();
                try
                {
                    var connection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                    connection.Open();
                    // Takes the step-1 rows of this product whose folio has no step-2 row. That
                    // check compares Folio only, not the product. Rows are grouped per folio,
                    // summing weight and pieces and keeping the earliest transaction id and
                    // creation. For example, two open step-1 rows of folio F with net weights 10.5
                    // and 4.5 and 3 and 2 pieces give one row with 15 and 5. Once any step-2 row
                    // for F exists, F no longer appears.
                    var command = new SqliteCommand("SELECT MIN(opened.TransactionId) AS idTransaction, opened.Folio, SUM(opened.NetWeight) AS NetWeight, " +
                        "SUM(opened.TotalPieces) AS TotalPieces, MIN(opened.Creation) AS Creation FROM TdTransactions opened " +
                        "WHERE opened.ProductId = $idProduct AND opened.Step = $firstStep AND NOT EXISTS " +
                        "(SELECT 1 FROM TdTransactions closed WHERE closed.Folio = opened.Folio AND closed.Step = $secondStep) " +
                        "GROUP BY opened.Folio ORDER BY opened.Folio;", connection);
                    command.Parameters.AddWithValue("$idProduct", id);
                    // The step values come from Common, so the query follows whatever numbers
                    // FIRST_STEP and SECOND_STEP hold.
                    command.Parameters.AddWithValue("$firstStep", Common.Common.FIRST_STEP);
                    command.Parameters.AddWithValue("$secondStep", Common.Common.SECOND_STEP);
                    var data = command.ExecuteReader();
                    while (data.Read())
                    {
                        folios.Add(new InfoProductFolios
                        {
                            idTransaction = data["idTransaction"].ToString(),
                            vFolio = data["Folio"].ToString(),
                            fNetWeight = Convert.ToString(data["NetWeight"], CultureInfo.InvariantCulture),
                            iTotalPieces = data["TotalPieces"].ToString(),
                            dtCreation = data["Creation"].ToString()
                        });
                    }
                    connection.Close();
                    return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Folios were retrieved", data = folios });
                }
                catch (Exception)
                {
                    return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in folios" });
                }
            }
            else
            {
                try
                {
                    // The URL is the API_GET_TRANSACTIONS_FOLIOS address plus "/" and the product
                    // id.
                    var client = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_TRANSACTIONS_FOLIOS) + "/" + id.ToString());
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
        }

        /// <summary>
        /// Saves each imported product that has a code and answers how many were saved.
        /// </summary>
        public static async Task<int> importProducts(List<Product> products)
        {
            int saved = 0;
            foreach (Product product in products)
            {
                // Products with a null, empty or whitespace code are skipped and not counted.
                if (string.IsNullOrWhiteSpace(product.vCode))
                {
                    continue;
                }
                // Each product goes through saveProduct, so a code already in the database updates
                // that product instead of adding one. For example, 5 products with one blank code
                // and one failed save give 3.
                Response response = JsonConvert.DeserializeObject<Response>(await saveProduct(product));
                // A reply that deserializes to null is counted as not saved.
                if (response?.code == Common.Common.CODE_SUCCESS)
                {
                    saved++;
                }
            }
            return saved;
        }

        /// <summary>
        /// Uploads the CSV file; the service answers how many products it saved in data.
        /// </summary>
        public static async Task<int> import(string path, string name)
        {
            try
            {
                var client = new RestClient(Common.Common.getUrlService(Common.Common.API_POST_PRODUCTS_IMPORT));
                var request = new RestRequest();
                request.Method = Method.Post;
                // The whole file is read into memory and sent as the multipart field "file" under
                // the given name.
                request.AddFile("file", System.IO.File.ReadAllBytes(path), name);
                // If the reply has no content or is not valid JSON, the exception is caught and
                // the method answers 0.
                var response = JsonConvert.DeserializeObject<ResponseData>(client.Execute(request).Content);
                int count = 0;
                if (response?.code == Common.Common.CODE_SUCCESS)
                {
                    // If data is missing or not numeric, TryParse leaves count at 0.
                    int.TryParse(response.data, out count);
                }
                return count;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes the inventory's products to the CSV file at pathDownload, with the headers the import reads.
        /// </summary>
        public static async Task<string> exportProducts(int InventoryId, string pathDownload)
        {
            var products = new List<ProductInfo>();
            try
            {
                var connection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                connection.Open();
                // ifnull turns a missing weight or quantity into 0 before parsing. The INNER JOIN
                // limits the export to products that have an item in this inventory, sorted by
                // code.
                var command = new SqliteCommand("SELECT tcProduct.vName,tcProduct.vCode,tcProduct.vDescription,ifnull(tcProduct.fTheoreticalWeight, 0) AS fTheoreticalWeight," +
                    "ifnull(TdInventoryItems.QuantityAvailable, 0) AS QuantityAvailable FROM tcProduct INNER JOIN TdInventoryItems ON TdInventoryItems.ProductId = tcProduct.idProduct " +
                    "WHERE TdInventoryItems.InventoryId = $InventoryId ORDER BY tcProduct.vCode;", connection);
                command.Parameters.AddWithValue("$InventoryId", InventoryId);
                var data = command.ExecuteReader();
                while (data.Read())
                {
                    products.Add(new ProductInfo
                    {
                        Name = data["vName"].ToString(),
                        Code = data["vCode"].ToString(),
                        Description = data["vDescription"].ToString(),
                        TheoreticalWeight = float.Parse(data["fTheoreticalWeight"].ToString()),
                        QuantityAvailable = int.Parse(data["QuantityAvailable"].ToString())
                    });
                }
                connection.Close();

                // StreamWriter creates or overwrites the file at pathDownload. CsvHelper writes a
                // header row taken from the ProductInfo properties and then one line per product.
                using (var writer = new StreamWriter(pathDownload))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
                {
                    csv.WriteRecords(products);
                }
                // data echoes the path that was written.
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Products were exported", data = pathDownload });
            }
            catch (Exception e)
            {
                // Unlike most error replies here, the message is the exception text itself.
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = e.Message });
            }
        }

        /// <summary>
        /// Asks the service for the CSV of the inventory's products; data holds the URL the caller downloads.
        /// </summary>
        public static async Task<string> export(int InventoryId, string pathDownload)
        {
            try
            {
                // The inventory id is appended directly after the configured
                // API_GET_PRODUCTS_EXPORT_FILE path; no separator is added in this method.
                var client = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_PRODUCTS_EXPORT_FILE) + InventoryId.ToString());
                var request = new RestRequest();
                // The service's reply is returned as it is, or the requestErrorConnection body
                // when there is no content.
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
    }
}
