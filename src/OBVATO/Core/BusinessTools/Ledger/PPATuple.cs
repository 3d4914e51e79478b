/*
 * Pairs a PPAInfo with a SubLedgerTransaction payment, both changeable after construction.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Tools.Collections;

namespace OBVATO.Core.BusinessTools.Ledger
{
    public class PPATuple
    {
        public PPATuple(PPAInfo ppa)
        {
            PPA = ppa;
        }

        public PPAInfo PPA { get; set; }
        /// <summary>
        /// Null until assigned, since the constructor sets only PPA.
        /// </summary>
        public SubLedgerTransaction Payment { get; set; }
    }
}
