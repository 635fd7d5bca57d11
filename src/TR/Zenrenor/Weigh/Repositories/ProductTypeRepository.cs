/*
 * Product type lookup: an instance method maps a type name to its id through the DAO, and a static
 * listing chooses its DAO method by MODE_LOCAL.
 */
using RestSharp;
using TR.Zenrenor.Weigh.Dao;

namespace TR.Zenrenor.Weigh.Repositories
{
    public class ProductTypeRepository
    {
        public ProductTypeDao ProductTypeDao = new ProductTypeDao();

        public int getIdProductType(string vProductType)
        {
            return ProductTypeDao.getIdProductType(vProductType);
        }

        public static async Task<string> productTypes()
        {
            if (Common.Common.MODE_LOCAL)
                return await ProductTypeDao.getProductType();
            else
                return await ProductTypeDao.productTypes();
        }


    }
}
