using System;
using System.Globalization;
using System.Linq;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.CRM.UI
{
	/// <summary>
	/// The text of a plan's status (PlanStatusEnum), as the plan lists show and filter it and the
	/// plan document prints it; ConvertBack gives the status of a text.
	/// </summary>
	public class EnumPlanStatusConverter : JCBaseConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is PlanStatusEnum))
				return string.Empty;
			return GetText((PlanStatusEnum)value);
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string text = value as string;
			foreach (PlanStatusEnum status in new[] { PlanStatusEnum.Proposition, PlanStatusEnum.Soumission, PlanStatusEnum.Command, PlanStatusEnum.Archivee })
			{
				if (string.Equals(GetText(status), text, StringComparison.CurrentCultureIgnoreCase))
					return status;
			}
			return null;
		}

		private static string GetText(PlanStatusEnum status)
		{
			switch (status)
			{
				case PlanStatusEnum.Proposition:
					return UIStrings.Enum_PlanStatus_Proposition;
				case PlanStatusEnum.Soumission:
					return UIStrings.Enum_PlanStatus_Soumission;
				case PlanStatusEnum.Command:
					return UIStrings.Enum_PlanStatus_Command;
				default:
					// An archived plan is one that was lost.
					return UIStrings.Enum_PlanStatus_Lost;
			}
		}
	}
}
