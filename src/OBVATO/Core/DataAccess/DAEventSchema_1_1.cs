/*
 * Defines step 1.1 of the event schema. It contributes the 1.1 table resource to the creation
 * query and adds an event code column to the event template mapping from step 1.0.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.DataObjects;
using OBVATO.Core.HistoryManagement;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
   public class DAEventSchema_1_1: DAEventSchema_1_0
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion 


      #region Constructor
      /// <summary>
      /// Forwards with version 1.1 to the versioned constructor.
      /// </summary>
      public DAEventSchema_1_1(DbStorage storage)
         : this (new Version(1,1), storage)
      {}
      public DAEventSchema_1_1(Version version, DbStorage storage)
         : base (version, storage)
      {
      }
      #endregion




      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         return Storage.CreateQueryBuilder() + EventSchemaRes_1_1.tables;
      }
      #endregion

      #region Build data mappings

      /// <summary>
      /// The base call keeps every column mapped by step 1.0, and event_code is appended after
      /// them. Step 1.2 leaves this method as it is.
      /// </summary>
      protected override void BuildEventTemplateMapping(StorageAttributesMapper mapper)
      {
         base.BuildEventTemplateMapping(mapper);
         mapper.AddMapping(EventTemplateAttributes.EventCode,"event_code");
      }
      #endregion


      private Logger Log
      {
         get 
         {
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_1");

            return m_logger;
         }
      }



   }
}
