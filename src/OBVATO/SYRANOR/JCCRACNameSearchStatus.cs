using System;
using System.Collections.Generic;
using OBVATO.SYRANOR.MainObject;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// State of a name search at the filing service: its status (a JCCRAC.NameSearchStatus
    /// number), the reservation number and date once the name is reserved, and the report.
    /// </summary>
    public class JCCRACNameSearchStatus : IFinalDocumentStatus
    {
        public int Status { get; set; }

        public string ReservedNumber { get; set; }

        public DateTime? ReservedNumberDate { get; set; }

        public List<JCCRACFinalDocument> FinalDocument { get; set; }
    }
}
