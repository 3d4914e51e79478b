using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Corporate;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
  internal class DACorporateSchema_1_25:DACorporateSchema_1_24
  {
    public DACorporateSchema_1_25(OBVATO.Core.Storage.DbStorage storage)
      : this(storage, new System.Version(1, 25))
    {
    }

    public DACorporateSchema_1_25(OBVATO.Core.Storage.DbStorage storage, System.Version version)
      : base(storage, version)
    {
      // This constructor body runs after the base constructors, so the table is registered after
      // the corpo_agent table from 1.23.
      RegisterTable(CorporateEntities.MinuteBookVolume, "business.minutebook_volume", new Action<StorageAttributesMapper>(BuildMinuteBookVolumeMapping));
    }

    protected override QueryBuilder BuildCreateQuery()
    {
      return this.Storage.CreateQueryBuilder() + CorporateSchemaRes_1_25.tables;
    }

    /// <summary>
    /// Maps Id, the tracking and lifetime columns, then the volume's own columns. The JaltetroDocId
    /// attribute is stored in a column named gdedoc_id, so the attribute name and the column name
    /// differ when writing SQL against this table.
    /// </summary>
    protected virtual void BuildMinuteBookVolumeMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, "id");
      AddTrackingMappings(mapper);
      AddLifetimeMappings(mapper);
      mapper.AddMapping(MinuteBookVolumeAttributes.MatterId, "matter_id");
      mapper.AddMapping(MinuteBookVolumeAttributes.JaltetroDocId, "gdedoc_id");
      mapper.AddMapping(MinuteBookVolumeAttributes.VolumeName, "volume_name");
      mapper.AddMapping(MinuteBookVolumeAttributes.NeedUpdate, "need_update");
    }




    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_25");
        return m_logger;
      }
    }

    #endregion
  }
}
