/*
 * Holds the three counts as text, under the names getTotals puts in its data object.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class Totals
    {
        public string? iTotalProducts { get; set; }        
        public string? iTotalTransactions { get; set; }        
        public string? iTotalFolios { get; set; }
    }
}
