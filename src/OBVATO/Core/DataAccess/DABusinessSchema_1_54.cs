/*
 * Moves the schema to 1.54 and adds a column telling whether an id number descriptor can have more
 * than one number, appended after the inherited descriptor columns.
 */
namespace OBVATO.Core.DataAccess
{
	using System;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Storage;
	using OBVATO.Utilities.Logging;
	using OBVATO.Core.DataAccess.Schema.Business;	
	
	internal class DABusinessSchema_1_54 : DABusinessSchema_1_53
	{
		private Logger m_logger = null;

		public DABusinessSchema_1_54(DbStorage storage) :
			this(new Version(1, 54), storage)
		{
		}

		public DABusinessSchema_1_54(Version version, DbStorage storage) :
			base(version, storage)
		{
		}

		/// <summary>
		/// The base version is not called, so the base's script is not part of the result; only
		/// this version's tables script is joined.
		/// </summary>
		protected override QueryBuilder BuildCreateQuery()
		{
			return this.Storage.CreateQueryBuilder() +
				BusinessSchemaRes_1_54.tables;
		}

		protected override void BuildIdNumberDescriptorMapping(StorageAttributesMapper mapper)
		{
			base.BuildIdNumberDescriptorMapping(mapper);
			mapper.AddMapping(IdNumberDescriptorAttributes.CanHaveMultipleNumber, "can_have_multiple_number");
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_54");
				}
				return m_logger;
			}
		}

	}
}
