using System.Windows;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Base class for business UI controls; it supplies the shared business resource dictionary to
    /// the core control.
    /// </summary>
    public class JCBUIControl : JCCoreControl
    {
        // ResourceDictionary added in this property is available everywhere in this project and it's subssystem projects.
        protected override ResourceDictionary GetResourceDictionary()
        {
            // Every instance returns the same singleton dictionary, so the resources are loaded
            // once and not per control.
            return JCBUIControl.BUIResourceDictionary;
        }

        public static ResourceDictionary BUIResourceDictionary
        {
            get
            {
                return Singleton<JCBUIResource>.Instance.Dictionary;
            }
        }
    }
}
