using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.Corporate.DataObjects
{
    /// <summary>
    /// The rows of the director table of type Administrator.
    /// </summary>
    [Obsolete("Use CorpoActorCollection instead.")]
    public class AdministratorCollection : BusinessObjectCollection<Administrator>
    {
        public AdministratorCollection(Context context = null) : base(context)
        {
        }

        public AdministratorCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Administrator> InstanceCreator
        {
            get { return AdministratorCreator.Instance; }
        }

        protected override void InitializeInstance(Administrator instance)
        {
            if (Parent is CorporationInfo)
                instance.Corporate = (CorporationInfo)Parent;
        }

        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            queryBuilder += " AND " + ColumnName(DirectorAttributes.Type) + "=" + ComputeQueryValue(DirectorAttributes.Type, Administrator.c_Type);
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DADirector(Context.Storage);
        }

        private class AdministratorCreator : IBusinessObjectCreator<Administrator>
        {
            internal static readonly AdministratorCreator Instance = new AdministratorCreator();

            public Administrator Create(int id, Context context)
            {
                JCAttributeCollection attributes = new JCAttributeCollection();
                attributes[StandardAttributes.Id] = id;
                Administrator item = new Administrator(attributes, context);
                return item.Load() == Status.Success ? item : null;
            }

            public Administrator Create(JCAttributeCollection attributes, Context context)
            {
                return new Administrator(attributes, context);
            }
        }
    }
}
