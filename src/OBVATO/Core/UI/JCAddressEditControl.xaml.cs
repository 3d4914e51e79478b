/*
 * Edit view for an address model, plus a converter that picks which address fields are visible.
 * Once loaded, the control moves keyboard focus to its first field, but only when the bound model
 * holds data that is a new business object. The converter returns Visible or Collapsed. A
 * "NorthAmerican" parameter shows only for North American addresses, and any other parameter shows
 * only for international ones.
 */
using System;
using System.Globalization;
using System.Windows;

namespace OBVATO.Core.UI
{
    public partial class JCAddressEditControl : JCCoreControl
    {
        public JCAddressEditControl()
        {
            InitializeComponent();
            Loaded += JCAddressEditControl_Loaded;
        }

        void JCAddressEditControl_Loaded(object sender, RoutedEventArgs e)
        {
            JCAddressModel model = DataContext as JCAddressModel;
            // Data, when present, is cast to BusinessObject, so it must be of that type. Existing
            // records leave focus where WPF put it.
            if (model != null && model.Data != null && ((OBVATO.Core.DataObjects.BusinessObject)model.Data).IsNew)
            {
                FirstFocus.Focus();
            }
        }
    }

    public class AddressVisibility : JCBaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any parameter other than "NorthAmerican" takes the international branch. For
            // example, a NorthAmericanAddress with parameter "NorthAmerican" gives Visible, while
            // the same address with any other parameter falls through to Collapsed.
            if (parameter.Equals("NorthAmerican"))
            {
                if (value is OBVATO.Core.DataObjects.NorthAmericanAddress)
                    return System.Windows.Visibility.Visible;
            }
            else if ( value is OBVATO.Core.DataObjects.InternationalAddress)
                return System.Windows.Visibility.Visible;
            return System.Windows.Visibility.Collapsed;
        }
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
