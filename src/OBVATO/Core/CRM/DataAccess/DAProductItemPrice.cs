using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.CRM.DataAccess
{
  /// <summary>
  /// Data access to a price setting of a product item: one row of its CRM table per object.
  /// </summary>
  internal class DAProductItemPrice : DataAccessBase
  {
    public DAProductItemPrice(DbStorage storage)
      : base(CRMEntity.ProductItemPrice, storage)
    {
    }
  }
}
