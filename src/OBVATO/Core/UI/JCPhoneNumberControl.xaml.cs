/*
 * A WPF control that turns the text typed into its box into a JCPhoneNumber when focus leaves the
 * box, using the default regional code from the Context's application settings. Empty text sets
 * PhoneNumber to null.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    public partial class JCPhoneNumberControl : JCCoreControl
    {
        public static readonly DependencyProperty PhoneNumberProperty = DependencyProperty.Register("PhoneNumber", typeof(JCPhoneNumber), typeof(JCPhoneNumberControl), new PropertyMetadata(null, PhoneNumberChanged));
        public static readonly DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(Context), typeof(JCPhoneNumberControl), new PropertyMetadata(null));

        public JCPhoneNumberControl()
        {
            InitializeComponent();
            // Makes the control itself the text box's data context, so bindings on the box resolve
            // against this control's properties.
            phoneNumberTxt.DataContext = this;
        }

        public JCPhoneNumber PhoneNumber
        {
            get { return (JCPhoneNumber)GetValue(PhoneNumberProperty); }
            set { SetValue(PhoneNumberProperty, value); }
        }

        public Context Context
        {
            get { return (Context)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        private static void PhoneNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private void phoneNumberTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only an exactly empty string clears the value, so text of just spaces still builds a
            // number.
            if (phoneNumberTxt.Text != "")
            {
                // Context is read on every non-empty commit, so it must be set before focus leaves
                // the box.
                PhoneNumber = new JCPhoneNumber(phoneNumberTxt.Text, Context.ApplicationSettings.DefaultIndicatifRegional);
            }
            else
            {
                PhoneNumber = null;
            }
        }
    }
}
