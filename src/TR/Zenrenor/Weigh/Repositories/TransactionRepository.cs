/*
 * Transaction access for folio numbering, per-product transactions, saving, paged folio lists and
 * date-range exports. Each method chooses between two TransactionDao methods by
 * Common.Common.MODE_LOCAL and returns the awaited string unchanged.
 */
using TR.Zenrenor.Weigh.Dao;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Repositories
{
    public class TransactionRepository
    {

        /// <summary>
        /// Returns the next folio as text; local mode asks getFolio, otherwise nextFolio.
        /// </summary>
        public static async Task<string> nextFolio()
        {
            if (Common.Common.MODE_LOCAL)
                return await TransactionDao.getFolio();
            else
                return await TransactionDao.nextFolio();
        }

        /// <summary>
        /// The id is handed through unchanged; local mode reads from getProductTransactions.
        /// </summary>
        public static async Task<string> products(int id)
        {
            if (Common.Common.MODE_LOCAL)
                return await TransactionDao.getProductTransactions(id);
            else
                return await TransactionDao.products(id);
        }

        public static async Task<string> save(Transaction transaction)
        {
            if (Common.Common.MODE_LOCAL)
                return await TransactionDao.saveTransaction(transaction);
            else
                return await TransactionDao.save(transaction);
        }

        public static async Task<string> physicalInventory(int offset)
        {
            if (Common.Common.MODE_LOCAL)
                return await TransactionDao.physicalInventory();
            else
                return await TransactionDao.folios(offset);
        }

        /// <summary>
        /// The offset reaches the DAO in both modes, as the argument to getAllTransaction or to
        /// folios.
        /// </summary>
        public static async Task<string> folios(int offset)
        {
            if (Common.Common.MODE_LOCAL)
                return await TransactionDao.getAllTransaction(offset);
            else
                return await TransactionDao.folios(offset);
        }

        /// <summary>
        /// date1 and date2 bound the range as strings, and pathDownload is where the export goes;
        /// the DAO interprets their format.
        /// </summary>
        public static async Task<string> export(string date1, string date2, string pathDownload)
        {
            if (Common.Common.MODE_LOCAL)
                return await TransactionDao.exportTransactions(date1, date2, pathDownload);
            else
                return await TransactionDao.export(date1, date2, pathDownload);
        }

        /// <summary>
        /// In local mode, totals are exported by exportTotalsTransactions with the same three
        /// arguments.
        /// </summary>
        public static async Task<string> exportTotals(string date1, string date2, string pathDownload)
        {
            if (Common.Common.MODE_LOCAL)
                return await TransactionDao.exportTotalsTransactions(date1, date2, pathDownload);
            else
                return await TransactionDao.export(date1, date2, pathDownload);
        }
    }
}
