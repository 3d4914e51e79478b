/*
 * Returns the shared NoteIcon style when the bound value is a non-empty string, so only items with
 * note text show the icon. Null, an empty string or a non-string value gives null. ConvertBack
 * throws, so the converter is for one-way bindings.
 */
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Globalization;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class JCActivityReportNoteConverter : JCBaseConverter
    {
        #region  Methods
        //#############################
        //# Constructor
        public JCActivityReportNoteConverter()
        {
        }

        //#############################
        //# Converters
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is string && !string.IsNullOrEmpty(value as string))
            {
                return Singleton<JCCoreResource>.Instance.Dictionary["NoteIcon"] as Style;
            }
            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw (new NotImplementedException("Cannot convert back!"));
        }
        #endregion
    }
}
