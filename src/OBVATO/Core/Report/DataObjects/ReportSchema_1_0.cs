using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Report.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Report.DataObjects
{
	/// <summary>
	/// Version 1.0 of the "report" schema of a report database (ReportDb). Its tables and script come from
	/// DAReportSchema_1_0.
	/// </summary>
	public sealed class ReportSchema_1_0 : Schema
	{
		public const string c_name = "report";

		public ReportSchema_1_0()
			: base(c_name)
		{
		}

		internal override DASchema GetDataAccessInstance(DbStorage storage)
		{
			return new DAReportSchema_1_0(storage);
		}
	}
}
