/*
 * Runs the repositories in server mode against a StockServer started for each test. The
 * constructor picks a free loopback port, starts the server on it, and sets the static
 * Common.IP_SERVER, Common.PORT_SERVER and Common.MODE_LOCAL so that repository calls go to that
 * server. Replies are parsed by Read into ResponseDataGeneric of the expected data type, and the
 * tests check their code and data.
 */
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using StockService;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;
using Xunit;

namespace Zenrenor.Weigh.Tests
{
    /// <summary>
    /// The server-mode jobs through the program's own HTTP clients, against the stock service stand-in started on a free
    /// loopback port.
    /// </summary>
    public class ServerModeTests : IDisposable
    {
        private readonly StockServer server;

        public ServerModeTests()
        {
            // Port 0 lets the operating system choose a free port; the listener is stopped at once
            // so StockServer can bind the same number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new StockServer("http://127.0.0.1:" + port);
            server.Start();
            // These settings are static, so every repository call in the test reads them, and
            // MODE_LOCAL false selects server mode.
            Common.IP_SERVER = "127.0.0.1";
            Common.PORT_SERVER = port.ToString();
            Common.MODE_LOCAL = false;
        }

        /// <summary>
        /// Releases this test's StockServer once the test ends.
        /// </summary>
        public void Dispose() => server.Dispose();

        private static ResponseDataGeneric<T> Read<T>(string json) => JsonConvert.DeserializeObject<ResponseDataGeneric<T>>(json);

        [Fact]
        public async Task SignUpThenLogIn()
        {
            // The first master save succeeds. Saving a master again, even under a different email,
            // must give CODE_USER_MASTER_EXIST.
            var master = new User { UserProfileId = Common.ID_USER_PROFILE_MASTER, Name = "Mara", Email = "mara@example.com", Password = Validation.CreateMD5("Secret123"), Status = 1, isMaster = true };
            Assert.Equal(Common.CODE_SUCCESS, Read<string>(await UserRepository.save(master)).code);
            master.Email = "other@example.com";
            Assert.Equal(Common.CODE_USER_MASTER_EXIST, Read<string>(await UserRepository.save(master)).code);

            var login = Read<User>(await UserRepository.login(new User { Email = "mara@example.com", Password = Validation.CreateMD5("Secret123") }));
            Assert.Equal(Common.CODE_SUCCESS, login.code);
            Assert.Equal(Common.ID_USER_PROFILE_MASTER.ToString(), login.data.idUserProfile);
            Assert.Equal("Mara", login.data.vName);

            // A password that differs only in letter case must be refused.
            Assert.Equal(Common.CODE_ERROR, Read<User>(await UserRepository.login(new User { Email = "mara@example.com", Password = Validation.CreateMD5("secret123") })).code);
        }

        [Fact]
        public async Task TareIsCreatedUpdatedListedAndRead()
        {
            // The tare is created with idTare "0". The listed tare, which carries the server's id,
            // is then saved again with fTare 0.75, and the listing must still hold a single tare.
            Assert.Equal(Common.CODE_SUCCESS, Read<string>(await TareRepository.save(new Tare { idTare = "0", idMaterialType = "1", fTare = "0.5", vSize = "1x1", vDescription = "Crate", iStatus = 1 })).code);
            var tare = Assert.Single(Read<List<Tare>>(await TareRepository.tares()).data);

            tare.fTare = "0.75";
            Assert.Equal(Common.CODE_SUCCESS, Read<string>(await TareRepository.save(tare)).code);

            Assert.Single(Read<List<Tare>>(await TareRepository.tares()).data);
            // The detail shows the new fTare while keeping the original description.
            var detail = Read<Tare>(await TareRepository.tareDetail(int.Parse(tare.idTare))).data;
            Assert.Equal("0.75", detail.fTare);
            Assert.Equal("Crate", detail.vDescription);
        }

