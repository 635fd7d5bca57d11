/*
 * Static pass-throughs to PhysicalInventoryDao for listing physical inventories and their audits,
 * updating a counted line or its audit, exporting, and creating an inventory by name. None of
 * these methods checks MODE_LOCAL, so the same DAO call runs in both modes.
 */
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Dao;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Repositories
{
    public class PhysicalInventoryRepository
    {

        public static async Task<string> physicalInventories()
        {
            return await PhysicalInventoryDao.physicalInventories();
        }
        
        public static async Task<string> physicalInventoriesAuditories()
        {
            return await PhysicalInventoryDao.physicalInventoriesAuditories();
        }

        /// <summary>
        /// updateItem and updateAuditory both take a whole PhysicalInventoryAuditoryAccounting
        /// line; the DAO decides which of its fields each one uses.
        /// </summary>
        public static async Task<string> updateItem(PhysicalInventoryAuditoryAccounting physicalInventoryAuditoryAccounting)
        {
            return await PhysicalInventoryDao.updateItem(physicalInventoryAuditoryAccounting);
        }

        public static async Task<string> updateAuditory(PhysicalInventoryAuditoryAccounting physicalInventoryAuditoryAccounting)
        {
            return await PhysicalInventoryDao.updateAuditory(physicalInventoryAuditoryAccounting);
        }

        public static async Task<string> export()
        {
            return await PhysicalInventoryDao.export();
        }

        public static async Task<string> create(string inventoryName)
        {
            return await PhysicalInventoryDao.create(inventoryName);
        }
    }
}
