/*
 * Saves a location through LocationDao without any mode check and returns the DAO's string result.
 */
using TR.Zenrenor.Weigh.Dao;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Repositories
{
    public class LocationRepository
    {
        public static async Task<string> save(Locations locations)
        {
            return await LocationDao.saveLocation(locations);
        }
    }
}
