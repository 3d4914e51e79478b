/*
 * Maps a boolean to a localized fee-type label: false gives the honoraire label and true gives the
 * débours label. It only converts for display, and ConvertBack always throws.
 */
using OBVATO.Core.UI;
using System;
using System.Globalization;

namespace OBVATO.Business.UI
{
    public class ActivityDefIsOutlayConverter : JCBaseConverter
    {
        #region Constructors

        public ActivityDefIsOutlayConverter() : base() { }

        #endregion

        #region Public Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a real bool is converted. Null or any other type returns null, so a binding to
            // a missing or wrongly typed property shows an empty label and does not throw.
            if (value != null && value is bool)
            {
                bool isOutlay = (bool)value;
                if (!isOutlay)
                {
                    return BUIStrings.ActivityDefHonoraire;
                }
                else
                {
                    return BUIStrings.ActivityDefDebours;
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
