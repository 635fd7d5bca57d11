/*
 * Record for a stored file: ids for the file and its type, the file name and the path kept apart,
 * a status integer, and two timestamps as strings.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class File
    {

        public int idFile { get; set; }
        public int idFileType { get; set; }
        public string vFilename { get; set; }
        public string vPath { get; set; }
        public int iStatus { get; set; }
        public string dtCreation { get; set; }
        public string dtLastUpdate { get; set; }

        public File(int idFile, int idFileType, string vFilename, string vPath, int iStatus, string dtCreation, string dtLastUpdate)
        {
            this.idFile = idFile;
            this.idFileType = idFileType;
            this.vFilename = vFilename;
            this.vPath = vPath;
            this.iStatus = iStatus;
            this.dtCreation = dtCreation;
            this.dtLastUpdate = dtLastUpdate;
        }

        /// <summary>
        /// Leaves every property at its default, for callers that assign properties afterwards.
        /// </summary>
        public File() { }

    }
}
