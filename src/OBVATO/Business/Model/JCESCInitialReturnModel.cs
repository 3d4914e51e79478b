using OBVATO.Core.DataObjects;
using OBVATO.RENBEDOR;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// An initial return or notice of change of a corporation (the registry's, or one rebuilt from
    /// the firm's own record), as JCESCInitialReturnGroup compares and submits them.
    /// </summary>
    public class JCESCInitialReturnModel : JCBaseModel
    {
        public JCESCInitialReturnModel(JCESCInitialReturn data, Context context)
        {
            Data = data;
            Context = context;
        }

        public JCESCInitialReturn Data { get; private set; }

        public Context Context { get; private set; }
    }
}
