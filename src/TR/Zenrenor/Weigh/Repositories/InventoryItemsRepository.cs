/*
 * Exposes inventory item operations as static pass-throughs to the data access layer. The tasks
 * are returned unawaited, so callers await the results themselves.
 */
using System.Threading.Tasks;
using TR.Zenrenor.Weigh.Dao;
using TR.Zenrenor.Weigh.Models;
using TR.Zenrenor.Weigh.Common;

namespace TR.Zenrenor.Weigh.Repositories
{
    public class InventoryItemsRepository
    {

        static public Task<int> getId(Product product)
        {
            return InventoryItemsDao.getId(product);
        }

        static public Task<string> save(InventoryItems inventoryItems)
        {
            return InventoryItemsDao.saveInventoryItems(inventoryItems);
        }

        /// <summary>
        /// Available and on-hand quantities are separate lookups, and each yields an integer task
        /// for the given product.
        /// </summary>
        static public Task<int> getQuantityAvailable(Product product)
        {
            return InventoryItemsDao.getQuantityAvailable(product);
        }


        static public Task<int> getQuantityOnHand(Product product)
        {
            return InventoryItemsDao.getQuantityOnHand(product);
        }

        /// <summary>
        /// The data layer's string result is returned without being inspected.
        /// </summary>
        static public Task<string> updateQuantityAvailable(InventoryItems inventoryItems)
        {
            return InventoryItemsDao.updateQuantityAvailable(inventoryItems);
        }

    }
}
