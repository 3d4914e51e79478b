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
  public class DAEventSchema_1_33 : DAEventSchema_1_32
  {
    public DAEventSchema_1_33(OBVATO.Core.Storage.DbStorage storage)
      : this( new System.Version(1, 33), storage )
    {   
    }   
         
    /// <summary>
    /// Passes the version and storage to 1.32. The one-argument form supplies Version(1,33).
    /// </summary>
    public DAEventSchema_1_33(System.Version version, OBVATO.Core.Storage.DbStorage storage)
      : base( version, storage )
    {   
    }      
           
    protected override QueryBuilder BuildCreateQuery()
    {
      // Only the 1.33 tables script is appended, because base is not called.
      return this.Storage.CreateQueryBuilder() + EventSchemaRes_1_33.tables ;
    }   
    
    protected override void BuildEventTemplateMapping(StorageAttributesMapper mapper)
    {
      // Base runs first so the event template mappings from earlier versions are kept before
      // ParentId is mapped to parent_id.
      base.BuildEventTemplateMapping(mapper);
      mapper.AddMapping(EventTemplateAttributes.ParentId, "parent_id");
    }     
       
    #region logs

    private OBVATO.Utilities.Logging.Logger m_logger;

    private OBVATO.Utilities.Logging.Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_33");
        return m_logger;
      }
    }

    #endregion
  }
}
