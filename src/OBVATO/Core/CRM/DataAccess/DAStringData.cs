using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.CRM.DataAccess
{
  /// <summary>
  /// Data access to a text held in both languages: one row of its CRM table per object.
  /// </summary>
  internal class DAStringData : DataAccessBase
  {
    public DAStringData(DbStorage storage)
      : base(CRMEntity.StringData, storage)
    {
    }
  }
}
