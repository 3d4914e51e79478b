/*
 * Collects JaltetroDoc objects, either standalone or under a parent. JaltetroDocCreator builds
 * each item, and a DAJaltetroDoc on the context storage reads them.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroDocCollection : BusinessObjectCollection<JaltetroDoc>
    {
        public JaltetroDocCollection(Context context = null) : base(context)
        {
        }

        /// <summary>
        /// The parent and its id attribute are only passed on to the base; no item receives the
        /// parent object itself, because InitializeInstance is empty.
        /// </summary>
        public JaltetroDocCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<JaltetroDoc> InstanceCreator
        {
            get { return Singleton<JaltetroDocCreator>.Instance; }
        }

        /// <summary>
        /// An item read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(JaltetroDoc instance)
        {
        }

        /// <summary>
        /// A new DAJaltetroDoc is made on each call, bound to the storage of this collection's
        /// Context.
        /// </summary>
        internal override DataAccessBase CreateDAInstance()
        {
            return new DAJaltetroDoc(Context.Storage);
        }
    }
}
