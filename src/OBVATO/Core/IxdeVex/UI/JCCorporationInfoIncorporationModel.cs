/*
 * Model for editing a corporation's information during an incorporation. It can start with a given
 * legal system, and it shows its own edit control bound to itself.
 */
using System.Windows;
using OBVATO.Business.UI;
using OBVATO.Core;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Core.IxdeVex.UI
{
    public class JCCorporationInfoIncorporationModel : JCCorporationInfoModel
    {
        public JCCorporationInfoIncorporationModel(CorporationInfo corporationInfo,LocalizableString DefaultLegalSystem, bool refreshOnAttach=true, JCContainerManager containerManager = null)
            : base(corporationInfo, null, refreshOnAttach, containerManager)
        {
            if(DefaultLegalSystem != null)
            {
                // Setting both values makes the starting legal system match the current one. When
                // DefaultLegalSystem is null, neither value is touched.
                Data.CurrentLegalSystem = DefaultLegalSystem;
                Data.IntialLegalSystem = DefaultLegalSystem;
            }
        }
        protected override FrameworkElement GetDefaultControl()
        {
            var template = new JCCorpoIncoEditControl();
            template.DataContext = this;
            return template;
        }
    }
}
