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
  internal class DAData_JEContentieux2_Schema_1_2 : DASchema
  {
    private static string c_name = @"business\data_je_contentieux2";

    /// <summary>
    /// The chained call puts the version first, as the other data schemas do; new instance with
    /// storage gives Version(1,2).
    /// </summary>
    public DAData_JEContentieux2_Schema_1_2(OBVATO.Core.Storage.DbStorage storage)
      : this( new System.Version(1,2), storage )
    {         
    }         
         
    public DAData_JEContentieux2_Schema_1_2(System.Version version, OBVATO.Core.Storage.DbStorage storage)
      : base(typeof(BusinessEntity), c_name, version, storage)
    {         
    }

    protected override QueryBuilder BuildCreateQuery()
    {
      // Returns an empty builder. This version appends no script, and nothing comes from 1.0 or
      // 1.1, because those classes are not its base.
      return this.Storage.CreateQueryBuilder();
    }
       
    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux2_Schema_1_2");
        return m_logger;
      }
    }

    #endregion

  }
}
