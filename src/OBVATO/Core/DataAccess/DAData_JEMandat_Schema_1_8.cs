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
  internal class DAData_JEMandat_Schema_1_8 : DAData_JEMandat_Schema_1_7
  {
    /// <summary>
    /// Supplies Version(1,8) first and the storage second, in the order the two-argument
    /// constructor expects.
    /// </summary>
    public DAData_JEMandat_Schema_1_8(OBVATO.Core.Storage.DbStorage storage)
      : this(new System.Version(1, 8), storage)
    {         
    }         
         
    public DAData_JEMandat_Schema_1_8(System.Version version, OBVATO.Core.Storage.DbStorage storage)
      : base( version, storage)
    {         
    }
    
      protected override QueryBuilder BuildCreateQuery()
      {
        // Returns an empty builder. No script is added at 1.8, and the 1.7 script is not carried
        // over, because base is not called.
        return this.Storage.CreateQueryBuilder();
      }
       
    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEMandat_Schema_1_8");
        return m_logger;
      }
    }

    #endregion

  }
}
