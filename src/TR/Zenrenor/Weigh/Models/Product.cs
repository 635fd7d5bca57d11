/*
 * Product-related data shapes: a full Product record, a product-with-folios response, the CSV row
 * type, a list entry and a transaction view of a product. Most numeric values are held as strings,
 * and several ids and quantities have defaults so that a new instance carries them without any
 * assignment.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class Product
    {
        public string? idProduct { get; set; }
        public string? vBusinessUnit { get; set; }
        /// <summary>
        /// Ids that are never assigned stay "1" and quantities stay "0", so a newly built Product
        /// carries these values instead of null.
        /// </summary>
        public string idInventory { get; set; } = "1";
        public string idInventoryItem { get; set; } = "1";
        public string idWarehouse { get; set; } = "1";
        /// <summary>
        /// Unlike the neighbouring ids, idUnit has no default and is null until it is set.
        /// </summary>
        public string idUnit { get; set; }
        public string? vUnit { get; set; }
        public string idBusinessUnit { get; set; } = "1";
        public string? idCategory { get; set; }
        public string idProductType { get; set; } = "1";
        public string? vProductType { get; set; }
        public string idTare { get; set; } = "1";
        public string idFile { get; set; } = "1";
        public string? vName { get; set; }
        public string? vProductName { get; set; }
        public string? fTheoreticalWeight { get; set; }
        public string? vCode { get; set; }
        public string? fThickness { get; set; }
        public string? fWidth { get; set; }
        public string? fHeight { get; set; }
        public string? vDescription { get; set; }
        public string? vUrl { get; set; }
        public string? Url { get; set; }
        public string? vSize { get; set; }
        public string iCategory { get; set; } = "1";
        public string? fTare { get; set; }
        public string iStatus { get; set; } = "1";
        public string? dtCreation { get; set; }
        public string? dtLastUpdate { get; set; }
        public string InventoryId { get; set; } = "1";
        public string InventoryItemId { get; set; } = "1";
        public string QuantityAvailable { get; set; } = "0";
        public string iQuantityAvailable { get; set; } = "0";
        public string QuantityOnHand { get; set; } = "0";
        public string iQuantityOnHand { get; set; } = "0";
    }

    /// <summary>
    /// Response envelope whose data is an array of folio summaries; data may be null.
    /// </summary>
    public class ProductActiveFolioResponse
    {
        public int code { get; set; }
        public string? message { get; set; }
        public InfoProductFolios[]? data { get; set; }
    }

    /// <summary>
    /// One folio's summary: its transaction id, folio, net weight, piece count and creation time,
    /// all as text.
    /// </summary>
    public class InfoProductFolios
    {
        public string? idTransaction { get; set; }
        public string? vFolio { get; set; }
        public string? fNetWeight { get; set; }
        public string? iTotalPieces { get; set; }
        public string? dtCreation { get; set; }
    }

    /// <summary>
    /// One row of the products CSV file, as imported and exported; an empty weight or quantity cell
    /// reads as null.
    /// </summary>
    public class ProductInfo
    {
        public string? Name { get; set; }        
        public string? Code { get; set; }
        public string? Description { get; set; }        
        public float? TheoreticalWeight { get; set; }        
        public int? QuantityAvailable { get; set; }
    }

    /// <summary>
    /// A product as listed for selection: IsChecked starts false, and both quantities default to
    /// "0".
    /// </summary>
    public class ProductList
    {
        public string? idProduct { get; set; }
        public string? vProductName { get; set; }
        public string? fTheoreticalWeight { get; set; }
        public string? vCode { get; set; }
        public string? vDescription { get; set; }
        public string? dtCreation { get; set; }
        public string iQuantityAvailable { get; set; } = "0";
        public string iQuantityOnHand { get; set; } = "0";
        public bool IsChecked { get; set; }
        /// <summary>
        /// Get-only text built from code and name. For vCode "A12" and vProductName "Bolt" it reads
        /// "A12 - Bolt", and a null part leaves only its side of the separator empty.
        /// </summary>
        public string Description { get => $"{vCode} - {vProductName}"; }
    }

    /// <summary>
    /// A product's fields as used with transactions; only the two quantities have defaults, both
    /// "0".
    /// </summary>
    public class ProductTransaction
    {
        public string? idProduct { get; set; }
        public string? vBusinessUnit { get; set; }
        public string? vProductType { get; set; }
        public string? fTare { get; set; }
        public string? Url { get; set; }
        public string? vName { get; set; }
        public string? vCode { get; set; }
        public string? vSize { get; set; }
        public string? fThickness { get; set; }
        public string? fTheoreticalWeight { get; set; }
        public string? vDescription { get; set; }
        public string? vUrl { get; set; }
        public string? vProductName { get; set; }
        public string iQuantityAvailable { get; set; } = "0";
        public string iQuantityOnHand { get; set; } = "0";
    }
}
