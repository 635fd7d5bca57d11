/*
 * Printer access keyed on a transaction. Lookups by the transaction's folio or by a transaction id
 * return nothing. An asynchronous print call passes back its string result.
 */
using RestSharp;
using System.Net.Http.Headers;
using TR.Zenrenor.Weigh.Dao;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Repositories
{
    public class PrinterRepository
    {
        public PrinterDao printerDao = new PrinterDao();



        public static void getPrinterByFolio(Transaction transaction)
        {
            PrinterDao.getPrinterByFolio(transaction);
        }

        public void getPrinterById(int idTransaction)
        {
            PrinterDao.getPrinterById(idTransaction);
        }

        public static async Task<string> print(Transaction transaction)
        {
            
            return await PrinterDao.print(transaction);
        }
    }
}
