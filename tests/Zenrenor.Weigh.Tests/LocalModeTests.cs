/*
 * Exercises the local-mode repositories end to end. Each test seeds rows through the LocalDatabase
 * helper, calls a repository method, and parses the JSON string it returns. The string is read
 * either loosely as a JObject or into the typed response models. xUnit builds a new instance of
 * the class for every test, so each test starts with its own LocalDatabase field and disposes of
 * it when it finishes. Results are judged by the code field against Common.CODE_SUCCESS or
 * Common.CODE_ERROR, and by the returned data fields.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;
using Xunit;

namespace Zenrenor.Weigh.Tests
{
    /// <summary>The local-mode jobs, through the repositories the screens call, on a fresh database.</summary>
    public class LocalModeTests : IDisposable
    {
        /// <summary>
        /// Because xUnit creates one instance per test, this field gives every test its own
        /// LocalDatabase, and no test sees rows another test added.
        /// </summary>
        private readonly LocalDatabase database = new LocalDatabase();

        /// <summary>
        /// xUnit calls this after each test because the class implements IDisposable, releasing
        /// that test's database.
        /// </summary>
        public void Dispose() => database.Dispose();

        /// <summary>
        /// Used where only the code field or a few properties are read, so no response model has to
        /// match the whole reply.
        /// </summary>
        private static JObject Reply(string json) => JObject.Parse(json);

        [Fact]
        public async Task TareIsSavedListedAndReadBack()
        {
            // The tare is sent with idTare "0", and the test takes the real id from the listing
            // afterwards rather than from this reply.
            var saved = Reply(await TareRepository.save(new Tare { idTare = "0", idMaterialType = "1", fTare = "0.5", vSize = "1x1", vDescription = "Crate", iStatus = 1, dtCreation = "2026-12-01 10:00:00", dtLastUpdate = "2026-12-01 10:00:00" }));
            Assert.Equal(Common.CODE_SUCCESS, (int)saved["code"]);

            // Assert.Single also proves that the save added exactly one row to the otherwise empty
            // table.
            var tares = JsonConvert.DeserializeObject<ResponseDataGeneric<List<Tare>>>(await TareRepository.tares());
            var tare = Assert.Single(tares.data);
            Assert.Equal("Crate", tare.vDescription);

            // idTare is a string in the model, so it is parsed into the int that tareDetail takes.
            var detail = JsonConvert.DeserializeObject<ResponseDataGeneric<Tare>>(await TareRepository.tareDetail(int.Parse(tare.idTare)));
            Assert.Equal(Common.CODE_SUCCESS, detail.code);
            Assert.Equal("0.5", detail.data.fTare);

            // An id with no row, 999, must give the error code rather than a success with empty
            // data.
            Assert.Equal(Common.CODE_ERROR, (int)Reply(await TareRepository.tareDetail(999))["code"]);
        }

        [Fact]
        public async Task UserLogsInWithEmailAndMd5Password()
        {
            // The user is inserted directly with the password already hashed, because login
            // compares the stored hash with the hash the caller sends; $password is bound as a
            // parameter, not spliced into the SQL.
            database.Execute("INSERT INTO TcUsers (UserProfileId, Name, Password, Email, Token, Status, Creation, LastUpdate) VALUES (2, 'Ana', $password, 'ana@example.com', '', 1, '', '');",
                ("$password", Validation.CreateMD5("Secret123")));

            // The request fills Email and Password, but the reply is read through idUserProfile,
            // vName and vEmail, so the same User model is checked under both sets of names.
            var login = JsonConvert.DeserializeObject<ResponseDataGeneric<User>>(await UserRepository.login(new User { Email = "ana@example.com", Password = Validation.CreateMD5("Secret123") }));
            Assert.Equal(Common.CODE_SUCCESS, login.code);
            Assert.Equal("2", login.data.idUserProfile);
            Assert.Equal("Ana", login.data.vName);
            Assert.Equal("ana@example.com", login.data.vEmail);

            // The password differs only in the case of its first letter, so the hashes differ and
            // login must fail.
            var wrong = Reply(await UserRepository.login(new User { Email = "ana@example.com", Password = Validation.CreateMD5("secret123") }));
            Assert.Equal(Common.CODE_ERROR, (int)wrong["code"]);
        }

        [Fact]
        public async Task InventoryListsItsWarehouses()
        {
            // The test inserts no warehouse itself, yet inventory 1 must list exactly one, named
            // Common.NAME_WAREHOUSE_DEFAULT.
            var warehouses = JsonConvert.DeserializeObject<ResponseDataGeneric<List<Warehouse>>>(await WarehouseRepository.warehouses(1));
            Assert.Equal(Common.NAME_WAREHOUSE_DEFAULT, Assert.Single(warehouses.data).WarehouseName);

            // An inventory with no warehouses must give an empty list, not an error or null data.
            Assert.Empty(JsonConvert.DeserializeObject<ResponseDataGeneric<List<Warehouse>>>(await WarehouseRepository.warehouses(2)).data);
        }

        [Fact]
        public async Task NextFolioFollowsTheLastTransaction()
        {
            // With no transactions the next folio is "1"; after rows with folios "1" and "2" it
            // must be "3".
            Assert.Equal("1", JsonConvert.DeserializeObject<ResponseDataGeneric<string>>(await TransactionRepository.nextFolio()).data);
            database.AddTransaction(1, "1", 0, 2.5f, "2026-12-01 10:00:00");
            database.AddTransaction(1, "2", 0, 2.5f, "2026-12-01 10:00:00");
            Assert.Equal("3", JsonConvert.DeserializeObject<ResponseDataGeneric<string>>(await TransactionRepository.nextFolio()).data);
        }

        [Fact]
        public async Task WeighingIsSavedUnderADecimalCommaCulture()
        {
            // The current culture is swapped for a clone of the invariant culture that differs
            // only in using a comma as the decimal separator.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            var comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            System.Globalization.CultureInfo.CurrentCulture = comma;
            try
            {
                // Calls TransactionDao directly rather than a repository, with NetWeight 3.25
                // equal to Weight 3.75 minus Tare 0.5.
                var saved = Reply(await TR.Zenrenor.Weigh.Dao.TransactionDao.createTransaction(new Transaction { UserId = 2, ProductId = 1, TransactionType = "1", Weight = 3.75f, Tare = 0.5f, NetWeight = 3.25f, TotalPieces = 13, Comment = "", Folio = "1", Step = Common.FIRST_STEP, Status = 1, Creation = "2026-12-01 10:00:00", LastUpdate = "2026-12-01 10:00:00" }));
                Assert.Equal(Common.CODE_SUCCESS, (int)saved["code"]);
            }
            finally
            {
                // Restored in finally so that a failed save cannot leave the comma culture in
                // place for the assert below or for the rest of the run.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
            // Read back after the culture is restored: the net weight must come out of the folio
            // listing of product 1 as "3.25", with a point.
            Assert.Equal("3.25", Assert.Single(JsonConvert.DeserializeObject<ProductActiveFolioResponse>(await ProductRepository.activeFolios(1)).data).fNetWeight);
        }

        [Fact]
        public async Task InventoryIsRenamedByItsIdAlone()
        {
            // Two inventories share the name 'Main' under different users, with ids 10 and 11.
            database.Execute("INSERT INTO TdInventories (InventoryId, UserId, InventoryName, Status, Creation, LastUpdate) VALUES (10, 2, 'Main', 1, '', ''), (11, 3, 'Main', 1, '', '');");
            // Renaming id 10 to "North" must succeed, and getId for user 2 and "North" must then
            // give 10.
            Assert.Equal(Common.CODE_SUCCESS, (int)Reply(await InventoryRepository.save(new Inventory(10, 2, "North", 1, "", "2026-12-01 10:00:00")))["code"]);
            Assert.Equal(10, await InventoryRepository.getId(new Inventory { UserId = 2, InventoryName = "North" }));
        }

        [Fact]
        public async Task DashboardCountsProductsTransactionsAndFolios()
        {
            // Two product rows are inserted, and the test expects the product total to be 2.
            database.Execute("INSERT INTO tcProduct (idProduct, vCode, vName) VALUES (1, 'A1', 'Plate'), (2, 'B2', 'Screw');");
            // Both rows pass folio "1", yet the expected folio total is still 2.
            database.AddTransaction(1, "1", 1, 2.5f, "2026-12-01 10:00:00");
            database.AddTransaction(1, "1", 2, 1.5f, "2026-12-01 11:00:00");

            var totals = JsonConvert.DeserializeObject<ResponseDataGeneric<Totals>>(await DashboardRepository.totals());
            Assert.Equal("2", totals.data.iTotalProducts);
            Assert.Equal("2", totals.data.iTotalTransactions);
            Assert.Equal("2", totals.data.iTotalFolios);
        }

        [Fact]
        public async Task DeviceSettingsAreSavedAndReadByTheWeighingScreen()
        {
            // With nothing saved yet, settings() must report the error code.
            Assert.Equal(Common.CODE_ERROR, JsonConvert.DeserializeObject<Response>(await SettingRepository.settings()).code);

            // Saved as a serial connection on COM3 at 9600 baud; only the reply's code is checked.
            var saved = JsonConvert.DeserializeObject<Response>(await SettingRepository.save(new DeviceConfiguration
            {
                idDeviceConfiguration = 1, idCommunicationType = Common.ID_COMMUNICATION_TYPE_SERIAL, vPortName = "COM3", iBaudRate = 9600, iDataBits = 8, iPort = "9000", vEndControl = "CR", iStatus = 1
            }));
            Assert.Equal(Common.CODE_SUCCESS, saved.code);

            var read = JsonConvert.DeserializeObject<DeviceConfigurationResponse>(await SettingRepository.settings());
            Assert.Equal(Common.CODE_SUCCESS, read.code);
            // idCommunicationType goes in as an int constant and comes back as a string in
            // DeviceConfigurationResponse, hence the ToString.
            Assert.Equal(Common.ID_COMMUNICATION_TYPE_SERIAL.ToString(), read.data.idCommunicationType);
            Assert.Equal("COM3", read.data.vPortName);
        }

        [Fact]
        public async Task WeighingScreenReadsTheProductUnderItsNames()
        {
            // Saved with fWidth 2 and fHeight 3, and with no tare or inventory fields set.
            await ProductRepository.save(new Product { idProduct = "0", vCode = "A1", vName = "Plate", fWidth = "2", fHeight = "3", QuantityAvailable = "7", QuantityOnHand = "7" });

            // The data here is a single object, not a list, and is indexed as a JObject because
            // its names differ from Product's. vName comes back as vProductName, QuantityAvailable
            // as iQuantityAvailable, and width and height are joined as "2 x 3".
            var product = Reply(await TransactionRepository.products(1))["data"];
            Assert.Equal("Plate", (string)product["vProductName"]);
            Assert.Equal("7", (string)product["iQuantityAvailable"]);
            Assert.Equal("2 x 3", (string)product["vSize"]);
        }
    }
}
