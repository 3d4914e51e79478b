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
  internal class DAData_JEContentieux2_Schema_1_1 : DASchema
  {
    /// <summary>
    /// This private copy of the name is needed because no contentieux2 base class supplies one.
    /// </summary>
    private static string c_name = @"business\data_je_contentieux2";

    public DAData_JEContentieux2_Schema_1_1(OBVATO.Core.Storage.DbStorage storage)
      : this( new System.Version(1,1), storage )
    {         
    }         
         
    /// <summary>
    /// With no 1.0 base class, this constructor calls DASchema directly with BusinessEntity, the
    /// shared name and the given version.
    /// </summary>
    public DAData_JEContentieux2_Schema_1_1(System.Version version, OBVATO.Core.Storage.DbStorage storage)
      : base(typeof(BusinessEntity), c_name, version, storage)
    {         
    }


    protected override QueryBuilder BuildCreateQuery()
    {
      // Only the data2_1 script from the 1.1 resource is included.
      return this.Storage.CreateQueryBuilder() + Data_JE_Contentieux2SchemaRes1_1.data2_1;
    }
       
    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux2_Schema_1_1");
        return m_logger;
      }
    }

    #endregion

  }
}
