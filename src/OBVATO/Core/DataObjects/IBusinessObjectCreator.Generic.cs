/*
 * Factory for one business object type, built either from its id or from attributes already read.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    public interface IBusinessObjectCreator<T> where T : BusinessObject
    {
        T Create(int id, Context context);
        
        T Create(JCAttributeCollection attributes, Context context);
    }
}
