/*
 * Defines step 1.11 of the matter schema. It registers a client table and a supplier table, each
 * linking an actor to a numbered record with a responsible id and a meta data column. Its creation
 * query comes from the 1.11 table resource. Both registrations run in the versioned constructor
 * after the base constructors, so tables from earlier matter steps stay registered.
 */
using System;
using OBVATO.Core.DataAccess.Schema.Matter;
using OBVATO.Core.DataObjects;
using OBVATO.Core.HistoryManagement;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
   public class DAMatterSchema_1_11: DAMatterSchema_1_10
   {
      #region Attributes - Logging
      private Logger      m_logger;
      #endregion

      #region Constructor
      /// <summary>
      /// Forwards with version 1.11, so both registrations run on this path.
      /// </summary>
      public DAMatterSchema_1_11(DbStorage storage)
         : this(storage, new Version(1,11))
      {
      }

      public DAMatterSchema_1_11(DbStorage storage, Version version)
         : base(storage, version)
      {
         RegisterTable(MatterEntity.ClientBO, "business.client", BuildClientBOMapping);
         RegisterTable(MatterEntity.SupplierBO, "business.supplier", BuildSupplierBOMapping);
      }
      #endregion 
   
   
   
   
      #region DASchemaAbstract overloaded functions
      protected override QueryBuilder BuildCreateQuery()
      {
         return Storage.CreateQueryBuilder() + MatterSchemaRes_1_11.tables;
      }
      #endregion

      #region Build data mappings

      /// <summary>
      /// Same layout as the supplier mapping below except for the name of the number column. The id
      /// comes first, then the tracking and lifetime columns, and the client data attribute maps to
      /// meta_data.
      /// </summary>
      protected virtual void BuildClientBOMapping(StorageAttributesMapper mapper)
      {
         mapper.AddMapping(StandardAttributes.Id, "id");
         AddTrackingMappings(mapper);
         AddLifetimeMappings(mapper);
         mapper.AddMapping(ClientBOAttributes.Number, "client_number");
         mapper.AddMapping(ClientBOAttributes.ActorId, "actor_id");
         mapper.AddMapping(ClientBOAttributes.ResponsibleId, "responsible_id");
         mapper.AddMapping(ClientBOAttributes.ClientData, "meta_data");
      }
      /// <summary>
      /// Kept separate from the client mapping, so an override in a later step can change one table
      /// without affecting the other.
      /// </summary>
      protected virtual void BuildSupplierBOMapping(StorageAttributesMapper mapper)
      {
         mapper.AddMapping(StandardAttributes.Id, "id");
         AddTrackingMappings(mapper);
         AddLifetimeMappings(mapper);
         mapper.AddMapping(SupplierBOAttributes.Number, "supplier_number");
         mapper.AddMapping(SupplierBOAttributes.ActorId, "actor_id");
         mapper.AddMapping(SupplierBOAttributes.ResponsibleId, "responsible_id");
         mapper.AddMapping(SupplierBOAttributes.SupplierData, "meta_data");
      }
      #endregion


      private Logger Log
      {
         get 
         {
            // Created on first access and cached in this class's own field.
            if (m_logger==null)
               m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAMatterSchema_1_11");

            return m_logger;
         }
      }
   }
}
