/*
 * Holds settings shared across the program, mostly as public static fields that can be reassigned
 * at run time: paths, session keys, status and response codes, server address and API paths, plus
 * a few helpers that use them. getUrlService turns a relative API path into a full URL from
 * IP_SERVER and PORT_SERVER as they stand at each call, so changing those fields redirects every
 * later request. requestErrorConnection builds the JSON error string that data-access methods
 * return on failure, in the same code/message shape as their other results. createSession and
 * getSession keep strings in the WPF Application.Properties dictionary under the SESSION_* keys.
 */
using Newtonsoft.Json;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net;
using System.Windows;

namespace TR.Zenrenor.Weigh.Common
{
    public class Common
    {
        /// <summary>
        /// database and path
        /// </summary>
        public static string DATABASE_PATH =  "Dao/zenrenor_weigh.db";
        public static string IMAGE_PATH = "Resources/Product/";
        public static string IMAGE_DEFAULT_PATH = "/Resources/placeholder.jpg";

        /// <summary>
        /// error message
        /// </summary>
        public static string MESSAGE_ERROR_UPLOAD_FILE = "Error to upload file";

        /// <summary>
        /// session
        /// </summary>
        public static string SESSION_TOKEN = "vToken";
        /// <summary>
        /// These SESSION_* strings are the keys passed to createSession and getSession; they must
        /// stay distinct, since equal strings would address the same Application.Properties entry.
        /// </summary>
        public static string SESSION_ID_USER = "idUser";
        public static string SESSION_ID_USER_ADMIN = "idUserAdmin";
        public static string SESSION_ID_INVENTORY = "InventoryId";
        public static string SESSION_ID_WAREHOUSE = "WarehouseId";
        public static string SESSION_ID_USER_PROFILE = "idUserProfile";
        public static string SESSION_USER_EMAIL = "vEmail";
        public static string SESSION_USER_NAME = "vName";

        /// <summary>
        /// Requests parameters
        /// </summary>
        public static string METHOD_POST = "POST";
        public static string METHOD_GET = "GET";
        public static string METHOD_PUT = "PUT";

        /// <summary>
        /// The METHOD_* strings are assigned to HttpWebRequest.Method and CONTENT_TYPE to
        /// ContentType, as in WarehouseDao.save, which sends a JSON body with them.
        /// </summary>
        public static string METHOD_DELETE = "DELETE";
        public static string CONTENT_TYPE = "application/json; charset=utf-8";
        public static string CONTENT_TYPE_MULTIPART = "multipart/form-data; charset=utf-8";


        /// <summary>
        /// scale default
        /// </summary>
        public static string PORT_DEFAULT_SCALE = "9000";
        public static string ENDCONTROL_DEFAULT_SCALE = "CR";

        /// <summary>
        /// initial
        /// </summary>
        public static int FIRST_STEP = 1;
        public static int SECOND_STEP = 2;

        /// <summary>
        /// integer statuses
        /// </summary>
        public static int ID_USER_DEFAULT = 2;
        public static int ID_ZERO = 0;
        public static int ID_ONE = 1;
        public static int ID_FILE_TYPE_DEFAULT = 1;
        /// <summary>
        /// STATUS_SUCCESS and STATUS_ERROR (1 and 0) are a separate scheme from CODE_SUCCESS and
        /// CODE_ERROR (6 and 3), which WarehouseDao writes into the code field of its JSON results;
        /// compare a value only with the set it came from.
        /// </summary>
        public static int STATUS_SUCCESS = 1;
        public static int STATUS_ERROR = 0;

        /// <summary>
        /// Status values ​​of the local database
        /// </summary>
        public static int STATUS_ACTIVE = 1;
        public static int STATUS_INACTIVE = 2;
        public static int STATUS_UPDATED = 3;
        public static int STATUS_PENDING = 4;
        public static int STATUS_DELETED = 5;
        public static int STATUS_VALIDATED = 5;
        public static int STATUS_SENDED = 6;

