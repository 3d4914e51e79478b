/*
 * Turns the text typed in the box into a JCPostalCode for the selected Country, stores it in
 * CodePostal and reports an invalid code through IDataErrorInfo. The value is rebuilt on lost
 * focus and whenever a non-null Country is set, so changing the country rechecks the existing
 * text.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Interaction logic for JCPostalCodeControl.xaml
    /// </summary>
    public partial class JCPostalCodeControl : JCCoreControl, IDataErrorInfo
    {
        public static readonly DependencyProperty CountryProperty = DependencyProperty.Register("Country", typeof(Country), typeof(JCPostalCodeControl), new PropertyMetadata(null, new PropertyChangedCallback(CountryPropertyChanged)));
        public static readonly DependencyProperty CodePostalProperty = DependencyProperty.Register("CodePostal", typeof(JCPostalCode), typeof(JCPostalCodeControl));

        public JCPostalCodeControl()
        {
            this.InitializeComponent();
            // Bindings on the text box then resolve against this control's own properties.
            postalCodeTxt.DataContext = this;
        }

        private void JCCodePostalControl_LostFocus(object sender, RoutedEventArgs e)
        {
            // An empty box clears CodePostal; otherwise text "H2X 1Y4" with a country abbreviated
            // "CA" gives new JCPostalCode("H2X 1Y4", "CA"), and with no country an empty
            // abbreviation is passed.
            if (postalCodeTxt.Text != "")
            {
                this.CodePostal = new JCPostalCode(postalCodeTxt.Text, (this.Country != null) ? this.Country.Abbreviation : "");
            }
            else
            {
                this.CodePostal = null;
            }
            
        }

        public Country Country
        {
            get { return (Country)GetValue(CountryProperty); }
            set { SetValue(CountryProperty, value); }
        }

        private static void CountryPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            JCPostalCodeControl control = d as JCPostalCodeControl;
            // Setting Country to null keeps the previous CodePostal; a non-null country rebuilds
            // it even when the text is empty.
            if (control.Country != null)
            {
                control.CodePostal = new JCPostalCode(control.postalCodeTxt.Text, control.Country.Abbreviation);
            }
            
        }

        public JCPostalCode CodePostal
        {
            get { return (JCPostalCode)GetValue(CodePostalProperty); }
            set { SetValue(CodePostalProperty, value); }
        }

        #region IDataErrorInfo Members


        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                // An error is reported only for the CodePostal column, and only when a code
                // exists, fails IsValid and the box is not empty; null means no error.
                if (columnName == "CodePostal" && this.CodePostal != null && !this.CodePostal.IsValid() && postalCodeTxt.Text != String.Empty)
                {
                    return "Code postal invalide";
                }

                return null;
            }
        }
        #endregion
    }
}
