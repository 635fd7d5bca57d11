/*
 * Tare access for one tare by id, for all tares, and for saving. Each method chooses between two
 * TareDao methods by Common.Common.MODE_LOCAL and returns the awaited string.
 */
using TR.Zenrenor.Weigh.Dao;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Repositories
{
    public class TareRepository
    {

        public static async Task<string> tareDetail(int id)
        {
            if (Common.Common.MODE_LOCAL)
                return await TareDao.getTareDetail(id);
            else
                return await TareDao.tareDetail(id);
        }

        public static async Task<string> tares()
        {


            if (Common.Common.MODE_LOCAL)
                return await TareDao.getAllTare();
            else
                return await TareDao.tares();
        }

        /// <summary>
        /// Local mode uses saveTare, otherwise save; the Tare object is passed unchanged either
        /// way.
        /// </summary>
        public static async Task<string> save(Tare tare)
        {
            if (Common.Common.MODE_LOCAL)
                return await TareDao.saveTare(tare);
            else
                return await TareDao.save(tare);
        }
    }
}
