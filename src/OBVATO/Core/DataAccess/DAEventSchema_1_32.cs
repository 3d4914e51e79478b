using System;
using OBVATO.Utilities.DB;
using Npgsql;
using Npgsql.Schema;
using System.Xml.Serialization;
using OBVATO.Utilities;
using OBVATO.Core.Storage;
using OBVATO.Core.Events;
using OBVATO.Utilities.Trace;
using OBVATO.Core.BL;
using OBVATO.Core.BL.Objects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BL.Queries;
using OBVATO.Core.BL.Filters;
using OBVATO.Core.DataAccess.Schema.Data.JE;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
  public class DAEventSchema_1_32 : DAEventSchema_1_31
  {
    public DAEventSchema_1_32(OBVATO.Core.Storage.DbStorage storage)
      : this( new System.Version(1, 32), storage )
    {   
    }   
         
    /// <summary>
    /// Passes the version and storage to 1.31. The one-argument form supplies Version(1,32).
    /// </summary>
    public DAEventSchema_1_32(System.Version version, OBVATO.Core.Storage.DbStorage storage)
      : base( version, storage )
    {   
    }      
           
    protected override QueryBuilder BuildCreateQuery()
    {
      // The builder holds only the 1.32 tables script, because base is not called.
      return this.Storage.CreateQueryBuilder() + EventSchemaRes_1_32.tables ;
    }   
    
    protected override void BuildActivityMapping(StorageAttributesMapper mapper)
    {
      // This resolves to the 1.30 override, so amount_beforeinvoice and older activity mappings
      // are added before pricing_mode_system_id.
      base.BuildActivityMapping(mapper);
      mapper.AddMapping(ActivityAttributes.PricingModeSystemId, "pricing_mode_system_id");
    }     
       
    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_32");
        return m_logger;
      }
    }

    #endregion
  }
}