        /// <summary>
        /// String statuses
        /// </summary>
        public static string VSTATUS_ACTIVE = "ACTIVE";
        /// <summary>
        /// Each VSTATUS_* string pairs by name with the STATUS_* integer above, e.g.
        /// VSTATUS_PENDING with STATUS_PENDING (4).
        /// </summary>
        public static string VSTATUS_INACTIVE = "INACTIVE";
        public static string VSTATUS_UPDATED = "UPDATED";
        public static string VSTATUS_PENDING = "PENDING";
        public static string VSTATUS_DELETED = "DELETED";
        public static string VSTATUS_VALIDATED = "VALIDATED";
        public static string VSTATUS_SENDED = "SENDED";

        /// <summary>
        /// transaction types
        /// </summary>
        public static int TRANSACTION_TYPE_INPUT = 1;
        public static int TRANSACTION_TYPE_OUTPUT = 2;

        public static int COMMUNICATION_TYPE_SERIAL = 0;
        public static int COMMUNICATION_TYPE_ETHERNET = 1;

        /// <summary>
        /// ID_COMMUNICATION_TYPE starts at 0, which equals COMMUNICATION_TYPE_SERIAL but matches
        /// none of the ID_COMMUNICATION_TYPE_* values below.
        /// </summary>
        public static int ID_COMMUNICATION_TYPE = 0;

        /// <summary>
        /// ID_COMMUNICATION_TYPE_* counts the same two kinds from 1 instead of 0 (serial 1 vs 0,
        /// ethernet 2 vs 1), so a value from one set is off by one in the other and must be
        /// converted before comparing.
        /// </summary>
        public static int ID_COMMUNICATION_TYPE_SERIAL = 1;
        public static int ID_COMMUNICATION_TYPE_ETHERNET = 2;

        public static int ID_USER_PROFILE_ADMIN = 1;
        public static int ID_USER_PROFILE_STORER = 2;
        public static int ID_USER_PROFILE_WAREHOUSER = 3;
        public static int ID_USER_PROFILE_SUPERVISOR = 4;
        /// <summary>
        /// User profile similar to Admin but they create transactions
        /// When see Application App configuration avaluate what user profile options can see
        /// </summary>
        public static int ID_USER_PROFILE_MASTER = 5;

        /// <summary>
        /// ID_INVENTORY, ID_PHYSICAL_INVENTORY and ID_WAREHOUSE start at 0 and are plain mutable
        /// fields; getPhysicalInventory returns whatever ID_PHYSICAL_INVENTORY holds when it is
        /// called.
        /// </summary>
        public static int ID_INVENTORY = 0;
        public static int ID_PHYSICAL_INVENTORY = 0;

        public static int ID_WAREHOUSE = 0;


       

        public static int ID_TYPE_INFORMATION_SHOW_MESSAGE = 1;

        public static int ID_TYPE_INFORMATION_SHOW_BUTTON_TRANSACTIONS_EXPORT = 2;

        public static int ID_TYPE_INFORMATION_SHOW_BUTTON_PRODUCT_IMPORT = 3;

        public static int ID_TYPE_INFORMATION_SHOW_TERMS_AND_CONDITIONS = 4;

        public static int ID_TYPE_INFORMATION_SHOW_BUTTON_PRODUCT_IMPORT_EXPORT = 5;
        

        /// <summary>
        /// Weight conversions
        /// </summary>
        public static double WEIGHT_LB_TO_KG = 0.453592;
        /// <summary>
        /// Multiplying by these factors converts units, e.g. 10 lb × 0.453592 = 4.53592 kg, and 16
        /// oz × 0.02835 = 0.4536 kg, within 0.00001 of the pound figure.
        /// </summary>
        public static double WEIGHT_OZ_TO_KG = 0.02835;
        /// <summary>
        /// 2.2046 is the reciprocal of 0.453592 rounded (about 2.20462), so a round trip drifts
        /// slightly: 10 lb becomes 4.53592 kg and then about 9.99989 lb.
        /// </summary>
        public static double WEIGHT_KG_TO_LB = 2.2046;
        public static string UNIT_KG = "kg";
        public static string UNIT_LB = "lb";
        public static string UNIT_OZ = "oz";

