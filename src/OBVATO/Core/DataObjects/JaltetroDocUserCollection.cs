/*
 * Collects JaltetroDocUser rows, either standalone or under a parent given with its id attribute.
 * JaltetroDocUserCreator builds each item, and a DAJaltetroDocUser on the context storage reads
 * them.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroDocUserCollection : BusinessObjectCollection<JaltetroDocUser>
    {
        public JaltetroDocUserCollection(Context context = null) : base(context)
        {
        }

        public JaltetroDocUserCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<JaltetroDocUser> InstanceCreator
        {
            get { return Singleton<JaltetroDocUserCreator>.Instance; }
        }

        /// <summary>
        /// An item read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(JaltetroDocUser instance)
        {
        }

        /// <summary>
        /// Nothing ties an item to the parent object, unlike JaltetroDocVersionCollection: a row
        /// read under a parent keeps only its own ids.
        /// </summary>
        internal override DataAccessBase CreateDAInstance()
        {
            return new DAJaltetroDocUser(Context.Storage);
        }
    }
}
