/*
 * Holds the general-ledger accounts of a receivables accounting report, split into five lists by
 * account class, plus one option flag.
 */
using System.Collections.Generic;

namespace OBVATO.Reporting
{
    public class RpARAcounting
    {
        /// <summary>
        /// Every list starts empty rather than null, so callers can add accounts right away.
        /// </summary>
        public RpARAcounting()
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
