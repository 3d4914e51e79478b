/*
 * Converts a bound value to the "ReminderIcon" style when it is a nonzero int, and to null when it
 * is anything else. This includes null, zero and values of other types. ConvertBack always throws,
 * so the converter works in one direction only.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Globalization;

using OBVATO.Utilities;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    public class JCExternalOutlayActivityIdIconConverter : JCBaseConverter
    {

        public JCExternalOutlayActivityIdIconConverter()
            : base()
        {

        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value != null && value is int && ((int)value) != 0)
                return Singleton<JCCoreResource>.Instance.Dictionary["ReminderIcon"] as Style;

            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("Cannot convert back!");
        }
    }
}
