/*
 * Material type record whose id is a string; status is an int and the timestamps are strings.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class MaterialType
    {

        public string idMaterialType { get; set; }
        public string vType { get; set; }
        public string vMaterialType { get; set; }
        public int iStatus { get; set; }
        public string dtCreation { get; set; }
        public string dtLastUpdate { get; set; }
        
        /// <summary>
        /// Five-argument form fills vType but not vMaterialType, so vMaterialType stays null.
        /// </summary>
        public MaterialType(string idMaterialType, string vType, int iStatus, string dtCreation, string dtLastUpdate)
        {
            this.idMaterialType = idMaterialType;
            this.vType = vType;
            this.iStatus = iStatus;
            this.dtCreation = dtCreation;
            this.dtLastUpdate = dtLastUpdate;
        }
        /// <summary>
        /// Two-argument form fills vMaterialType instead. vType and the timestamps stay null and
        /// iStatus stays 0.
        /// </summary>
        public MaterialType(string idMaterialType, string vMaterialType)
        {
            this.idMaterialType = idMaterialType;
            this.vMaterialType = vMaterialType;
        }

        public MaterialType() { }

    }
}
