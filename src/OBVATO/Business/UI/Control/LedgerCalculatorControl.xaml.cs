/*
 * WPF user control whose code-behind only builds its XAML content and, once the control has
 * loaded, hands the initial keyboard focus to the element named FirstFocus.
 */
using System.Windows;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System.Windows.Controls;

namespace OBVATO.Business.UI.Control
{
    /// <summary>
    /// LedgerCalculatorControl.xaml の相互作用ロジック
    /// </summary>
    public partial class LedgerCalculatorControl : JCCoreControl
    {
        public LedgerCalculatorControl()
        {
            InitializeComponent();
            // The focus call waits for Loaded because during construction the control is not yet
            // part of a visual tree.
            this.Loaded += LedgerCalculatorControl_Loaded;
        }
        void LedgerCalculatorControl_Loaded(object sender, RoutedEventArgs e)
        {
            FirstFocus.FocusOnLoad();
        }
    }
}
