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
  internal class DAData_JEAvocat_Schema_1_10 : DAData_JEAvocat_Schema_1_9
  {         
    /// <summary>
    /// Unlike the corporate schemas, these constructors take the version first and the storage
    /// second. Version(1,10) is passed up through the 1.9 chain.
    /// </summary>
    public DAData_JEAvocat_Schema_1_10(OBVATO.Core.Storage.DbStorage storage)
      : this(new System.Version(1, 10), storage )
    {         
    }         
         
    public DAData_JEAvocat_Schema_1_10(System.Version version, OBVATO.Core.Storage.DbStorage storage)
      : base( version, storage )
    {         
    }
   
    protected override QueryBuilder BuildCreateQuery()
    {
      // The builder holds only the 1.10 data script; scripts from earlier versions are not
      // appended here, because base is not called.
      return this.Storage.CreateQueryBuilder() + Data_JEAvocat_SchemaRes_1_10.data ;
    }
       
    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEAvocat_Schema_1_10");
        return m_logger;
      }
    }

    #endregion

  }
}
