/*
 * Builds the load query for a report on physical persons. It joins physical actors to their actor
 * records and selects name, title, gender and birth date columns, plus sub-query columns for
 * phones, emails, addresses, ids, keywords and properties. Column and table names come from the
 * mappings set up in the constructor under the par alias and from the base report class. Filtering
 * comes from the criteria, which render themselves against this object.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Classes;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
  internal class DAPhysicalActorReport : DABaseActorReport
  {
    public DAPhysicalActorReport(DbStorage storage)
      : base(storage, "par")
    {
      // The mappings use the report attributes, so result columns can be named and sorted by them.
      ConstructMappings("par", typeof(PhysicalActorReportAttributes));
    }

    /// <summary>
    /// Rows are ordered by last name, then first name, and the offset and limit asked are applied.
    /// </summary>
    public override QueryBuilder BuildLoadQuery(OBVATO.Core.Filter.ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
    {
      QueryBuilder sql = Storage.CreateQueryBuilder();

      sql += $@"SELECT {Column(BusinessEntity.Actor,         StandardAttributes.Id,         true)}{As(StandardAttributes.Id)}";
      sql += $@"      ,{Column(BusinessEntity.PhysicalActor, PhysicalActorAttributes.LastName, true)}{As(PhysicalActorReportAttributes.LastName)}";
      sql += $@"      ,{Column(BusinessEntity.PhysicalActor, PhysicalActorAttributes.FirstName, true)}{As(PhysicalActorReportAttributes.FirstName)}";
      sql += $@"      ,{Column(BusinessEntity.PhysicalActor, PhysicalActorAttributes.Title, true)}{As(PhysicalActorReportAttributes.Title)}";
      sql += $@"      ,{Column(BusinessEntity.PhysicalActor, PhysicalActorAttributes.Gender, true)}{As(PhysicalActorReportAttributes.Gender)}";
      // The birth date is taken from the actor's lifetime start.
      sql += $@"      ,{Column(BusinessEntity.Actor, LifetimeAttributes.Start, true)}{As(PhysicalActorReportAttributes.BirthDate)}";
      sql += $@"      ,{BuildPhonesQuery()}";
      sql += $@"      ,{BuildEmailsQuery()}";
      sql += $@"      ,{BuildAddressesQuery()}";
      sql += $@"      ,{BuildIdsQuery(ClassIds.Get(typeof(PhysicalActor)))}";
      sql += $@"      ,{BuildKeywordsQuery(ClassIds.Get(typeof(PhysicalActor)), 0, BaseReportAttributes.Keywords, BusinessEntity.Actor)}";
      sql += $@"      ,{BuildPropertiesQuery(ClassIds.Get(typeof(PhysicalActor)), BaseReportAttributes.Properties, BusinessEntity.Actor)}";
      sql += $@"FROM {TableName(BusinessEntity.PhysicalActor)}";
      sql += $@"JOIN {TableName(BusinessEntity.Actor)}";
      // The physical actor table's actor-id column is matched to the actor's id.
      sql += $@"   ON {Column(TableName(BusinessEntity.PhysicalActor), BusinessEntity.Actor, StandardAttributes.Id)}";
      sql += $@"       = {Column(BusinessEntity.Actor, StandardAttributes.Id, true)}";

      // A null or empty criteria adds no WHERE clause, so all joined physical actors are returned.
      if (criteria != null && !criteria.IsEmpty)
      {
        sql += "WHERE ";
        sql += $"({criteria.ToString(this)})";
      }

      sql += $@"ORDER BY {Column(PhysicalActorReportAttributes.LastName)}";
      sql += $@"         ,{Column(PhysicalActorReportAttributes.FirstName)}";
      AppendOffsetLimit(sql, offset, limit);

      return sql;
    }
  }
}
