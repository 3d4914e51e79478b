using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Builds an icon Style for an IndexedActivity, using the same rules and resource keys as the
    /// activity report icon converter. Convert picks one of eight dictionary styles from IsOutlay,
    /// IsCompleted and IsFacturable, and merges it into a new Style. For completed activities it
    /// then adds a foreground setter for the canceled or invoiced state. GetCanceledStateId
    /// resolves the canceled status through the classification business tool on first use and
    /// caches it per converter instance.
    /// </summary>
    public class JCIndexedActivityIconConverter : JCBaseConverter
    {
        //#############################
        //# Variable
        private int m_CanceledStateId = -1;
        #region Methods
        //#############################
        //# Constructor
        public JCIndexedActivityIconConverter()
        { }

        //#############################
        //# Converters
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is IndexedActivity)
            {
                IndexedActivity reportItem = value as IndexedActivity;
                // Each call creates its own Style, so the setter added later stays on this
                // returned object.
                Style style = new Style();

                // Keys combine the flags: Outlay or Fees, Inactive when completed, and F or NF by
                // facturable. For example, a completed, facturable fee uses FFeesInactiveIcon, and
                // an open, non-facturable outlay uses NFOutlayIcon.
                if (reportItem.IsOutlay)
                {
                    if (reportItem.IsCompleted)
                    {
                        if (reportItem.IsFacturable)
                        {
                            style.Merge(Singleton<JCCoreResource>.Instance.Dictionary["FOutlayInactiveIcon"] as Style);
                        }
                        else
                        {
                            style.Merge(Singleton<JCCoreResource>.Instance.Dictionary["NFOutlayInactiveIcon"] as Style);
                        }

                        SolidColorBrush foreground = null;

                        // The invoice check runs after the canceled check, so a canceled activity
                        // that has an InvoiceId gets InvoicedForeground. With neither condition,
                        // no foreground setter is added.
                        if (reportItem.ActivityState == GetCanceledStateId(reportItem.Context))
                        {
                            foreground = Singleton<JCCoreResource>.Instance.Dictionary["StateForeground"] as SolidColorBrush;
                        }
                        if (reportItem.InvoiceId != null)
                        {
                            foreground = Singleton<JCCoreResource>.Instance.Dictionary["InvoicedForeground"] as SolidColorBrush;
                        }
                        if (foreground != null)
                        {
                            style.Setters.Add(new Setter(System.Windows.Controls.Control.ForegroundProperty, foreground));
                        }
                    }
                    else
                    {
                        // Activities that are not completed get only the icon style and never a
                        // foreground setter.
                        if (reportItem.IsFacturable)
                        {
                            style.Merge(Singleton<JCCoreResource>.Instance.Dictionary["FOutlayIcon"] as Style);
                        }
                        else
                        {
                            style.Merge(Singleton<JCCoreResource>.Instance.Dictionary["NFOutlayIcon"] as Style);
                        }
                    }
                }
                else
                {
                    // The fees side repeats the outlay logic with the Fees keys and the same
                    // foreground rules.
                    if (reportItem.IsCompleted)
                    {
                        if (reportItem.IsFacturable)
                        {
                            style.Merge(Singleton<JCCoreResource>.Instance.Dictionary["FFeesInactiveIcon"] as Style);
                        }
                        else
                        {
                            style.Merge(Singleton<JCCoreResource>.Instance.Dictionary["NFFeesInactiveIcon"] as Style);
                        }

                        SolidColorBrush foreground = null;

                        if (reportItem.ActivityState == GetCanceledStateId(reportItem.Context))
                        {
                            foreground = Singleton<JCCoreResource>.Instance.Dictionary["StateForeground"] as SolidColorBrush;
                        }
                        if (reportItem.InvoiceId != null)
                        {
                            foreground = Singleton<JCCoreResource>.Instance.Dictionary["InvoicedForeground"] as SolidColorBrush;
                        }
                        if (foreground != null)
                        {
                            style.Setters.Add(new Setter(System.Windows.Controls.Control.ForegroundProperty, foreground));
                        }
                    }
                    else
                    {
                        if (reportItem.IsFacturable)
                        {
                            style.Merge(Singleton<JCCoreResource>.Instance.Dictionary["FFeesIcon"] as Style);
                        }
                        else
                        {
                            style.Merge(Singleton<JCCoreResource>.Instance.Dictionary["NFFeesIcon"] as Style);
                        }
                    }
                }

                return style;
            }
            // Null and any value that is not an IndexedActivity produce null.
            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Styles cannot be mapped back to activities, so any reverse conversion throws.
            throw (new NotImplementedException("Cannot convert back!"));
        }

        public int GetCanceledStateId(Context context)
        {
            // Only the first call with a negative cache queries the classification; its context
            // fixes the id for the rest of this instance's life.
            if (m_CanceledStateId < 0)
            {
                ClassificationItem clItem = BTClassification.GetClassificationItemBySystemId(OBVATO.Classes.ActivityStatusIds.Canceled, OBVATO.Classes.ClassificationSystemIds.ActivityStatus, context);
                // Storing 0 when nothing is found keeps the cache non-negative, so the query is
                // not repeated; activities with ActivityState 0 are then treated as canceled.
                m_CanceledStateId = clItem != null ? clItem.Id : 0;

            }
            return m_CanceledStateId;
        }
        #endregion
    }
}
