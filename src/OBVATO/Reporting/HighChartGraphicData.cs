#region Using

using System.Collections;
using System.Linq;
using OBVATO.Utilities;
using OBVATO.Reporting.Builder;
using System.Collections.Generic;

#endregion

namespace OBVATO.Reporting
{
	/// <summary>
	/// Store the data display in high chart graphic.
	/// </summary>
	public class HighGraphicData
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the HighGraphicData classe.
		/// </summary>
		public HighGraphicData( BaseReport report )
		{
			// Initialize no null value
			Title = new HighGraphicTitle { Text = report.Title };
			// Title and subtitle are always set so the chart never gets a null header object.
			Subtitle = new HighGraphicTitle { Text = report.SubTitle };

			XAxis = new HighGraphicDataXAxis();
			YAxis = new HighGraphicDataYAxis();
			PlotOptions = new HighGraphicPlotOptionsItem();
			Tooltip = new HighGraphicTooltipItem();
			// Series colours are used in this order, one for each series.
			Colors = new string[] { "#952370", "#00AABC", "#3F48CC", "#146C76", "#5F2164" };
		}

		#endregion

		#region Properties

		public HighGraphicTitle Title { get; set; }

		public HighGraphicTitle Subtitle { get; set; }

		public string[] Colors { get; set; }

		public HighGraphicDataXAxis XAxis { get; set; }

		public HighGraphicDataYAxis YAxis { get; set; }

		public HighGraphicDataSeriesItem[] Series { get; set; }

		public HighGraphicPlotOptionsItem PlotOptions { get; set; }

		public HighGraphicTooltipItem Tooltip { get; set; }

		#endregion
	}

	/// <summary>
	/// Represent a header to the chart
	/// </summary>
	public class HighGraphicTitle
	{
		public HighGraphicTitle()
		{

		}

		/// <summary>
		/// Get or set the display
		/// </summary>
		public string Text { get; set; }
	}

	/// <summary>
	/// Represent the horizontal axis on the chart
	/// </summary>
	public class HighGraphicDataXAxis
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the HighGraphicDataXAxis class.
		/// </summary>
		public HighGraphicDataXAxis()
		{
			// Empty arrays and strings rather than null, so serialized chart options always have
			// these keys.
			Categories = new string[] { };
			Title = string.Empty;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Get or sets the list of categories.
		/// </summary>
		public string[] Categories { get; set; }
		public string Title { get; set; }

		#endregion
	}

	/// <summary>
	/// Represent the vertical axis on the chart.
	/// </summary>
	public class HighGraphicDataYAxis
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the HighGraphicDataYAxis classe.
		/// </summary>
		public HighGraphicDataYAxis()
		{
			Title = string.Empty;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the axis name.
		/// </summary>
		public string Title { get; set; }

		#endregion
	}

	public class HighGraphicPlotOptionsItem
	{
		public HighGraphicPlotOptionsItem()
		{
			Column = new HighGraphicColumnItem();
		}

		public HighGraphicColumnItem Column { get; set; }
	}

	public class HighGraphicColumnItem
	{
		public HighGraphicColumnItem()
		{
			// An empty Stacking means columns are not stacked.
			Stacking = string.Empty;
		}

		public string Stacking { get; set; }
	}

	/// <summary>
	/// Represent a rows of data display on the chart.
	/// </summary>
	public class HighGraphicDataSeriesItem
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the HighGraphicDataSeriesItem class.
		/// </summary>
		public HighGraphicDataSeriesItem()
		{
			Name = string.Empty;
			// Values are added to Datas; Data returns a new array copy on each read.
			Datas = new List<double>();
			Stack = string.Empty;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the name of series data.
		/// </summary>
		public string Name { get; set; }

		public string Stack { get; set; }

		/// <summary>
		/// Gets or sets the list of data.
		/// </summary>
		public List<double> Datas { get; set; }

		/// <summary>
		/// Gets the data serie value
		/// </summary>
		public double[] Data
		{
			get
			{
				// A copy, so changes made to the array do not reach Datas.
				return Datas.ToArray();
			}
		}

		#endregion
	}

	public class HighGraphicTooltipItem
	{
		public HighGraphicTooltipItem()
		{
			// Placeholders are filled in by the chart library with the x value, series name and y
			// value.
			HeaderFormat = "{point.x}<br/>";
			PointFormat = "{series.name}: {point.y}";
		}

		public string HeaderFormat { get; set; }
		public string PointFormat { get; set; }
	}
}
