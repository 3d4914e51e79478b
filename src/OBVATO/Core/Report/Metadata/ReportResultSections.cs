using System.Collections.Generic;

namespace OBVATO.Core.Report.Metadata
{
	/// <summary>
	/// The sections of a report result, in the order the report wrote them. The whole list is kept as one
	/// attribute of the result (as JSON text in its row).
	/// </summary>
	public class ReportResultSections : List<ReportResultSection>
	{
		public ReportResultSections()
		{
		}

		public ReportResultSections(IEnumerable<ReportResultSection> sections) : base(sections)
		{
		}
	}
}
