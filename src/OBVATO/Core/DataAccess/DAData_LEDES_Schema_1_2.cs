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
using OBVATO.Core.DataAccess.Schema.Data.LEDES;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{ 
  internal class DAData_LEDES_Schema_1_2 : DAData_LEDES_Schema_1_1
  {
    public DAData_LEDES_Schema_1_2(OBVATO.Core.Storage.DbStorage storage)
      : this(new System.Version(1, 2), storage)
    {         
    }         
         
    /// <summary>
    /// The version comes first and the storage second; both pass unchanged to the 1.1 constructor.
    /// </summary>
    public DAData_LEDES_Schema_1_2(System.Version version, OBVATO.Core.Storage.DbStorage storage)
      : base( version, storage)
    {         
    }
   
    protected override QueryBuilder BuildCreateQuery()
    {
      // The builder carries only the 1.2 data script, because the 1.1 script is not appended when
      // base is not called.
      return this.Storage.CreateQueryBuilder() 
        + Data_LEDES_SchemaRes_1_2.data ;
    }
       
    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_LEDES_Schema_1_2");
        return m_logger;
      }
    }

    #endregion

  }
}
