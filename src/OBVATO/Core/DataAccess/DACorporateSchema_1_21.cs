/*
 * Defines schema version 1.21 for the corporate data. It inherits everything from 1.20, supplies
 * the 1.21 creation script, and adds one column to the OtherName mapping.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Corporate;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
  internal class DACorporateSchema_1_21: DACorporateSchema_1_20
  {
    /// <summary>
    /// Calls the two-argument constructor with 1.21. Subclasses call that constructor directly, so
    /// their own version number reaches the base instead.
    /// </summary>
    public DACorporateSchema_1_21(OBVATO.Core.Storage.DbStorage storage)
      : this(storage, new System.Version(1, 21))
    {
    }

    public DACorporateSchema_1_21(OBVATO.Core.Storage.DbStorage storage, System.Version version)
      : base(storage, version)
    {
    }

    protected override QueryBuilder BuildCreateQuery()
    {
      // Because base is not called, the builder holds only the 1.21 resource script.
      return this.Storage.CreateQueryBuilder() + CorporateSchemaRes_1_21.tables;
    }

    protected override void BuildOtherNameMappings(StorageAttributesMapper mapper)
    {
      // Base runs first so every OtherName mapping from earlier versions is kept. Without this
      // call the override would map only reference_number.
      base.BuildOtherNameMappings(mapper);
      mapper.AddMapping(OtherNameAttributes.ReferenceNumber, "reference_number");
    }

    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_20");
        return m_logger;
      }
    }

    #endregion
  }
}
