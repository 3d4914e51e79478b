using OBVATO.Core.CRM.DataAccess;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.CRM.DataObjects
{
  /// <summary>
  /// Schema step 1.0 of the CRM tables (DACRMSchema_1_0), for a database descriptor that lists
  /// it by name; its version is recorded in base.schema_version.
  /// </summary>
  public sealed class CRMSchema_1_0 : Schema
  {
    public CRMSchema_1_0()
      : base("crm")
    {
      AddDependency("BaseSchema_1_0");
    }

    internal override DASchema GetDataAccessInstance(DbStorage storage)
    {
      return new DACRMSchema_1_0(storage);
    }
  }
}