        public static string TARE_SCALE = "0";


        /// <summary>
        /// is mode with modules
        /// </summary>
        public static bool isModule = false;
        public static string MODULE_CODE = "";
        /// <summary>
        /// An empty language_default tells Language.getInfo to use the current culture;
        /// Language.selectLanguage overwrites it with the chosen culture name.
        /// </summary>
        public static string language_default = "";
        public static string URL_TERMS_AND_CONDITIONS = "https://company.example/aviso-de-privacidad";
        public static bool MODE_LOCAL = false;
        public static bool APP_LIMETED = true;
        public static int MAX_REGISTER = 50;
        /// <summary>
        /// countTransaction raises COUNT_TRANSACTIONS by one per call; nothing in this class resets
        /// it.
        /// </summary>
        public static int COUNT_TRANSACTIONS = 0;

        /// <summary>
        /// Config Server
        /// </summary>
        public static bool SERVER_MODE = true;


        // Config for local server, is mandatory config IP_SERVER and PORT_SERVER 
        public static string IP_SERVER = "192.168.1.65";
        /// <summary>
        /// PORT_SERVER is used only when IP_SERVER contains neither "www" nor "http"; otherwise
        /// getUrlService drops both the port and the fixed path segment.
        /// </summary>
        public static string PORT_SERVER = "8888";


        /// <summary>
        /// Default inventory, warehouse and location
        /// </summary>
        public static string NAME_INVENTORY_DEFAULT = "My Inventory";

        public static string NAME_WAREHOUSE_DEFAULT = "My Warehouse";

        public static string NAME_LOCATION_DEFAULT = "My Location";

        /// <summary>
        /// Common Colors
        /// </summary>
        public static string RED_COLOR_ZENRENOR = "#AD2C2B";

        public static string GREEN_COLOR = "Green";
        public static string BLACK_COLOR_ZENRENOR = "#414141";

        /// <summary>
        ///  Icons
        /// </summary>
        public static string WHITE_COLOR = "#FFFF";
        public static string ICON_CLOSE = "Close";
        public static string ICON_SUCCESS = "Success";

        /// <summary>
        /// Codes of errors and information
        /// </summary>
        public static int CODE_SYNC = 1;
        /// <summary>
        /// CODE_* values fill the code field of the JSON strings returned by data-access methods,
        /// e.g. CODE_SUCCESS (6) and CODE_ERROR (3) in WarehouseDao.
        /// </summary>
        public static int CODE_UPDATED = 2;
        public static int CODE_ERROR = 3;

        public static int CODE_NO_DATA = 4;
        public static int CODE_CREATED = 5;
        public static int CODE_SUCCESS = 6;
        public static int CODE_EMAIL_EXIST = 7;
        public static int CODE_USER_EXIST = 8;
        public static int CODE_DEVICE_NO_CREATED = 9;
        public static int CODE_DEVICE_NO_USER = 10;

        /// <summary>
        /// Validations
        /// </summary>
        public static int CODE_PRODUCT_CODE_EXIST = 11;
        /// <summary>
        /// Validation codes continue from 11 to 22 after the general codes 1 to 10, and
        /// CODE_SERVER_NOT_FOUND sits apart at 101, so every CODE_* value is distinct and callers
        /// can switch on it.
        /// </summary>
        public static int CODE_PRODUCT_PLU_EXIST = 12;
        public static int CODE_STORE_EXIST_DEPARTMENTS = 13;
        public static int CODE_DEPARTMENT_EXIST_DEVICES = 14;
        public static int CODE_DEPARTMENT_EXIST_PRODUCTS = 15;
        public static int CODE_DEVICE_EXIST_DEPARTMENTS = 16;
        public static int CODE_EMAIL_NO_EXIST = 17;
        public static int CODE_NO_VALID_KEY = 18;
        public static int CODE_UNAUTHORIZED_USER = 19;
        public static int CODE_AUDITORY_IN_PROGRESS = 20;
        public static int CODE_AUDITORY_PENDING_CODES = 21;
        public static int CODE_USER_MASTER_EXIST = 22;

