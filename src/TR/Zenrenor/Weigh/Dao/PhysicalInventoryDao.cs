/*
 * Sends requests to a remote REST service for physical inventory audits and hands back the raw
 * response text without parsing it. Two GET calls list the current user's audits and the items of
 * one audit, and another GET fetches an export. A POST creates an audit, and two PUT calls update
 * a counted item and an audit's status. The class holds no state of its own: the user id comes
 * from the session and the endpoints come from Common.Common. Every method catches every exception
 * and returns the requestErrorConnection() string instead, so callers must tell a real body from
 * that string.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Dao
{
    public class PhysicalInventoryDao
    {
        /// <summary>
        /// Gets the current user's audit list by adding the session user id to the query. For
        /// example, user 5 gives "?iu=5".
        /// </summary>
        public static async Task<string> physicalInventories()
        {
            try
            {
                // If the session value is missing or not numeric, int.Parse throws, and the
                // general catch turns that into the connection-error string before any request is
                // sent.
                int iu = int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER));
                var parameter = "?iu=" + iu;
                // RestSharp's Execute runs synchronously. A null Content is replaced by the
                // connection-error string, so this method never returns null.
                var res = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_AUDITORIES + parameter)).Execute(new RestRequest()).Content ?? Common.Common.requestErrorConnection();
                return res;
            }
            catch (WebException ex)
            {
                var message = ex.Message;
                return Common.Common.requestErrorConnection();
            }
            catch (Exception)
            {
                return Common.Common.requestErrorConnection();
            }
        }

        /// <summary>
        /// Lists the items of one audit. The audit id comes from
        /// Common.Common.ID_PHYSICAL_INVENTORY rather than from a parameter.
        /// </summary>
        public static async Task<string> physicalInventoriesAuditories()
        {
            try
            {
                int iu = int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER));
                var iai = Common.Common.ID_PHYSICAL_INVENTORY;
                // For user 5 and audit 12 this yields "?iu=5&iai=12".
                var parameter = "?iu=" + iu + "&iai=" + iai;
                var res = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_AUDITORIES_ITEMS + parameter)).Execute(new RestRequest()).Content ?? Common.Common.requestErrorConnection();
                return res;
            }
            catch (WebException ex)
            {
                var message = ex.Message;
                return Common.Common.requestErrorConnection();
            }
            catch (Exception)
            {
                return Common.Common.requestErrorConnection();
            }
        }

        /// <summary>
        /// Creates an audit named InventoryName by POSTing JSON and returns the service's reply
        /// text.
        /// </summary>
        public static async Task<string> create(String InventoryName)
        {
            try
            {
                int iu = int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER));
                // Fixed at 1 for every audit this method creates.
                int ist = 1;

                var httpWebRequest = (HttpWebRequest)WebRequest.Create(Common.Common.getUrlService(Common.Common.API_POST_AUDITORIES));
                httpWebRequest.ContentType = Common.Common.CONTENT_TYPE;
                httpWebRequest.Method = Common.Common.METHOD_POST;

                // Disposing the writer closes the request stream. That has to finish before
                // GetResponse below, which is why the body is written inside this block first.
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    // Newtonsoft takes the JSON keys from the anonymous member names as spelled,
                    // so the keys are iu, ist, vNombreAuditoria, dFechaInicio and dFechaFinal.
                    // Both dates read the local clock separately, in the same "yyyy-MM-dd
                    // HH:mm:ss" form.
                    var json = JsonConvert.SerializeObject(new
                    {
                        iu,
                        ist,
                        vNombreAuditoria = InventoryName,
                        dFechaInicio = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        dFechaFinal = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    });

                    streamWriter.Write(json);
                    streamWriter.Flush();
                }

                // HttpWebRequest throws a WebException on a non-success status, so such replies
                // end in the catch below and are not read here.
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();
                    return result;
                }

            }
            catch (WebException ex)
            {
                var message = ex.Message;
                return Common.Common.requestErrorConnection();
            }
            catch (Exception)
            {
                return Common.Common.requestErrorConnection();
            }
        }


        /// <summary>
        /// PUTs one counted item of an audit. Every field of the model is passed through as it is.
        /// </summary>
        public static async Task<string> updateItem(PhysicalInventoryAuditoryAccounting physicalInventoryAuditoryAccounting)
        {
            try
            {
                int iu = int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER));
                // These values are not parsed, so they go out as JSON strings (or null), unlike
                // updateAuditory, which converts its id to a number.
                string iai = physicalInventoryAuditoryAccounting.idInventoryAuditoryItem;
                string ias = physicalInventoryAuditoryAccounting.idInventoryAuditory;
                string ici = physicalInventoryAuditoryAccounting.idInventoryItem;
                string iip = physicalInventoryAuditoryAccounting.iPieces;
                string vc = physicalInventoryAuditoryAccounting.vComment;
                string iInventoryItemStatusId = physicalInventoryAuditoryAccounting.iStatus;

                var httpWebRequest = (HttpWebRequest)WebRequest.Create(Common.Common.getUrlService(Common.Common.API_PUT_AUDITORIES_ITEMS));
                httpWebRequest.ContentType = Common.Common.CONTENT_TYPE;
                httpWebRequest.Method = Common.Common.METHOD_PUT;

                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    // The member names become the JSON keys, including the long
                    // iInventoryItemStatusId.
                    var json = JsonConvert.SerializeObject(new
                    {
                        iu,
                        iai,
                        ias,
                        ici,
                        iip,
                        vc,
                        iInventoryItemStatusId
                    });

                    streamWriter.Write(json);
                    streamWriter.Flush();
                }

                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();
                    return result;
                }
            }
            catch (WebException ex)
            {
                var message = ex.Message;
                return Common.Common.requestErrorConnection();
            }
            catch (Exception)
            {
                return Common.Common.requestErrorConnection();
            }
        }


        /// <summary>
        /// Updates an audit's status. The payload holds the user id, the audit id and a constant
        /// value of 1.
        /// </summary>
        public static async Task<string> updateAuditory(PhysicalInventoryAuditoryAccounting physicalInventoryAuditoryAccounting)
        {
            try
            {
                int iu = int.Parse(Common.Common.getSession(Common.Common.SESSION_ID_USER));
                // A non-numeric or null idInventoryAuditory throws here. The catch then returns
                // the error string, and no request is made.
                int iAi = int.Parse(physicalInventoryAuditoryAccounting.idInventoryAuditory);
                int iSt = 1;

                var httpWebRequest = (HttpWebRequest)WebRequest.Create(Common.Common.getUrlService(Common.Common.API_PUT_AUDITORIES));
                httpWebRequest.ContentType = Common.Common.CONTENT_TYPE;
                httpWebRequest.Method = Common.Common.METHOD_PUT;

                // As in create, the body must be written and the stream closed before the response
                // is requested.
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    var json = JsonConvert.SerializeObject(new
                    {
                        iu,
                        iAi,
                        iSt
                    });

                    streamWriter.Write(json);
                    streamWriter.Flush();
                }

                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    var result = streamReader.ReadToEnd();
                    return result;
                }

            }
            catch (WebException ex)
            {
                var message = ex.Message;
                return Common.Common.requestErrorConnection();
            }
            catch (Exception)
            {
                return Common.Common.requestErrorConnection();
            }
        }

        /// <summary>
        /// Fetches the audit export with a GET in the same way as the other queries. Here both
        /// query values are the literal 1 and do not come from the session.
        /// </summary>
        public static async Task<string> export()
        {
            try
            {
                int iu = 1;
                int iai = 1;
                var parameter = "?iu=" + iu + "&iai=" + iai;
                // As in the other GETs, a null Content becomes the connection-error string, and
                // any non-null body is returned unchanged.
                var res = new RestClient(Common.Common.getUrlService(Common.Common.API_GET_AUDITORIES_EXPORT_FILE + parameter)).Execute(new RestRequest()).Content ?? Common.Common.requestErrorConnection();
                return res;
            }
            catch (WebException ex)
            {
                var message = ex.Message;
                return Common.Common.requestErrorConnection();
            }
            catch (Exception)
            {
                return Common.Common.requestErrorConnection();
            }
        }

    }
}
