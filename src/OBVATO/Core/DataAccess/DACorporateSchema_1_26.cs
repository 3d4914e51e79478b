using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Corporate;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
  internal class DACorporateSchema_1_26 : DACorporateSchema_1_25
  {
    public DACorporateSchema_1_26(OBVATO.Core.Storage.DbStorage storage)
      : this(storage, new System.Version(1, 26))
    {
    }

    /// <summary>
    /// Takes storage first and version second, like the other corporate versions, and passes both
    /// to 1.25.
    /// </summary>
    public DACorporateSchema_1_26(OBVATO.Core.Storage.DbStorage storage, System.Version version)
      : base(storage, version)
    {
    }

    protected override QueryBuilder BuildCreateQuery()
    {
      return this.Storage.CreateQueryBuilder() + CorporateSchemaRes_1_26.tables;
    }

    protected override void BuildCorporationInfoMappings(StorageAttributesMapper mapper)
    {
      // Base runs first so the existing corporation info mappings remain. The three director count
      // attributes then map to the abbreviated columns min_dir_num, max_dir_num and fixed_dir_num.
      base.BuildCorporationInfoMappings(mapper);
      mapper.AddMapping(CorporationInfoAttributes.MinDirectorNumber, "min_dir_num");
      mapper.AddMapping(CorporationInfoAttributes.MaxDirectorNumber, "max_dir_num");
      mapper.AddMapping(CorporationInfoAttributes.FixedDirectorNumber, "fixed_dir_num");
      mapper.AddMapping(CorporationInfoAttributes.JudicialDistrictId, "judicial_district_id");
    }




    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_26");
        return m_logger;
      }
    }

    #endregion

  }
}
