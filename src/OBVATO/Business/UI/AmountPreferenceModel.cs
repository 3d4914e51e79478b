using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Utils;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The amount format of the preferences: the decimal separator and the grouping of the digits,
	/// kept in the core setting "CoreNumberFormat" as "separator/grouping" (the default ",/1": a
	/// comma, grouped by three, AmountNumberGrouping.Default).
	/// </summary>
	public class AmountPreferenceModel : JCBaseModel
	{
		private const string c_DefaultDecimalSeparator = ",";
		private const char c_SettingSeparator = '/';

		private readonly Context m_Context;
		private string m_DecimalSeparator = c_DefaultDecimalSeparator;
		private AmountNumberGrouping m_NumberGrouping = AmountNumberGrouping.Default;

		public AmountPreferenceModel(Context context, string numberFormat)
		{
			m_Context = context;
			if (!string.IsNullOrEmpty(numberFormat))
			{
				int index = numberFormat.LastIndexOf(c_SettingSeparator);
				string separator = index >= 0 ? numberFormat.Substring(0, index) : numberFormat;
				if (!string.IsNullOrEmpty(separator))
					m_DecimalSeparator = separator;
				int grouping;
				if (index >= 0 && int.TryParse(numberFormat.Substring(index + 1), out grouping) && Enum.IsDefined(typeof(AmountNumberGrouping), grouping))
					m_NumberGrouping = (AmountNumberGrouping)grouping;
			}
		}

		public Context Context
		{
			get { return m_Context; }
		}

		public string DecimalSeparator
		{
			get { return m_DecimalSeparator; }
			set
			{
				if (m_DecimalSeparator != value)
				{
					m_DecimalSeparator = value;
					NotifyPropertyChanged("DecimalSeparator");
				}
			}
		}

		public AmountNumberGrouping NumberGrouping
		{
			get { return m_NumberGrouping; }
			set
			{
				if (m_NumberGrouping != value)
				{
					m_NumberGrouping = value;
					NotifyPropertyChanged("NumberGrouping");
				}
			}
		}

		/// <summary>
		/// The value to store in the setting, as the constructor reads it back.
		/// </summary>
		public string FormatSettingsString()
		{
			return m_DecimalSeparator + c_SettingSeparator + ((int)m_NumberGrouping).ToString();
		}
	}
}
