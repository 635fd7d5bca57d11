/*
 * Material type access: an instance save that delegates to the DAO, and a static listing that
 * chooses its DAO method by MODE_LOCAL.
 */
using TR.Zenrenor.Weigh.Dao;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Repositories
{
    public class MaterialTypeRepository
    {
        public MaterialTypeDao MaterialTypeDao = new MaterialTypeDao();


        /// <summary>
        /// Returns nothing, so whatever the DAO's save produces is not passed back to the caller.
        /// </summary>
        public void saveMaterialType(MaterialType materialType)
        {
            MaterialTypeDao.saveMaterialType(materialType);
        }

        public static async Task<string> materialTypes()
        {

            if (Common.Common.MODE_LOCAL)
                return await MaterialTypeDao.getAllMaterialType();
            else
                return await MaterialTypeDao.materialTypes();
        }
    }
}
