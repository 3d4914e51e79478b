/*
 * Code-behind whose constructor loads the markup-defined content, with no members added beyond
 * those JCCoreControl provides.
 */
using System.Net.Mime;
using System.Timers;
using System.Web;
using System.Web.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using OBVATO.Classes.Objects;
using OBVATO.Classes.Buffer;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Interaction logic for JCCertificateCollectionControl.xaml
    /// </summary>
    public partial class JCCertificateCollectionControl : JCCoreControl
    {
        public JCCertificateCollectionControl()
        {
            // Creates and connects the XAML elements, so any later code that touches named parts
            // must run after this call.
            InitializeComponent();
        }

    }
}
