/*
 * Links a product to an inventory with quantities on hand and available. Every field, ids and
 * quantities included, is a string, so numeric use needs parsing.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class InventoryItems
    {

        public string InventoryItemId { get; set; }
        public string InventoryId { get; set; }
        public string ProductId { get; set; }
        public string QuantityOnHand { get; set; }
        public string QuantityAvailable { get; set; }
        public string Status { get; set; }
        public string Creation { get; set; }
        public string LastUpdate { get; set; }

        public InventoryItems() { }
    }
}
