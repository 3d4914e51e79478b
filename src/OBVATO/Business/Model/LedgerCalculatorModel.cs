using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Model of the ledger calculator (LedgerCalculatorView): the tax division its amounts are
    /// computed in, taken from the matter of the screen that opened it.
    /// </summary>
    public class LedgerCalculatorModel : JCBaseModel
    {
        private Matter m_Matter;
        private Division m_Division;

        public LedgerCalculatorModel(Context context, Matter matter, Division division)
        {
            Context = context;
            m_Division = division;
            if (division == null && matter != null)
                SetInitialDivisionFromMatter(matter);
            else
                m_Matter = matter;
        }

        public Context Context { get; private set; }

        public Matter Matter
        {
            get { return m_Matter; }
        }

        public Division Division
        {
            get { return m_Division; }
            set
            {
                if (m_Division != value)
                {
                    m_Division = value;
                    NotifyPropertyChanged("Division");
                }
            }
        }

        /// <summary>
        /// Takes the tax division of the matter (BTTax.GetTaxDivision: the matter's override, else
        /// its client's or supplier's address, else the office).
        /// </summary>
        public void SetInitialDivisionFromMatter(Matter matter)
        {
            m_Matter = matter;
            NotifyPropertyChanged("Matter");
            Division = BTTax.GetTaxDivision(Context, matter);
        }
    }
}
