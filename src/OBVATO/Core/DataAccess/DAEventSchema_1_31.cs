using System;
using OBVATO.Utilities.DB;
using Npgsql;
using Npgsql.Schema;
using System.Xml.Serialization;
using OBVATO.Utilities;
using OBVATO.Core.Storage;
using OBVATO.Core.Events;
using OBVATO.Utilities.Trace;
using OBVATO.Core.BL;
using OBVATO.Core.BL.Objects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BL.Queries;
using OBVATO.Core.BL.Filters;
using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
  public class DAEventSchema_1_31 : DAEventSchema_1_30
  {
    public DAEventSchema_1_31(OBVATO.Core.Storage.DbStorage storage)
      : this( new System.Version(1, 31), storage )
    {   
    }   
         
    /// <summary>
    /// Passes the version and storage to 1.30. The one-argument form supplies Version(1,31).
    /// </summary>
    public DAEventSchema_1_31(System.Version version, OBVATO.Core.Storage.DbStorage storage)
      : base( version, storage )
    {   
    }      
           
    protected override QueryBuilder BuildCreateQuery()
    {
      // Only the 1.31 tables script is appended; scripts from 1.30 and earlier are not, because
      // base is not called.
      return this.Storage.CreateQueryBuilder() + EventSchemaRes_1_31.tables ;
    }
          
    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_31");
        return m_logger;
      }
    }

    #endregion
  }
}