        /// <summary>
        /// error connection
        /// </summary>
        public static int CODE_SERVER_NOT_FOUND = 101;

        /// <summary>
        /// Web server api urls
        /// </summary>
        public static string API_POST_USER_LOGIN = "/v1/users/login";
        public static string API_POST_USERS = "/v1/users";
        public static string API_POST_USERS_RECOVERY = "/v1/users/recovery";
        /// <summary>
        /// API_GET_USERS_GROUPS is the same path as API_POST_USERS; the request method alone tells
        /// the two calls apart.
        /// </summary>
        public static string API_GET_USERS_GROUPS = "/v1/users";

        /// <summary>
        /// Dashboards
        /// </summary>
        public static string API_GET_DASHBOARDS_TOTALS = "/v1/dashboards/totals";
        public static string API_GET_DASHBOARDS_PRODUCTS = "/v1/dashboards/products";
        /// <summary>
        /// A few constants, such as this one, hold complete URLs instead of paths starting with
        /// "/"; passing them to getUrlService would put the server base in front of a full URL.
        /// </summary>
        public static string API_GET_DASHBOARDS = "http://api.stock-service.example/index.php/api/v1/dashboards";

        /// <summary>
        /// Products
        /// </summary>
        public static string API_POST_PRODUCTS_IMPORT = "/v1/products/import";
        public static string API_POST_PRODUCTS = "/v1/products";
        public static string API_GET_PRODUCTS = "/v1/products";
        public static string API_GET_PRODUCTS_EXPORT_FILE = "/v1/products/export/";
        public static string API_GET_PRODUCTS_TYPES = "http://api.stock-service.example/index.php/api/v1/product-types";
        public static string API_PUT_PRODUCTS = "/v1/products";

        /// <summary>
        /// Transactions
        /// </summary>
        public static string API_POST_TRANSACTIONS = "/v1/transactions";
        /// <summary>
        /// Paths ending in "/" expect an id or other segment appended by the caller, and
        /// API_GET_TRANSACTIONS_INVENTORY_TRANSACTIONS ends in "?offset=" so the offset number goes
        /// straight after it.
        /// </summary>
        public static string API_GET_TRANSACTIONS_EXPORT_FILE_BETWEEN_DATES = "/v1/transactions/export/";
        public static string API_GET_TRANSACTIONS_PRODUCT = "/v1/transactions/products/";
        public static string API_GET_TRANSACTIONS_NEXT_FOLIO = "/v1/transactions/folios";
        public static string API_GET_TRANSACTIONS_FOLIOS = "/v1/folios";
        public static string API_GET_TRANSACTIONS_INVENTORY_TRANSACTIONS = "/v1/transactions?offset=";

        /// <summary>
        /// Tares
        /// </summary>
        public static string API_POST_TARES = "/v1/tares";
        public static string API_GET_TARES = "/v1/tares";

        /// <summary>
        /// Material types
        /// </summary>
        public static string API_GET_MATERIALS_TYPES = "/v1/material-types";

        /// <summary>
        /// Business units
        /// </summary>
        public static string API_GET_BUSINESS_UNITS = "http://api.stock-service.example/index.php/api/v1/business-units";

        /// <summary>
        /// Inventories
        /// </summary>
        public static string API_GET_INVENTORIES = "/v1/inventories";

