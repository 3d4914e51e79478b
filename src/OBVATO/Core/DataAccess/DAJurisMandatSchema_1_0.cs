/*
 * Declares the root of the juris mandat schema chain at version 1.0, deriving from DASchema with
 * JurisMandatEntity and the name juris_mandat. Its constructor registers the attribution log table
 * with BuildAttributionLogMapping, and its create query appends JurisMandatSchemaRes_1_0.tables.
 */
using System;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.JurisMandat;

namespace OBVATO.Core.DataAccess
{
	
	public class DAJurisMandatSchema_1_0 : DASchema
	{
		private Logger m_logger;

		public DAJurisMandatSchema_1_0(DbStorage storage)
			: this(storage, new Version(1, 0))
		{
		}

		/// <summary>
		/// This constructor takes storage before version, the reverse of the other schema chains
		/// here. Because the mapping is passed as a virtual method group, the 1.1 override is the
		/// one bound when a 1.1 object is built.
		/// </summary>
		public DAJurisMandatSchema_1_0(DbStorage storage, Version version)
			: base(typeof(JurisMandatEntity), c_name, version, storage)
		{
			RegisterTable(JurisMandatEntity.AttributionLog, "juris_mandat.attribution_log", BuildAttributionLogMapping);
		}

		protected override QueryBuilder BuildCreateQuery()
		{
			return Storage.CreateQueryBuilder() + JurisMandatSchemaRes_1_0.tables;
		}

		protected virtual void BuildAttributionLogMapping(StorageAttributesMapper mapper)
		{
			mapper.AddMapping(StandardAttributes.Id, "id");

			AddTrackingMappings(mapper);

			mapper.AddMapping(AttributionLogAttributes.MatterId, "matter_id");
			mapper.AddMapping(AttributionLogAttributes.ActorId, "actor_id");
			mapper.AddMapping(AttributionLogAttributes.AssignedOn, "assigned_on");
			mapper.AddMapping(AttributionLogAttributes.AcceptedRefusedOn, "accepted_refused_on");
			mapper.AddMapping(AttributionLogAttributes.HasAccepted, "has_accepted");
		}

		private Logger Log
		{
			get
			{
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJurisMandatSchema_1_0");
				}
				return m_logger;
			}
		}
		
		private static string c_name = "juris_mandat";
	}
}
