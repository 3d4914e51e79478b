/*
 * Holds the rows of the director table that carry the director type, read through DADirector and
 * built by the DirectorCreator singleton. A type condition is added to every query, so rows of
 * other types in the same table never enter the collection. When the collection is loaded under a
 * CorporationInfo parent, each item is pointed at that parent, so its Corporate needs no read of
 * its own.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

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
            get { return Singleton<DirectorCreator>.Instance; }
        }

        protected override void InitializeInstance(Director instance)
        {
            // Under any other parent, or with no parent, Corporate stays as the item set it up.
            if (Parent is CorporationInfo)
                instance.Corporate = (CorporationInfo)Parent;
        }

        protected override void AddDefaultWhere(QueryBuilder queryBuilder)
        {
            base.AddDefaultWhere(queryBuilder);
            // The base condition is written first, so this clause joins it with AND. The value
            // goes through ComputeQueryValue for the Type column, which puts Director.c_Type in
            // that column's query form.
            queryBuilder += " AND " + ColumnName(DirectorAttributes.Type) + "=" + ComputeQueryValue(DirectorAttributes.Type, Director.c_Type);
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DADirector(Context.Storage);
        }
    }
}