        /// <summary>
        /// Auditories
        /// </summary>
        public static string API_GET_AUDITORIES = "/v1/auditories";
        public static string API_GET_AUDITORIES_ITEMS = "/v1/auditories/items";
        public static string API_POST_AUDITORIES = "/v1/auditories";
        public static string API_GET_AUDITORIES_EXPORT_FILE = "/v1/auditories/export";
        public static string API_PUT_AUDITORIES_ITEMS = "/v1/auditories/items";
        public static string API_PUT_AUDITORIES = "/v1/auditories";
        
        /// <summary>
        /// PhysicalInventory
        /// </summary>
        public static string API_GET_PHYSICAL_INVENTORIES_START = "/v1/physicalInventories/start";
        /// <summary>
        /// string to get Service URL
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        public static string getUrlService(string service)
        {
            var urlService = "http://" + IP_SERVER + ":" + PORT_SERVER + "/api.stock-service.example/index.php/api" + service;

            // The check is case-sensitive; a base B containing "http" or "www" replaces the whole
            // prefix, so B + "/index.php/api/v1/users" is returned and the port and fixed segment
            // are dropped.
            if (IP_SERVER.Contains("www") || IP_SERVER.Contains("http"))
            {
                urlService = IP_SERVER + "/index.php/api" + service;
            }
            return urlService;
        }
        public static int getPhysicalInventory()
        {         
             return ID_PHYSICAL_INVENTORY ;
        }
        public static bool countTransaction()
        {
            try
            {
                COUNT_TRANSACTIONS++;

               return true;
            }
            catch
            {
                return false;
            }
        }

       

        /// <summary>
        /// Connection error
        /// </summary>
        /// <returns></returns>
        public static string requestErrorConnection()
        {
            // Produces {"code":101,"message":...} where the message is looked up by key in the
            // current language resource file, so the text follows Common.language_default.
            return JsonConvert.SerializeObject(new
            {
                code = CODE_SERVER_NOT_FOUND,
                message = TR.Zenrenor.Weigh.Common.Language.getInfo("message_server_error_connection")
            });
        }

        /// <summary>
        /// COMMAND
        /// </summary>
        public const char COMMAND_WEIGHT = 'P';
        /// <summary>
        /// COMMAND_* and ERROR_NOT_SCALE are const, unlike the other members, so their values are
        /// copied into calling code at compile time and cannot be reassigned at run time.
        /// </summary>
        public const char COMMAND_SCALE_DETAIL = '@';
        public const string ERROR_NOT_SCALE = "THIS DEVICE IS NOT A SCALE";


        /// <summary>
        /// Resolves the local host name through DNS and takes the first address whose family is
        /// InterNetwork (IPv4), skipping IPv6 entries that may come before it.
        /// </summary>
        public static string GetIPv4Address()
        {

            return System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList.
                FirstOrDefault(ip => ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToString();
        }
        /// <summary>
        /// Create global session variables
        /// </summary>
        /// <param name="vSession"></param>
        /// <param name="vValue"></param>
        /// <returns></returns>
        public static bool createSession(string vSession, string vValue)
        {
            bool result = false;
            // Any existing value is cleared before the new one is written; the result is true
            // exactly when the stored value is non-null, so passing a null vValue leaves the key
            // holding null and returns false.
            if (Application.Current.Properties[vSession] != null)
            {
                Application.Current.Properties[vSession] = null;
            }
            Application.Current.Properties[vSession] = vValue;

            if (Application.Current.Properties[vSession] != null)
            {
                result = true;
            }

            return result;
        }


        /// <summary>
        /// Get the global session variables
        /// </summary>
        /// <param name="vSession"></param>
        /// <returns></returns>
        public static string getSession(string vSession)
        {
            var result = "";

            // Missing keys and null values both yield "", so a caller cannot tell an unset key
            // from one set to an empty string.
            if (Application.Current.Properties[vSession] != null)
            {
                result = Application.Current.Properties[vSession].ToString();
            }


            return result;
        }

    }
}
