/*
 * Settings access. Reading settings always uses getSettings. Saving a DeviceConfiguration uses
 * saveDeviceConfiguration in local mode and save otherwise. Each returns the DAO's string.
 */
using TR.Zenrenor.Weigh.Dao;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Repositories
{
    public class SettingRepository
    {
        public static async Task<string> settings()
        {
            return await SettingDao.getSettings();
        }

        public static async Task<string> save(DeviceConfiguration deviceConfiguration)
        {
            if (Common.Common.MODE_LOCAL)
                return await SettingDao.saveDeviceConfiguration(deviceConfiguration);
            else
                return await SettingDao.save(deviceConfiguration);
        }
    }
}
