using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;

using OBVATO.Core.DataObjects;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Convert a list of life time business objects into a collection view object filtering
	/// ended or not ended life time business objects.
	/// </summary>
	public class JCLifeTimeBOCollectionViewConverter : JCBaseConverter
	{
		#region Constructors
		/// <summary>
		/// Default Ctor.
		/// </summary>
		public JCLifeTimeBOCollectionViewConverter()
		    : base()
		{
		}
		#endregion

		#region IValueConverter Members
		/// <summary>
		/// Convert a list of life time business objects into a filtered collection view.
		/// </summary>
		/// <param name="value">The collection to convert.</param>
		/// <param name="targetType">Not used.</param>
		/// <param name="parameter">If bool false  Accept ended life time business objects only, if null or true accept valid life time business objects only.</param>
		/// <param name="culture">Not used.</param>
		/// <returns>a ListCollectionView</returns>
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			IList list = value as IList;

			if (list != null)
			{
				// A new view is built on each conversion, so filtering does not change the source
				// list or other views of it.
				ListCollectionView lstView = new ListCollectionView(list);

				// Only a boxed false selects ended items. Null, true, or a string "False" show
				// items that have not ended.
				if(parameter != null && parameter is bool && !(bool)parameter)
				{
					lstView.Filter = new Predicate<object>(EndedItemFilter);
				}
				else
				{
					lstView.Filter = new Predicate<object>(NotEndedItemFilter);
				}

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



		/// <summary>
		/// The handling routine for the ended item filter.
		/// </summary>
		/// <param name="item">The item to check</param>
		/// <returns>a boolean </returns>
		private bool EndedItemFilter(object item)
		{
			LifetimeBusinessObject value = item as LifetimeBusinessObject;
			if (value != null)
			{
				// Ended means the end date is on or before today. Comparison with DateTime.Today
				// means an end with a time later today already counts as ended.
				return (value.End.HasValue && value.End.Value <= DateTime.Today);
			}
			// Items that are not LifetimeBusinessObject are hidden by both filters.
			return false;
		}

		/// <summary>
		/// The handling routine for the non ended item filter.
		/// </summary>
		/// <param name="item">The item to check</param>
		/// <returns>a boolean </returns>
		private bool NotEndedItemFilter(object item)
		{
			LifetimeBusinessObject value = item as LifetimeBusinessObject;
			if (value != null)
			{
				// This is the exact complement of the ended test for lifetime objects, so each
				// such item appears in exactly one of the two views.
				return (!value.End.HasValue || value.End.Value > DateTime.Today);
			}
			return false;
		}
	}
}
