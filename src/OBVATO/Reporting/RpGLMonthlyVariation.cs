/*
 * Pairs one shared set of period dates with a list of per-account debit and credit rows; both
 * start empty but non-null.
 */
using System.Collections.Generic;

namespace OBVATO.Reporting
{
    public class RpGLMonthlyVariation
    {
        public RpGLMonthlyVariation()
        {
            Periods = new RPGLPeriods();
            Values = new List<RPGLMonthlyVarValue>();
        }
        public RPGLPeriods Periods { get; set; }
        public List<RPGLMonthlyVarValue> Values { get; set; }
    }
}
