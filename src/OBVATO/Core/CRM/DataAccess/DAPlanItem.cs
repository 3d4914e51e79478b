using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.CRM.DataAccess
{
  /// <summary>
  /// Data access to a plan line: one row of its CRM table per object.
  /// </summary>
  internal class DAPlanItem : DataAccessBase
  {
    public DAPlanItem(DbStorage storage)
      : base(CRMEntity.PlanItem, storage)
    {
    }
  }
}
