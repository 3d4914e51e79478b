using System;
using System.Xml.Serialization;
using OBVATO.Core.BL.Objects;
using OBVATO.Core.BL.Queries;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Events;
using OBVATO.Utilities;
using OBVATO.Core.BL;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.DataAccess.Schema.Dashboard;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
  public class DADashboardSchema_1_0 : DASchema
  {
    /// <summary>
    /// This value is handed to the DASchema constructor as the schema name. Later dashboard
    /// versions reach it through this class's constructor.
    /// </summary>
    public static string c_name = @"business\dashboard";

    public DADashboardSchema_1_0(OBVATO.Core.Storage.DbStorage storage)
      : this(storage, new System.Version(1, 0))
    {
    }

    /// <summary>
    /// Subclasses pass their own version here; the one-argument form supplies 1.0.
    /// </summary>
    public DADashboardSchema_1_0(OBVATO.Core.Storage.DbStorage storage, System.Version version)
      : base(typeof(DashboardEntity), c_name, version, storage)
    {

    }

    protected override QueryBuilder BuildCreateQuery()
    {
      // Appends the CreationTuilesDashboardSystems script from the 1.0 resource to a new builder
      // obtained from the storage.
      return this.Storage.CreateQueryBuilder() + DashboardSchemaRes_1_0.CreationTuilesDashboardSystems;
    }

    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DADashboardSchema_1_0");
        return m_logger;
      }
    }

    #endregion

  }
}
