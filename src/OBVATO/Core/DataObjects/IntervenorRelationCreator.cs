/*
 * Creates IntervenorRelation objects, either by reading one by id or from attributes that were
 * already read. It forwards the non-generic IBusinessObjectCreator calls to those typed methods
 * and returns the results as BusinessObject.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class IntervenorRelationCreator : Singleton<IntervenorRelationCreator>, IBusinessObjectCreator<IntervenorRelation>, IBusinessObjectCreator
    {
        /// <summary>
        /// The intervenor relation read by id; null when it cannot be read.
        /// </summary>
        public IntervenorRelation Create(int id, Context context)
        {
            IntervenorRelation relation = new IntervenorRelation(id, context);
            return relation.Load() == Status.Success ? relation : null;
        }

        public IntervenorRelation Create(JCAttributeCollection attributes, Context context)
        {
            // No Load is called here, so unlike the id overload this one never returns null.
            return new IntervenorRelation(attributes, context);
        }

        BusinessObject IBusinessObjectCreator.Create(int id, Context context)
        {
            return Create(id, context);
        }

        BusinessObject IBusinessObjectCreator.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
