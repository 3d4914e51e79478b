/*
 * Builds the data for two reports: a spreadsheet of detailed employee rows for a set of matters,
 * and an activity collect card. The employee service fetches its rows first, then declares the
 * columns, and uses those columns both to fill an out dataset and as its return value. The card
 * report first looks for an activity by its id and, if it finds none, falls back to the first
 * activity in a list sorted by id. It then wraps the result in a card object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Reporting.Resources;
using OBVATO.Reporting.Services;
using OBVATO.Utilities;
using OBVATO.Utilities.Excel;
using Newtonsoft.Json;
using static OBVATO.Business.Model.ColumnStrings;
using static OBVATO.Business.Model.ModelStrings;
using Stimulsoft.Report;

namespace OBVATO.Reporting.Builder
{
	public class GLAndActivityReportService : BaseReportService
	{
		public GLAndActivityReportService(Context context): base(context)
		{
			
		}
		
		#region F360 Detailed Employee report

		/// <summary>
		/// The returned column set and the out dataset come from the same column list, so the
		/// headers, formatting and row values stay consistent between them.
		/// </summary>
		public ExcelDataColumns<BTEmployeeDetailedReportItem> F360EmployeeReportGenerate(int[] matterIds, bool useDataConversion, out System.Data.DataSet dataset)
		{
			var coll = new List<BTEmployeeDetailedReportItem>();
			// Rows are read through UnrestrictedContext with a fresh progress object and a default
			// token, so callers cannot cancel this fetch or observe its progress.
			coll.AddRange(BTEmployeeReportGenerator.GetJCEmployeeDetailedReport(this.UnrestrictedContext, matterIds, new JCProgress(), default(CancellationToken)));

			ExcelDataColumns<BTEmployeeDetailedReportItem> columns = new ExcelDataColumns<BTEmployeeDetailedReportItem>(useDataConversion);
			
			// Columns appear in the order they are added, so inserting, removing or reordering a
			// call here changes the output layout.
			columns.AddColumn(Col_Number, CellFormatting.None, x => x.MatterNumber);
			columns.AddColumn(Col_Description, CellFormatting.None, x => x.MatterDescription);
			// The Office column exists only when the current Context is multi-bureau, so column
			// positions shift between setups. The check uses Context, while the rows come from
			// UnrestrictedContext.
			if (BTInfoBureau.IsMultiBureau(this.Context))
			{
				columns.AddColumn(Col_Office, CellFormatting.None, x => x.Office);
			}
			columns.AddColumn(Col_Name, CellFormatting.None, x => x.Name);
			columns.AddColumn(Col_EmployeeId, CellFormatting.None, x => x.EmployeeId);
			columns.AddColumn(Col_Initials, CellFormatting.None, x => x.Initials);
			columns.AddColumn(Col_Identifier, CellFormatting.None, x => x.Identifier);
			columns.AddColumn(Col_Start, CellFormatting.DateTime, x => x.Start);
			columns.AddColumn(Col_End, CellFormatting.DateTime, x => x.End);
			columns.AddColumn(Col_HourlyRate, CellFormatting.Number, x => x.HourlyRate);
			columns.AddColumn(Col_HoursPerWeek, CellFormatting.Number, x => x.WeeklyTime);
			columns.AddColumn(Col_Language, CellFormatting.None, x => x.Language);
			columns.AddColumn(Col_AccessControl, CellFormatting.Boolean, x => x.HasAccess);
			columns.AddColumn(Col_AccessType, CellFormatting.None, x => x.AccessType);
			columns.AddColumn(Col_Profiles, CellFormatting.None, x => x.Profile);
			// Composite headers join a base label with a qualifier in parentheses, for example
			// Col_IdentificationNumber + " (" + Col_Start + ")".
			columns.AddColumn(Col_IdentificationNumber + " (" + Col_Description + ")", CellFormatting.None, x => x.IdDescriptor);
			columns.AddColumn(Col_IdentificationNumber, CellFormatting.None, x => x.IdValue);
			columns.AddColumn(Col_IdentificationNumber + " (" + Col_Start + ")", CellFormatting.DateTime, x => x.IdStart);
			columns.AddColumn(Col_IdentificationNumber + " (" + Col_End + ")", CellFormatting.DateTime, x => x.IdEnd);
			columns.AddColumn(Col_TimeQuantityFormat, CellFormatting.None, x => x.TimeFormat);
			columns.AddColumn(Col_BillingRate, CellFormatting.None, x => x.FeeCode);
			columns.AddColumn(Col_BillingRate + " (" + Col_Description + ")", CellFormatting.None, x => x.FeeDescription);
			columns.AddColumn(Col_BillingRate + " (" + Col_Level + ")", CellFormatting.None, x => x.FeeLevel);
			columns.AddColumn(Col_BillingRate + " (" + Col_Amount + ")", CellFormatting.Number, x => x.FeeAmount);
			columns.AddColumn(Col_BillingRate + " (" + Col_Start + ")", CellFormatting.DateTime, x => x.FeeStart);
			columns.AddColumn(Col_BillingRate + " (" + Col_End + ")", CellFormatting.DateTime, x => x.FeeEnd);
			columns.AddColumn(Col_Colleagues + " (" + Col_Identifier + ")", CellFormatting.None, x => x.CollegueId);
			columns.AddColumn(Col_Colleagues, CellFormatting.None, x => x.CollegueName);
			columns.AddColumn(Col_Colleagues + " (" + Col_Title + ")", CellFormatting.None, x => x.CollegueTitle);
			columns.AddColumn(Col_CustomSection, CellFormatting.None, x => x.Section);
			columns.AddColumn(Col_CustomSection + " (" + Col_Field + ")", CellFormatting.None, x => x.Field);
			columns.AddColumn(Col_CustomSection + " (" + Col_Id + ")", CellFormatting.None, x => x.Key);
			columns.AddColumn(Col_CustomSection + " (" + Col_Text + ")", CellFormatting.None, x => x.TextValue);
			columns.AddColumn(Col_CustomSection + " (" + Col_Date + ")", CellFormatting.DateTime, x => x.DateValue);
			// This is the only column formatted as DateTimeUTC; the Date column beside it uses
			// plain DateTime.
			columns.AddColumn(Col_CustomSection + " (" + Col_DateTime + ")", CellFormatting.DateTimeUTC, x => x.DateTimeValue);
			columns.AddColumn(Col_CustomSection + " (" + Col_Integer + ")", CellFormatting.Number, x => x.NumberValue);
			columns.AddColumn(Col_CustomSection + " (" + Col_Decimal + ")", CellFormatting.Number, x => x.AmountValue);
			
			// The dataset is built from the collected rows through the same column definitions,
			// with Employees passed as its label argument.
			dataset = ExcelDataSet.CreateDataSet(columns, coll, Employees);
			return columns;
		}

		#endregion
	}

	public class ActivityCollectCardReport : BaseReport, IReportBuilder
	{
		int m_ActivityId;

		/// <summary>
		/// An id of 0 makes FetchData skip the direct lookup and use the fallback activity.
		/// </summary>
		public ActivityCollectCardReport(Context context) : this(context, 0) { }

		public ActivityCollectCardReport(Context context, int id) : base(context)
		{
			this.ActivityId = id;
			Title = JCReportingStrings.RpActivityCardTtitle;
			SubTitle = "";
		}

		public override int GetReportSystemId()
		{
			return 40;
		}

		/// <summary>
		/// Returns an RpActivityCollectCard held in an RpActivityCard variable. progress is
		/// optional, and every call on it is null-conditional.
		/// </summary>
		public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
		{
			RpActivityCard retVal = null;
			progress?.Reset(JCReportingStrings.TxtGeneratingReport);
			// The progress label is the template name when a template with a name is set, and
			// Title otherwise.
			progress?.IncrementValue(null, TemplateRef?.Name != null ? TemplateRef.Name.Value : this.Title);

			// Get Activity
			Activity activity = null;
			// Ids of zero or below never reach ActivityCreator.
			if (ActivityId > 0)
				activity = Singleton<ActivityCreator>.Instance.Create(ActivityId, this.Context);
			// Runs both when no id was given and when creation returned null.
			if(activity == null)
			{
				var coll = new ActivityCollection(this.Context);
				coll.SortDescriptor.Add(EventEntity.Activity, StandardAttributes.Id);
				// If the collection is empty, FirstOrDefault yields null and the card is built
				// from a null activity.
				coll.Load(0, 1);
				activity = coll.FirstOrDefault();
			}
			
			retVal = new RpActivityCollectCard(activity);

			return retVal;
		}

		/// <summary>
		/// Always reports a count of 0, whatever the data holds.
		/// </summary>
		public override long GetCount() => 0;

		public override string DataName => "Activity";

		public int ActivityId
		{
			get { return m_ActivityId; }
			set
			{
				// Assigning the current value returns early; any other value is simply stored,
				// with no further side effects.
				if (m_ActivityId == value) return;
				m_ActivityId = value;
			}
		}
	}
}
