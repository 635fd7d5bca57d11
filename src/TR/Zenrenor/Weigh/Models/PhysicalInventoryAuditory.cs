/*
 * One physical inventory audit: its id, the inventory it covers, a name, start and end times, and
 * a status, all stored as strings.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class PhysicalInventoryAuditory
    {
        public string idInventoryAuditory { get; set; }
        public string idInventory { get; set; }
        public string vName { get; set; }
        public string dtStart { get; set; }
        public string dtEnd { get; set; }
        public string iStatus { get; set; }

        public PhysicalInventoryAuditory() { }
    }
}
