/*
 * Turns an activity report item into a WPF Style for its icon, for one-way bindings. Convert reads
 * three flags on the item (outlay or fees, completed, facturable) to pick one of eight styles from
 * the shared resource dictionary, and merges that style into a new Style. Completed items may also
 * get a foreground setter that marks canceled or invoiced state. The canceled state id comes from
 * GetCanceledStateId, which looks it up once through the classification business tool and keeps it
 * in this converter for later calls.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Business.UI
{
    public class JCActivityReportIconConverter : JCBaseConverter
    {
        //#############################
        //# Variable
        private int m_CanceledStateId = -1;

        #region Methods
        //#############################
        //# Constructor
        public JCActivityReportIconConverter()
        {
        }

        //#############################
        //# Converters
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is ActivityReportItem)
            {
                ActivityReportItem reportItem = value as ActivityReportItem;
                // A new Style is built on each call, so the foreground setter added below goes
                // onto this object and not onto a dictionary style.
                Style style = new Style();

                // Key names follow the flags: Outlay or Fees from IsOutlay, an Inactive suffix
                // when IsCompleted, and an F or NF prefix from IsFacturable. For example, a
                // completed, non-facturable outlay gets NFOutlayInactiveIcon.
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

                        // Canceled is tested first and InvoiceId second, so an item that is both
                        // canceled and invoiced ends with InvoicedForeground. A completed item
                        // that is neither gets no foreground setter.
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
                        // Open outlays get only the icon style, with no foreground setter,
                        // whatever their state or invoice.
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
                    // The fees branch mirrors the outlay branch with the Fees keys, including the
                    // same foreground rules for completed items.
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
            // Any other value, including null or an object of another type, gives null instead of
            // a Style.
            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way use is supported; a binding that writes back to the source throws here.
            throw (new NotImplementedException("Cannot convert back!"));
        }

        public int GetCanceledStateId(Context context)
        {
            // The lookup runs only while the cache is negative. The context passed on that first
            // call therefore decides the id for every later call on this converter instance.
            if (m_CanceledStateId < 0)
            {
                OBVATO.Core.DataObjects.ClassificationItem clItem = OBVATO.Core.BusinessTools.BTClassification.GetClassificationItemBySystemId(OBVATO.Classes.ActivityStatusIds.Canceled, OBVATO.Classes.ClassificationSystemIds.ActivityStatus, context);
                // A missing classification item stores 0, which stops repeated lookups; after
                // that, an item whose ActivityState is 0 matches as canceled.
                m_CanceledStateId = clItem != null ? clItem.Id : 0;
            }
            return m_CanceledStateId;
        }
        #endregion
    }
}
