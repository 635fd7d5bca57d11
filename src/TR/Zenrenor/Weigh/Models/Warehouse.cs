/*
 * Warehouse record: its id, an inventory id and its name.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class Warehouse
    {
        public int WarehouseId { get; set; }
        public int InventoryId { get; set; }
        public string? WarehouseName { get; set; }

        public Warehouse(int WarehouseId, int InventoryId, string? WarehouseName)
        {
            this.WarehouseId = WarehouseId;
            this.InventoryId = InventoryId;
            this.WarehouseName = WarehouseName;
        }

        /// <summary>
        /// Both ids stay 0 and the name stays null.
        /// </summary>
        public Warehouse()
        {
        }
    }
}
