/*
 * Version 1.62 widens the fee mapping: a fee gains an operation, an object id and object class id,
 * a rank, a level and a matter type. No tables are registered, and BuildCreateQuery returns the
 * 1.62 script.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;

	internal class DABusinessSchema_1_62 : DABusinessSchema_1_61
	{
		private Logger m_logger = null;

		public DABusinessSchema_1_62(DbStorage storage) :
			this(new Version(1, 62), storage)
		{
		}

		public DABusinessSchema_1_62(Version version, DbStorage storage) :
			base(version, storage)
		{
		}

		protected override void BuildFeeMapping(StorageAttributesMapper mapper)
		{
			base.BuildFeeMapping(mapper);
			mapper.AddMapping(FeeAttributes.Operation, "operation");
			mapper.AddMapping(FeeAttributes.ObjectId, "object_id");
			mapper.AddMapping(FeeAttributes.ObjectClassId, "object_class_id");
			// Rank comes from the shared rank attributes rather than a fee attribute and is stored
			// in a rank column.
			mapper.AddMapping(RankAttributes.Rank, "rank");
			mapper.AddMapping(FeeAttributes.LevelId, "level_id");
			mapper.AddMapping(FeeAttributes.MatterTypeId, "matter_type_id");
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() +
				BusinessSchemaRes_1_62.tables;
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_62");
				}
				return m_logger;
			}
		}

	}

}
