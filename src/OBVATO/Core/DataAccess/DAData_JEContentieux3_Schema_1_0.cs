using OBVATO.Core.DataObjects;

namespace OBVATO.Core.DataAccess
{
  /// <summary>
  /// Version 1.0 of the contentieux3 data schema: no script, the version is recorded.
  /// </summary>
  internal class DAData_JEContentieux3_Schema_1_0 : DASchema
  {
    private static string c_name = @"business\data_je_contentieux3";

    public DAData_JEContentieux3_Schema_1_0(OBVATO.Core.Storage.DbStorage storage)
      : this(new System.Version(1, 0), storage)
    {
    }

    public DAData_JEContentieux3_Schema_1_0(System.Version version, OBVATO.Core.Storage.DbStorage storage)
      : base(typeof(BusinessEntity), c_name, version, storage)
    {
    }

    protected override QueryBuilder BuildCreateQuery()
    {
      return this.Storage.CreateQueryBuilder();
    }
  }
}
