using System;
using System.Globalization;

using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Convert a business object to a string holding its creation and modification tracker information.
	/// </summary>
	public class JCBusinessObjectTrackerInfoConverter : JCBaseConverter
	{
		#region Constructors
		/// <summary>
		/// Default Ctor
		/// </summary>
		public JCBusinessObjectTrackerInfoConverter()
		{
		}
		#endregion

		#region IValueConverter implementation
		/// <summary>
		/// Convert a biusiness object to a sring holding its creation and modification tracker information
		/// </summary>
		/// <param name="value">The business object to convert.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">Not used.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>an object</returns>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string result = string.Empty;
			// The is-check already rejects null, so the null test adds no extra case.
			if (value != null && value is BusinessObject)
			{
				BusinessObject bo = value as BusinessObject;
				Context ctx = Singleton<Contexts>.Instance.CurrentContext;
				// New objects and a missing context yield an empty string, because no date format
				// or culture is available.
				if (!bo.IsNew && ctx != null)
				{
					if (bo.CreatedOn.HasValue)
					{
						string sDate = bo.CreatedOn.Value.ToString(ctx.ApplicationSettings.DateTimeFormat, ctx.Culture);
						result = string.Format(UIStrings.TxtCreatedBy, bo.CreatedBy, sDate);
					}
					if (bo.ModifiedOn.HasValue)
					{
						// A modification stamp equal to the creation stamp is treated as no edit,
						// so only the "created" part is shown.
						if (!bo.CreatedOn.HasValue || bo.CreatedOn.Value != bo.ModifiedOn.Value)
						{
							string sDate = bo.ModifiedOn.Value.ToString(ctx.ApplicationSettings.DateTimeFormat, ctx.Culture);
							// The separator appears only when the creation part was written, so a
							// modified-only object gets no leading " - ".
							result += (!string.IsNullOrEmpty(result) ? " - " : string.Empty) + string.Format(UIStrings.TxtModifiedBy, bo.ModifiedBy, sDate);
						}
					}
				}
			}
			return result;
		}
		#endregion
	}
}
