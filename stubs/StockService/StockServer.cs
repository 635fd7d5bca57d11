// Stand-in for the stock service, the HTTP backend the program talks to in server mode. Every answer is computed from
// what clients sent before, kept in memory, and comes back in the {code, message, data} envelope with HTTP 200.
using System.Globalization;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StockService
{
    public class StockServer : IDisposable
    {
        public const string BasePath = "/api.stock-service.example/index.php/api";

        private const int SUCCESS = 6, ERROR = 3, NO_DATA = 4, EMAIL_EXIST = 7, EMAIL_NO_EXIST = 17;
        private const int AUDITORY_IN_PROGRESS = 20, AUDITORY_PENDING_CODES = 21, USER_MASTER_EXIST = 22;
        private const int PROFILE_MASTER = 5;

        private static readonly string[] Profiles = { "", "admin", "storer", "warehouser", "supervisor", "master" };
        private static readonly Dictionary<string, string> ItemStatuses = new() { ["1"] = "ACTIVE", ["4"] = "PENDING", ["5"] = "VALIDATED" };

        private readonly HttpListener listener = new HttpListener();
        private readonly string exportFolder = Directory.CreateTempSubdirectory("stock-service-").FullName;
        private readonly object gate = new object();

        private readonly List<JObject> users = new(), tares = new(), products = new(), transactions = new(), audits = new(), auditItems = new();
        private readonly List<JObject> materialTypes = new()
        {
            new JObject { ["idMaterialType"] = 1, ["vMaterialType"] = "Plastic" },
            new JObject { ["idMaterialType"] = 2, ["vMaterialType"] = "Wood" },
            new JObject { ["idMaterialType"] = 3, ["vMaterialType"] = "Metal" }
        };
        private readonly List<JObject> inventories = new() { new JObject { ["InventoryId"] = 1, ["InventoryName"] = "My Inventory", ["LastUpdate"] = Now() } };
        private readonly List<JObject> warehouses = new() { new JObject { ["WarehouseId"] = 1, ["InventoryId"] = 1, ["WarehouseName"] = "My Warehouse" } };
        private readonly Dictionary<string, int> lastIds = new();

        private int NextId(string kind)
        {
            lastIds[kind] = lastIds.GetValueOrDefault(kind) + 1;
            return lastIds[kind];
        }

        public StockServer(string url)
        {
            listener.Prefixes.Add(url.TrimEnd('/') + "/");
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Serve(context));
                }
            });
        }

        public void Dispose()
        {
            listener.Close();
            Directory.Delete(exportFolder, true);
        }

        private static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        private static JObject Reply(int code, string message, JToken data = null)
        {
            var reply = new JObject { ["code"] = code, ["message"] = message };
            if (data != null)
                reply["data"] = data;
            return reply;
        }

        private void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            string path = request.Url.AbsolutePath;
            byte[] body;
            if (path.StartsWith("/files/"))
            {
                string file = Path.Combine(exportFolder, Path.GetFileName(path));
                body = File.Exists(file) ? File.ReadAllBytes(file) : Array.Empty<byte>();
                context.Response.StatusCode = File.Exists(file) ? 200 : 404;
                context.Response.ContentType = "text/csv";
            }
            else
            {
                JObject reply;
                try
                {
                    string[] route = path.StartsWith(BasePath) ? path.Substring(BasePath.Length).Split('/', StringSplitOptions.RemoveEmptyEntries) : Array.Empty<string>();
                    lock (gate)
                        reply = Route(request, route) ?? Reply(NO_DATA, "Unknown path " + path);
                }
                catch (Exception e)
                {
                    reply = Reply(ERROR, e.Message);
                }
                body = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
                context.Response.ContentType = "application/json; charset=utf-8";
            }
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body);
            context.Response.Close();
        }

        private static JObject ReadJson(HttpListenerRequest request)
        {
            using var reader = new StreamReader(request.InputStream, request.ContentEncoding);
            string text = reader.ReadToEnd();
            return text.Length == 0 ? new JObject() : JObject.Parse(text);
        }

        private JObject Route(HttpListenerRequest request, string[] route)
        {
            string method = request.HttpMethod;
            string at(int i) => i < route.Length ? route[i] : null;
            if (at(0) != "v1")
                return null;
            switch (at(1))
            {
                case "users":
                    if (method == "POST" && at(2) == "login") return Login(ReadJson(request));
                    if (method == "PUT" && at(2) == "recovery") return Recovery(ReadJson(request));
                    if (method == "POST" && at(2) == null) return SignUp(ReadJson(request));
                    if (at(3) == "groups" && method == "GET") return Group(int.Parse(at(2)));
                    if (at(3) == "groups" && method == "POST") return SaveToGroup(int.Parse(at(2)), ReadJson(request));
                    break;
                case "tares":
                    if (method == "GET" && at(2) == null) return Reply(SUCCESS, "Tares were retrieved", new JArray(tares));
                    if (method == "GET") return Find(tares, "idTare", at(2)) is JObject tare ? Reply(SUCCESS, "Tare was found", tare) : Reply(ERROR, "Tare was not found");
                    if (method == "POST" || method == "PUT") return SaveTare(at(2), ReadJson(request));
                    break;
                case "material-types":
                    return Reply(SUCCESS, "Material types were retrieved", new JArray(materialTypes));
                case "products":
                    if (at(2) == "import" && method == "POST") return ImportProducts(request);
                    if (at(2) == "export") return Export(request, "products", ProductsCsv(int.Parse(at(3) ?? "1")));
                    if (method == "GET" && at(2) == null) return Reply(SUCCESS, "Products were retrieved", new JArray(products.Where(p => Matches(p, "idInventory", request.QueryString["inventoryId"]) && Matches(p, "idWarehouse", request.QueryString["warehouseId"]))));
                    if (method == "GET") return Find(products, "idProduct", at(2)) is JObject product ? Reply(SUCCESS, "Product was found", product) : Reply(ERROR, "Product was not found");
                    if (method == "POST" || method == "PUT") return SaveProduct(at(2), ReadJson(request)) is JObject saved ? Reply(SUCCESS, "Product was saved", saved["idProduct"]) : Reply(ERROR, "Product was not found");
                    if (method == "DELETE") return Reply(products.Remove(Find(products, "idProduct", at(2))) ? SUCCESS : ERROR, "Product was deleted");
                    break;
                case "folios":
                    return Reply(SUCCESS, "Folios were retrieved", ActiveFolios(at(2)));
                case "transactions":
                    if (at(2) == "folios") return Reply(SUCCESS, "Next folio was retrieved", NextFolio());
                    if (at(2) == "products") return Find(products, "idProduct", at(3)) is JObject weighed ? Reply(SUCCESS, "Product was found", WeighingProduct(weighed)) : Reply(ERROR, "Product was not found");
                    if (at(2) == "export") return ExportTransactions(request, at(3), at(4));
                    if (method == "POST") return SaveTransaction(ReadJson(request));
                    if (method == "GET") return Reply(SUCCESS, "Transactions were retrieved", new JArray(Enumerable.Reverse(transactions).Skip(int.Parse(request.QueryString["offset"] ?? "0"))));
                    break;
                case "inventories":
                    if (at(3) == "warehouses") return Reply(SUCCESS, "Warehouses were retrieved", new JArray(warehouses.Where(w => (string)w["InventoryId"] == at(2))));
                    return Reply(SUCCESS, "Inventories were retrieved", new JArray(inventories));
                case "dashboards":
                    if (at(2) == "totals") return Reply(SUCCESS, "Totals was found", new JObject
                    {
                        ["iTotalProducts"] = products.Count.ToString(),
                        ["iTotalTransactions"] = transactions.Count.ToString(),
                        ["iTotalFolios"] = transactions.Select(t => (string)t["Folio"]).Distinct().Count().ToString()
                    });
                    return Reply(SUCCESS, "Dashboard were retrieved", new JArray(products.OrderByDescending(p => (string)p["dtLastUpdate"]).Take(10)
                        .Select(p => new JObject { ["vCode"] = p["vCode"], ["vProductName"] = p["vProductName"], ["iQuantityAvailable"] = p["iQuantityAvailable"] })));
                case "auditories":
                    if (at(2) == "items" && method == "GET") return Reply(SUCCESS, "Items were retrieved", new JArray(auditItems.Where(i => (string)i["idInventoryAuditory"] == request.QueryString["iai"])));
                    if (at(2) == "items" && method == "PUT") return UpdateAuditItem(ReadJson(request));
                    if (at(2) == "export") return Export(request, "auditory", AuditCsv(request.QueryString["iai"]));
                    if (method == "GET") return Reply(SUCCESS, "Auditories were retrieved", new JArray(audits));
                    if (method == "POST") return CreateAudit(ReadJson(request));
                    if (method == "PUT") return CloseAudit(ReadJson(request));
                    break;
            }
            return null;
        }

        private static JObject Find(List<JObject> list, string key, string id) => list.FirstOrDefault(o => (string)o[key] == id);

        private static bool Matches(JObject o, string key, string value) => value == null || (string)o[key] == value;

        private JObject Login(JObject body)
        {
            var user = users.FirstOrDefault(u => (string)u["vEmail"] == (string)body["email"] && (string)u["password"] == (string)body["password"]);
            if (user == null)
                return Reply(ERROR, "User login failed.");
            return Reply(SUCCESS, "User is authenticated.", new JObject
            {
                ["idUser"] = (int)user["idUser"], ["idUserProfile"] = (string)user["idUserProfile"], ["vName"] = user["vName"], ["vEmail"] = user["vEmail"],
                ["vToken"] = Convert.ToHexString(Guid.NewGuid().ToByteArray())
            });
        }

        private JObject Recovery(JObject body) =>
            users.Any(u => (string)u["vEmail"] == (string)body["vEmail"]) ? Reply(SUCCESS, "Recovery was sent") : Reply(EMAIL_NO_EXIST, "Email does not exist");

        private JObject NewUser(JObject body, int adminId)
        {
            int id = NextId("user");
            var user = new JObject
            {
                ["idUser"] = id, ["idUserProfile"] = ((int)body["userProfileId"]).ToString(), ["vName"] = body["name"], ["vEmail"] = body["email"],
                ["password"] = body["password"], ["isMaster"] = (bool?)body["isMaster"] ?? false, ["adminId"] = adminId == 0 ? id : adminId, ["dtCreation"] = Now()
            };
            users.Add(user);
            return user;
        }

        private JObject SignUp(JObject body)
        {
            if (((bool?)body["isMaster"] ?? false) && users.Any(u => (bool)u["isMaster"] || (string)u["idUserProfile"] == PROFILE_MASTER.ToString()))
                return Reply(USER_MASTER_EXIST, "A master user exists");
            if (users.Any(u => (string)u["vEmail"] == (string)body["email"]))
                return Reply(EMAIL_EXIST, "Email exists");
            NewUser(body, 0);
            return Reply(SUCCESS, "User was created");
        }

        private JObject SaveToGroup(int adminId, JObject body)
        {
            var user = users.FirstOrDefault(u => (string)u["vEmail"] == (string)body["email"]);
            if (user == null)
                NewUser(body, adminId);
            else
            {
                user["vName"] = body["name"];
                user["idUserProfile"] = ((int)body["userProfileId"]).ToString();
                if (!string.IsNullOrEmpty((string)body["password"]))
                    user["password"] = body["password"];
            }
            return Reply(SUCCESS, "User was saved");
        }

        private JObject Group(int adminId) =>
            Reply(SUCCESS, "Users were retrieved", new JArray(users.Where(u => (int)u["adminId"] == adminId).Select(u => new JObject
            {
                ["idUser"] = ((int)u["idUser"]).ToString(), ["vName"] = u["vName"], ["vEmail"] = u["vEmail"],
                ["vProfile"] = Profiles[int.Parse((string)u["idUserProfile"])], ["dtCreation"] = u["dtCreation"]
            })));

        private JObject SaveTare(string id, JObject body)
        {
            var tare = id == null ? new JObject { ["idTare"] = NextId("tare").ToString(), ["dtCreation"] = Now() } : Find(tares, "idTare", id);
            if (tare == null)
                return Reply(ERROR, "Tare was not found");
            tare["idMaterialType"] = (string)body["idMaterialType"];
            tare["fTare"] = (string)body["fTare"];
            tare["vSize"] = (string)body["vSize"];
            tare["vDescription"] = (string)body["vDescription"];
            tare["iStatus"] = (int?)body["iStatus"] ?? 1;
            if (id == null)
                tares.Add(tare);
            return Reply(SUCCESS, "Tare was saved");
        }

        private JObject SaveProduct(string id, JObject body)
        {
            var product = id == null ? products.FirstOrDefault(p => (string)p["vCode"] == (string)body["vCode"]) : Find(products, "idProduct", id);
            if (product == null && id != null)
                return null;
            if (product == null)
            {
                int productId = NextId("product");
                product = new JObject
                {
                    ["idProduct"] = productId.ToString(), ["idInventoryItem"] = productId.ToString(), ["dtCreation"] = Now(),
                    ["idInventory"] = "1", ["idWarehouse"] = "1", ["iQuantityAvailable"] = "0", ["iQuantityOnHand"] = "0"
                };
                products.Add(product);
            }
            foreach (var field in new[] { "vCode", "vDescription", "fTheoreticalWeight", "fThickness", "fWidth", "fHeight", "idTare", "idProductType", "idBusinessUnit", "iCategory", "idWarehouse", "idFile" })
                if (body[field] != null)
                    product[field] = (string)body[field];
            if (body["vName"] != null)
                product["vName"] = product["vProductName"] = (string)body["vName"];
            if (body["InventoryId"] != null)
                product["idInventory"] = (string)body["InventoryId"];
            if (body["QuantityAvailable"] != null)
                product["iQuantityAvailable"] = (string)body["QuantityAvailable"];
            if (body["QuantityOnHand"] != null)
                product["iQuantityOnHand"] = (string)body["QuantityOnHand"];
            product["dtLastUpdate"] = Now();
            return product;
        }

        private JObject WeighingProduct(JObject product)
        {
            var tare = Find(tares, "idTare", (string)product["idTare"]);
            return new JObject
            {
                ["idProduct"] = product["idProduct"], ["vCode"] = product["vCode"], ["vName"] = product["vName"], ["vProductName"] = product["vProductName"],
                ["vProductType"] = "General", ["vBusinessUnit"] = "General", ["fTheoreticalWeight"] = product["fTheoreticalWeight"],
                ["fThickness"] = product["fThickness"], ["vSize"] = product["fWidth"] + " x " + product["fHeight"], ["idTare"] = product["idTare"],
                ["fTare"] = tare?["fTare"] ?? "0", ["iQuantityAvailable"] = product["iQuantityAvailable"]
            };
        }

        private string NextFolio() =>
            (transactions.Select(t => int.TryParse((string)t["Folio"], out int folio) ? folio : 0).DefaultIfEmpty(0).Max() + 1).ToString();

        private JArray ActiveFolios(string idProduct) =>
            new JArray(transactions.Where(t => (string)t["idProduct"] == idProduct && (int)t["iStep"] == 1
                    && !transactions.Any(c => (string)c["Folio"] == (string)t["Folio"] && (int)c["iStep"] == 2))
                .GroupBy(t => (string)t["Folio"])
                .Select(g => new JObject
                {
                    ["idTransaction"] = g.First()["idTransaction"], ["vFolio"] = g.Key,
                    ["fNetWeight"] = g.Sum(t => (float)t["NetWeight"]).ToString(CultureInfo.InvariantCulture),
                    ["iTotalPieces"] = g.Sum(t => (int)t["TotalPieces"]).ToString(), ["dtCreation"] = g.First()["dtCreation"]
                }));

        private JObject SaveTransaction(JObject body)
        {
            var product = Find(products, "idProduct", (string)body["idProduct"]);
            if (product == null)
                return Reply(ERROR, "Product was not found");
            var user = users.FirstOrDefault(u => (int)u["idUser"] == (int)body["idUser"]);
            bool output = (string)body["iTransactionType"] == "2";
            int pieces = (int)body["iTotalPieces"];
            transactions.Add(new JObject
            {
                ["idTransaction"] = NextId("transaction").ToString(), ["idProduct"] = product["idProduct"], ["iStep"] = (int)body["iStep"],
                ["vName"] = user?["vName"] ?? "", ["vCode"] = product["vCode"], ["vProductName"] = product["vProductName"],
                ["iTransactionType"] = output ? "Output" : "Input", ["fNetWeight"] = ((float)body["fNetWeight"]).ToString(CultureInfo.InvariantCulture),
                ["iTotalPieces"] = pieces.ToString(), ["dtCreation"] = Now(), ["vComment"] = body["vComment"],
                ["Folio"] = body["vFolio"], ["Code"] = product["vCode"], ["NetWeight"] = (float)body["fNetWeight"], ["TotalPieces"] = pieces
            });
            int change = output ? -pieces : pieces;
            product["iQuantityAvailable"] = (int.Parse((string)product["iQuantityAvailable"]) + change).ToString();
            product["iQuantityOnHand"] = (int.Parse((string)product["iQuantityOnHand"]) + change).ToString();
            product["dtLastUpdate"] = Now();
            return Reply(SUCCESS, "Transaction was saved");
        }

        private JObject Export(HttpListenerRequest request, string name, string csv)
        {
            string file = name + "-" + Guid.NewGuid().ToString("N") + ".csv";
            File.WriteAllText(Path.Combine(exportFolder, file), csv);
            return Reply(SUCCESS, "File was exported", request.Url.GetLeftPart(UriPartial.Authority) + "/files/" + file);
        }

        private JObject ExportTransactions(HttpListenerRequest request, string from, string to)
        {
            var rows = transactions.Where(t => string.CompareOrdinal(((string)t["dtCreation"]).Substring(0, 10), from) >= 0
                                              && string.CompareOrdinal(((string)t["dtCreation"]).Substring(0, 10), to) <= 0).ToList();
            if (rows.Count == 0)
                return Reply(NO_DATA, "No transactions were found");
            var csv = new StringBuilder("Folio,User,Code,Name,Type,NetWeight,Pieces,Comment,Date\n");
            foreach (var t in rows)
                csv.AppendLine(string.Join(",", new[] { t["Folio"], t["vName"], t["vCode"], t["vProductName"], t["iTransactionType"], t["fNetWeight"], t["iTotalPieces"], t["vComment"], t["dtCreation"] }.Select(v => (string)v)));
            return Export(request, "transactions", csv.ToString());
        }

        private string ProductsCsv(int inventoryId)
        {
            var csv = new StringBuilder("Name,Code,Description,TheoreticalWeight,QuantityAvailable\n");
            foreach (var p in products.Where(p => (string)p["idInventory"] == inventoryId.ToString()))
                csv.AppendLine(string.Join(",", new[] { p["vProductName"], p["vCode"], p["vDescription"], p["fTheoreticalWeight"], p["iQuantityAvailable"] }.Select(v => (string)v)));
            return csv.ToString();
        }

        /// <summary>Reads the uploaded CSV (the file part of the multipart body) and saves each row that has a code.</summary>
        private JObject ImportProducts(HttpListenerRequest request)
        {
            using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
            string body = reader.ReadToEnd();
            string boundary = "--" + request.ContentType.Split("boundary=")[1].Trim('"');
            string part = body.Split(boundary).First(p => p.Contains("filename"));
            var lines = part.Substring(part.IndexOf("\r\n\r\n") + 4).TrimEnd('\r', '\n', '-').Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();
            var headers = lines[0].Split(',');
            int saved = 0;
            foreach (var line in lines.Skip(1))
            {
                var cells = line.Split(',');
                string cell(string name) => Array.IndexOf(headers, name) is int i && i >= 0 && i < cells.Length ? cells[i] : "";
                if (cell("Code") == "")
                    continue;
                SaveProduct(null, new JObject
                {
                    ["vCode"] = cell("Code"), ["vName"] = cell("Name"), ["vDescription"] = cell("Description"),
                    ["fTheoreticalWeight"] = cell("TheoreticalWeight"), ["QuantityAvailable"] = cell("QuantityAvailable")
                });
                saved++;
            }
            return Reply(SUCCESS, "Products were imported", saved.ToString());
        }

        private JObject CreateAudit(JObject body)
        {
            if (audits.Any(a => (string)a["iStatus"] == "ACTIVE"))
                return Reply(AUDITORY_IN_PROGRESS, "An auditory is in progress");
            string id = NextId("audit").ToString();
            var audit = new JObject
            {
                ["idInventoryAuditory"] = id, ["idInventory"] = "1", ["vName"] = (string)body["vNombreAuditoria"] ?? "",
                ["dtStart"] = (string)body["dFechaInicio"] ?? Now(), ["dtEnd"] = (string)body["dFechaFinal"] ?? Now(), ["iStatus"] = "ACTIVE"
            };
            audits.Add(audit);
            foreach (var p in products.Where(p => (string)p["idInventory"] == "1"))
                auditItems.Add(new JObject
                {
                    ["idInventoryAuditoryItem"] = NextId("auditItem").ToString(), ["idInventoryAuditory"] = id, ["idInventoryItem"] = p["idInventoryItem"],
                    ["vCode"] = p["vCode"], ["vProductName"] = p["vProductName"], ["iQuantityAvailable"] = p["iQuantityAvailable"],
                    ["iPieces"] = "0", ["vComment"] = "", ["iStatus"] = "ACTIVE"
                });
            return Reply(SUCCESS, "Auditory was created", new JArray(audit));
        }

        private JObject UpdateAuditItem(JObject body)
        {
            var item = Find(auditItems, "idInventoryAuditoryItem", (string)body["iai"]);
            if (item == null)
                return Reply(ERROR, "Item was not found");
            item["iPieces"] = (string)body["iip"] ?? "0";
            item["vComment"] = (string)body["vc"] ?? "";
            if (ItemStatuses.TryGetValue((string)body["iInventoryItemStatusId"] ?? "", out var status))
                item["iStatus"] = status;
            return Reply(SUCCESS, "Item was updated");
        }

        private JObject CloseAudit(JObject body)
        {
            var audit = Find(audits, "idInventoryAuditory", (string)body["iAi"]);
            if (audit == null)
                return Reply(ERROR, "Auditory was not found");
            if (auditItems.Any(i => (string)i["idInventoryAuditory"] == (string)audit["idInventoryAuditory"] && (string)i["iStatus"] != "VALIDATED"))
                return Reply(AUDITORY_PENDING_CODES, "The auditory has pending codes");
            audit["iStatus"] = "CLOSED";
            audit["dtEnd"] = Now();
            return Reply(SUCCESS, "Auditory was closed");
        }

        private string AuditCsv(string idAudit)
        {
            var csv = new StringBuilder("Code,Name,QuantityAvailable,Pieces,Comment,Status\n");
            foreach (var i in auditItems.Where(i => (string)i["idInventoryAuditory"] == idAudit))
                csv.AppendLine(string.Join(",", new[] { i["vCode"], i["vProductName"], i["iQuantityAvailable"], i["iPieces"], i["vComment"], i["iStatus"] }.Select(v => (string)v)));
            return csv.ToString();
        }
    }
}
