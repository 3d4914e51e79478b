using System;
using System.Globalization;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.CRM.UI
{
	/// <summary>
	/// The text of a plan's buy mode (PlanBuyModeEnum), as the plan list shows and filters it;
	/// ConvertBack gives the mode of a text.
	/// </summary>
	public class EnumBuyModeConverter : JCBaseConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is PlanBuyModeEnum))
				return string.Empty;
			return GetText((PlanBuyModeEnum)value);
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string text = value as string;
			foreach (PlanBuyModeEnum mode in new[] { PlanBuyModeEnum.Buy, PlanBuyModeEnum.Rent, PlanBuyModeEnum.Neutral, PlanBuyModeEnum.ChangeCurrentPlan })
			{
				if (string.Equals(GetText(mode), text, StringComparison.CurrentCultureIgnoreCase))
					return mode;
			}
			return null;
		}

		private static string GetText(PlanBuyModeEnum mode)
		{
			switch (mode)
			{
				case PlanBuyModeEnum.Buy:
					return UIStrings.Enum_BuyMode_Buy;
				case PlanBuyModeEnum.Rent:
					return UIStrings.Enum_BuyMode_Rent;
				case PlanBuyModeEnum.Neutral:
					return UIStrings.Enum_BuyMode_Neutral;
				default:
					return UIStrings.Enum_BuyMode_ChangeCurrentPlan;
			}
		}
	}
}
