using System.Collections.Generic;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.SYRANOR.MainObject;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// State of an incorporation at the filing service: its status, and once incorporated the
    /// name and enterprise number given, the government's number and the final documents.
    /// </summary>
    public class JCCRACIncoStatus : IFinalDocumentStatus
    {
        public JCRequestStatus IncoStatus { get; set; }

        /// <summary>
        /// The service's own status number.
        /// </summary>
        public int Status { get; set; }

        public string Name { get; set; }

        public string EnterpriseNumber { get; set; }

        public string GovRefNumber { get; set; }

        /// <summary>
        /// Set when the government fees are still to be paid.
        /// </summary>
        public bool PaymentRequired { get; set; }

        public List<JCCRACFinalDocument> FinalDocument { get; set; }
    }
}
