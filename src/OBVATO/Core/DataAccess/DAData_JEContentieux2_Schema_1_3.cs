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
  internal class DAData_JEContentieux2_Schema_1_3 : DASchema
  {
    private static string c_name = @"business\data_je_contentieux2";

    /// <summary>
    /// The one-argument form supplies Version(1,3) and places it before the storage, as the
    /// two-argument signature expects.
    /// </summary>
    public DAData_JEContentieux2_Schema_1_3(OBVATO.Core.Storage.DbStorage storage)
      : this( new System.Version(1,3), storage )
    {         
    }         
         
    public DAData_JEContentieux2_Schema_1_3(System.Version version, OBVATO.Core.Storage.DbStorage storage)
      : base(typeof(BusinessEntity), c_name, version, storage)
    {         
    }

    protected override QueryBuilder BuildCreateQuery()
    {
      // Returns an empty builder. No script is appended at 1.3, and no earlier contentieux2 script
      // is inherited, because the classes are unrelated.
      return this.Storage.CreateQueryBuilder();
    }
       
    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux2_Schema_1_3");
        return m_logger;
      }
    }

    #endregion

  }
}
