namespace OBVATO.Core.DataAccess
{
  /// <summary>
  /// Version 1.1 of the contentieux3 data schema: no script, the version is recorded.
  /// </summary>
  internal class DAData_JEContentieux3_Schema_1_1 : DAData_JEContentieux3_Schema_1_0
  {
    public DAData_JEContentieux3_Schema_1_1(OBVATO.Core.Storage.DbStorage storage)
      : base(new System.Version(1, 1), storage)
    {
    }
  }
}
