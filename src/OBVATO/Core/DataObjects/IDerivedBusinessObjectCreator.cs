/*
 * A base creator holds a set of derived creators; each one registers itself, tells through
 * CanCreate whether it builds the object for a set of read attributes, and builds it.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    public interface IInheritableBusinessObjectCreator<T> where T : BusinessObject
    {
        DerivedBusinessObjectCreators<T> DerivedCreators { get; }
    }

    public interface IDerivedBusinessObjectCreator<T> : IRegister where T : BusinessObject
    {
        bool CanCreate(JCAttributeCollection attributes);
        T Create(JCAttributeCollection attributes, Context context);
    }
}
