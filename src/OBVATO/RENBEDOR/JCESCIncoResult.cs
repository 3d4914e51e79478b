using System;
using OBVATO.RENBEDOR.RENBEDORSoap;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Outcome of an articles of incorporation order, and of the later status checks of that
    /// order: its number, status and result data.
    /// </summary>
    public class JCESCIncoResult : JCESCResult
    {
        public JCESCIncoResult(RENBEDORResponse response)
            : base(response)
        {
            if (response != null)
                Results = response.results;
        }

        public JCESCIncoResult(Exception exception)
            : base(exception)
        {
        }

        public JCESCIncoResult(string message)
            : base(message)
        {
        }

        /// <summary>
        /// What the service returned for the order; null when it returned nothing.
        /// </summary>
        public RENBEDORData[] Results { get; private set; }
    }
}
