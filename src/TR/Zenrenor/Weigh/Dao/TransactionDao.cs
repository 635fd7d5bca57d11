/*
 * Keeps weighing transactions in a local SQLite database, reads them back as lists, per-product
 * totals and product details, writes CSV exports, and passes a few requests through to a remote
 * HTTP service. saveTransaction is the write entry point: it first pushes the transaction's
 * available quantity to the inventory repository, then asks existTransaction whether the
 * TransactionId already has a row and calls updateTransaction or createTransaction accordingly.
 * Each database method builds its own connection from Common.DATABASE_PATH, so no connection or
 * other state is shared between calls. Most methods answer with a JSON string holding code and
 * message, plus data or pathdownload on some successes, while the remote calls return the service
 * body or Common.requestErrorConnection().
 */
using CsvHelper;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Repositories;

namespace TR.Zenrenor.Weigh.Dao
{
    /// <summary>
    /// Has only static methods and no fields, so every call is independent and needs no instance.
    /// </summary>
    public class TransactionDao
    {
        /// <summary>
        /// Returns the JSON envelope from updateTransaction or createTransaction; the inventory
        /// step's bool result is not checked, so the save goes ahead even when that step returned
        /// false.
        /// </summary>
        public static async Task<string> saveTransaction(Transaction transaction)
        {
            // The inventory update runs on both the create and the update path, each time
            // saveTransaction is called, and before the existence check.
            await TransactionDao.updateInventoryItem(transaction);

            // An existing row is overwritten in place; otherwise a new row is inserted.
            if (TransactionDao.existTransaction(transaction))
                return await TransactionDao.updateTransaction(transaction);
            else
                return await createTransaction(transaction);
        }

        /// <summary>
        /// Returns true when at least one TdTransactions row has the given TransactionId, and false
        /// when none does or when the query throws.
        /// </summary>
        public static bool existTransaction(Transaction transaction)
        {
            bool transExit = false;
            string myConnection = "Data Source=" + Common.Common.DATABASE_PATH + ";";
            using var conn = new SqliteConnection(myConnection);
            // Open sits outside the try, so a failure to open the database reaches the caller as
            // an exception rather than as the message box below.
            conn.Open();
            try
            {
                // The id is pasted into the SQL as its ToString text; an id of 42 gives WHERE
                // TransactionId = 42.
                string slqSyncStatus = "SELECT * FROM TdTransactions WHERE " +
                    "TransactionId = " + transaction.TransactionId.ToString() + ";";

                SqliteCommand cmdSyncStatus = new SqliteCommand(slqSyncStatus, conn);
                SqliteDataReader drSyncStatus = cmdSyncStatus.ExecuteReader();
                // The loop only sets the flag, so one matching row and several matching rows give
                // the same true.
                while (drSyncStatus.Read())
                {
                    transExit = true;
                }
            }
            catch (Exception ex)
            {
                // After the message box the method returns false, which makes saveTransaction take
                // the insert path.
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
            }

            return transExit;
        }

