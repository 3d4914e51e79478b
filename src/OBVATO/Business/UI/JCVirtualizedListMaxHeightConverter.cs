using System;
using System.Globalization;
using System.Windows;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The maximum height of the scroll viewer of an item list: the height of the list's template
	/// less the heights of its headers and of its add-new row (the values of the multi-binding, in
	/// that order), so the rows scroll inside the space left. A height not yet measured counts as 0;
	/// without a template height there is no limit.
	/// </summary>
	public class JCVirtualizedListMaxHeightConverter : JCBaseConverter
	{
		public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values == null || values.Length == 0 || !(values[0] is double) || double.IsNaN((double)values[0]) || (double)values[0] <= 0)
				return double.PositiveInfinity;

			double height = (double)values[0];
			for (int i = 1; i < values.Length; i++)
			{
				if (values[i] is double && !double.IsNaN((double)values[i]))
					height -= (double)values[i];
			}
			return Math.Max(0d, height);
		}
	}
}
