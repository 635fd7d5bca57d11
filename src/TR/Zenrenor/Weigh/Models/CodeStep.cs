/*
 * Carries one code's weighing figures: a folio, two float step values, piece and folio counts, and
 * a creation timestamp as text.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class CodeStep
    {
        public string vCode { get; set; }
        public string vFolio { get; set; }
        public float fStep1 { get; set; }
        public float fStep2 { get; set; }
        public int iTotalPieces { get; set; }
        public int iFolios { get; set; }
        public string dtCreation { get; set; }

        public CodeStep(string vCode, string vFolio, float fStep1, float fStep2, int iTotalPieces, int iFolios, string dtCreation)
        {
            this.vCode = vCode;
            this.vFolio = vFolio;
            this.fStep1 = fStep1;
            this.fStep2 = fStep2;
            this.iTotalPieces = iTotalPieces;
            this.iFolios = iFolios;
            this.dtCreation = dtCreation;

        }

        /// <summary>
        /// Shorter form that leaves iTotalPieces and iFolios at 0. Callers that need the counts
        /// must set them afterwards or use the seven-argument constructor.
        /// </summary>
        public CodeStep(string vCode, string vFolio, float fStep1, float fStep2, string dtCreation)
        {
            this.vCode = vCode;
            this.vFolio = vFolio;
            this.fStep1 = fStep1;
            this.fStep2 = fStep2;
            this.dtCreation = dtCreation;

        }

        public CodeStep() { }
    }
}
