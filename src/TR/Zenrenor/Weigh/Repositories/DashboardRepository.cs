/*
 * Supplies dashboard data and totals as task-wrapped strings. Each method picks one of two data
 * access calls using the shared local-mode flag.
 */
using System.Threading.Tasks;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Dao;

namespace TR.Zenrenor.Weigh.Repositories
{
    public class DashboardRepository
    {
        static public Task<string> dashboards()
        {
            // The flag is read per call, so the source can change between calls.
            if (Common.Common.MODE_LOCAL)
            {
                return DashboardDao.getDashboards();
            }
            else
            {
                return DashboardDao.dashboards();
            }
        }

        static public Task<string> totals()
        {
            // This choice is made separately from the one in dashboards().
            if (Common.Common.MODE_LOCAL)
            {
                return DashboardDao.getTotals();
            }
            else
            {
                return DashboardDao.totals();
            }
        }
    }
}
