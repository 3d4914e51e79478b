/*
 * Builds an icon Style for a Matter in two steps. First it merges a base icon chosen by two tests:
 * whether the matter is restricted, and whether it is open or closed. Then it maps the matter type
 * system id through a switch to a named foreground brush and adds that brush as a Setter on the
 * fresh Style. Ids that are not listed add no foreground, so the merged style's own foreground
 * stays. A null or non-Matter value yields null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Globalization;

using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Classes;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.UI
{
	public class JCMatterIconConverter : JCBaseConverter
	{
		/// <summary>
		///	Contructor
		/// </summary>
		public JCMatterIconConverter() : base() {}

		/// <summary>
		///	Convert
		/// </summary>
		/// <returns> Returns the icon style</returns>
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if(value != null && value is Matter)
			{
				Matter matter = value as Matter;
				Style style = new Style();
				if(matter.IsRestricted)
				{
					// Closed means End has any value, even a future date; the actor converter
					// compares End with the current time instead.
					if(!matter.End.HasValue)
						style.Merge(JCCoreResource.Instance.Dictionary["RestrictedMatterIcon"] as Style);
					else
						style.Merge(JCCoreResource.Instance.Dictionary["ClosedRestrictedMatterIcon"] as Style);
                }
				else
				{
					if(!matter.End.HasValue)
                        style.Merge(JCCoreResource.Instance.Dictionary["MatterTypeIcon"] as Style);
					else
                        style.Merge(JCCoreResource.Instance.Dictionary["ClosedIndexedMatterIcon"] as Style);
				}

				// Foreground color
				SolidColorBrush foreground = null;
				// Some ids share a brush: 1 and 21 both give CivilForeground, and 16, 17 and 19
				// all give FormForeground. An id of 17 therefore gets FormForeground.
				switch(matter.MatterTypeSystemId)
				{
					case 1:
					case 21:
						foreground = JCCoreResource.Instance.Dictionary["CivilForeground"] as SolidColorBrush;
						break;
					// DIVORCE
					case 2:
						foreground = JCCoreResource.Instance.Dictionary["FamilialForeground"] as SolidColorBrush;
                        break;
					// DROIT CRIMINEL
					case 3:
                        foreground = JCCoreResource.Instance.Dictionary["CriminalForeground"] as SolidColorBrush;
                        break;
					// DROIT DES AFFAIRES
					case 5:
                        foreground = JCCoreResource.Instance.Dictionary["BusinessLawForeground"] as SolidColorBrush;
                        break;
					// DEVELOPMENT COMMERCIAL
					case 6:
                        foreground = JCCoreResource.Instance.Dictionary["BusinessDevelopmentForeground"] as SolidColorBrush;
                        break;
					// OPINION JURIDIQUE
					case 7:
                        foreground = JCCoreResource.Instance.Dictionary["LegalOpinionForeground"] as SolidColorBrush;
                        break;
					// AUTRES
					case 8:
                        foreground = JCCoreResource.Instance.Dictionary["OtherForeground"] as SolidColorBrush;
                        break;
					// CORPORATIF
					case 9:
                        foreground = JCCoreResource.Instance.Dictionary["IncorporationForeground"] as SolidColorBrush;
                        break;
					// LIVRE CORPORATIF
					case 10:
                        foreground = JCCoreResource.Instance.Dictionary["CorporateBookForeground"] as SolidColorBrush;
                        break;
					// TAQ
					case 13:
                        foreground = JCCoreResource.Instance.Dictionary["TAQForeground"] as SolidColorBrush;
                        break;
					// FOURNISSEUR
					case 14:
                        foreground = JCCoreResource.Instance.Dictionary["SupplierForeground"] as SolidColorBrush;
                        break;
					// FORMULAIRE
					case 16:
					case 17:
					case 19:
                        foreground = JCCoreResource.Instance.Dictionary["FormForeground"] as SolidColorBrush;
                        break;
					// EMPLOYÉ
					case 18:
                        foreground = JCCoreResource.Instance.Dictionary["EmployeeForeground"] as SolidColorBrush;
                        break;
					// Ids not listed above, such as 4, 11, 12, 15 and 20, set no brush.
					default:
						break;
				}

				// A missing resource key or one that is not a SolidColorBrush also yields null
				// through the as cast, and then no Setter is added.
				if(foreground != null)
					style.Setters.Add(new Setter(System.Windows.Controls.Control.ForegroundProperty, foreground));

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
	}
}
