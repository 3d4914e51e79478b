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
  public class DADashboardSchema_1_1 : DADashboardSchema_1_0
  {
    /// <summary>
    /// This field has the same value as the 1.0 field and hides it. The name passed to DASchema
    /// still comes from DADashboardSchema_1_0.c_name, because the 1.0 constructor reads its own
    /// field.
    /// </summary>
    public static string c_name = @"business\dashboard";

    public DADashboardSchema_1_1(OBVATO.Core.Storage.DbStorage storage)
      : this(storage, new System.Version(1, 1))
    {       
    }
         

    /// <summary>
    /// Passes the version up to the 1.0 constructor, which supplies the entity type and name.
    /// </summary>
    public DADashboardSchema_1_1(OBVATO.Core.Storage.DbStorage storage, System.Version version)
      : base(storage, version)
    {
    }
    

      protected override QueryBuilder BuildCreateQuery()
      {        
        // Uses the script of the same name from the 1.1 resource. The 1.0 script is not added,
        // because base is not called.
        return this.Storage.CreateQueryBuilder() + DashboardSchemaRes_1_1.CreationTuilesDashboardSystems;
      }
       
    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DADashboardSchema_1_1");
        return m_logger;
      }
    }

    #endregion

  }

  
}
