/*
 * Extends the 1.15 base schema with the base.event_hook_def table, mapping its id, tracking,
 * event-name and hook-definition columns, and builds the create script from the 1.16 table
 * resource.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Base;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
	internal class DABaseSchema_1_16 : DABaseSchema_1_15
	{
		private Logger m_Logger;

		public DABaseSchema_1_16(DbStorage storage)
			: this(storage, new Version(1, 16))
		{
		}

		public DABaseSchema_1_16(DbStorage storage, Version version)
			: base(storage, version)
		{
			// BuildEventHookDefMapping is passed as a delegate, and since it is virtual a later
			// schema class can override the columns it maps.
			RegisterTable(BaseEntity.EventHookDef, "base.event_hook_def", BuildEventHookDefMapping);
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			// Only the 1.16 tables resource goes into the create script here.
			return Storage.CreateQueryBuilder() + BaseSchemaRes_1_16.tables;
		}

		protected virtual void BuildEventHookDefMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(StandardAttributes.Id, "id");
			AddTrackingMappings(mapper);
			mapper.AddMapping(EventHookDefAttributes.EventName, "event_name");
			mapper.AddMapping(EventHookDefAttributes.HookDefinitions, "hook_definitions");
		}

		private Logger Log
		{
			get
			{
				// The logger is created on first access and reused after that.
				if (m_Logger == null)
				{
					m_Logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABaseSchema_1_16");
				}

				return m_Logger;
			}
		}
	}
}
