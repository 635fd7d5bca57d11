/*
 * Transaction record that holds the same facts under several names, such as NetWeight beside
 * fNetWeight, Code beside vCode and Name beside vName. Numbers appear both typed and as text, and
 * nothing in the class keeps the paired members in step.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class Transaction
    {
        public int TransactionId { get; set; }
        /// <summary>
        /// idTransaction starts as "0", while every other member starts at 0 or null.
        /// </summary>
        public string idTransaction { get; set; } = "0";
        public int UserId { get; set; }        
        public int ProductId { get; set; }        
        public string? TransactionType { get; set; }
        public float Weight { get; set; }
        public float Tare { get; set; }
        public float NetWeight { get; set; }
        public int TotalPieces { get; set; }
        public string? Comment { get; set; }
        public string? Folio { get; set; }
        public int Step { get; set; }
        public int Status { get; set; }
        public string? Creation { get; set; }
        public string? dtCreation { get; set; }
        public string? LastUpdate { get; set; }
        public string? Email { get; set; }
        public string? Name { get; set; }
        public string? vName { get; set; }
        public float TheoreticalWeight { get; set; }
        public string? Code { get; set; }
        public string? vCode { get; set; }
        public int ProductTypeId { get; set; }
        public string? ProductType { get; set; }
        public string? Product { get; set; }        
        public int BusinessUnitId { get; set; }
        public string? BusinessUnit { get; set; }        
        public string? InventoryName { get; set; }
        public string? Transactions { get; set; }
        public string? UserName { get; set; }
        public string? ProductName { get; set; }
        public int InventoryId { get; set; }
        public int QuantityAvailable { get; set; }
        public string? vProductName { get; set; }
        public string? fNetWeight { get; set; }
        public string? iTotalPieces { get; set; }
        public string? iTransactionType { get; set; }

        /// <summary>
        /// Fills only folio, name, code, net weight and piece count. It sets the typed Name, Code
        /// and NetWeight, not vName, vCode or fNetWeight, so with a net weight of 42.5 fNetWeight
        /// stays null.
        /// </summary>
        public Transaction(string? Folio, string? Name, string? Code,
                           float NetWeight, int TotalPieces)
        {
            this.Folio = Folio;
            this.Name = Name;
            this.Code = Code;
            this.NetWeight = NetWeight;
            this.TotalPieces = TotalPieces;
        }

        /// <summary>
        /// Leaves everything at its default apart from idTransaction.
        /// </summary>
        public Transaction()
        {
        }
    }
}
