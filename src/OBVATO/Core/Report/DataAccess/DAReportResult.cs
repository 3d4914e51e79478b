using System;
using Newtonsoft.Json;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Report.DataObjects;
using OBVATO.Core.Report.Metadata;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Report.DataAccess
{
	/// <summary>
	/// Data access of the report results. The sections are kept as JSON text in their column and read back
	/// into a ReportResultSections.
	/// </summary>
	internal class DAReportResult : DataAccessBase
	{
		public DAReportResult(DbStorage storage)
			: base(ReportEntities.ReportResult, storage)
		{
		}

		public override object ToAttribute(Enum attribute, object value)
		{
			if (attribute.Equals(ReportResultAttributes.Sections))
			{
				string text = value as string;
				return string.IsNullOrEmpty(text) ? null : JsonConvert.DeserializeObject<ReportResultSections>(text);
			}

			return base.ToAttribute(attribute, value);
		}

		public override object FromAttribute(Enum attribute, object value)
		{
			if (attribute.Equals(ReportResultAttributes.Sections) && value is ReportResultSections)
				return JsonConvert.SerializeObject(value);

			return base.FromAttribute(attribute, value);
		}
	}
}
