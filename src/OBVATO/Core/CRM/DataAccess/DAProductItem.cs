using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.CRM.DataAccess
{
  /// <summary>
  /// Data access to a product item or option: one row of its CRM table per object.
  /// </summary>
  internal class DAProductItem : DataAccessBase
  {
    public DAProductItem(DbStorage storage)
      : base(CRMEntity.ProductItem, storage)
    {
    }
  }
}
