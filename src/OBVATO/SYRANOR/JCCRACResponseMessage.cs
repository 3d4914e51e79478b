using System.Collections.Generic;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// Answer of the filing service: the reference number of what it opened, the data it returned
    /// (a JCCRACIncoStatus, JCCRACWordValidationResponse...), or its error messages.
    /// </summary>
    public class JCCRACResponseMessage
    {
        public bool HasError { get; set; }

        public string ApiRefNumber { get; set; }

        public object Data { get; set; }

        public List<JCCRACErrorMessage> Messages { get; set; }
    }
}
