/*
 * Shows an activity's icon in a grid cell from a bare activity id. It builds the IndexedActivity
 * for that id with the stored context and passes it to JCIndexedActivityIconConverter.
 */
using System;
using System.Globalization;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	public class JCInvoicedActivityIconConverter : JCBaseConverter
	{
		private JCIndexedActivityIconConverter converter;
		private Context context;

		public JCInvoicedActivityIconConverter(Context context)
		{
			converter = new JCIndexedActivityIconConverter();
			this.context = context;
		}

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null)
			{
				// The bound value must be a boxed int activity id, because any other type makes
				// this cast throw. A null value gives no icon.
				int activityId = (int)value;
				IndexedActivity indexedActivity = (IndexedActivity)Singleton<IndexedActivityCreator>.Instance.Create(activityId, context);
				return converter.Convert(indexedActivity, targetType, parameter, culture);
			}
			else
			{
				return null;
			}
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException("Cannot convert back!");
		}
	}
}
