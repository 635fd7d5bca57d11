/*
 * Export response envelope whose data field is carried as a single string.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class TransactionsExportResponse
    {
        public int code { get; set; }
        public string? message { get; set; }
        public string? data { get; set; }
    }
}
