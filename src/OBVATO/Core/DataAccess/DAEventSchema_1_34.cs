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
  public class DAEventSchema_1_34 : DAEventSchema_1_33
  {
    public DAEventSchema_1_34(OBVATO.Core.Storage.DbStorage storage)
      : this( new System.Version(1, 34), storage )
    {   
    }   
         
    /// <summary>
    /// Passes the version and storage to 1.33. The one-argument form supplies Version(1,34).
    /// </summary>
    public DAEventSchema_1_34(System.Version version, OBVATO.Core.Storage.DbStorage storage)
      : base( version, storage )
    {   
    }      
           
    protected override QueryBuilder BuildCreateQuery()
    {
      // The builder carries only the 1.34 tables script, because base is not called.
      return this.Storage.CreateQueryBuilder()  + EventSchemaRes_1_34.tables ;
    }   
    
    protected override void BuildActivityChronoMapping(StorageAttributesMapper mapper)
    {
      // Base runs first so existing chrono mappings are kept before activity_id is added.
      base.BuildActivityChronoMapping(mapper);
      mapper.AddMapping(ActivityChronoAttributes.ActivityId, "activity_id");
    }

    protected override void BuildEventTemplateMapping(StorageAttributesMapper mapper)
    {
      base.BuildEventTemplateMapping(mapper);
      mapper.AddMapping(EventTemplateAttributes.ParentId, "parent_id");
    }     

    protected override void BuildActivityDefinitionMapping(StorageAttributesMapper mapper)
    {
      // Base runs first. IsExpense then maps to is_expense, and ExpenseGLAccountId maps to
      // expense_gl_account_id.
      base.BuildActivityDefinitionMapping(mapper);
      mapper.AddMapping(ActivityDefinitionAttributes.IsExpense, "is_expense");
      mapper.AddMapping(ActivityDefinitionAttributes.ExpenseGLAccountId, "expense_gl_account_id");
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
