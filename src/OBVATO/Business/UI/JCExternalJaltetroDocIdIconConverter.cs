using System;
using System.Collections.Generic;
using System.Windows;
using System.Globalization;
using System.Windows.Controls;

using OBVATO.Utilities;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Converter to display "generated JALTETRO Doc" report column
    /// </summary>
    public class JCExternalJaltetroDocIdIconConverter : JCBaseConverter
    {

        public JCExternalJaltetroDocIdIconConverter()
            : base()
        {

        }

        /// <summary>
        /// Convertion method
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="targetType">Value type to return</param>
        /// <param name="parameter">NotUsed</param>
        /// <param name="culture">Display culture</param>
        /// <returns>Style of column icon to display in the Outlays</returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a non-zero int id shows the icon: a row with a generated document id gets it,
            // and a zero or null id shows nothing.
            if(value != null && value is int && ((int)value) != 0)
                return Singleton<JCCoreResource>.Instance.Dictionary["FileWatcherIcon"] as Style;

            return null;
        }

        /// <summary>
        /// Back convertion method
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <param name="targetType">Value type to return</param>
        /// <param name="parameter">NotUsed</param>
        /// <param name="culture">Display culture</param>
        /// <returns>Unused</returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The column is read-only, so converting back is never supported.
            throw new NotImplementedException("Cannot convert back!");
        }
    }
}
