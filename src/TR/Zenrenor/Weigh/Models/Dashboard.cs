/*
 * Plain row for a dashboard view. Every value, counts and accumulated weights included, is a
 * string, so any arithmetic on them needs parsing first.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class Dashboard
    {
        public string vCode { get; set; }
        public string vName { get; set; }
        public string vProductName { get; set; }
        public string iQuantityAvailable { get; set; }
        public string QuantityAvailable { get; set; }
        public string fAccumulatedNetWeight1 { get; set; }
        public string fAccumulatedNetWeight2 { get; set; }
        public string iAccumulatedNetWeight1 { get; set; }
        public string iAccumulatedNetWeight2 { get; set; }


        public Dashboard() { }
    }
}
