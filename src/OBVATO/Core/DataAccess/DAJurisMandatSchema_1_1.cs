/*
 * Declares juris mandat schema version 1.1 on top of 1.0. It appends
 * JurisMandatSchemaRes_1_1.tables to its create query and adds one attribution log column.
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.JurisMandat;

namespace OBVATO.Core.DataAccess
{
	
	public class DAJurisMandatSchema_1_1 : DAJurisMandatSchema_1_0
	{
		private Logger m_logger;

		public DAJurisMandatSchema_1_1(DbStorage storage)
			: this(storage, new Version(1, 1))
		{
		}

		public DAJurisMandatSchema_1_1(DbStorage storage, Version version)
			: base(storage, version)
		{
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return Storage.CreateQueryBuilder() + JurisMandatSchemaRes_1_1.tables;
		}
		
		/// <summary>
		/// The 1.0 constructor registers the table with this virtual method, so this override is
		/// what runs. The base call keeps id, the tracking columns and the five log columns before
		/// classification_item_text_ids is added.
		/// </summary>
		protected override void BuildAttributionLogMapping(StorageAttributesMapper mapper)
		{
			base.BuildAttributionLogMapping(mapper);

			mapper.AddMapping(AttributionLogAttributes.ClassificationItemTextIds, "classification_item_text_ids");
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJurisMandatSchema_1_1");
				}
				return m_logger;
			}
		}
		
	}
}
