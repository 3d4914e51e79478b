using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.CRM.DataAccess
{
  /// <summary>
  /// Data access to a dated price list: one row of its CRM table per object.
  /// </summary>
  internal class DAPriceList : DataAccessBase
  {
    public DAPriceList(DbStorage storage)
      : base(CRMEntity.PriceList, storage)
    {
    }
  }
}
