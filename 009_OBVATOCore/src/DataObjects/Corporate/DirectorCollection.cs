using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.Corporate.DataObjects
{
    /// <summary>
    /// The rows of the director table of type Director.
    /// </summary>
    [Obsolete("Use CorpoActorCollection instead.")]
    public class DirectorCollection : BusinessObjectCollection<Director>
    {
        public DirectorCollection(Context context = null) : base(context)
        {
        }

        public DirectorCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Director> InstanceCreator
        {
            get { return DirectorCreator.Instance; }
        }

        protected override void InitializeInstance(Director instance)
        {
            if (Parent is CorporationInfo)
                instance.Corporate = (CorporationInfo)Parent;
        }

        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            queryBuilder += " AND " + ColumnName(DirectorAttributes.Type) + "=" + ComputeQueryValue(DirectorAttributes.Type, Director.c_Type);
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DADirector(Context.Storage);
        }

        private class DirectorCreator : IBusinessObjectCreator<Director>
        {
            internal static readonly DirectorCreator Instance = new DirectorCreator();

            public Director Create(int id, Context context)
            {
                JCAttributeCollection attributes = new JCAttributeCollection();
                attributes[StandardAttributes.Id] = id;
                Director item = new Director(attributes, context);
                return item.Load() == Status.Success ? item : null;
            }

            public Director Create(JCAttributeCollection attributes, Context context)
            {
                return new Director(attributes, context);
            }
        }
    }
}
