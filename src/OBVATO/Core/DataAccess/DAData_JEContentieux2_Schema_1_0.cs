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
  internal class DAData_JEContentieux2_Schema_1_0 : DASchema
  {
    /// <summary>
    /// The field is private, so each contentieux2 version class declares its own copy with the same
    /// value.
    /// </summary>
    private static string c_name = @"business\data_je_contentieux2";

    public DAData_JEContentieux2_Schema_1_0(OBVATO.Core.Storage.DbStorage storage)
      : this( new System.Version(1,0), storage )
    {         
    }         
         
    /// <summary>
    /// Calls DASchema directly with the entity type, the name and the given version.
    /// </summary>
    public DAData_JEContentieux2_Schema_1_0(System.Version version, OBVATO.Core.Storage.DbStorage storage)
      : base(typeof(BusinessEntity), c_name, version, storage)
    {         
    }


    protected override QueryBuilder BuildCreateQuery()
    {
      // Returns a new, empty builder from the storage; this version appends no script.
      return this.Storage.CreateQueryBuilder() ;
    }
       
    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux2_Schema_1_0");
        return m_logger;
      }
    }

    #endregion

  }
}
