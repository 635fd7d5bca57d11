/*
 * Warehouse access. The id lookup always goes through WarehouseDao.getId. Listing by inventory id
 * and saving choose their DAO method by Common.Common.MODE_LOCAL and return the awaited string.
 */
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Dao;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Repositories
{
    public class WarehouseRepository
    {

        public static async Task<int> getId(Warehouse warehouse)
        {
            return await WarehouseDao.getId(warehouse);
        }

        /// <summary>
        /// Only warehouses of the given inventory are requested; the id goes unchanged to
        /// getAllWarehouses or to warehouses.
        /// </summary>
        public static async Task<string> warehouses(int inventoryId)
        {
            if (Common.Common.MODE_LOCAL)
                return await WarehouseDao.getAllWarehouses(inventoryId);
            else
                return await WarehouseDao.warehouses(inventoryId);
        }

        public static async Task<string> save(Warehouse warehouse)
        {
            if (Common.Common.MODE_LOCAL)
                return await WarehouseDao.saveWarehouse(warehouse);
            else
                return await WarehouseDao.save(warehouse);
        }

    }
}
