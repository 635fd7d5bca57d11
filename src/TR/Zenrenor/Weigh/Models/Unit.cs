/*
 * Unit record: an integer id and status, a name, and creation and update times as text.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class Unit
    {
        public int idUnit { get; set; }
        public string? vUnit { get; set; }
        public int iStatus { get; set; }
        public string? dtCreation { get; set; }
        public string? dtLastUpdate { get; set; }

        public Unit(int idUnit, string? vUnit, int iStatus, string? dtCreation, string? dtLastUpdate)
        {
            this.idUnit = idUnit;
            this.vUnit = vUnit;
            this.iStatus = iStatus;
            this.dtCreation = dtCreation;
            this.dtLastUpdate = dtLastUpdate;
        }

        /// <summary>
        /// Leaves idUnit and iStatus at 0 and the strings null.
        /// </summary>
        public Unit()
        {
        }
    }
}
