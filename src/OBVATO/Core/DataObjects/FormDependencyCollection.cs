using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The form dependencies of an object (ObjectClassId and ObjectId of the owner), or all of them.
    /// </summary>
    public class FormDependencyCollection : BusinessObjectCollection<FormDependency>
    {
        public FormDependencyCollection(Context context = null) : base(context)
        {
        }

        public FormDependencyCollection(BusinessObject owner, Context context = null)
            : this(owner, FormDependencyAttributes.ObjectId, false, context)
        {
        }

        public FormDependencyCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<FormDependency> InstanceCreator
        {
            get { return Singleton<FormDependencyCreator>.Instance; }
        }

        /// <summary>
        /// A dependency added under an owner belongs to it (and to its group when it is one).
        /// </summary>
        protected override void InitializeInstance(FormDependency instance)
        {
            if (Parent != null)
            {
                instance.ObjectClassId = Parent.ClassId;
                instance.ObjectId = Parent.Id;
                if (Parent is FormGroup)
                    instance.FormGroupId = Parent.Id;
            }
        }

        /// <summary>
        /// Under an owner, the dependencies of its class only.
        /// </summary>
        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            if (Parent != null && ParentIdAttribute != null)
                queryBuilder += "AND " + ColumnName(FormDependencyAttributes.ObjectClassId) + "=" + ComputeQueryValue(FormDependencyAttributes.ObjectClassId, Parent.ClassId);
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAFormDependency(Context.Storage);
        }
    }
}
