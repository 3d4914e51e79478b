/*
 * Builds the version 1.0 report schema. The constructor registers each entity with its table and a
 * method that maps entity attributes to columns, and BuildCreateQuery supplies the creation SQL
 * from a resource script. Both mapping methods map ID to id and add the shared tracking columns
 * before their own columns. The first constructor fixes the version at 1.0; the second lets a
 * subclass pass another version while reusing these mappings.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Report.DataAccess.Schema;
using OBVATO.Core.Report.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.Report.DataAccess
{
	/// <summary>
	/// Data access to the "report" schema of a report database (ReportDb): the results of the reports that
	/// were run (report.result) and their items, section by section (report.result_item).
	/// </summary>
	public class DAReportSchema_1_0 : DASchema
	{
		private const string c_name = "report";

		public DAReportSchema_1_0(DbStorage storage) : this(new Version(1, 0), storage)
		{
		}

		public DAReportSchema_1_0(Version version, DbStorage storage)
			: base(typeof(ReportEntities), c_name, version, storage)
		{
			// Each registration pairs the entity enum value with the table name and the callback
			// that builds its column mapping; the callback is only passed here, not called.
			RegisterTable(ReportEntities.ReportResult, "report.result", BuildReportResultMapping);
			RegisterTable(ReportEntities.ReportResultItem, "report.result_item", BuildReportResultItemMapping);
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			// The tables script from ReportSchemaRes_1_0 is added to a fresh query builder from
			// the storage, so the tables it creates must carry the names registered in the
			// constructor.
			return Storage.CreateQueryBuilder()
				+ ReportSchemaRes_1_0.tables;
		}

		protected virtual void BuildReportResultMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(StandardAttributes.ID, "id");
			AddTrackingMappings(mapper);
			mapper.AddMapping(ReportResultAttributes.OrderNumber, "order_number");
			mapper.AddMapping(ReportResultAttributes.ReportTemplateId, "report_template_id");
			mapper.AddMapping(ReportResultAttributes.ReportTemplateLinkId, "report_template_link_id");
			mapper.AddMapping(ReportResultAttributes.StartedOn, "started_on");
			mapper.AddMapping(ReportResultAttributes.CompletedOn, "completed_on");
			mapper.AddMapping(ReportResultAttributes.Sections, "sections");
		}

		protected virtual void BuildReportResultItemMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(StandardAttributes.ID, "id");
			AddTrackingMappings(mapper);
			mapper.AddMapping(ReportResultItemAttributes.ResultId, "result_id");
			mapper.AddMapping(ReportResultItemAttributes.SectionName, "section_name");
			mapper.AddMapping(ReportResultItemAttributes.ItemId, "item_id");
			mapper.AddMapping(ReportResultItemAttributes.ItemValue, "item_value");
		}

		private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.Report.DataAccess.DAReportSchema_1_0")); } }

		private Logger m_logger;
	}
}
