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
  internal class DAData_JEContentieux_Schema_1_34 : DAData_JEContentieux_Schema_1_33
  {         
    public DAData_JEContentieux_Schema_1_34(OBVATO.Core.Storage.DbStorage storage)
      : this(new System.Version(1, 34), storage)
    {         
    }         
         
    /// <summary>
    /// Later versions call this constructor with their own version, which passes unchanged to 1.33
    /// and further up the chain.
    /// </summary>
    public DAData_JEContentieux_Schema_1_34(System.Version version, OBVATO.Core.Storage.DbStorage storage)
      : base( version,  storage)
    {         
    }

    protected override QueryBuilder BuildCreateQuery()
    {
      // The builder holds only the 1.34 data script, because the override does not call base.
      return this.Storage.CreateQueryBuilder() + Data_JE_SchemaRes_1_34.data ;
    }
       
    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux_Schema_1_34");
        return m_logger;
      }
    }

    #endregion

  }
}
