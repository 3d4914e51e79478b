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
  internal class DAData_JEContentieux4_Schema_1_0 : DASchema
  {
    /// <summary>
    /// This private name is passed to DASchema and identifies this schema separately from the
    /// contentieux2 schemas.
    /// </summary>
    private static string c_name = @"business\data_je_contentieux4";

    public DAData_JEContentieux4_Schema_1_0(OBVATO.Core.Storage.DbStorage storage)
      : this( new System.Version(1,0), storage )
    {         
    }         
         
    /// <summary>
    /// The version comes first and the storage second; both go straight to DASchema together with
    /// the entity type and name.
    /// </summary>
    public DAData_JEContentieux4_Schema_1_0(System.Version version, OBVATO.Core.Storage.DbStorage storage)
      : base(typeof(BusinessEntity), c_name, version, storage)
    {         
    }


    protected override QueryBuilder BuildCreateQuery()
    {
      // The builder carries only the data script from the contentieux4 1.0 resource.
      return this.Storage.CreateQueryBuilder() + Data_JE_Contentieux4SchemaRes1_0.data ;
    }
       
    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAData_JEContentieux4_Schema_1_0");
        return m_logger;
      }
    }

    #endregion

  }
}
