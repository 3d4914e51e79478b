/*
 * Maps document records for the named entity onto the business.gdedoc table. It also builds a
 * creation script whose seed data depends on the running product. The product is read from the
 * shared ProductID singleton each time the script is built, not when the schema is constructed.
 */
using System;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Jaltetro;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Core.DataAccess
{
  public class DAJaltetroSchema_1_0 : DASchema
  {
    private Logger m_logger;
    /// <summary>
    /// Protected and static, so subclasses can read the schema name.
    /// </summary>
    protected static string c_name = @"business\jaltetro";

    public DAJaltetroSchema_1_0(DbStorage storage)
      : this(new Version(1, 0), storage)
    {
    }

    public DAJaltetroSchema_1_0(Version version, DbStorage storage)
      : base(typeof(JaltetroEntity), DAJaltetroSchema_1_0.c_name, version, storage)
    {
      RegisterTable(JaltetroEntity.JaltetroDoc, @"business.gdedoc", BuildJaltetroDocMapping);
    }

    protected override QueryBuilder BuildCreateQuery()
    {
      QueryBuilder sql = Storage.CreateQueryBuilder();

      sql += JaltetroSchemaRes_1_0.tables;

      // JE gets dataJE and Chrono gets dataCHRONO. Any other product gets only the table
      // definitions, with no data.
      if (Singleton<ProductID>.Instance.ID() == ProductID.Product.JE)
      {
        sql += JaltetroSchemaRes_1_0.dataJE;
      }
      else if (Singleton<ProductID>.Instance.ID() == ProductID.Product.Chrono)
      {
        sql += JaltetroSchemaRes_1_0.dataCHRONO;
      }

      return sql;
    }

    protected virtual void BuildJaltetroDocMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id,    @"id");

      AddTrackingMappings(mapper);

      // A document's owner is recorded as an object class id plus an object id. The physical key,
      // virtual flag and virtual type follow.
      mapper.AddMapping(JaltetroDocAttributes.ObjectClassId,   @"object_class_id");
      mapper.AddMapping(JaltetroDocAttributes.ObjectId,   @"object_id");
      mapper.AddMapping(JaltetroDocAttributes.Name,  @"name");
      mapper.AddMapping(JaltetroDocAttributes.PhysicalKey, @"physical_key");
      mapper.AddMapping(JaltetroDocAttributes.IsVirtual,   @"is_virtual");
      mapper.AddMapping(JaltetroDocAttributes.VirtualType, @"virtual_type");
    }

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger(@"OBVATO.Core.DataAccess.DAEventSchema_1_0");
        }

        return m_logger;
      }
    }
  }
}
