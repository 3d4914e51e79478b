/*
 * Untyped creator that returns the base BusinessObject, built either from an id or from attributes
 * already read.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    public interface IBusinessObjectCreator
    {
        BusinessObject Create(int id, Context context);
        BusinessObject Create(JCAttributeCollection attributes, Context context);
    }
}
