using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.CRM.DataAccess
{
  /// <summary>
  /// Data access to a price of a price list: one row of its CRM table per object.
  /// </summary>
  internal class DAPriceValue : DataAccessBase
  {
    public DAPriceValue(DbStorage storage)
      : base(CRMEntity.PriceValue, storage)
    {
    }
  }
}
