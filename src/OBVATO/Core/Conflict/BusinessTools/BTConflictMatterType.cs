using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Security;

namespace OBVATO.Core.Conflict.BusinessTools
{
    /// <summary>
    /// Methods Helper for ConflictMatterType
    /// </summary>
    public static class BTConflictMatterType
    {

        /// <summary>
        /// Will return matter type collection of matter linked to entity registered in conflict module configuration. 
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static ConflictMatterTypeCollection GetMatterTypesFromEntityId(int entityId, Context context)
        {

            var _MatterTypeCollection = new ConflictMatterTypeCollection(context);

            if (_MatterTypeCollection.Load(new Criterion(ConflictEntities.MatterType, ConflictMatterTypeAttributes.EntityId, entityId)) != Status.NoError)
                return null;

            return _MatterTypeCollection;
        }
    }


}
