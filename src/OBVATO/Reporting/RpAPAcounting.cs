/*
 * Holds general ledger accounts for a report in five category lists, plus a flag for whether
 * deposits are included.
 */
using System.Collections.Generic;

namespace OBVATO.Reporting
{
    public class RpAPAcounting
    {
        /// <summary>
        /// Starts every list empty, so callers can add accounts without null checks.
        /// </summary>
        public RpAPAcounting()
        {
            Asset = new List<RpGLAccount>();
            Liability = new List<RpGLAccount>();
            Equity = new List<RpGLAccount>();
            Revenue = new List<RpGLAccount>();
            Expense = new List<RpGLAccount>();
        }

        public List<RpGLAccount> Asset { get; set; }

        public List<RpGLAccount> Liability { get; set; }

        public List<RpGLAccount> Equity { get; set; }

        public List<RpGLAccount> Revenue { get; set; }

        public List<RpGLAccount> Expense { get; set; }

        public bool OptIncludeDeposit { get; set; }
    }
}
