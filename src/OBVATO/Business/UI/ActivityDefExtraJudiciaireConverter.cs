/*
 * Turns a boolean into one of two localized labels for display: false gives the extra-judiciaire
 * label and true gives the judiciaire label. Conversion runs one way only, because ConvertBack
 * always throws.
 */
using OBVATO.Core.UI;
using System;
using System.Globalization;

namespace OBVATO.Business.UI
{
    public class ActivityDefExtraJudiciaireConverter : JCBaseConverter
    {
        #region Constructors

        public ActivityDefExtraJudiciaireConverter() : base() { }

        #endregion

        #region Public Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A boxed bool of either value passes this test. Null, a non-bool value or a string
            // such as "true" falls through and returns null, so the bound target shows nothing
            // instead of a default label.
            if (value != null && value is bool)
            {
                bool isJudiciaire = (bool)value;
                if (!isJudiciaire)
                {
                    return BUIStrings.ActivityDefExtraJudiciaire;
                }
                else
                {
                    return BUIStrings.ActivityDefJudiciaire;
                }
            }

            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("Cannot convert back!");
        }

        #endregion
    }
}