        /// <summary>
        /// Inserts one row and returns the success envelope; any exception, including a failure to
        /// open the database, returns the error envelope without showing a message box. The method
        /// has no await, so all work finishes before the returned task completes.
        /// </summary>
        public static async Task<string> createTransaction(Transaction transaction)
        {
            try
            {
                string myConnection = "Data Source=" + Common.Common.DATABASE_PATH + ";";
                var conn = new SqliteConnection(myConnection);
                conn.Open();

                SqliteCommand cmd = conn.CreateCommand();
                // UserId, ProductId, TotalPieces, Step and Status are written into the SQL as
                // literal numbers, while the TransactionId column gets NULL, so the caller's
                // TransactionId value is not written.
                cmd.CommandText = "INSERT INTO TdTransactions (" +
                "TransactionId, UserId,ProductId,TransactionType,Weight,Tare,NetWeight,TotalPieces,Comment,Folio,Step,Status,Creation,LastUpdate" +
                ") VALUES" +
                "(" +
                "NULL," +
                transaction.UserId.ToString() + "," +
                transaction.ProductId.ToString() + "," +
                "$transactionType," +
                "$weight," +
                "$tare," +
                "$netWeight," +
                transaction.TotalPieces.ToString() + "," +
                "$comment," +
                "$folio," +
                transaction.Step.ToString() + "," +
                transaction.Status.ToString() + "," +
                "$creation," +
                "$lastUpdate" +
                ");";
                // The text columns and the weights are bound as parameters, so a decimal comma in
                // the culture cannot break the SQL. A null string is stored as an empty string
                // rather than NULL, so later reads see "" for these fields.
                cmd.Parameters.AddWithValue("$transactionType", transaction.TransactionType ?? "");
                // Invariant formatting turns a value of 1234.5 into the text "1234.5" whatever the
                // machine's culture; Tare and NetWeight below are formatted the same way.
                cmd.Parameters.AddWithValue("$weight", transaction.Weight.ToString(System.Globalization.CultureInfo.InvariantCulture));
                cmd.Parameters.AddWithValue("$tare", transaction.Tare.ToString(System.Globalization.CultureInfo.InvariantCulture));
                cmd.Parameters.AddWithValue("$netWeight", transaction.NetWeight.ToString(System.Globalization.CultureInfo.InvariantCulture));
                cmd.Parameters.AddWithValue("$comment", transaction.Comment ?? "");
                cmd.Parameters.AddWithValue("$folio", transaction.Folio ?? "");
                cmd.Parameters.AddWithValue("$creation", transaction.Creation ?? "");
                cmd.Parameters.AddWithValue("$lastUpdate", transaction.LastUpdate ?? "");
                cmd.ExecuteNonQuery();
                conn.Close();
                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_SUCCESS,
                    message = "Transaction was saved",
                });
            }
            catch (Exception)
            {
                // Callers get the same fixed message for every failure; the exception text is not
                // passed on.
                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_ERROR,
                    message = "Error in Transaction",
                });
            }
        }

        /// <summary>
        /// Overwrites every column of the row matching TransactionId except Creation, which keeps
        /// its first value. The method answers with the code/message envelope; errors also show a
        /// message box.
        /// </summary>
        public static async Task<string> updateTransaction(Transaction transaction)
        {
            try
            {
                // Unlike existTransaction, the connection is opened inside the try, so a failure
                // to open it also produces the message box and the error envelope.
                string myConnection = "Data Source=" + Common.Common.DATABASE_PATH + ";";
                var conn = new SqliteConnection(myConnection);
                conn.Open();

                SqliteCommand cmd = conn.CreateCommand();
                // The row is chosen only by TransactionId; UserId, ProductId, TotalPieces, Step
                // and Status go in as literal numbers, and the rest as parameters bound the same
                // way as in createTransaction.
                cmd.CommandText = "UPDATE TdTransactions SET " +
                "UserId = " + transaction.UserId.ToString() + "," +
                "ProductId = " + transaction.ProductId.ToString() + "," +
                "TransactionType = $transactionType," +
                "Weight = $weight," +
                "Tare = $tare," +
                "NetWeight = $netWeight," +
                "TotalPieces = " + transaction.TotalPieces.ToString() + "," +
                "Comment = $comment," +
                "Folio = $folio," +
                "Step = " + transaction.Step.ToString() + "," +
                "Status = " + transaction.Status.ToString() + "," +
                "LastUpdate = $lastUpdate " +
                " WHERE " +
                "TransactionId = " + transaction.TransactionId.ToString() + ";";
                cmd.Parameters.AddWithValue("$transactionType", transaction.TransactionType ?? "");
                cmd.Parameters.AddWithValue("$weight", transaction.Weight.ToString(System.Globalization.CultureInfo.InvariantCulture));
                cmd.Parameters.AddWithValue("$tare", transaction.Tare.ToString(System.Globalization.CultureInfo.InvariantCulture));
                cmd.Parameters.AddWithValue("$netWeight", transaction.NetWeight.ToString(System.Globalization.CultureInfo.InvariantCulture));
                cmd.Parameters.AddWithValue("$comment", transaction.Comment ?? "");
                cmd.Parameters.AddWithValue("$folio", transaction.Folio ?? "");
                cmd.Parameters.AddWithValue("$lastUpdate", transaction.LastUpdate ?? "");
                // The affected-row count is not read, so an id with no matching row still returns
                // the success envelope.
                cmd.ExecuteNonQuery();
                conn.Close();
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_SUCCESS, message = "Transaction was saved" });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK);
                return JsonConvert.SerializeObject(new { code = Common.Common.CODE_ERROR, message = "Error in Transaction" });
            }
        }

        /// <summary>
        /// Builds an InventoryItems record from the transaction and hands it to
        /// InventoryItemsRepository.updateQuantityAvailable; returns true when that call completes
        /// and false when anything throws, swallowing the exception.
        /// </summary>
        public static async Task<bool> updateInventoryItem(Transaction transaction)
        {
            try
            {
                // All fields are strings. The ids and QuantityAvailable come from the transaction
                // through ToString, with QuantityAvailable copied as is rather than derived from
                // the weights or pieces. Status is always Common.STATUS_PENDING, and both
                // timestamps come from the local clock in yyyy-MM-dd HH:mm:ss form, taken from two
                // separate DateTime.Now reads.
                var inventoriesItems = new InventoryItems
                {
                    InventoryId = transaction.InventoryId.ToString(),
                    ProductId = transaction.ProductId.ToString(),
                    QuantityAvailable = transaction.QuantityAvailable.ToString(),
                    Status = Common.Common.STATUS_PENDING.ToString(),
                    Creation = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    LastUpdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                };

                // Awaiting makes an exception from the repository call surface here, where the
                // catch turns it into false.
                await InventoryItemsRepository.updateQuantityAvailable(inventoriesItems);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Asks the remote service for the next folio and returns its response body unchanged; no
        /// local data is read.
        /// </summary>
        public static async Task<string> nextFolio()
        {
            try
            {
                // Execute is a blocking call, so the request has finished by the time the method
                // returns, despite the Task return type.
                var client = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_TRANSACTIONS_NEXT_FOLIO));
                var request = new RestRequest();
                var response = client.Execute(request);

                // No status check is made: any non-null body, including one sent with an error
                // status, is returned as is, and only a null body becomes the connection-error
                // string.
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
        /// Fetches remote product data for the given id and returns the service body, or the
        /// connection-error string when the body is null or the call throws.
        /// </summary>
        public static async Task<string> products(int id)
        {
            try
            {
                // The id is appended directly after the service URL with no separator added here,
                // unlike export, which inserts "/" before each segment.
                var client = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_TRANSACTIONS_PRODUCT) + id);
                var request = new RestRequest();
                var response = client.Execute(request);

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
        /// Looks up one product in the local catalog tables and returns it inside the success
        /// envelope as a flat object of strings, or else the "Product was not found" envelope. The
        /// connection is opened before the try, so an open failure propagates to the caller.
        /// </summary>
        public static async Task<string> getProductTransactions(int id)
        {
            var products = new List<Product>();
            bool prodExit = false;
            string idProdu = "";
            string idTara = "";
            string business = "";
            string product = "";
            string tare = "";
            string name = "";
            string nameSap = "";
            string code = "";
            string dimension = "";
            string thinkness = "";
            string weight = "";
            string description = "";
            string izltare = "";
            string izrtare = "";
            string unidad = "";
            string iQuantityOnHand = "";

            string myConnection = "Data Source=" + Common.Common.DATABASE_PATH + ";";
            var conn = new SqliteConnection(myConnection);
            conn.Open();
            try
            {
                // Every join is a LEFT JOIN, so a product lacking a type, business unit, tare or
                // inventory row is still found, with those columns read as empty strings. The id
                // is concatenated as an integer, so 15 gives WHERE idProduct = 15.
                string sql = "SELECT " +
                "tcProduct.idProduct," +
                "tcBusinessUnit.vBusinessUnit," +
                "tcProductType.vProductType," +
                "tcTare.fTare," +
                "tcProduct.idTare," +
                "tcProduct.vName," +
                "tcProduct.vCode," +
                "tcProduct.fWidth," +
                "tcProduct.fHeight," +
                "tcProduct.fThickness," +
                "tcProduct.fTheoreticalWeight," +
                "tcTare.vDescription, " +
                "TdInventoryItems.InventoryId," +
                "TdInventoryItems.QuantityAvailable AS 'iQuantityAvailable'," +
                "TdInventoryItems.QuantityOnHand AS 'iQuantityOnHand'" +
                " FROM tcProduct " +
                " LEFT JOIN tcProductType ON tcProductType.idProductType = tcProduct.idProductType " +
                " LEFT JOIN tcBusinessUnit ON tcBusinessUnit.idBusinessUnit = tcProduct.idBusinessUnit " +
                " LEFT JOIN tcTare ON tcTare.idTare = tcProduct.idTare " +
                " LEFT JOIN tcUnit ON tcUnit.idUnit = tcProduct.idUnit " +
                " LEFT JOIN TdInventoryItems ON tcProduct.idProduct = TdInventoryItems.ProductId " +
                " WHERE idProduct = " + id +
                " ORDER BY tcProduct.vName;";

                SqliteCommand cmd = new SqliteCommand(sql, conn);
                SqliteDataReader dr = cmd.ExecuteReader();
                // The inventory join can return several rows for one product; each pass overwrites
                // the locals, so the last row read supplies the inventory fields.
                while (dr.Read())
                {
                    idProdu = dr["idProduct"].ToString();
                    business = dr["vBusinessUnit"].ToString();
                    product = dr["vProductType"].ToString();
                    tare = dr["fTare"].ToString();
                    idTara = dr["idTare"].ToString();
                    // izlTare and vUnidad are always sent as empty strings.
                    izltare = "";
                    name = dr["vName"].ToString();
                    nameSap = dr["vName"].ToString();
                    code = dr["vCode"].ToString();
                    // Width and height are joined with " x ", so 120 and 240 give "120 x 240";
                    // NULL columns read as DBNull, whose text is empty, which leaves just " x ".
                    dimension = dr["fWidth"].ToString() + " x " + dr["fHeight"].ToString();
                    thinkness = dr["fThickness"].ToString();
                    weight = dr["fTheoreticalWeight"].ToString();
                    description = dr["vDescription"].ToString();
                    // izrtare carries the inventory item's QuantityAvailable, not a tare value.
                    izrtare = dr["iQuantityAvailable"].ToString();
                    iQuantityOnHand = dr["iQuantityOnHand"].ToString();
                    unidad = "";

                    prodExit = true;
                }

                // prodExit stays false when the query returns no row, and that selects the
                // not-found envelope.
                if (prodExit)
                {
                    var data = new
                    {
                        idProduct = idProdu,
                        idTare = idTara,
                        vBusinessUnit = business,
                        vProductType = product,
                        fTare = tare,
                        izlTare = izltare,
                        vName = name,
                        vNameSap = nameSap,
                        vCode = code,
                        vSize = dimension,
                        fThickness = thinkness,
                        fTheoreticalWeight = weight,
                        vUnidad = unidad,
                        iQuantityAvailable = izrtare,
                        vProductName = name,
                        iQuantityOnHand = iQuantityOnHand,
                        vDescription = description
                    };

                    return JsonConvert.SerializeObject(new
                    {
                        code = Common.Common.CODE_SUCCESS,
                        message = "Product was found",
                        data = data,
                    });
                }
                else
                {
                    return JsonConvert.SerializeObject(new
                    {
                        code = Common.Common.CODE_ERROR,
                        message = "Product was not found"
                    });
                }
            }
            catch (Exception ex)
            {
                // A thrown exception gets the same not-found message as a missing product, so
                // callers cannot tell the two apart from the response.
                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_ERROR,
                    message = "Product was not found"
                });
            }
        }

        /// <summary>
        /// Computes the next folio locally as the highest TransactionId plus one and returns it as
        /// a string in data; it reads TransactionId, not the Folio column.
        /// </summary>
        public static async Task<string> getFolio()
        {
            int folio = 0;

            string myConnection = "Data Source=" + Common.Common.DATABASE_PATH + ";";
            var conn = new SqliteConnection(myConnection);
            conn.Open();

            try
            {
                // Descending order with limit 1 yields at most one row, the highest id, so the
                // loop runs zero times or once.
                string sql = "SELECT * FROM TdTransactions ORDER BY TransactionId desc limit 1;";

                SqliteCommand cmd = new SqliteCommand(sql, conn);
                SqliteDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    folio = int.Parse(dr["TransactionId"].ToString());
                }
                // With an empty table, folio stays 0 and the answer is "1"; with a highest id of
                // 57, the answer is "58".
                folio++;
                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_SUCCESS,
                    message = "Next folio was retrieved",
                    data = folio.ToString(),
                });
            }
            catch (Exception)
            {
                // The steps that can throw run before folio is changed, so the error envelope
                // normally carries data "0".
                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_ERROR,
                    message = "Error in folio",
                    data = folio.ToString(),
                });
            }
        }

        /// <summary>
        /// Posts the transaction to the remote service and returns the raw response body, or the
        /// connection-error string on any exception.
        /// </summary>
        public static async Task<string> save(Transaction transaction)
        {
            try
            {
                // The JSON uses the remote field names, such as idUser and fNetWeight, and leaves
                // out TransactionId, InventoryId, Creation and LastUpdate.
                var data = new
                {
                    idUser = transaction.UserId,
                    idProduct = transaction.ProductId,
                    iTransactionType = transaction.TransactionType,
                    fWeight = transaction.Weight,
                    fTare = transaction.Tare,
                    fNetWeight = transaction.NetWeight,
                    iTotalPieces = transaction.TotalPieces,
                    vComment = transaction.Comment,
                    vFolio = transaction.Folio,
                    iStep = transaction.Step,
                    iStatus = transaction.Status
                };
                var request2 = (HttpWebRequest)WebRequest.Create(Common.Common.getUrlService(Common.Common.API_POST_TRANSACTIONS));
                request2.ContentType = Common.Common.CONTENT_TYPE;
                request2.Method = Common.Common.METHOD_POST;

                // Disposing the writer closes the request stream, and that has to happen before
                // GetResponse sends the request.
                using (var streamWriter = new StreamWriter(request2.GetRequestStream()))
                {
                    string json2 = JsonConvert.SerializeObject(data);
                    streamWriter.Write(json2);
                    streamWriter.Flush();
                }
                // HttpWebRequest.GetResponse throws WebException for error status codes, so a
                // server-side error body is not returned; the catch replaces it with the
                // connection-error string.
                var httpResponse = (HttpWebResponse)request2.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();
                    return result;
                }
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

        /// <summary>
        /// Builds a summary list per product code from all local transactions, summing NetWeight
        /// and TotalPieces without regard to TransactionType, and returns the list in data.
        /// </summary>
        public static async Task<string> physicalInventory()
        {
            var transactions = new List<Transaction>();

            string myConnection = "Data Source=" + Common.Common.DATABASE_PATH + ";";
            var conn = new SqliteConnection(myConnection);
            conn.Open();

            try
            {
                // Folio is neither grouped nor aggregated, so SQLite takes it from one row of each
                // group. Transactions whose ProductId matches no product share a NULL code and
                // fall into one group.
                string sql = "SELECT " +
                "TdTransactions.Folio," +
                "tcProduct.vName," +
                "tcProduct.vCode," +
                "sum(TdTransactions.NetWeight) AS TotalWeight," +
                "sum(TdTransactions.TotalPieces) AS TotalPieces" +
                " FROM TdTransactions" +
                " LEFT JOIN tcProduct ON tcProduct.idProduct = TdTransactions.ProductId" +
                " GROUP BY tcProduct.vCode" +
                " ORDER BY tcProduct.vCode;";

                SqliteCommand cmd = new SqliteCommand(sql, conn);
                SqliteDataReader dr = cmd.ExecuteReader();
                // A group whose sum is NULL gives an empty string that float.Parse or int.Parse
                // rejects, and any such failure discards the whole list in favor of the error
                // envelope.
                while (dr.Read())
                {
                    transactions.Add(new Transaction(
                        dr["Folio"].ToString(),
                        dr["vName"].ToString(),
                        dr["vCode"].ToString(),
                        float.Parse(dr["TotalWeight"].ToString()),
                        int.Parse(dr["TotalPieces"].ToString())));
                }
                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_SUCCESS,
                    message = "Physical Inventory were retrieved",
                    data = transactions,
                });
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_ERROR,
                    message = "Error in Physical Inventory",
                });
            }
        }

        /// <summary>
        /// Returns local transactions newest first, with user, product and inventory names joined
        /// in, as a list in data.
        /// </summary>
        public static async Task<string> getAllTransaction(int offset)
        {
            var transactions = new List<Transaction>();

            string myConnection = "Data Source=" + Common.Common.DATABASE_PATH + ";";
            var conn = new SqliteConnection(myConnection);
            conn.Open();

            try
            {
                // The argument limits the row count rather than skipping rows: offset 20 gives
                // LIMIT 20, which returns the 20 newest transactions, and 0 gives no limit.
                string offArg = (offset != 0) ? "LIMIT " + offset + ";" : ";";

                // The TdInventories join matches on UserId and can produce several rows for one
                // transaction; GROUP BY TransactionId folds them back to one row each.
                string sql = "SELECT " +
                "TdTransactions.TransactionId AS 'idTransaction', " +
                "TdTransactions.UserId, " +
                "TdTransactions.ProductId, " +
                "TdTransactions.TransactionType, " +
                "(CASE WHEN TdTransactions.TransactionType == 2 THEN 'Salida' ELSE 'Entrada' END) AS 'Transactions', " +
                "TdTransactions.Weight, " +
                "TdTransactions.Tare, " +
                "TdTransactions.NetWeight AS 'fNetWeight', " +
                "TdTransactions.TotalPieces AS 'iTotalPieces', " +
                "TdTransactions.Comment, " +
                "TdTransactions.Folio, " +
                "TdTransactions.Step, " +
                "TdTransactions.Status, " +
                "TdTransactions.Creation AS 'dtCreation', " +
                "TdTransactions.LastUpdate, " +
                "TcUsers.Name AS 'vName', " +
                "TdInventories.InventoryName, " +
                "tcProduct.vName AS 'vProductName', " +
                "tcProduct.vCode" +
                " FROM TdTransactions " +
                " LEFT JOIN tcProduct ON tcProduct.idProduct = TdTransactions.ProductId" +
                " LEFT JOIN TdInventories ON TdInventories.UserId = TdTransactions.UserId" +
                " LEFT JOIN TcUsers ON TcUsers.UserId = TdTransactions.UserId" +
                " GROUP BY TdTransactions.TransactionId" +
                " ORDER BY TdTransactions.TransactionId DESC " +
                offArg;

                SqliteCommand cmd = new SqliteCommand(sql, conn);
                SqliteDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    var inventoryName = (dr["InventoryName"].ToString() != "") ?
                        dr["InventoryName"].ToString() :
                        Common.Common.NAME_INVENTORY_DEFAULT;

                    // Only a stored type of "2" is labeled with the output text; every other
                    // value, including an empty one, gets the input text.
                    var type = (dr["TransactionType"].ToString() == "2") ?
                        Common.Language.getInfo("general_output") : Common.Language.getInfo("general_input");

                    // NetWeight and TotalPieces become 0 when the column is NULL, while the string
                    // copies fNetWeight and iTotalPieces keep the empty text; Code and vCode both
                    // hold the product code.
                    var transaction = new Transaction
                    {
                        idTransaction = dr["idTransaction"].ToString(),
                        Folio = dr["Folio"].ToString(),
                        Code = dr["vCode"].ToString(),
                        NetWeight = dr["fNetWeight"] is DBNull ? 0 : Convert.ToSingle(dr["fNetWeight"]),
                        TotalPieces = dr["iTotalPieces"] is DBNull ? 0 : Convert.ToInt32(dr["iTotalPieces"]),
                        vName = dr["vName"].ToString(),
                        vCode = dr["vCode"].ToString(),
                        vProductName = dr["vProductName"].ToString(),
                        fNetWeight = dr["fNetWeight"].ToString(),
                        iTransactionType = type,
                        iTotalPieces = dr["iTotalPieces"].ToString(),
                        dtCreation = dr["dtCreation"].ToString()
                    };

                    transactions.Add(transaction);
                }
                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_SUCCESS,
                    message = "Transactions were retrieved",
                    data = transactions,
                });
            }
            catch (Exception ex)
            {
                // The exception message is kept only in a local and does not reach the response.
                var error = ex.Message;
                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_ERROR,
                    message = "Error in Transactions",
                });
            }
        }

        /// <summary>
        /// Returns the remote inventory transaction list for the given offset, which is appended
        /// directly to the service URL, with the same null-body and exception handling as
        /// nextFolio.
        /// </summary>
        public static async Task<string> folios(int offset)
        {
            try
            {
                var client = new RestClient(Common.Common.getUrlService(
                    Common.Common.API_GET_TRANSACTIONS_INVENTORY_TRANSACTIONS) + offset);
                var request = new RestRequest();
                var response = client.Execute(request);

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
        /// Requests the remote export for a date range and returns the response body as text; the
        /// dates are sent as path segments, each after "/".
        /// </summary>
        public static async Task<string> export(string date1, string date2, string pathDownload)
        {
            try
            {
                var client = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_TRANSACTIONS_EXPORT_FILE_BETWEEN_DATES) + "/" + date1 + "/" + date2);
                var request = new RestRequest();
                var response = client.Execute(request);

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
        /// Writes the local transactions created between the two dates to a CSV file at
        /// pathDownload and returns a success envelope that echoes the path. The connection is
        /// opened before the try, so an open failure reaches the caller as an exception.
        /// </summary>
        public static async Task<string> exportTransactions(string date1, string date2, string pathDownload)
        {
            string myConnection = "Data Source=" + Common.Common.DATABASE_PATH + ";";
            var conn = new SqliteConnection(myConnection);
            conn.Open();

            try
            {
                // date() truncates both sides to the day, so the range includes both end days in
                // full, including a stamp late on the end day. A date string SQLite cannot parse
                // makes date() NULL, the comparisons fail, and the file gets only its header.
                string sql = "SELECT " +
                "TdTransactions.TransactionId, " +
                "TdTransactions.UserId, " +
                "TdTransactions.ProductId, " +
                "TdTransactions.TransactionType, " +
                "tcProduct.fTheoreticalWeight, " +
                "(CASE WHEN TdTransactions.TransactionType == 2 THEN 'Salida' ELSE 'Entrada' END) AS 'Transactions', " +
                "TdTransactions.Weight, " +
                "TdTransactions.Tare, " +
                "TdTransactions.NetWeight, " +
                "TdTransactions.TotalPieces, " +
                "TdTransactions.Comment, " +
                "TdTransactions.Folio, " +
                "TdTransactions.Step, " +
                "TdTransactions.Status, " +
                "TdTransactions.Creation, " +
                "TdTransactions.LastUpdate, " +
                "TcUsers.Name, " +
                "TdInventories.InventoryName, " +
                "tcProduct.vName, " +
                "tcProduct.vCode" +
                " FROM TdTransactions " +
                " LEFT JOIN tcProduct ON tcProduct.idProduct = TdTransactions.ProductId" +
                " LEFT JOIN TdInventories ON TdInventories.UserId = TdTransactions.UserId" +
                " LEFT JOIN TcUsers ON TcUsers.UserId = TdTransactions.UserId" +
                " WHERE date(TdTransactions.Creation) >= date($date1)" +
                " AND date(TdTransactions.Creation) <= date($date2)" +
                " ORDER BY TdTransactions.TransactionId DESC;";

                SqliteCommand cmd = new SqliteCommand(sql, conn);
                // A null date becomes an empty string, which date() cannot parse, so that side of
                // the range matches nothing.
                cmd.Parameters.AddWithValue("$date1", date1 ?? "");
                cmd.Parameters.AddWithValue("$date2", date2 ?? "");
                SqliteDataReader dr = cmd.ExecuteReader();


                // CreateText creates the file, or overwrites an existing one at that path.
                using (StreamWriter outputFile = System.IO.File.CreateText(pathDownload))
                {
                    // Twelve header names, in the same order as the row fields written below.
                    outputFile.WriteLine(Common.Language.getInfo("title_folios") + "," +
                    Common.Language.getInfo("title_user") + "," +
                    Common.Language.getInfo("general_code") + "," +
                    Common.Language.getInfo("general_name") + "," +
                    Common.Language.getInfo("general_inventory") + "," +
                    Common.Language.getInfo("general_theoretical_weight") + "," +
                    Common.Language.getInfo("general_tare") + "," +
                    Common.Language.getInfo("general_net_weight") + "," +
                    Common.Language.getInfo("general_transaction_type") + "," +
                    Common.Language.getInfo("general_pieces") + "," +
                    Common.Language.getInfo("general_comment") + "," +
                    Common.Language.getInfo("general_date"));
                    while (dr.Read())
                    {
                        var inventoryName = (dr["InventoryName"].ToString() != "") ?
                        dr["InventoryName"].ToString() :
                        Common.Common.NAME_INVENTORY_DEFAULT;

                        // The date column holds LastUpdate, while the filter uses Creation, and
                        // the type column is the SQL literal from the CASE rather than the
                        // translated label. Weights and pieces are parsed and printed again, so a
                        // NULL value, such as a product with no theoretical weight, throws and
                        // sends the method to the error envelope.
                        outputFile.WriteLine(dr["Folio"].ToString() + "," +
                            dr["Name"].ToString() + "," +
                            dr["vCode"].ToString() + "," +
                            dr["vName"].ToString() + "," +
                            inventoryName + "," +
                            float.Parse(dr["fTheoreticalWeight"].ToString()) + "," +
                            float.Parse(dr["Tare"].ToString()) + "," +
                            float.Parse(dr["NetWeight"].ToString()) + "," +
                            dr["Transactions"].ToString() + "," +
                            int.Parse(dr["TotalPieces"].ToString()) + "," +
                            dr["Comment"].ToString() + "," +
                            dr["LastUpdate"].ToString());
                    }
                }
                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_SUCCESS,
                    message = "Transactions were exported",
                    pathdownload = pathDownload
                });
            }
            catch (Exception)
            {
                // If the failure comes after CreateText, the file stays on disk with the header
                // and any rows already written, since the using block disposes the writer as the
                // exception leaves it.
                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_ERROR,
                    message = "Error in export Transactions",
                });
            }
        }

        /// <summary>
        /// Writes one CSV row per product that has transactions in the date range, giving type 1
        /// totals minus type 2 totals for net weight and pieces, and returns a success envelope
        /// that echoes pathDownload.
        /// </summary>
        public static async Task<string> exportTotalsTransactions(string date1, string date2, string pathDownload)
        {
            string myConnection = "Data Source=" + Common.Common.DATABASE_PATH + ";";
            var conn = new SqliteConnection(myConnection);
            conn.Open();

            try
            {
                // The four correlated subqueries sum pieces and net weight for type 1 and type 2
                // separately over the same date range, with IFNULL turning no match into 0.
                // Because they read TdTransactions directly, extra rows from the TdInventories
                // join do not inflate the totals.
                string sql = "SELECT " +
                "TdTransactions.ProductId, " +
                " tcProduct.vName, " +
                " tcProduct.vCode," +
                "tcProduct.fTheoreticalWeight," +
                "TdInventories.InventoryName," +
                "(SELECT IFNULL(sum(TdTransactions.TotalPieces), 0) " +
                " FROM TdTransactions " +
                " WHERE TdTransactions.TransactionType == 1 " +
                "AND TdTransactions.ProductId == tcProduct.idProduct" +
                " AND date(TdTransactions.Creation) >= date($date1) AND date(TdTransactions.Creation) <= date($date2)) AS 'SuTotalPieces', " +
                "(SELECT IFNULL(sum(TdTransactions.TotalPieces), 0) " +
                " FROM TdTransactions " +
                " WHERE TdTransactions.TransactionType == 2 " +
                "AND TdTransactions.ProductId == tcProduct.idProduct" +
                " AND date(TdTransactions.Creation) >= date($date1) AND date(TdTransactions.Creation) <= date($date2)) AS 'MinTotalPieces',"+
                "(SELECT IFNULL(sum(TdTransactions.NetWeight), 0) " +
                " FROM TdTransactions " +
                " WHERE TdTransactions.TransactionType == 1 " +
                "AND TdTransactions.ProductId == tcProduct.idProduct" +
                " AND date(TdTransactions.Creation) >= date($date1) AND date(TdTransactions.Creation) <= date($date2)) AS 'SumNetWeight', " +
                "(SELECT IFNULL(sum(TdTransactions.NetWeight), 0) " +
                " FROM TdTransactions " +
                " WHERE TdTransactions.TransactionType == 2 " +
                "AND TdTransactions.ProductId == tcProduct.idProduct" +
                " AND date(TdTransactions.Creation) >= date($date1) AND date(TdTransactions.Creation) <= date($date2)) AS 'MinNetWeight'" +
                " FROM TdTransactions " +
                "  LEFT JOIN tcProduct ON tcProduct.idProduct = TdTransactions.ProductId "+
                " LEFT JOIN TdInventories ON TdInventories.UserId = TdTransactions.UserId" +
                " WHERE date(TdTransactions.Creation) >= date($date1)" +
                " AND date(TdTransactions.Creation) <= date($date2)" +
                " GROUP BY TdTransactions.ProductId "+
                " ORDER BY TdTransactions.ProductId ASC;";

                SqliteCommand cmd = new SqliteCommand(sql, conn);
                // Each named parameter is bound once and applies to every occurrence in the query,
                // the subqueries included.
                cmd.Parameters.AddWithValue("$date1", date1 ?? "");
                cmd.Parameters.AddWithValue("$date2", date2 ?? "");
                SqliteDataReader dr = cmd.ExecuteReader();

                using (StreamWriter outputFile = System.IO.File.CreateText(pathDownload))
                {
                    // Five header names matching the five row fields below.
                    outputFile.WriteLine(
                    Common.Language.getInfo("general_code") + "," +
                    Common.Language.getInfo("general_name") + "," +
                    Common.Language.getInfo("general_theoretical_weight") + "," +
                    Common.Language.getInfo("general_net_weight") + "," +
                    Common.Language.getInfo("general_pieces"));
                    while (dr.Read())
                    {
                        // For 500 in and 120.5 out, the row shows 379.5; for 40 pieces in and 12
                        // out, it shows 28. More out than in gives a negative value.
                        var entradaP = float.Parse(dr["SumNetWeight"].ToString());
                        var salidaP = float.Parse(dr["MinNetWeight"].ToString());
                        var netWeight = entradaP - salidaP;

                        var entradaT = int.Parse(dr["SuTotalPieces"].ToString());
                        var salidaT = int.Parse(dr["MinTotalPieces"].ToString());
                        var pieces = entradaT - salidaT;

                        // A NULL theoretical weight, as for a ProductId with no tcProduct row,
                        // makes float.Parse throw and ends the export with the error envelope.
                        outputFile.WriteLine(
                            dr["vCode"].ToString() + "," +
                            dr["vName"].ToString() + "," +
                            float.Parse(dr["fTheoreticalWeight"].ToString()) + "," +
                            netWeight.ToString() + "," +
                            pieces.ToString());
                    }
                }
                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_SUCCESS,
                    message = "Transactions were exported",
                    pathdownload = pathDownload
                });
            }
            catch (Exception)
            {
                // As in exportTransactions, a failure after CreateText leaves the partially
                // written file in place.
                return JsonConvert.SerializeObject(new
                {
                    code = Common.Common.CODE_ERROR,
                    message = "Error in export Transactions"
                });
            }
        }
    }
}
