/*
 * Unit lookups that delegate to UnitDao synchronously: the full unit list, and the id for a unit
 * name.
 */
using RestSharp;
using TR.Zenrenor.Weigh.Dao;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Repositories
{
    public class UnitRepository
    {
        public UnitDao unitDao= new UnitDao();

        public List<Unit> getAllUnit()
        {
            return UnitDao.getAllUnit();
        }
        public int getIdUnit(string vUnit)
        {
            return UnitDao.getIdUnit(vUnit);
        }
    }
}
