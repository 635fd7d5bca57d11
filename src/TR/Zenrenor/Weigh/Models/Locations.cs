/*
 * A location inside a warehouse, tied to it by WarehouseId, with a name, a description and a code.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class Locations
    {

        public int LocationId { get; set; }
        public int WarehouseId { get; set; }
        public string LocationName { get; set; }
        public string Description { get; set; }
        public string Code { get; set; }

        public Locations() { }

    }
}
