/*
 * Multi-value converter that builds a PlanningActivityView from an ActivityModel and a Matter
 * array, using the model's own Context.
 */
using System;
using System.Globalization;

using OBVATO.Core.UI;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.UI
{
	public class PlanningActivityViewConverter : JCBaseConverter
	{
		#region Constructeurs

		public PlanningActivityViewConverter()
		{
		}
		#endregion Constructeurs

		#region Methodes

		public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// Index 0 must hold an ActivityModel and index 1 a Matter array; any other
			// combination, including a null array, yields null.
			if (values != null 
				&& values[0] is ActivityModel
				&& values[1] is Matter[])
			{
				var model = (ActivityModel)values[0];
                return new PlanningActivityView(model, values[1] as Matter[], model.Context);
			}
			return null;
		}

		/// <summary>
		/// One-way conversion only; any attempt to convert back throws.
		/// </summary>
		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException("Cannot convert back!");
		}

		#endregion Methodes
	}
}
