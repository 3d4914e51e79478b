using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Corporate;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
  internal class DACorporateSchema_1_23 : DACorporateSchema_1_22
  {
    public DACorporateSchema_1_23(OBVATO.Core.Storage.DbStorage storage)
      : this(storage, new System.Version(1, 23))
    {
    }

    public DACorporateSchema_1_23(OBVATO.Core.Storage.DbStorage storage, System.Version version)
      : base(storage, version)
    {
      // The registration sits in the two-argument constructor, which every later version chains
      // through, so each of them also carries this table. The delegate is bound to this instance's
      // virtual BuildCorpoAgent, so a derived override is the one that runs.
      RegisterTable(CorporateEntities.CorpoAgent, "business.corpo_agent", new Action<StorageAttributesMapper>(BuildCorpoAgent));
    }

    protected override QueryBuilder BuildCreateQuery()
    {
      return this.Storage.CreateQueryBuilder() + CorporateSchemaRes_1_23.tables;
    }

    /// <summary>
    /// Maps Id, then the shared lifetime and tracking columns, then five foreign key columns for
    /// the agent. An override should call base to keep these mappings.
    /// </summary>
    protected virtual void BuildCorpoAgent(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, "id");
      AddLifetimeMappings(mapper);
      AddTrackingMappings(mapper);
      mapper.AddMapping(CorpoAgentAttributes.CorporationId, "corporation_id");
      mapper.AddMapping(CorpoAgentAttributes.ActorId, "actor_id");
      mapper.AddMapping(CorpoAgentAttributes.JurisdictionId, "jurisdiction_id");
      mapper.AddMapping(CorpoAgentAttributes.ResponsibleId, "responsible_id");
      mapper.AddMapping(CorpoAgentAttributes.FunctionId, "function_id");
    }

    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_23");
        return m_logger;
      }
    }

    #endregion
  }
}
