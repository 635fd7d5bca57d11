/*
 * An inventory record: id, owning user id, name, status, and creation and last-update times as
 * strings.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class Inventory
    {

        public int InventoryId        { get; set; }
        public int UserId             { get; set; }
        public string InventoryName   { get; set; }
        public int Status             { get; set; }
        public string Creation        { get; set; }
        public string LastUpdate      { get; set; }


        /// <summary>
        /// Short form that sets only the id, the name and the last update. UserId and Status stay 0
        /// and Creation stays null.
        /// </summary>
        public Inventory(int InventoryId, string InventoryName, string LastUpdate)
        {
            this.InventoryId = InventoryId;
            this.InventoryName = InventoryName;
            this.LastUpdate = LastUpdate;
        }

        /// <summary>
        /// Full form that sets all six properties, including owner and status.
        /// </summary>
        public Inventory(int InventoryId, int UserId, string InventoryName, int Status, string Creation, string LastUpdate)
        {
            this.InventoryId = InventoryId;
            this.UserId = UserId;
            this.InventoryName = InventoryName;
            this.Status = Status;
            this.Creation = Creation;
            this.LastUpdate = LastUpdate;
        }

        public Inventory() { }
    }
}
