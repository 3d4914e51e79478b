/*
 * Creates StringData objects for the business object creator interface in two ways: by id,
 * followed by a storage load, or directly from attributes already in hand.
 */
using System.Windows;

using OBVATO.Core.DataObjects;
using OBVATO.Core.CRM.DataAccess;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.CRM.DataObjects
{
  public class StringDataCreator : Singleton<StringDataCreator>, IBusinessObjectCreator<StringData>
  {
    public StringData Create(int id, Context context = null)
    {
      var bo = new StringData(id, context);

      // Null signals a failed load; callers must handle it.
      if( bo.Load() != Status.Success )
        return null;

      return bo;
    }

    /// <summary>
    /// No Load call is made here, so unlike the id overload this never returns null.
    /// </summary>
    public StringData Create(JCAttributeCollection attributes, Context context = null)
    {
      return new StringData(attributes, context);
    }
  }

}
