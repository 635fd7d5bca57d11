/*
 * Holds one business unit record: a numeric id, its name text, a status integer, and creation and
 * last-update timestamps kept as strings.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class BusinessUnit
    {

        public int idBusinessUnit { get; set; }
        public string vBusinessUnit { get; set; }
        public int iStatus { get; set; }
        public string dtCreation { get; set; }
        public string dtLastUpdate { get; set; }

        public BusinessUnit(int idBusinessUnit, string vBusinessUnit, int iStatus, string dtCreation, string dtLastUpdate)
        {
            this.idBusinessUnit = idBusinessUnit;
            this.vBusinessUnit = vBusinessUnit;
            this.iStatus = iStatus;
            this.dtCreation = dtCreation;
            this.dtLastUpdate = dtLastUpdate;
        }
        /// <summary>
        /// Fills only the id and the name, so iStatus stays 0 and both timestamps stay null. It
        /// suits list entries that need nothing more.
        /// </summary>
        public BusinessUnit(int idBusinessUnit, string vBusinessUnit)
        {
            this.idBusinessUnit = idBusinessUnit;
            this.vBusinessUnit = vBusinessUnit;
        }

        public BusinessUnit() { }

    }
}
