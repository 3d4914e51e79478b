/*
 * Turns a matter report item into a WPF Style for its icon. The icon is chosen by whether the
 * matter is restricted and whether it has an end date, and a Foreground setter is then added based
 * on its type system id. Both the icon styles and the brushes come from the shared JCCoreResource
 * dictionary. Values that are not report items give null, and converting back always throws.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core;
using OBVATO.Core.Metadata;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using System.Windows.Media;
using System.Windows;
using OBVATO.Core.UI;
using OBVATO.Utilities.Extensions;
using System.Windows.Controls;

namespace OBVATO.Business.UI
{
	public class JCMatterReportIconConverter : JCBaseConverter
	{

		#region Constructors

		public JCMatterReportIconConverter()
		{ }

		#endregion Constructors

		#region IBaseValueConverter Members

		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value != null && value is MatterReportItem)
			{
				MatterReportItem mattReportItem = value as MatterReportItem;
				// A new Style is built on each call, and the resource styles are merged into it
				// rather than returned directly.
				Style style = new Style();

				//Type icon
				if (mattReportItem.IsRestricted)
				{
					// A missing End date counts as an open matter; any End value selects the
					// closed icon variant.
					if (!mattReportItem.End.HasValue)
						style.Merge(Singleton<JCCoreResource>.Instance.Dictionary["RestrictedMatterIcon"] as Style);
					else
						style.Merge(Singleton<JCCoreResource>.Instance.Dictionary["ClosedRestrictedMatterIcon"] as Style);
				}
				else
				{
					// Same open/closed split for unrestricted matters.
					if (!mattReportItem.End.HasValue)
						style.Merge(Singleton<JCCoreResource>.Instance.Dictionary["MatterTypeIcon"] as Style);
					else
						style.Merge(Singleton<JCCoreResource>.Instance.Dictionary["ClosedIndexedMatterIcon"] as Style);
				}

				//Color
				SolidColorBrush foreground = null;
				// Ids with no case here, such as 4 or 11, leave foreground null.
				switch (mattReportItem.TypeSystemId)
				{
					case 1: //Civil
						foreground = Singleton<JCCoreResource>.Instance.Dictionary["CivilForeground"] as SolidColorBrush;
						break;
					case 2: //Familial
						foreground = Singleton<JCCoreResource>.Instance.Dictionary["FamilialForeground"] as SolidColorBrush;
						break;
					case 3: //Criminel
						foreground = Singleton<JCCoreResource>.Instance.Dictionary["CriminalForeground"] as SolidColorBrush;
						break;
					case 5: //DroitAffaire
						foreground = Singleton<JCCoreResource>.Instance.Dictionary["BusinessLawForeground"] as SolidColorBrush;
						break;
					case 6: //DeveloppementAffaire
						foreground = Singleton<JCCoreResource>.Instance.Dictionary["BusinessDevelopmentForeground"] as SolidColorBrush;
						break;
					case 7: //AvisJuridique
						foreground = Singleton<JCCoreResource>.Instance.Dictionary["LegalOpinionForeground"] as SolidColorBrush;
						break;
					case 8: //Autre
						foreground = Singleton<JCCoreResource>.Instance.Dictionary["OtherForeground"] as SolidColorBrush;
						break;
					case 9: //Incorporation
						foreground = Singleton<JCCoreResource>.Instance.Dictionary["IncorporationForeground"] as SolidColorBrush;
						break;
					case 10: //LivreCorporatif
						foreground = Singleton<JCCoreResource>.Instance.Dictionary["CorporateBookForeground"] as SolidColorBrush;
						break;
					case 13: //TacheTAQ
						foreground = Singleton<JCCoreResource>.Instance.Dictionary["TAQForeground"] as SolidColorBrush;
						break;
					case 14: //Chantier
						foreground = Singleton<JCCoreResource>.Instance.Dictionary["SupplierForeground"] as SolidColorBrush;
						break;
					case 21: //DroitTravail
						foreground = Singleton<JCCoreResource>.Instance.Dictionary["LaborLawForeground"] as SolidColorBrush;
						break;
					// These three form-request types share one brush.
					case 16://DemandeExamen
					case 17://DemandeReproduction
					case 19://DemandeEmail
						foreground = Singleton<JCCoreResource>.Instance.Dictionary["FormForeground"] as SolidColorBrush;
						break;
					case 18: //Employee
						foreground = Singleton<JCCoreResource>.Instance.Dictionary["EmployeeForeground"] as SolidColorBrush;
						break;
				}
				// Skipped when no case matched or the resource is not a SolidColorBrush, so no
				// Foreground setter is added.
				if (foreground != null)
				{
					// Example: TypeSystemId 17 resolves the FormForeground brush and adds it as
					// the Foreground setter.
					style.Setters.Add(new Setter(System.Windows.Controls.Control.ForegroundProperty, foreground));
				}
				return style;
			}
			return null;
		}

		public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Icon styles cannot be turned back into report items, so any two-way binding through
			// this converter throws.
			throw new NotImplementedException("Cannot convert back!");
		}

		#endregion IBaseValueConverter Members
	}

}
