using CsvHelper;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using RestSharp;
using System.Globalization;
using System.IO;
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
        private const string PRODUCT_COLUMNS = "tcProduct.idProduct,tcProduct.vCode,tcProduct.vName,tcProduct.fTheoreticalWeight,tcProduct.vDescription," +
            "tcProduct.dtCreation,tcProduct.idTare,tcProduct.fThickness,tcProduct.fWidth,tcProduct.fHeight,tcProduct.idWarehouse," +
            "tcProduct.iCategory,tcProduct.idProductType,tcProduct.idBusinessUnit,TdInventoryItems.InventoryItemId,TdInventoryItems.InventoryId," +
            "TdInventoryItems.QuantityAvailable,TdInventoryItems.QuantityOnHand";

        private static SqliteConnection open()
        {
            var connection = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
            connection.Open();
            return connection;
        }

        private static string now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private static Product readProduct(SqliteDataReader data)
        {
            return new Product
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
            };
        }

        /// <summary>
        /// Inserts the product, or updates it when its idProduct (or else its code) names an existing row, then saves its
        /// inventory item with the quantities.
        /// </summary>
        public static async Task<string> saveProduct(Product product)
        {
            try
            {
                int idProduct = int.TryParse(product.idProduct, out int id) && id > 0 ? id : await getId(product);
                using (var connection = open())
                {
                    var command = connection.CreateCommand();
                    command.CommandText = idProduct > 0
                        ? "UPDATE tcProduct SET vCode = $vCode,vName = $vName,idProductType = $idProductType,idBusinessUnit = $idBusinessUnit,idUnit = $idUnit," +
                          "idTare = $idTare,fTheoreticalWeight = $fTheoreticalWeight,fWidth = $fWidth,fHeight = $fHeight,fThickness = $fThickness,idWarehouse = $idWarehouse," +
                          "idFile = $idFile,iCategory = $iCategory,vDescription = $vDescription,iStatus = $iStatus,dtLastUpdate = $dtLastUpdate WHERE idProduct = $idProduct;"
                        : "INSERT INTO tcProduct (idProduct,vCode,vName,idProductType,idBusinessUnit,idUnit,idTare,fTheoreticalWeight,fWidth,fHeight,fThickness,idWarehouse," +
                          "idFile,iCategory,vDescription,iStatus,dtCreation,dtLastUpdate) VALUES(NULL,$vCode,$vName,$idProductType,$idBusinessUnit,$idUnit,$idTare," +
                          "$fTheoreticalWeight,$fWidth,$fHeight,$fThickness,$idWarehouse,$idFile,$iCategory,$vDescription,$iStatus,$dtCreation,$dtLastUpdate);" +
                          "SELECT last_insert_rowid();";
                    command.Parameters.AddWithValue("$idProduct", idProduct);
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
                    command.Parameters.AddWithValue("$dtCreation", product.dtCreation ?? now());
                    command.Parameters.AddWithValue("$dtLastUpdate", product.dtLastUpdate ?? now());
                    var inserted = command.ExecuteScalar();
                    if (idProduct == 0)
                    {
                        idProduct = Convert.ToInt32(inserted);
                    }
                }

                product.idProduct = idProduct.ToString();
                int idInventoryItem = await InventoryItemsRepository.getId(product);
                var item = await InventoryItemsRepository.save(new InventoryItems
                {
                    InventoryItemId = idInventoryItem.ToString(),
                    InventoryId = product.InventoryId,
                    ProductId = product.idProduct,
                    QuantityOnHand = product.QuantityOnHand,
                    QuantityAvailable = product.QuantityAvailable,
                    Status = Common.Common.STATUS_SUCCESS.ToString(),
                    Creation = now(),
                    LastUpdate = now()
                });
                if (JsonConvert.DeserializeObject<Response>(item)?.code != Common.Common.CODE_SUCCESS)
                {
                    return item;
                }
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Product was saved", data = product.idProduct });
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
            try
            {
                using (var connection = open())
                {
                    var command = new SqliteCommand("SELECT idProduct FROM tcProduct WHERE vCode = $vCode;", connection);
                    command.Parameters.AddWithValue("$vCode", product.vCode ?? "");
                    var id = command.ExecuteScalar();
                    return id == null ? 0 : Convert.ToInt32(id);
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static List<Product> getSearchProduct(string vCode)
        {
            var products = new List<Product>();
            using (var connection = open())
            {
                var command = new SqliteCommand("SELECT " + PRODUCT_COLUMNS + " FROM tcProduct LEFT JOIN TdInventoryItems ON TdInventoryItems.ProductId = tcProduct.idProduct " +
                    "WHERE tcProduct.vCode LIKE $vCode;", connection);
                command.Parameters.AddWithValue("$vCode", "%" + vCode + "%");
                var data = command.ExecuteReader();
                while (data.Read())
                {
                    products.Add(readProduct(data));
                }
            }
            return products;
        }

        public static bool existCodeProduct(string vCode)
        {
            return getId(new Product { vCode = vCode }).Result > 0;
        }

        /// <summary>
        /// Removes the listed products and their inventory items.
        /// </summary>
        public static async Task<string> deleteProduct(List<ProductList> productList)
        {
            try
            {
                using (var connection = open())
                {
                    foreach (ProductList product in productList)
                    {
                        var command = new SqliteCommand("DELETE FROM TdInventoryItems WHERE ProductId = $idProduct; DELETE FROM tcProduct WHERE idProduct = $idProduct;", connection);
                        command.Parameters.AddWithValue("$idProduct", product.idProduct);
                        command.ExecuteNonQuery();
                    }
                }
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Products were deleted" });
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in Product" });
            }
        }

        public static async Task<string> delete(List<ProductList> productList)
        {
            string response = JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Products were deleted" });
            foreach (ProductList product in productList)
            {
                response = execute(new RestRequest(Common.Common.getUrlService(Common.Common.API_GET_PRODUCTS) + "/" + product.idProduct, Method.Delete));
            }
            return response;
        }

        /// <summary>
        /// Stores the weight per piece of the product, locally or on the service.
        /// </summary>
        public static void saveTheoreticalWeight(Product product)
        {
            if (!Common.Common.MODE_LOCAL)
            {
                var request = new RestRequest(Common.Common.getUrlService(Common.Common.API_PUT_PRODUCTS) + "/" + product.idProduct, Method.Put);
                request.AddStringBody(JsonConvert.SerializeObject(new { fTheoreticalWeight = product.fTheoreticalWeight }), DataFormat.Json);
                execute(request);
                return;
            }
            try
            {
                using (var connection = open())
                {
                    var command = new SqliteCommand("UPDATE tcProduct SET fTheoreticalWeight = $fTheoreticalWeight, dtLastUpdate = $dtLastUpdate WHERE idProduct = $idProduct;", connection);
                    command.Parameters.AddWithValue("$fTheoreticalWeight", product.fTheoreticalWeight);
                    command.Parameters.AddWithValue("$dtLastUpdate", now());
                    command.Parameters.AddWithValue("$idProduct", product.idProduct);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                // Like the other writes without a reply, a failure leaves the stored weight as it was.
            }
        }

        /// <summary>
        /// The products of an inventory kept in a warehouse, with their quantities.
        /// </summary>
        public static async Task<string> getAllProducts(int InventoryId, int WarehouseId)
        {
            try
            {
                var products = new List<Product>();
                using (var connection = open())
                {
                    var command = new SqliteCommand("SELECT " + PRODUCT_COLUMNS + " FROM tcProduct INNER JOIN TdInventoryItems ON TdInventoryItems.ProductId = tcProduct.idProduct " +
                        "WHERE TdInventoryItems.InventoryId = $InventoryId AND tcProduct.idWarehouse = $WarehouseId ORDER BY tcProduct.vCode;", connection);
                    command.Parameters.AddWithValue("$InventoryId", InventoryId);
                    command.Parameters.AddWithValue("$WarehouseId", WarehouseId);
                    var data = command.ExecuteReader();
                    while (data.Read())
                    {
                        products.Add(readProduct(data));
                    }
                }
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Products were retrieved", data = products });
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in products" });
            }
        }

        public static async Task<string> products(int InventoryId, int WarehouseId)
        {
            return execute(new RestRequest(Common.Common.getUrlService(Common.Common.API_GET_PRODUCTS) + "?inventoryId=" + InventoryId + "&warehouseId=" + WarehouseId));
        }

        public static async Task<string> getProductDetail(int id)
        {
            try
            {
                using (var connection = open())
                {
                    var command = new SqliteCommand("SELECT " + PRODUCT_COLUMNS + " FROM tcProduct LEFT JOIN TdInventoryItems ON TdInventoryItems.ProductId = tcProduct.idProduct " +
                        "WHERE tcProduct.idProduct = $idProduct;", connection);
                    command.Parameters.AddWithValue("$idProduct", id);
                    var data = command.ExecuteReader();
                    if (data.Read())
                    {
                        return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Product was found", data = readProduct(data) });
                    }
                }
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Product was not found" });
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Product was not found" });
            }
        }

        public static async Task<string> productDetail(int id)
        {
            return execute(new RestRequest(Common.Common.getUrlService(Common.Common.API_GET_PRODUCTS) + "/" + id));
        }

        /// <summary>
        /// Sends the product to the service: PUT ".../{idProduct}" for an existing one, POST for a new one.
        /// </summary>
        public static async Task<string> save(Product product)
        {
            bool exists = int.TryParse(product.idProduct, out int id) && id > 0;
            var request = exists
                ? new RestRequest(Common.Common.getUrlService(Common.Common.API_PUT_PRODUCTS) + "/" + id, Method.Put)
                : new RestRequest(Common.Common.getUrlService(Common.Common.API_POST_PRODUCTS), Method.Post);
            request.AddStringBody(JsonConvert.SerializeObject(product), DataFormat.Json);
            return execute(request);
        }

        /// <summary>
        /// The folios of the product that a step-1 transaction opened and no step-2 transaction closed yet.
        /// </summary>
        public static async Task<string> activeFolios(int id)
        {
            if (!Common.Common.MODE_LOCAL)
            {
                return execute(new RestRequest(Common.Common.getUrlService(Common.Common.API_GET_TRANSACTIONS_FOLIOS) + "/" + id));
            }
            try
            {
                var folios = new List<InfoProductFolios>();
                using (var connection = open())
                {
                    var command = new SqliteCommand("SELECT MIN(opened.TransactionId) AS idTransaction, opened.Folio, SUM(opened.NetWeight) AS NetWeight, " +
                        "SUM(opened.TotalPieces) AS TotalPieces, MIN(opened.Creation) AS Creation FROM TdTransactions opened " +
                        "WHERE opened.ProductId = $idProduct AND opened.Step = $firstStep AND NOT EXISTS " +
                        "(SELECT 1 FROM TdTransactions closed WHERE closed.Folio = opened.Folio AND closed.Step = $secondStep) " +
                        "GROUP BY opened.Folio ORDER BY opened.Folio;", connection);
                    command.Parameters.AddWithValue("$idProduct", id);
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
                }
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Folios were retrieved", data = folios });
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in folios" });
            }
        }

        /// <summary>
        /// Saves each imported product that has a code (a known code updates its product) and answers how many were saved.
        /// </summary>
        public static async Task<int> importProducts(List<Product> products)
        {
            int saved = 0;
            foreach (Product product in products)
            {
                if (string.IsNullOrWhiteSpace(product.vCode))
                {
                    continue;
                }
                if (JsonConvert.DeserializeObject<Response>(await saveProduct(product))?.code == Common.Common.CODE_SUCCESS)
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
            var request = new RestRequest(Common.Common.getUrlService(Common.Common.API_POST_PRODUCTS_IMPORT), Method.Post);
            request.AddFile("file", System.IO.File.ReadAllBytes(path), name);
            var response = JsonConvert.DeserializeObject<ResponseData>(execute(request));
            return response?.code == Common.Common.CODE_SUCCESS && int.TryParse(response.data, out int count) ? count : 0;
        }

        /// <summary>
        /// Writes the inventory's products to the CSV file at pathDownload, with the headers the import reads.
        /// </summary>
        public static async Task<string> exportProducts(int InventoryId, string pathDownload)
        {
            try
            {
                var products = new List<ProductInfo>();
                using (var connection = open())
                {
                    var command = new SqliteCommand("SELECT tcProduct.vName,tcProduct.vCode,tcProduct.vDescription,tcProduct.fTheoreticalWeight,TdInventoryItems.QuantityAvailable " +
                        "FROM tcProduct INNER JOIN TdInventoryItems ON TdInventoryItems.ProductId = tcProduct.idProduct WHERE TdInventoryItems.InventoryId = $InventoryId ORDER BY tcProduct.vCode;", connection);
                    command.Parameters.AddWithValue("$InventoryId", InventoryId);
                    var data = command.ExecuteReader();
                    while (data.Read())
                    {
                        products.Add(new ProductInfo
                        {
                            Name = data["vName"].ToString(),
                            Code = data["vCode"].ToString(),
                            Description = data["vDescription"].ToString(),
                            TheoreticalWeight = data["fTheoreticalWeight"] is DBNull ? 0 : Convert.ToSingle(data["fTheoreticalWeight"]),
                            QuantityAvailable = data["QuantityAvailable"] is DBNull ? 0 : Convert.ToInt32(data["QuantityAvailable"])
                        });
                    }
                }
                using (var writer = new StreamWriter(pathDownload))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
                {
                    csv.WriteRecords(products);
                }
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Products were exported", data = pathDownload });
            }
            catch (Exception e)
            {
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = e.Message });
            }
        }

        /// <summary>
        /// Asks the service for the CSV of the inventory's products; data holds the URL the caller downloads.
        /// </summary>
        public static async Task<string> export(int InventoryId, string pathDownload)
        {
            return execute(new RestRequest(Common.Common.getUrlService(Common.Common.API_GET_PRODUCTS_EXPORT_FILE) + InventoryId));
        }

        private static string execute(RestRequest request)
        {
            try
            {
                return new RestClient().Execute(request).Content;
            }
            catch (Exception)
            {
                return Common.Common.requestErrorConnection();
            }
        }
    }
}
