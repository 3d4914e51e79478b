/*
 * Contract for factories that build a typed collection of the objects linked to a parent object
 * through its parent-id attribute.
 */
using System;

namespace OBVATO.Core.DataObjects
{
    public interface IBOCollectionCreator<T> where T : IBusinessObjectCollection
    {
        T Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null);
    }
}
