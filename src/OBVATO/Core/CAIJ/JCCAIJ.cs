using OBVATO.CAIJ.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataObjects;

namespace OBVATO.Core.CAIJ
{
    /// <summary>
    /// What the CAIJ screen works with: the CAIJ module, its service addresses brought up to date
    /// by the version service, and the firm's CAIJ data (null when the licence lacks JECS).
    /// </summary>
    public class JCCAIJ
    {
        public JCCAIJ(Context context)
        {
            CAIJModule = new CAIJModule(context);
            if (CAIJModule.Initialize())
            {
                BTCAIJ.InitialiseCaijService(CAIJModule);
            }
            CAIJData = BTCAIJ.BuildDefaultCAIJData(context);
        }

        public CAIJModule CAIJModule { get; private set; }

        public CAIJData CAIJData { get; private set; }
    }
}
