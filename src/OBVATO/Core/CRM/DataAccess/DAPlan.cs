using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.CRM.DataAccess
{
  /// <summary>
  /// Data access to a plan: one row of its CRM table per object.
  /// </summary>
  internal class DAPlan : DataAccessBase
  {
    public DAPlan(DbStorage storage)
      : base(CRMEntity.Plan, storage)
    {
    }
  }
}
