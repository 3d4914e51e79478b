using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Corporate;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
  internal class DACorporateSchema_1_22 : DACorporateSchema_1_21
  {
    public DACorporateSchema_1_22(OBVATO.Core.Storage.DbStorage storage)
      : this(storage, new System.Version(1, 22))
    {
    }

    /// <summary>
    /// For example, new DACorporateSchema_1_22(storage) passes Version(1,22) here. That value then
    /// travels unchanged through the 1.21 and 1.20 constructors.
    /// </summary>
    public DACorporateSchema_1_22(OBVATO.Core.Storage.DbStorage storage, System.Version version)
      : base(storage, version)
    {

    }

    protected override QueryBuilder BuildCreateQuery()
    {
      // Only the 1.22 script is appended, because base.BuildCreateQuery is not called.
      return this.Storage.CreateQueryBuilder() + CorporateSchemaRes_1_22.tables;
    }

    protected override void BuildOtherNameMappings(StorageAttributesMapper mapper)
    {
      // Base runs first so the 1.21 reference_number mapping and older mappings stay in place
      // before jurisdiction_id is added.
      base.BuildOtherNameMappings(mapper);
      mapper.AddMapping(OtherNameAttributes.JurisdictionId,"jurisdiction_id");
    }

    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_22");
        return m_logger;
      }
    }

    #endregion
  }
}
