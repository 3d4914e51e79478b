/*
 * Builds a WPF Style for showing an IndexedMatter as an icon, for one-way bindings only. First it
 * picks one of four base icon styles from the shared JCCoreResource dictionary, based on whether
 * the matter is restricted and whether it has an End value. It merges that style into a fresh
 * Style and then, based on the matter's TypeSystemId, may add a Foreground setter with a brush
 * from the same dictionary. The result is a new Style object on each call, so callers never share
 * or change the dictionary's own styles.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Converts an IndexedMatter into an icon Style; ConvertBack is not supported.
    /// </summary>
    public class JCIndexedMatterIconConverter : JCBaseConverter
    {
        public JCIndexedMatterIconConverter() { }

        /// <summary>
        /// Returns null for a null value or anything that is not an IndexedMatter, so the binding
        /// target gets no style at all.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is IndexedMatter)
            {
                IndexedMatter matter = value as IndexedMatter;

                // The base style is merged into this new Style rather than returned directly, so
                // the Foreground setter added below goes only on the copy.
                Style st = new Style();

                // Restriction is tested first and the End date second, giving four cases. For
                // example, IsRestricted true with End null gives RestrictedMatterIcon, and
                // IsRestricted false with End set gives ClosedIndexedMatterIcon.
                if (matter.IsRestricted)
                {
                    if (!matter.End.HasValue)
                    {
                        st.Merge(Singleton<JCCoreResource>.Instance.Dictionary["RestrictedMatterIcon"] as Style );
                    }
                    else
                    {
                        st.Merge(Singleton<JCCoreResource>.Instance.Dictionary["ClosedRestrictedMatterIcon"] as Style);
                    }
                }
                else if(!matter.End.HasValue)
                {
                    st.Merge(Singleton<JCCoreResource>.Instance.Dictionary["MatterTypeIcon"] as Style);
                }
                else
                {
                    st.Merge(Singleton<JCCoreResource>.Instance.Dictionary["ClosedIndexedMatterIcon"] as Style);
                }

                // Stays null for any TypeSystemId without a case below, such as 4 or 11; no
                // Foreground setter is then added and the merged base style alone decides the
                // colour.
                SolidColorBrush foreground = null;

                switch (matter.TypeSystemId)
                {
                    case 1:
                        foreground = Singleton<JCCoreResource>.Instance.Dictionary["CivilForeground"] as SolidColorBrush;
                        break;
                    case 2:
                        foreground = Singleton<JCCoreResource>.Instance.Dictionary["FamilialForeground"] as SolidColorBrush;
                        break;
                    case 3:
                        foreground = Singleton<JCCoreResource>.Instance.Dictionary["CriminalForeground"] as SolidColorBrush;
                        break;
                    case 5:
                        foreground = Singleton<JCCoreResource>.Instance.Dictionary["BusinessLawForeground"] as SolidColorBrush;
                        break;
                    case 6:
                        foreground = Singleton<JCCoreResource>.Instance.Dictionary["BusinessDevelopmentForeground"] as SolidColorBrush;
                        break;
                    case 7:
                        foreground = Singleton<JCCoreResource>.Instance.Dictionary["LegalOpinionForeground"] as SolidColorBrush;
                        break;
                    case 8:
                        foreground = Singleton<JCCoreResource>.Instance.Dictionary["OtherForeground"] as SolidColorBrush;
                        break;
                    case 9:
                        foreground = Singleton<JCCoreResource>.Instance.Dictionary["IncorporationForeground"] as SolidColorBrush;
                        break;
                    case 10:
                        foreground = Singleton<JCCoreResource>.Instance.Dictionary["CorporateBookForeground"] as SolidColorBrush;
                        break;
                    case 13:
                        foreground = Singleton<JCCoreResource>.Instance.Dictionary["TAQForeground"] as SolidColorBrush;
                        break;
                    case 14:
                        foreground = Singleton<JCCoreResource>.Instance.Dictionary["SupplierForeground"] as SolidColorBrush;
                        break;
                    case 21:
                        foreground = Singleton<JCCoreResource>.Instance.Dictionary["LaborLawForeground"] as SolidColorBrush;
                        break;
                    // Ids 16, 17 and 19 all share the same form brush.
                    case 16:
                    case 17:
                    case 19:
                        foreground = Singleton<JCCoreResource>.Instance.Dictionary["FormForeground"] as SolidColorBrush;
                        break;
                    case 18:
                        foreground = Singleton<JCCoreResource>.Instance.Dictionary["EmployeeForeground"] as SolidColorBrush;
                        break;
                }
                
                // Also skips the setter when the key is found but its value is not a
                // SolidColorBrush, because the 'as' cast then gives null.
                if (foreground != null)
                {
                    st.Setters.Add(new Setter(System.Windows.Controls.Control.ForegroundProperty, foreground));
                }
                
                return st;
            }
            return null;
        }

        /// <summary>
        /// The converter works in one direction only; a TwoWay binding that writes back will hit
        /// this exception.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Cannot convert back!");
        }
    }
}
