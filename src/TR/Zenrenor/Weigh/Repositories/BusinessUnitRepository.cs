/*
 * Passes business unit queries straight to the data access layer. The unit list comes from one of
 * two lookups, chosen by the shared local-mode flag.
 */
using System.Threading.Tasks;
using TR.Zenrenor.Weigh.Dao;

namespace TR.Zenrenor.Weigh.Repositories
{
    public class BusinessUnitRepository
    {

        public BusinessUnitDao BusinessUnitDao = new BusinessUnitDao();

        public int getIdBusinessUnit(string vBusinessUnit) 
        {
            return BusinessUnitDao.getIdBusinessUnit(vBusinessUnit);
        }


        static public Task<string> businessUnits()
        {
            // The flag is read on every call.
            if (Common.Common.MODE_LOCAL)
            {
                return BusinessUnitDao.getBusinessUnit();
            }
            else
            {
                return BusinessUnitDao.businessUnits();
            }
        }

    }
}
