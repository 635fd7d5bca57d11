/*
 * Product access for the rest of the program: most static operations choose between two ProductDao
 * methods by Common.Common.MODE_LOCAL, and the remaining methods delegate without a check. Import
 * is the exception. In local mode it parses the CSV file here into ProductInfo rows, turns them
 * into Product objects, and hands the whole list to importProducts. In the other mode the path and
 * name go to the DAO untouched.
 */
using CsvHelper;
using CsvHelper.Configuration;
using System.Globalization;
using System.IO;
using TR.Zenrenor.Weigh.Dao;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Repositories
{
    public class ProductRepository
    {
        public ProductDao ProductDao = new ProductDao();

        public async Task<string> saveProduct(Product product)
        {
            return await ProductDao.saveProduct(product);
        }

        public static async Task<int> getId(Product product)
        {
            return await ProductDao.getId(product);
        }

        public List<Product> getSearchProduct(string vCode)
        {
            return ProductDao.getSearchProduct(vCode);
        }
        public bool existCodeProduct(string vCode)
        {
            return ProductDao.existCodeProduct(vCode);
        }

        /// <summary>
        /// Takes the whole selection list. Local mode uses deleteProduct, otherwise delete, and the
        /// string result is returned unchanged.
        /// </summary>
        public static async Task<string> delete(List<ProductList> productList)
        {
            if (Common.Common.MODE_LOCAL)
                return await ProductDao.deleteProduct(productList);
            else
                return await ProductDao.delete(productList);
        }

        public static void saveTheoreticalWeight(Product product)
        {
            if (Common.Common.MODE_LOCAL)
                ProductDao.saveTheoreticalWeight(product);
            else
                ProductDao.saveTheoreticalWeight(product);
        }

        /// <summary>
        /// Lists products filtered by both an inventory id and a warehouse id, passed unchanged to
        /// whichever DAO method the mode selects.
        /// </summary>
        public static async Task<string> products(int inventoryId, int warehouseId)
        {

            if (Common.Common.MODE_LOCAL)
                return await ProductDao.getAllProducts(inventoryId, warehouseId);
            else
                return await ProductDao.products(inventoryId, warehouseId);
        }

        public static async Task<string> productDetail(int id)
        {
            if (Common.Common.MODE_LOCAL)
                return await ProductDao.getProductDetail(id);
            else
                return await ProductDao.productDetail(id);
        }

        public static async Task<string> save(Product product)
        {
            if (Common.Common.MODE_LOCAL)
                return await ProductDao.saveProduct(product);
            else
                return await ProductDao.save(product);
        }

        /// <summary>
        /// Calls ProductDao.activeFolios in both modes.
        /// </summary>
        public static async Task<string> activeFolios(int id)
        {
            return await ProductDao.activeFolios(id);
        }

        /// <summary>
        /// Returns the int from the DAO import; in local mode that is the importProducts result for
        /// the full parsed list.
        /// </summary>
        public static async Task<int> import(string pathFile, string nameFile)
        {
            if (Common.Common.MODE_LOCAL)
            {
                IEnumerable<ProductInfo> products;

                List<Product> productsSave = new List<Product>();

                // InvariantCulture makes number parsing independent of the machine's locale, with
                // '.' as the decimal separator. The third argument is CsvHelper's leaveOpen flag,
                // which is false here, so disposing csv also closes the reader.
                using (var reader = new StreamReader(pathFile))
                using (var csv = new CsvReader(reader, CultureInfo.InvariantCulture, false))
                {
                    // ToList reads every row now. GetRecords yields rows lazily, and enumerating
                    // it after the using blocks have disposed the reader would fail.
                    products = csv.GetRecords<ProductInfo>().ToList();
                }

                foreach (ProductInfo product in products)
                {
                    // Null text fields become empty strings, and an empty weight or quantity cell
                    // becomes 0. Quantity on hand starts at 0, every
                    // row goes to inventory 1, and item id 0 marks the row as not yet linked.
                    productsSave.Add(new Product
                    {
                        vCode = product.Code == null ? "" : product.Code,
                        vDescription = product.Description == null ? "" : product.Description,
                        vName = product.Name == null ? "" : product.Name,
                        fTheoreticalWeight = product.TheoreticalWeight == null ? "0" : product.TheoreticalWeight.ToString(),
                        QuantityAvailable = product.QuantityAvailable == null ? "0" : product.QuantityAvailable.ToString(),
                        QuantityOnHand = "0",
                        InventoryId = "1",
                        InventoryItemId = "0",

                    });
                }
                // All rows go to the DAO in one call after the whole file has been read and
                // converted, so a CSV read error stops the import before importProducts runs.
                return await ProductDao.importProducts(productsSave);
            }
            else
                return await ProductDao.import(pathFile, nameFile);
        }

        /// <summary>
        /// Passes the inventory id and a download path; the DAO decides what is written there and
        /// what string is returned.
        /// </summary>
        public static async Task<string> export(int inventoryId, string pathDownload)
        {
            if (Common.Common.MODE_LOCAL)
                return await ProductDao.exportProducts(inventoryId, pathDownload);
            else
                return await ProductDao.export(inventoryId, pathDownload);
        }
    }
}
