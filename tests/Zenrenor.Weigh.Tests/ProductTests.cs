/*
 * Drives ProductRepository in local mode through save, listing, detail, delete, CSV import and
 * export, and the active-folio lookup. Each test gets its own LocalDatabase through xUnit's
 * per-test instance and Dispose. NewProduct supplies a filled-in product, and Products reads the
 * listing that every test uses to see what was stored. Ids are not assumed: each test takes the id
 * the listing reports and parses it from string where an int is needed.
 */
using Newtonsoft.Json;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;
using Xunit;

namespace Zenrenor.Weigh.Tests
{
    /// <summary>The product jobs through ProductRepository in local mode, on a fresh database.</summary>
    public class ProductTests : IDisposable
    {
        private readonly LocalDatabase database = new LocalDatabase();

        public void Dispose() => database.Dispose();

        /// <summary>
        /// Calls products(1, 1) and unwraps data, so the tests compare plain lists.
        /// </summary>
        private static async Task<List<ProductList>> Products() =>
            JsonConvert.DeserializeObject<ResponseDataGeneric<List<ProductList>>>(await ProductRepository.products(1, 1)).data;

        /// <summary>
        /// QuantityAvailable 12 and QuantityOnHand 10 are given different values so the tests can
        /// tell which one a reply field carries.
        /// </summary>
        private static Product NewProduct(string code, string name) => new Product
        {
            idProduct = "0", vCode = code, vName = name, fTheoreticalWeight = "0.25", vDescription = "steel", idTare = "1", idFile = "3",
            InventoryId = "1", InventoryItemId = "0", QuantityAvailable = "12", QuantityOnHand = "10"
        };

        [Fact]
        public async Task ProductIsSavedListedReadAndDeleted()
        {
            var saved = JsonConvert.DeserializeObject<ResponseData>(await ProductRepository.save(NewProduct("A1", "Plate")));
            Assert.Equal(Common.CODE_SUCCESS, saved.code);

            var listed = Assert.Single(await Products());
            // The listing's Description joins the code and the name with " - ".
            Assert.Equal("A1 - Plate", listed.Description);
            Assert.Equal("12", listed.iQuantityAvailable);

            var detail = JsonConvert.DeserializeObject<ResponseDataGeneric<Product>>(await ProductRepository.productDetail(int.Parse(listed.idProduct))).data;
            // The detail uses other names: vName comes back as vProductName, QuantityOnHand as
            // iQuantityOnHand, and InventoryId as idInventory.
            Assert.Equal("Plate", detail.vProductName);
            Assert.Equal("10", detail.iQuantityOnHand);
            Assert.Equal("1", detail.idInventory);
            Assert.Equal("3", detail.idFile);

            // delete takes listed items, and this one is marked IsChecked before it is passed in;
            // afterwards the listing must be empty.
            listed.IsChecked = true;
            Assert.Equal(Common.CODE_SUCCESS, JsonConvert.DeserializeObject<Response>(await ProductRepository.delete(new List<ProductList> { listed })).code);
            Assert.Empty(await Products());
        }

        [Fact]
        public async Task SavingAgainUpdatesTheProductAndItsQuantities()
        {
            await ProductRepository.save(NewProduct("A1", "Plate"));
            var id = Assert.Single(await Products()).idProduct;

            var edited = NewProduct("A1", "Plate 2mm");
            // Reusing the listed id makes the second save an update: the listing still has one
            // row, now with the new name and QuantityAvailable 5.
            edited.idProduct = id;
            edited.QuantityAvailable = "5";
            await ProductRepository.save(edited);

            var listed = Assert.Single(await Products());
            Assert.Equal("Plate 2mm", listed.vProductName);
            Assert.Equal("5", listed.iQuantityAvailable);
        }

        [Fact]
        public async Task ImportSavesTheRowsWithACodeAndExportWritesThemBack()
        {
            var csv = Path.Combine(database.Folder, "products.csv");
            // Four data rows are written. The row with an empty Code is skipped, while the Bolt
            // row with an empty weight and quantity is still imported, so import must return 3.
            System.IO.File.WriteAllText(csv, "Name,Code,Description,TheoreticalWeight,QuantityAvailable\n" +
                                   "Plate,A1,steel,0.25,12\n" +
                                   "Screw,B2,zinc,0.01,300\n" +
                                   "Nameless,,none,1,1\n" +
                                   "Bolt,C3,iron,,\n");

            Assert.Equal(3, await ProductRepository.import(csv, "products.csv"));
            Assert.Equal(new[] { "A1", "B2", "C3" }, (await Products()).Select(p => p.vCode));

            var exported = Path.Combine(database.Folder, "export.csv");
            // The export must write the same header and the rows in listing order; Bolt's empty
            // weight and quantity come back as 0, and the codeless row is absent.
            Assert.Equal(Common.CODE_SUCCESS, JsonConvert.DeserializeObject<Response>(await ProductRepository.export(1, exported)).code);
            Assert.Equal(new[]
            {
                "Name,Code,Description,TheoreticalWeight,QuantityAvailable",
                "Plate,A1,steel,0.25,12",
                "Screw,B2,zinc,0.01,300",
                "Bolt,C3,iron,0,0"
            }, System.IO.File.ReadAllLines(exported));
        }

        [Fact]
        public async Task ActiveFoliosAreTheOpenedOnesNotYetClosed()
        {
            await ProductRepository.save(NewProduct("A1", "Plate"));
            int id = int.Parse(Assert.Single(await Products()).idProduct);
            // Folio "7" has only a first step, while folio "8" has both steps, so only "7" should
            // be reported as active.
            database.AddTransaction(id, "7", Common.FIRST_STEP, 2.5f, "2026-12-01 10:00:00");
            database.AddTransaction(id, "8", Common.FIRST_STEP, 4f, "2026-12-01 11:00:00");
            database.AddTransaction(id, "8", Common.SECOND_STEP, 4f, "2026-12-01 12:00:00");

            var folios = JsonConvert.DeserializeObject<ProductActiveFolioResponse>(await ProductRepository.activeFolios(id));
            var folio = Assert.Single(folios.data);
            Assert.Equal("7", folio.vFolio);
            // fNetWeight is a string, so it is parsed with the invariant culture so that the
            // comparison with 2.5 does not depend on the machine's decimal separator.
            Assert.Equal(2.5f, float.Parse(folio.fNetWeight, System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
