/*
 * Tare record with an id, a material type id, a tare value, type, size, description, status and
 * dates.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class Tare
    {
        public string? idTare { get; set; }
        public string? idMaterialType { get; set; }
        public string? fTare { get; set; }
        public string? vType { get; set; }
        public string? vSize { get; set; }
        public string? vDescription { get; set; }
        public int iStatus { get; set; }
        public string? dtCreation { get; set; }
        public string? dtLastUpdate { get; set; }
        /// <summary>
        /// Get-only text of tare and description, so fTare "2.5" with vDescription "Pallet" reads
        /// "2.5 - Pallet".
        /// </summary>
        public string? Description { get => $"{fTare} - {vDescription}"; }

        /// <summary>
        /// Sets none of vType, iStatus or dtLastUpdate, which keep null or 0.
        /// </summary>
        public Tare(string? idTare, string? idMaterialType, string? fTare, string? vSize, string? vDescription, string? dtCreation)
        {
            this.idTare = idTare;
            this.idMaterialType = idMaterialType;
            this.fTare = fTare;
            this.vSize = vSize;
            this.vDescription = vDescription;
            this.dtCreation = dtCreation;
        }

        public Tare()
        {
        }
    }
}
