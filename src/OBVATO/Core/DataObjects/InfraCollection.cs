/*
 * A collection of Infra objects that plugs into BusinessObjectCollection. InfraCreator builds each
 * item, and reads go through a DAInfra on the context's storage. It can be built on its own or
 * under a parent with that parent's id attribute, and InitializeInstance adds nothing to an item
 * in either case.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The infrastructures.
    /// </summary>
    public class InfraCollection : BusinessObjectCollection<Infra>
    {
        public InfraCollection(Context context = null)
            : base(context)
        {
        }

        public InfraCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override void InitializeInstance(Infra instance)
        {
            // The items stand alone: nothing is taken from a parent.
        }

        protected override IBusinessObjectCreator<Infra> InstanceCreator
        {
            get { return InfraCreator.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAInfra(Context.Storage);
        }
    }
}
