/*
 * Code-behind that adds a VisibleToolBar flag and a lazily created logger to a JCCoreControl whose
 * content comes from markup. VisibleToolBar is a bool dependency property, so XAML can bind or
 * style it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Web;
using OBVATO.Classes.ObjectsBase;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Media.Effects;
using OBVATO.Core.ViewModels.Managers;
using OBVATO.Core.FileManipulate.DataPumps;
using OBVATO.Core.Collections;
using OBVATO.Utilities.Logging;

using OBVATO.Utilities;
using OBVATO.Classes.Objects;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Interaction logic for JCVirtualCollectionControl.xaml
    /// </summary>
    public partial class JCVirtualCollectionControl : JCCoreControl
    {
        /// <summary>
        /// UIPropertyMetadata(true) keeps the toolbar visible unless a binding, style or setter
        /// supplies false.
        /// </summary>
        public static readonly DependencyProperty VisibleToolBarProperty = DependencyProperty.Register("VisibleToolBar", typeof(bool), typeof(JCVirtualCollectionControl), new UIPropertyMetadata(true));
        #region ProcessingComponent


        #region Constructors
        public JCVirtualCollectionControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Fields

        Logger m_logger;

        #endregion

        #region Properties


        /// <summary>
        /// Creates the logger named JCVirtualCollectionControl on first access and returns the
        /// cached m_logger on every later call.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("JCVirtualCollectionControl");
                return m_logger;
            }
        }

        public bool VisibleToolBar
        {
            // The cast cannot fail because the property is registered as bool with a bool default.
            get { return (bool)GetValue(VisibleToolBarProperty); }
            set { SetValue(VisibleToolBarProperty, value); }
        }

        #endregion

        #region Methods
        ~JCVirtualCollectionControl()
        {
           
        }

        #endregion
        #region EventHandling


        #endregion

        #endregion

       
    }
}
