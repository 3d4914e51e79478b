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
  internal class DAData_JEContentieux_Schema_1_33 : DAData_JEContentieux_Schema_1_32
  {         
    /// <summary>
    /// Supplies Version(1,33) first and the storage second, then the two-argument constructor
    /// passes both to 1.32.
    /// </summary>
    public DAData_JEContentieux_Schema_1_33(OBVATO.Core.Storage.DbStorage storage)
      : this( new System.Version(1, 33), storage )
    {         
    }         
         
    public DAData_JEContentieux_Schema_1_33(System.Version version, OBVATO.Core.Storage.DbStorage storage)
      : base( version,  storage)
    {         
    }


    protected override QueryBuilder BuildCreateQuery()
    {
      // Because base is not called, only the 1.33 data script is in the builder, not the scripts
      // of 1.32 or earlier versions.
      return this.Storage.CreateQueryBuilder() + Data_JE_SchemaRes_1_33.data;
    }
       
    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_32");
        return m_logger;
      }
    }

    #endregion

  }
}
