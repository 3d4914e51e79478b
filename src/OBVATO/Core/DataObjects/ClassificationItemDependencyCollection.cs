/*
 * Lists classification item dependencies, building them through the
 * ClassificationItemDependencyCreator singleton and reaching storage through
 * DAClassificationItemDependency. Under a ClassificationItem parent, each new entry is given that
 * item as its object.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ClassificationItemDependencyCollection : BusinessObjectCollection<ClassificationItemDependency>
    {
        public ClassificationItemDependencyCollection(Context context = null) : base(context)
        {
        }

        public ClassificationItemDependencyCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ClassificationItemDependency> InstanceCreator
        {
            get { return Singleton<ClassificationItemDependencyCreator>.Instance; }
        }

        /// <summary>
        /// A dependency read under its item refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(ClassificationItemDependency instance)
        {
            // The object property is assigned, not the id, so the entry holds the parent instance
            // itself. DependsOnItem is left to the stored data or the caller, and any other parent
            // sets nothing.
            if (Parent is ClassificationItem)
                instance.ClassificationItem = (ClassificationItem)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAClassificationItemDependency(Context.Storage);
        }
    }
}
