/*
 * Builds one descriptor collection model per actor kind: physical actor, moral actor and employee,
 * in that order. Each one loads only the descriptors whose object class id matches its class, and
 * its ClassName is set to the given display name.
 */
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class IdNumberGroupCollectionModel : ObservableItemCollection<IdNumberDescriptorCollectionModel>
    {
        public IdNumberGroupCollectionModel(Context context)
        {
            // Context has to be assigned before the AddGroup calls, because each group loads its
            // descriptors with this context.
            Context = context;

            AddGroup(ClassIds.Get(typeof(PhysicalActor)), CoreStrings.PhysicalActorClassTypeName);
            AddGroup(ClassIds.Get(typeof(MoralActor)), CoreStrings.MoralActorClassTypeName);
            AddGroup(ClassIds.Get(typeof(Employee)), CoreStrings.EmployeeClassTypeName);
        }

        private void AddGroup(int objectClassId, string name)
        {
            IdNumberDescriptorCollection descriptors = new IdNumberDescriptorCollection(Context);
            // The criterion limits the load to descriptors whose ObjectClassId equals the group's
            // class id.
            descriptors.Load(new Criterion(BusinessEntity.IdNumberDescriptor, IdNumberDescriptorAttributes.ObjectClassId, objectClassId));

            Add(new IdNumberDescriptorCollectionModel(objectClassId, descriptors) {ClassName = name});
        }

        public Context Context
        {
            get; set;
        }
    }
}
