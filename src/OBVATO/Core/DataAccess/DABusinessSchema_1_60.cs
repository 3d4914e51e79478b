/*
 * Version 1.60 adds is_url and url to the guide mapping that 1.47 registers, and returns the 1.60
 * create script.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;

	internal class DABusinessSchema_1_60 : DABusinessSchema_1_59
	{
		private Logger m_logger = null;

		public DABusinessSchema_1_60(DbStorage storage) :
			this(new Version(1, 60), storage)
		{
		}

		public DABusinessSchema_1_60(Version version, DbStorage storage) :
			base(version, storage)
		{
		}

		protected override void BuildGuideMapping(StorageAttributesMapper mapper)
		{
			// Because 1.47 registers the guide table with a virtually bound delegate, this
			// override runs on 1.60 and later instances, after base maps the id, tracking, object
			// and active columns.
			base.BuildGuideMapping(mapper);
			mapper.AddMapping(GuideAttributes.IsUrl, "is_url");
			mapper.AddMapping(GuideAttributes.Url, "url");
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() +
				BusinessSchemaRes_1_60.tables;
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_60");
				}
				return m_logger;
			}
		}

	}

}
