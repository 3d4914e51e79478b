using System;
using System.Globalization;
using System.Windows;
using OBVATO.Core.UI;
using OBVATO.ImportExport.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The import list's "linked" column: the link icon when the record has an IdMapping to an
    /// existing business object, nothing otherwise.
    /// </summary>
    public class JCImportLinkIconConverter : JCBaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IdMapping)
                return Singleton<JCCoreResource>.Instance.Dictionary["LinkIcon"] as Style;
            return null;
        }
    }
}
