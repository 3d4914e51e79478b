using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Base of the value converters: one class serves a single binding and a multi-binding, and can
	/// be written inline in markup. A converter overrides the forms it supports; the others pass the
	/// value through unchanged.
	/// </summary>
	public abstract class JCBaseConverter : MarkupExtension, IValueConverter, IMultiValueConverter
	{
		protected JCBaseConverter()
		{
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return this;
		}

		public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}

		public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}

		/// <summary>
		/// A multi-binding on a converter that only has the single form converts its first value.
		/// </summary>
		public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			return Convert(values != null ? values.FirstOrDefault() : null, targetType, parameter, culture);
		}

		/// <summary>
		/// Each source of the multi-binding gets the value converted back to its own type.
		/// </summary>
		public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			if (targetTypes == null)
				return null;
			return targetTypes.Select(t => ConvertBack(value, t, parameter, culture)).ToArray();
		}
	}
}
