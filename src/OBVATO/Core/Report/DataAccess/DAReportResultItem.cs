using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Report.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Report.DataAccess
{
	/// <summary>
	/// Data access of the items of a report result. An item's value (a row of the report) is kept as JSON
	/// text and read back as the JSON object of that row (a JToken).
	/// </summary>
	internal class DAReportResultItem : DataAccessBase
	{
		public DAReportResultItem(DbStorage storage)
			: base(ReportEntities.ReportResultItem, storage)
		{
		}

		public override object ToAttribute(Enum attribute, object value)
		{
			if (attribute.Equals(ReportResultItemAttributes.ItemValue))
			{
				string text = value as string;
				return string.IsNullOrEmpty(text) ? null : JToken.Parse(text);
			}

			return base.ToAttribute(attribute, value);
		}

		public override object FromAttribute(Enum attribute, object value)
		{
			if (attribute.Equals(ReportResultItemAttributes.ItemValue) && value != null && !(value is DBNull))
				return value is JToken ? ((JToken)value).ToString(Formatting.None) : JsonConvert.SerializeObject(value);

			return base.FromAttribute(attribute, value);
		}
	}
}
