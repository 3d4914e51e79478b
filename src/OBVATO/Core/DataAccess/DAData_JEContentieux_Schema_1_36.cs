using System;
using System.Xml.Serialization;
using OBVATO.Core.BL.Objects;
using OBVATO.Core.BL.Queries;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Events;
using OBVATO.Utilities;
using OBVATO.Core.BL;
using OBVATO.Core.BL.Filters;
using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{ 
  internal class DAData_JEContentieux_Schema_1_36 : DAData_JEContentieux_Schema_1_35
  {         
    public DAData_JEContentieux_Schema_1_36(OBVATO.Core.Storage.DbStorage storage)
      : this(new System.Version(1, 36), storage)
    {         
    }         
         
    /// <summary>
    /// Passes the version and storage to 1.35. The one-argument form supplies Version(1,36).
    /// </summary>
    public DAData_JEContentieux_Schema_1_36(System.Version version, OBVATO.Core.Storage.DbStorage storage)
      : base( version,  storage)
    {         
    }
   
    protected override QueryBuilder BuildCreateQuery()
    {
      // Returns an empty builder. This version appends no script, and the 1.35 script is not
      // carried over, because base is not called.
      return this.Storage.CreateQueryBuilder() ;
    }
       
    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_36");
        return m_logger;
      }
    }

    #endregion

  }
}
