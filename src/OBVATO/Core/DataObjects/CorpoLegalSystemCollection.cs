/*
 * Loads and holds CorpoLegalSystem items, on their own or under a parent. The
 * CorpoLegalSystemCreator singleton builds each item, and DACorpoLegalSystem reads the rows
 * through Context.Storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class CorpoLegalSystemCollection : BusinessObjectCollection<CorpoLegalSystem>
    {
        public CorpoLegalSystemCollection(Context context = null) : base(context)
        {
        }

        /// <summary>
        /// Parent, parentIdAttribute and assignParentTracker are passed to the base collection
        /// unchanged.
        /// </summary>
        public CorpoLegalSystemCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<CorpoLegalSystem> InstanceCreator
        {
            get { return Singleton<CorpoLegalSystemCreator>.Instance; }
        }

        /// <summary>
        /// An item read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(CorpoLegalSystem instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // A new data-access object is built on every call, bound to the collection's own
            // Context.Storage.
            return new DACorpoLegalSystem(Context.Storage);
        }
    }
}
