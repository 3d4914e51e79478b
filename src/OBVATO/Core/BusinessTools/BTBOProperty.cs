/*
 * Sets a value on a business object's property and decides whether a property definition may be
 * edited. SetBOProperty updates the matching property in place when one exists. Otherwise it
 * builds a new property from a supplied or loaded definition. CanEditBOPropertyDef blocks four
 * actor property ids and allows every other id.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public static class BTBOProperty
    {
        public static Status SetBOProperty<T>(BusinessObject businessObject, int propertySystemId, T value, BusinessObjectPropertyDef definition = null)
        {
            Status status = Status.Success;
            // Matching uses only the definition's SystemId, so the first property with that id is
            // the one updated.
            BusinessObjectProperty businessObjectProperty = businessObject.Properties.FirstOrDefault(x => x.Definition.SystemId == propertySystemId);
            if (businessObjectProperty == null)
            {
                if (definition == null)
                {
                    // The lookup ANDs the SystemId with the object's ClassId, so a definition with
                    // the same SystemId that belongs to another class is not picked up.
                    definition = new BusinessObjectPropertyDef(businessObject.Context);

                    // the definition is optional, so load it if not provided
                    Criteria criteria = new Criteria();
                    criteria.Add(new Criterion(BusinessEntity.BusinessObjectPropertyDef, BusinessObjectPropertyDefAttributes.SystemId, propertySystemId),
                                Criteria.LogicalOperartors.And);
                    criteria.Add(new Criterion(BusinessEntity.BusinessObjectPropertyDef, BusinessObjectPropertyDefAttributes.ObjectClassId, businessObject.ClassId),
                                Criteria.LogicalOperartors.And);
                    status = definition.Load(criteria);
                }

                // When the load fails, nothing is added and the failing status is returned. A
                // supplied definition skips the load, so the status stays Success.
                if (status == Status.Success)
                {
                    businessObject.Properties.Add(new BusinessObjectProperty(definition, businessObject.Context) { Value = value });
                }
            }
            else
            {
                businessObjectProperty.Value = value;
            }

            return status;
        }

        public static bool CanEditBOPropertyDef(BusinessObjectPropertyDef definition)
        {
            if (definition.SystemId == ActorPropIds.Client
                || definition.SystemId == ActorPropIds.Employee
                || definition.SystemId == ActorPropIds.Supplier
                || definition.SystemId == ActorPropIds.TransfertToOutlook)
            {
                return false;
            }

            return true;
        }
    }
}
