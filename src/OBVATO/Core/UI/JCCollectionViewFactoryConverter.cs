using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Convert a list into a list collection view sorting by the given property name.
	/// </summary>
	public class JCCollectionViewFactoryConverter : JCBaseConverter
	{
		#region Constructors
		/// <summary>
		/// Default Ctor
		/// </summary>
		public JCCollectionViewFactoryConverter()
		{
		}
		#endregion

		#region IValueConverter Members
		/// <summary>
		/// Convert a list into a list collection view sorted ascending on the given property.
		/// </summary>
		/// <param name="value">The collection to convert.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">The name of the property to sort on.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>a ListCollectionView</returns>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			IList list = value as IList;
			
			// Both a list and a property name are required. Otherwise null is returned, and the
			// binding gets no view.
			if(list != null && parameter != null)
			{
				// Each conversion creates a new view, so sorting leaves the source order
				// unchanged.
				ListCollectionView lstView = new ListCollectionView(list);
				// The parameter's text is the property path, and the sort is always ascending.
				SortDescription sd = new SortDescription(parameter.ToString(), ListSortDirection.Ascending);
				lstView.SortDescriptions.Add(sd);

				return lstView;
			}
			return null;
		}

		/// <summary>
		/// Unused
		/// </summary>
		/// <param name="value">Not implemented.</param>
		/// <param name="targetType">Not implemented</param>
		/// <param name="parameter">Not implemented</param>
		/// <param name="culture">Not implemented.</param>
		/// <returns>never called</returns>
		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
		#endregion
	}
}
