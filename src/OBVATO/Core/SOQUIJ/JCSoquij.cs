/*
 * Holds a context and the SOQUIJModule obtained from SOQUIJModule.GetSOQUIJModule for that
 * context, looked up once at construction and then exposed read-only.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.SOQUIJ
{
    public class JCSoquij
    {
        private Context m_Context;
        private SOQUIJModule m_SOQUIJModule;

        public JCSoquij(Context context)
        {
            m_Context = context;
            m_SOQUIJModule = SOQUIJModule.GetSOQUIJModule(context);
        }

        public SOQUIJModule SOQUIJModule { get { return m_SOQUIJModule; } }
    }
}
