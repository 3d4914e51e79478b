/*
 * Save and cancel button control whose CloseWindowOnSave property, true by default, selects the
 * save button's tooltip: the save-and-close text when true and the save-record text when false.
 * The property-changed callback switches the tooltip on PART_SaveButton.
 */
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Logique d'interaction pour JCSaveCancelControl.xaml
    /// </summary>
    public partial class JCSaveCancelControl : JCCoreControl
    {
        public JCSaveCancelControl()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty CloseWindowOnSaveProperty =
            DependencyProperty.Register("CloseWindowOnSave"
            , typeof(bool)
            , typeof(JCSaveCancelControl)
            , new UIPropertyMetadata(true, OnCloseWindowOnSaveChanged));

        /// <summary>
        /// WPF calls this only when the value really changes, so the default true never reaches it,
        /// and setting true while it is already true does nothing.
        /// </summary>
        private static void OnCloseWindowOnSaveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool && d is JCSaveCancelControl)
            {
                ((JCSaveCancelControl)d).PART_SaveButton.ToolTip = (bool)e.NewValue
                    ? UIStrings.ToolTipSaveAndClose
                    : UIStrings.ToolTipSaveRecord;
            }
        }

        public bool CloseWindowOnSave
        {
            get { return (bool)GetValue(CloseWindowOnSaveProperty); }
            set { SetValue(CloseWindowOnSaveProperty, value); }
        }
    }
}