        [Fact]
        public async Task ProductIsSavedAndListedAndImported()
        {
            var product = new Product { idProduct = "0", vCode = "A1", vName = "Plate", fTheoreticalWeight = "0.25", QuantityAvailable = "12", QuantityOnHand = "12" };
            Assert.Equal(Common.CODE_SUCCESS, Read<string>(await ProductRepository.save(product)).code);

            // The CSV is written to a unique temp file and deleted after the import; its codeless
            // row is skipped, so import reports 1.
            var csv = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            System.IO.File.WriteAllText(csv, "Name,Code,Description,TheoreticalWeight,QuantityAvailable\nScrew,B2,zinc,0.01,300\nNameless,,none,1,1\n");
            Assert.Equal(1, await ProductRepository.import(csv, "products.csv"));
            System.IO.File.Delete(csv);

            var listed = Read<List<ProductList>>(await ProductRepository.products(1, 1)).data;
            // The saved product is listed before the imported one.
            Assert.Equal(new[] { "A1 - Plate", "B2 - Screw" }, listed.Select(p => p.Description));
            Assert.Equal("300", listed[1].iQuantityAvailable);
        }

        [Fact]
        public async Task TransactionTakesTheNextFolioAndIsExported()
        {
            await ProductRepository.save(new Product { idProduct = "0", vCode = "A1", vName = "Plate", QuantityAvailable = "12", QuantityOnHand = "12" });
            int idProduct = int.Parse(Assert.Single(Read<List<ProductList>>(await ProductRepository.products(1, 1)).data).idProduct);

            // The folio comes from nextFolio, and after the save the next call must give one more.
            string folio = Read<string>(await TransactionRepository.nextFolio()).data;
            var transaction = new Transaction { UserId = Common.ID_USER_DEFAULT, ProductId = idProduct, TransactionType = Common.TRANSACTION_TYPE_OUTPUT.ToString(), Weight = 3, Tare = 0.5f, NetWeight = 2.5f, TotalPieces = 10, Comment = "", Folio = folio, Step = Common.FIRST_STEP, Status = 1 };
            Assert.Equal(Common.CODE_SUCCESS, Read<string>(await TransactionRepository.save(transaction)).code);
            Assert.Equal((int.Parse(folio) + 1).ToString(), Read<string>(await TransactionRepository.nextFolio()).data);

            var history = Assert.Single(Read<List<Transaction>>(await TransactionRepository.folios(0)).data);
            Assert.Equal(folio, history.Folio);
            Assert.Equal("A1", history.Code);
            Assert.Equal(2.5f, history.NetWeight);
            // QuantityAvailable was 12 and the output transaction took 10 pieces, leaving 2
            // available.
            Assert.Equal("2", Read<Product>(await TransactionRepository.products(idProduct)).data.iQuantityAvailable);
            // The transaction was saved at FIRST_STEP only, so its folio is still active.
            Assert.Equal(folio, Assert.Single(JsonConvert.DeserializeObject<ProductActiveFolioResponse>(await ProductRepository.activeFolios(idProduct)).data).vFolio);

            // The transaction is saved without a Creation value, yet an export with today as both
            // bounds must find it.
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            // On success, data holds an address that the CSV is downloaded from.
            var export = Read<string>(await TransactionRepository.export(today, today, "unused.csv"));
            Assert.Equal(Common.CODE_SUCCESS, export.code);
            using var client = new HttpClient();
            var lines = (await client.GetStringAsync(export.data)).Split('\n', StringSplitOptions.RemoveEmptyEntries);
            // Two lines are expected: a header and the one transaction, which starts with its
            // folio.
            Assert.Equal(2, lines.Length);
            Assert.StartsWith(folio + ",", lines[1]);

            // A date range with no transactions must not report success.
            Assert.NotEqual(Common.CODE_SUCCESS, Read<string>(await TransactionRepository.export("2000-01-01", "2000-01-02", "unused.csv")).code);
        }
    }
}
