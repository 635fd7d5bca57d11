/*
 * Product type record with an id, a name, a status, and creation and update times.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class ProductType
    {
        public int idProductType { get; set; }
        public string? vProductType { get; set; }
        public int iStatus { get; set; }
        public string? dtCreation { get; set; }
        public string? dtLastUpdate { get; set; }

        public ProductType(int idProductType, string? vProductType, int iStatus, string? dtCreation, string? dtLastUpdate)
        {
            this.idProductType = idProductType;
            this.vProductType = vProductType;
            this.iStatus = iStatus;
            this.dtCreation = dtCreation;
            this.dtLastUpdate = dtLastUpdate;
        }

        /// <summary>
        /// Leaves iStatus at 0 and both dates null.
        /// </summary>
        public ProductType(int idProductType, string? vProductType)
        {
            this.idProductType = idProductType;
            this.vProductType = vProductType;
        }

        /// <summary>
        /// Leaves every property at its default: 0 for the integers and null for the strings.
        /// </summary>
        public ProductType()
        {
        }
    }
}
