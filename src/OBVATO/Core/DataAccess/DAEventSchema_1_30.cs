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
  public class DAEventSchema_1_30 : DAEventSchema_1_29
  {
    public DAEventSchema_1_30(OBVATO.Core.Storage.DbStorage storage)
      : this( new System.Version(1, 30), storage )
    {   
    }   
         
    /// <summary>
    /// Later event versions call this constructor with their own version. For example, 1.31 passes
    /// Version(1,31) through here to 1.29.
    /// </summary>
    public DAEventSchema_1_30(System.Version version, OBVATO.Core.Storage.DbStorage storage)
      : base( version, storage )
    {   
    }      
           
    protected override QueryBuilder BuildCreateQuery()
    {
      // Only the 1.30 tables script is included, because base is not called.
      return this.Storage.CreateQueryBuilder() + EventSchemaRes_1_30.tables ;
    }   
    
    protected override void BuildActivityMapping(StorageAttributesMapper mapper)
    {
      // Base runs first so every activity mapping from 1.29 and earlier remains. Without this call
      // the activity entity would map only amount_beforeinvoice.
      base.BuildActivityMapping(mapper);
      mapper.AddMapping(ActivityAttributes.AmountBeforeInvoice, "amount_beforeinvoice");
    }     
       
    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_30");
        return m_logger;
      }
    }

    #endregion
  }
}
