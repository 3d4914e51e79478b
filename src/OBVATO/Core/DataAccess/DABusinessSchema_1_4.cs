/*
 * Defines step 1.4 of the business schema on top of step 1.3. It registers a web link status
 * table, builds its creation query from the 1.4 table and data resources, and replaces the contact
 * mapping with the column set used from this step on. Each constructor registers the extra table
 * after the base constructor has run, so it joins the tables that earlier steps registered.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.HistoryManagement;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess.Schema.Business;
using OBVATO.Core.Statistics;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Core.DataAccess
{
   class DABusinessSchema_1_4: DABusinessSchema_1_3
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion 

      #region Constructor
      /// <summary>
      /// Pins the version to 1.4 by calling the base directly rather than the other constructor, so
      /// it has to repeat the registration itself.
      /// </summary>
      public DABusinessSchema_1_4(DbStorage storage)
         : base(new Version(1,4),storage)
      {
         RegisterTable(BusinessEntity.WebLinkStatus, "business.web_link_status", BuildWebLinkStatusMapping);
      }

      public DABusinessSchema_1_4(Version version, DbStorage storage)
         : base(version, storage)
      {
         RegisterTable(BusinessEntity.WebLinkStatus, "business.web_link_status", BuildWebLinkStatusMapping);
      }
      #endregion


      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         // The table resource is appended ahead of the data resource in the builder.
         return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_4.tables
                                             + BusinessSchemaRes_1_4.data;
      }
      #endregion
   
   
      #region Build data mappings



      /// <summary>
      /// Does not call the base, so this list is the complete contact column set: id, tracking and
      /// lifetime columns, actor, contact-of, role and rank.
      /// </summary>
      protected override void BuildContactMapping(StorageAttributesMapper mapper)
      {
         mapper.AddMapping(StandardAttributes.Id, "id");
         AddTrackingMappings(mapper);
         AddLifetimeMappings(mapper);
         mapper.AddMapping(ContactAttributes.ActorId, "actor_id");
         mapper.AddMapping(ContactAttributes.ContactOfId, "contact_of_id");
         mapper.AddMapping(ContactAttributes.RoleId, "role");
         mapper.AddMapping(RankAttributes.Rank, "rank");
      }

      /// <summary>
      /// Private, so later steps cannot change this table's columns through an override.
      /// </summary>
      private void BuildWebLinkStatusMapping(StorageAttributesMapper mapper)
      {
         mapper.AddMapping(StandardAttributes.Id, "id");
         AddTrackingMappings(mapper);
         mapper.AddMapping(WebLinkStatusAttributes.ObjectClassId, "object_class_id");
         mapper.AddMapping(WebLinkStatusAttributes.ObjectId, "object_id");
         mapper.AddMapping(WebLinkStatusAttributes.URL, "url");
         mapper.AddMapping(WebLinkStatusAttributes.LastCheck, "last_check");
         mapper.AddMapping(WebLinkStatusAttributes.IsValid, "is_valid");
      }
      #endregion


      private Logger Log
      {
         get 
         {
            // Created on first access and kept in this class's own private field; each step in the
            // chain holds a separate logger field.
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_4");

            return m_logger;
         }
      }
   }
}
