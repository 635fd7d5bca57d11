/*
 * Static entry points for inventory data that pass straight through to DAO calls and return the
 * awaited results. Listing and search choose their DAO method by Common.Common.MODE_LOCAL.
 */
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Dao;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Repositories
{

    public class InventoryRepository
    {

        /// <summary>
        /// Returns the int id that InventoryDao.getId resolves for the given inventory.
        /// </summary>
        public static async Task<int> getId(Inventory inventory)
        {
            return await InventoryDao.getId(inventory);
        }

        public static async Task<string> save(Inventory inventory)
        {
            return await InventoryDao.saveInventory(inventory);
        }

        /// <summary>
        /// In local mode all inventories are read through getAllInventories; otherwise inventories
        /// is used.
        /// </summary>
        public static async Task<string> inventories()
        {

            if (Common.Common.MODE_LOCAL)
                return await InventoryDao.getAllInventories();
            else
                return await InventoryDao.inventories();
        }

        public static async Task<string> searchInventories(int id)
        {
            
            if (Common.Common.MODE_LOCAL)
                return await WarehouseDao.getAllWarehouses(id);
            else
                return await InventoryDao.searchInventories(id);
        }

    }
}
