/*
 * One counted line of a physical inventory audit. The expected quantity and the counted pieces are
 * strings that default to "0". Computed string properties show or hide buttons according to the
 * line's status.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class PhysicalInventoryAuditoryAccounting
    {
        public string idInventoryAuditoryItem { get; set; }
        public string idInventoryAuditory { get; set; }
        public string idInventoryItem { get; set; }
        public string vCode { get; set; }
        public string vProductName { get; set; }
        public string iQuantityAvailable { get; set; } = "0";
        public string iPieces { get; set; } = "0";
        public string vComment { get; set; }
        public string iStatus { get; set; }
        public bool Status { get; set; }
        /// <summary>
        /// Returns "Collapsed" when iStatus equals VSTATUS_VALIDATED and "Visible" otherwise, while
        /// ButtonValidated does the opposite. For any status, exactly one of the two is visible.
        /// </summary>
        public string Button
        { 
            get { 
                    string visibility = "Visible";
                    if (iStatus == Common.Common.VSTATUS_VALIDATED)
                    {
                        visibility = "Collapsed";
                    }
                    return visibility;
                }
        }
        public string ButtonValidated
        {
            get
            {
                string visibility = "Collapsed";
                if (iStatus == Common.Common.VSTATUS_VALIDATED)
                {
                    visibility = "Visible";
                }
                return visibility;
            }
        }

        public bool RowStyle { get; set; }
        
        /// <summary>
        /// Same paired pattern keyed on VSTATUS_PENDING: ButtonAccounting hides while the line is
        /// pending, and ButtonPending shows only then. A null or other status shows
        /// ButtonAccounting.
        /// </summary>
        public string ButtonAccounting
        { 
            get { 
                    string visibility = "Visible";
                    if (iStatus == Common.Common.VSTATUS_PENDING)
                    {
                        visibility = "Collapsed";
                    }
                    return visibility;
                }
        }
        public string ButtonPending
        { 
            get { 
                    string visibility = "Collapsed";
                    if(iStatus == Common.Common.VSTATUS_PENDING)
                    {
                        visibility = "Visible";
                    }
                    return visibility;
                }
        }
        /// <summary>
        /// Label text fetched from Common.Language as each instance is built, so a later language
        /// change does not alter objects that already exist.
        /// </summary>
        public string txtComment { get; set; } = Common.Language.getInfo("general_comment");
    }
}
