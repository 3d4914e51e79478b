/*
 * Extends the posting row with the id of the posting's GL transaction and an empty list of
 * RpTrustConcilDetails, which callers fill after construction.
 */
using System.Collections.Generic;
using OBVATO.Core.DataObjects;

namespace OBVATO.Reporting
{
    public class RpPostingAndTrustTransDetailRow : RpPostingAndTrustTransRow
    {
        public RpPostingAndTrustTransDetailRow(GLPosting data) : base(data)
        {
            TransactionDetails = new List<RpTrustConcilDetails>();
            TransId = data.TransactionId;
        }
        
        public List<RpTrustConcilDetails> TransactionDetails { get; set; }

        public int TransId { get; set; }
    }
}
