using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Corporate;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
  internal class DACorporateSchema_1_24 : DACorporateSchema_1_23
  {
    public DACorporateSchema_1_24(OBVATO.Core.Storage.DbStorage storage)
      : this(storage, new System.Version(1, 24))
    {
    }

    /// <summary>
    /// Passes the caller's version upward unchanged; the one-argument form supplies 1.24.
    /// </summary>
    public DACorporateSchema_1_24(OBVATO.Core.Storage.DbStorage storage, System.Version version)
      : base(storage, version)
    {

    }

    protected override QueryBuilder BuildCreateQuery()
    {
      return this.Storage.CreateQueryBuilder() + CorporateSchemaRes_1_24.tables;
    }


    protected override void BuildShareTransactionMappings(StorageAttributesMapper mapper)
    {
      // Without this base call the override would drop every share transaction mapping from
      // earlier versions and leave only detail.
      base.BuildShareTransactionMappings(mapper);
      mapper.AddMapping(ShareTransactionAttributes.Detail, "detail");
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
