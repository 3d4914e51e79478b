/*
 * Code-behind for a JCCoreControl subclass whose visual content is defined entirely in markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

using OBVATO.Classes.Objects;
using OBVATO.Classes.Logging;
using OBVATO.Classes.PDF;
using OBVATO.Utilities.Logging;
using OBVATO.Classes.CloseEvents;

namespace OBVATO.Core.UI
{
    public partial class JCBOCollectionInfoSection : JCCoreControl
    {

        public JCBOCollectionInfoSection()
        {
            // Builds the element tree from XAML, so named elements stay null until this call
            // returns.
            InitializeComponent();
        }

    }

}
