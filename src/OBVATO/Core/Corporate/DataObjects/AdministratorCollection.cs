/*
 * Holds Administrator objects read from the director table through DADirector and made by the
 * shared AdministratorCreator. The default filter keeps only rows whose type column holds
 * Administrator.c_Type. An item read under a CorporationInfo parent gets that parent as its
 * Corporate link.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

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
            get { return Singleton<AdministratorCreator>.Instance; }
        }

        protected override void InitializeInstance(Administrator instance)
        {
            if (Parent is CorporationInfo)
                instance.Corporate = (CorporationInfo)Parent;
        }

        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            // Runs after the base filter and is joined to it with AND. The type value goes through
            // ComputeQueryValue so it is written in the column's query form. Rows of other
            // director types never enter the collection.
            queryBuilder += " AND " + ColumnName(DirectorAttributes.Type) + "=" + ComputeQueryValue(DirectorAttributes.Type, Administrator.c_Type);
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DADirector(Context.Storage);
        }
    }
}
