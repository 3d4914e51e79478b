/*
 * Describes version 1.0 of the calculator schema. The constructor registers the
 * calculator.interest_rate table together with BuildInterestRateMapping, the callback that maps
 * entity attributes to that table's columns. BuildCreateQuery returns the tables script from the
 * 1.0 resource. Later versions pass their own number through the second constructor and can
 * override the virtual mapping.
 */
using System;

using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Calculator;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
  internal class DACalculatorSchema_1_0 : DASchema
  {

    #region Public methods

    public DACalculatorSchema_1_0(DbStorage storage)
      : this(new Version(1, 0), storage)
    {
    }

    /// <summary>
    /// CalculatorEntities is the entity type and c_name is the schema name handed to the base
    /// schema.
    /// </summary>
    public DACalculatorSchema_1_0(Version version, DbStorage storage) 
    : base(typeof(CalculatorEntities), c_name, version, storage)
    {
      RegisterTable(CalculatorEntities.InterestRate, "calculator.interest_rate", BuildInterestRateMapping);
    }

    #endregion

    #region Sql generation

    protected override DataObjects.QueryBuilder BuildCreateQuery()
    {
      QueryBuilder sql = Storage.CreateQueryBuilder();
      sql += CalculatorSchemaRes_1_0.tables;
      return sql;
    }

    /// <summary>
    /// Id comes first, then the shared tracking and lifetime columns, then the two rate columns; an
    /// override should call this first so that all of them stay mapped.
    /// </summary>
    protected virtual void BuildInterestRateMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, "id");
      AddTrackingMappings(mapper);
      AddLifetimeMappings(mapper);
      mapper.AddMapping(InterestRateAttributes.YearlyRate, "yearly_rate");
      mapper.AddMapping(InterestRateAttributes.Reference, "reference");
    }

    #endregion

    #region Log

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACalculatorSchema_1_0");
        }
        return m_logger;
      }
    }

    private Logger m_logger;

    #endregion

    #region Schema

    /// <summary>
    /// Passed to the base constructor as the name of this schema.
    /// </summary>
    internal static string c_name = "calculator";

    #endregion
  }

}
