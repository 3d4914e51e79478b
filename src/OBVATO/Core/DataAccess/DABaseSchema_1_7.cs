/*
 * Describes version 1.7 of the base schema. It keeps every table mapping inherited from 1.6 and
 * only swaps the create script for the 1.7 table resource.
 */
using OBVATO.Core.DataAccess.Schema.Base;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	class DABaseSchema_1_7 : DABaseSchema_1_6
	{
		private Logger m_logger = null;

		/// <summary>
		/// Passing 1.7 through the two-argument constructor lets a later schema class reuse the
		/// chain with its own version.
		/// </summary>
		public DABaseSchema_1_7(DbStorage storage) :
			this(storage, new Version(1, 7))
		{ }

		public DABaseSchema_1_7(DbStorage storage, Version version) :
			base(storage, version)
		{ }

		protected override QueryBuilder BuildCreateQuery()
		{
			return Storage.CreateQueryBuilder() + BaseSchemaRes_1_7.tables;
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABaseSchema_1_7");
				}
				return m_logger;
			}
		}
	}
}
