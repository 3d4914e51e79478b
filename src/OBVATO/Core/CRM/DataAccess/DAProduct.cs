using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.CRM.DataAccess
{
  /// <summary>
  /// Data access to a product: one row of its CRM table per object.
  /// </summary>
  internal class DAProduct : DataAccessBase
  {
    public DAProduct(DbStorage storage)
      : base(CRMEntity.Product, storage)
    {
    }
  }
}
