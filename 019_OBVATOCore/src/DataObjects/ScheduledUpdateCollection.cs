using OBVATO.Core.DataAccess;
using OBVATO.Core.MultiEntities.MetaData;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Collection of ScheduledUpdate items loaded by criteria through DAScheduledUpdate.
    /// </summary>
    public class ScheduledUpdateCollection : CriteriaDataObjectCollection
    {

        #region Constructor

        public ScheduledUpdateCollection(Context context) : this(null, context)
        {
        }

        public ScheduledUpdateCollection(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }

        #endregion Constructor

        #region Internal Overrides

        /// <summary>
        /// Every matching row is read into a list at once. Cast throws if any row is not a
        /// JCAttributeCollection.
        /// </summary>
        internal override IList<JCAttributeCollection> GetAttributes(Context context, Criteria criteria)
        {
            return new DAScheduledUpdate(context.Storage).Query(context.DataAccessContext, criteria).Cast<JCAttributeCollection>().ToList();
        }

        /// <summary>
        /// Rows are yielded lazily as they are enumerated. OfType drops rows that are not a
        /// JCAttributeCollection instead of throwing.
        /// </summary>
        internal override IEnumerable<JCAttributeCollection> GetStreamAttributes(Context context, Criteria criteria)
        {
            return new DAScheduledUpdate(context.Storage).QueryStream(context.DataAccessContext, criteria).OfType<JCAttributeCollection>();
        }

        /// <summary>
        /// Child collections share this collection's Context.
        /// </summary>
        internal override DataObjectCollectionBase<CriteriaDataObjectCollection, Entity> CreateCollection(JCAttributeCollection attributes)
        {
            return new ScheduledUpdateCollection(attributes, Context);
        }

        public override Type ItemClassType
        {
            get
            {
                return typeof(ScheduledUpdate);
            }
        }

        #endregion Internal Overrides

    }
}
