/*
 * One weighing's gross weight, net weight, pieces and tare as text, each starting at "0".
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class Weighing
    {
        public string weight { get; set; } = "0";
        public string netWeight { get; set; } = "0";
        public string pieces { get; set; } = "0";
        public string tare { get; set; } = "0";
    }
}
