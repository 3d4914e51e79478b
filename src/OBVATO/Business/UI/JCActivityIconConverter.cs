/*
 * Builds an icon Style for an Activity from three flags: outlay or fees, completed or not, and
 * facturable or not. These select one of eight resource styles. Completed activities can also get
 * a foreground brush when they are canceled or invoiced. The canceled state id comes from the
 * classification tables on first use and is cached in the converter instance. Any other value
 * yields null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Globalization;

using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.DataTools;
using OBVATO.Core.UI;
using OBVATO.Core.BusinessTools;
using OBVATO.Classes;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.UI
{
	public class JCActivityIconConverter : JCBaseConverter
	{

		/// <summary>
		/// -1 means not looked up yet; 0 is stored when no classification item is found.
		/// </summary>
		int m_CanceledStateId = -1;

		/// <summary>
		///	Contructor
		/// </summary>
		public JCActivityIconConverter() : base() {}

		/// <summary>
		///	Convert
		/// </summary>
		/// <returns> Returns the icon style</returns>
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if(value != null && value is Activity)
			{
				Activity activity = value as Activity;

				// A fresh Style receives the merged resource style, so the foreground Setter below
				// is added to it and not to the dictionary entry.
				Style style = new Style();
				if(activity.Definition.IsOutlay)
				{
					if(activity.IsCompleted)
					{
						if(activity.Definition.IsFacturable)
							style.Merge(JCCoreResource.Instance.Dictionary["FOutlayInactiveIcon"] as Style);
						else
							style.Merge(JCCoreResource.Instance.Dictionary["NFOutlayInactiveIcon"] as Style);

						SolidColorBrush foreground = null;
						// Only completed activities are checked for canceled or invoiced state;
						// open ones keep the merged style's foreground.
						if(activity.ActivityStateId == GetCanceledStateId(activity.Context))
							foreground = JCCoreResource.Instance.Dictionary["StateForeground"] as SolidColorBrush;

						// This runs after the canceled check, so an activity that is both canceled
						// and has InvoiceId 42 shows InvoicedForeground.
						if(activity.InvoiceId != 0)
							foreground = JCCoreResource.Instance.Dictionary["InvoicedForeground"] as SolidColorBrush;

						// Also skipped when the resource key is missing or is not a
						// SolidColorBrush, since the as cast gives null.
						if(foreground != null)
							style.Setters.Add(new Setter(System.Windows.Controls.Control.ForegroundProperty, foreground));
					}
					else
					{
						if(activity.Definition.IsFacturable)
							style.Merge(JCCoreResource.Instance.Dictionary["FOutlayIcon"] as Style);
						else
							style.Merge(JCCoreResource.Instance.Dictionary["NFOutlayIcon"] as Style);
					}
				}
				else
				{
					if(activity.IsCompleted)
					{
						if(activity.Definition.IsFacturable)
							style.Merge(JCCoreResource.Instance.Dictionary["FFeesInactiveIcon"] as Style);
						else
							style.Merge(JCCoreResource.Instance.Dictionary["NFFeesInactiveIcon"] as Style);

						SolidColorBrush foreground = null;
						if(activity.ActivityStateId == GetCanceledStateId(activity.Context))
							foreground = JCCoreResource.Instance.Dictionary["StateForeground"] as SolidColorBrush;

						if(activity.InvoiceId != 0)
							foreground = JCCoreResource.Instance.Dictionary["InvoicedForeground"] as SolidColorBrush;

						if(foreground != null)
							style.Setters.Add(new Setter(System.Windows.Controls.Control.ForegroundProperty, foreground));
					}
					else
					{
						if(activity.Definition.IsFacturable)
							style.Merge(JCCoreResource.Instance.Dictionary["FFeesIcon"] as Style);
						else
							style.Merge(JCCoreResource.Instance.Dictionary["NFFeesIcon"] as Style);
					}
				}
			
				return style;	
			}					
			return null;
		}


		/// <summary>
		///	Convert backs
		/// </summary>
		/// <returns> Nothing</returns>
		public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException("Cannot convert back!");
		}



		public int GetCanceledStateId(Context context)
		{
			// The lookup runs once per converter instance; when it finds nothing, 0 is cached and
			// the lookup is not repeated.
			if(m_CanceledStateId < 0)
			{
				ClassificationItem item = BTClassification.GetClassificationItemBySystemId(ActivityStatusIds.Canceled, ClassificationSystemIds.ActivityStatus, context);
				m_CanceledStateId = item != null ? item.Id : 0;
			}

			return m_CanceledStateId;
		}
	}
}
