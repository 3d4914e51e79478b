/*
 * Defines step 1.2 of the event schema. It contributes the 1.2 table resource to the creation
 * query and adds a license column to the timetable template mapping inherited from earlier steps.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.DataObjects;
using OBVATO.Core.HistoryManagement;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
   public class DAEventSchema_1_2: DAEventSchema_1_1
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion 


      #region Constructor
      /// <summary>
      /// Forwards with version 1.2 to the versioned constructor.
      /// </summary>
      public DAEventSchema_1_2(DbStorage storage)
         : this (new Version(1,2), storage)
      {}
      public DAEventSchema_1_2(Version version, DbStorage storage)
         : base (version, storage)
      {
      }
      #endregion




      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         return Storage.CreateQueryBuilder() + EventSchemaRes_1_2.tables;
      }
      #endregion

      #region Build data mappings

      /// <summary>
      /// Calls the base first so the inherited timetable template columns stay mapped, then appends
      /// license. The event template mapping keeps the 1.1 override.
      /// </summary>
      protected override void BuildTimetableTemplateMapping(StorageAttributesMapper mapper)
      {
         base.BuildTimetableTemplateMapping(mapper);
         mapper.AddMapping(TimetableTemplateAttributes.License,"license");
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
